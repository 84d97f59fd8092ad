/*
 * Lets COM callers use a sessionful WCF service. The service methods forward their arguments to
 * the channel held in com, cast object inputs to object[] where the contract needs arrays, and
 * turn service exceptions into COMException. Set_Appserver must run first because it builds the
 * channel. ProgramLogin then stores its input so that InicializaServer can rebuild the channel and
 * log in again. Some methods answer a CommunicationException by reconnecting and repeating the
 * call once; the others report it as an error. Dispose closes the channel, or aborts it if it has
 * faulted.
 */
using System;

using System.ServiceModel.Configuration;
using Midas;

using System.Runtime.InteropServices;

using KactusDiscovery; // Discovery
using System.ServiceModel;

namespace KNmViescBD
{
    /// <summary>
    /// The class implements both IKNmViesc and IAppServer, so COM sees the provider calls and the
    /// program calls on one object, created through the ProgId given here.
    /// </summary>
    [ComVisible(true), Guid("454CCCDF-CF90-476A-BB3D-ABB573A21054"), ClassInterface(ClassInterfaceType.AutoDual), ProgId("KNmViescBD.KNmViesc")] //Sin el dual no funciona
    public class KNmViesc : IKNmViesc, IAppServer, IDisposable
    { 
        /// <summary>
        /// Typed as the service contract, but cast to IClientChannel to abort it, close it or read
        /// its state. It is null until Set_Appserver runs, so a service call before then raises a
        /// NullReferenceException inside the try, and the last handler turns it into a
        /// COMException.
        /// </summary>
        ServiceReference.IKNmViescWCF com;

        /// <summary>
        /// Placed after the exception type name when a timeout, and in some methods a connection
        /// failure, is reported, so the COM client sees this text instead of the underlying error
        /// text.
        /// </summary>
        private string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        //variables de provision
        /// <summary>
        /// The last login input and the connection arguments are kept so InicializaServer can
        /// rebuild the channel and log in again without the caller.
        /// </summary>
        object g_data_in;
        /// <summary>
        /// These receive the outputs of the silent login in InicializaServer; g_Txterror becomes
        /// the COMException text when that login returns 1.
        /// </summary>
        object g_data_out;
        string g_Txterror;
        /// <summary>
        /// Written by every Set_Appserver call and read only by InicializaServer.
        /// </summary>
        string g_host;
        string g_port;

       

        /// <summary>
        /// Nothing is set up here; service calls fail until Set_Appserver provides a channel.
        /// </summary>
        public KNmViesc(): base()
        {
        }

        /// <summary>
        /// Replays the last Set_Appserver and ProgramLogin inputs on a fresh channel. Only a return
        /// of 1 counts as a failed login. ProgramLogin returns 0 after its own connection failure
        /// or timeout, so no exception is raised here in that case, and the caller goes on to its
        /// retry.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(g_host, g_port);
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
                throw new COMException(g_Txterror);
        }

        /// <summary>
        /// Inicializar conexión al Servidor
        /// </summary>
        /// <param name="valueA"></param>
        /// <param name="valueB"></param>
        public void Set_Appserver(string valueA, string valueB)
        {
            // Stored before the channel is built, so the values are kept even if building it
            // throws.
            g_host = valueA;
            g_port = valueB;
            
            // Any existing channel is aborted, not closed, which ends its session at once. On the
            // first call com is null and this step is skipped.
            if (this.com != null)
                ((IClientChannel)this.com).Abort();
            // Discovery
            this.com = new ServiceWrapper<ServiceReference.IKNmViescWCF>(valueA, valueB).Channel;
        }

        private void OnChannelFaulted(object sender, EventArgs e)
        {
        }


        /// <summary>
        /// Faults become COM errors. A connection failure reconnects, logs in again and retries the
        /// call once. A timeout is not retried, as the server may already have applied the delta.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            object returnValue;
            try
            {
                returnValue = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                // A null result is returned as DBNull.Value, which COM interop marshals as a null
                // variant rather than an empty one.
                if (returnValue == null)
                    return DBNull.Value;
                else
                    return returnValue;
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException e)
            {
                // InicializaServer replaces com, so the retry runs on the new channel. The retry
                // sits inside the catch block, so a second failure escapes as the raw exception
                // rather than a COMException.
                InicializaServer();
                returnValue = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (returnValue == null)
                    return DBNull.Value;
                else
                    return returnValue;

            }
            catch (System.TimeoutException e)
            {
                // The type name and the inactivity text are joined with no separator, giving
                // System.TimeoutException directly followed by El tiempo.
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                // Any other error keeps its own text, prefixed with its full type name.
                throw new COMException(e.GetType().FullName + e.Message); }
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            // A null command text is sent as an empty string.
            if (CommandText == null) CommandText = "";
            // DBNull becomes an empty string, which the next step wraps, so the service receives a
            // one-element array holding "" instead of a null.
            if (Params == DBNull.Value) Params = "";

            // The contract takes object[]. An array passes through unchanged, and any other single
            // value, such as the integer 5, becomes the one-element array {5}.
            object[] arrParams;
            if (Params is object[] && Params != DBNull.Value)
                arrParams = (object[])Params;
            else
            {
                arrParams = new Object[1];
                arrParams[0] = Params;
            }
            object returnValue;
            try
            {
                // arrParams is passed by ref, but only the local variable can change. The caller's
                // Params is set to an empty string afterwards instead of receiving what the
                // service returned.
                returnValue = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref arrParams, ref OwnerData);
                Params = "";
                return returnValue;
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException e)
            {
                // Reconnects, logs in again and retries once with the same arguments.
                InicializaServer();
                returnValue = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref arrParams, ref OwnerData);
                Params = "";
                return returnValue;

            }
            catch (System.TimeoutException e)
            {
                // Unlike AS_ApplyUpdates and AS_DataRequest, this method also answers a timeout by
                // reconnecting and retrying once.
                InicializaServer();
                returnValue = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref arrParams, ref OwnerData);
                Params = "";
                return returnValue;
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message); }
        }

        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] arrData;
            // Any value that is not DBNull is cast straight to object[], so a scalar is not
            // wrapped as it is in AS_GetRecords. The cast sits before the try, so its
            // InvalidCastException is not turned into a COMException.
            if (!(Data is DBNull))
                arrData = (object[])Data;
            else
            {
                // DBNull becomes a one-element array holding an empty string.
                arrData = new Object[1];
                arrData[0] = "";
            }

            try
            {
                return com.AS_DataRequest(ProviderName, arrData);
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException e)
            {
                // Connection failures reconnect and retry once; timeouts are reported with the
                // inactivity text.
                InicializaServer();
                return com.AS_DataRequest(ProviderName, arrData);
            }
            catch (System.TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message); }
        }

        public object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException e)
            {
                // Same reconnect-and-retry-once path as AS_DataRequest.
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (System.TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message); }
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException e)
            {
                // Same reconnect-and-retry-once path; OwnerData is passed by ref again on the
                // retry.
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (System.TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message); }
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException e)
            {
                // Same reconnect-and-retry-once path; timeouts are not retried.
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (System.TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException e)
            {
                // AS_Execute does not reconnect: a connection failure is reported with the
                // exception's own text, without the type name or the inactivity message.
                throw new COMException(e.Message);
            }
            catch (System.TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message); }
        }

        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                // Stored before the call, so InicializaServer later replays this input even if
                // this login fails.
                g_data_in = p_data_in;
                // A non-array input throws InvalidCastException, which the last handler turns into
                // a COMException carrying only its message.
                object[] In = (object[])p_data_in;
                object[] Out;
                int ret = com.ProgramLogin(In, out Out, out p_txtError);
                p_data_out = Out;
                return ret;
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException e)
            {
                // Connection failures and timeouts are not thrown. The method returns 0, sets
                // p_data_out to the integer 0 and puts the error text in p_txtError.
                p_data_out = 0;
                p_txtError = e.Message;
                return 0;
            }
            catch (System.TimeoutException e)
            {
                p_data_out = 0;
                p_txtError = e.Message;
                return 0;
            }
            catch (Exception e)
            {
                throw new COMException(e.Message);
            }
        }

   public int Generic(object pDataIN, out object pDataOUT)
   {
        
      object[] arrDataIn;
      // DBNull becomes a one-element array holding an empty string. Anything else must be an
      // object[], and because this cast sits outside the try, a failure there is not converted.
      if (pDataIN is DBNull) {
         arrDataIn = new object[1];
         arrDataIn[0] = "";
         } else {
            arrDataIn = (object[])pDataIN;
         }
       
      try
      {
          object[] OUT;
          int ret = com.Generic(arrDataIn, out OUT);
          pDataOUT = OUT;
          return ret;
      }
      catch (System.ServiceModel.FaultException e)
      {
          throw new COMException(e.Message);
      }
      catch (System.ServiceModel.CommunicationException e)
      {
          // Generic never reconnects: connection failures and timeouts both give the type name
          // followed by the inactivity text.
          throw new COMException(e.GetType().FullName + Message);
      }
      catch (System.TimeoutException e)
      {
          throw new COMException(e.GetType().FullName + Message);
      }
      catch (Exception e)
      {
          throw new COMException(e.GetType().FullName + e.Message); }
     
   }


        ///
        /// <summary>
        /// Buscar la fecha del servidor SQL
        /// </summary>
        /// <returns></returns>
   public DateTime BuscarFechaServidor()
   {
       try
       {
           return com.BuscarFechaServidor();
       }
       catch (System.ServiceModel.FaultException e)
       {
           throw new COMException(e.Message);
       }
       catch (System.ServiceModel.CommunicationException e)
       {
           // From this method on, the type name and the text are separated by two spaces.
           throw new COMException(e.GetType().FullName + "  " + Message);
       }
       catch (System.TimeoutException e)
       {
           throw new COMException(e.GetType().FullName + "  " + Message);
       }
       catch (Exception e)
       {
           throw new COMException(e.GetType().FullName + "  " + e.Message); }
   }

   public void ActualizarSalidas(string pStCodProg)
   {
       try
       {
           // Errors map as in BuscarFechaServidor, and no reconnect is attempted.
           com.ActualizarSalidas(pStCodProg);
       }
       catch (System.ServiceModel.FaultException e)
       {
           throw new COMException(e.Message);
       }
       catch (System.ServiceModel.CommunicationException e)
       {
           throw new COMException(e.GetType().FullName + "  " + Message);
       }
       catch (System.TimeoutException e)
       {
           throw new COMException(e.GetType().FullName + "  " + Message);
       }
       catch (Exception e)
       {
           throw new COMException(e.GetType().FullName + "  " + e.Message); }
   }

   public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
   {
       try
       {
           // This cast is inside the try, so a non-array input is reported as a COMException whose
           // text starts with System.InvalidCastException. pDataOUT is set only on success,
           // because every handler throws.
           object[] arrPrograma = (object[])pArrPrograma;
           object[] DataOUT;
           com.BuscarPathProgramaArreglo(arrPrograma, pStParams, pStTipUsua, pStCodUsua, out DataOUT);
           pDataOUT = DataOUT;
       }
       catch (System.ServiceModel.FaultException e)
       {
           throw new COMException(e.Message);
       }
       catch (System.ServiceModel.CommunicationException e)
       {
           throw new COMException(e.GetType().FullName + "  " + Message);
       }
       catch (System.TimeoutException e)
       {
           throw new COMException(e.GetType().FullName + "  " + Message);
       }
       catch (Exception e)
       {
           throw new COMException(e.GetType().FullName + "  " + e.Message); }
   }

   public int GenerarRMT(object pDataIN)
   {
       try
       {
           // No DBNull wrapping here: DBNull or a scalar fails the cast and is reported through
           // the last handler.
           object[] arrDataIn = (object[])pDataIN;

           return com.GenerarRMT(arrDataIn);
       }
       catch (System.ServiceModel.FaultException e)
       {
           throw new COMException(e.Message);
       }
       catch (System.ServiceModel.CommunicationException e)
       {
           throw new COMException(e.GetType().FullName + "  " + Message);
       }
       catch (System.TimeoutException e)
       {
           throw new COMException(e.GetType().FullName + "  " + Message);
       }
       catch (Exception e)
       {
           throw new COMException(e.GetType().FullName + "  " + e.Message); }
   }

   public void AsignaEmpresa(object pDataIN)
   {
       try
       {
           object[] arrDataIn = (object[])pDataIN;

           // Same error mapping as GenerarRMT; nothing is returned.
           com.AsignaEmpresa(arrDataIn);
       }
       catch (System.ServiceModel.FaultException e)
       {
           throw new COMException(e.Message);
       }
       catch (System.ServiceModel.CommunicationException e)
       {
           throw new COMException(e.GetType().FullName + "  " + Message);
       }
       catch (System.TimeoutException e)
       {
           throw new COMException(e.GetType().FullName + "  " + Message);
       }
       catch (Exception e)
       {
           throw new COMException(e.GetType().FullName + "  " + e.Message); }
   }

   /// <summary>
   /// Like AS_ApplyUpdates, this reconnects and retries once on a connection failure, but not on a
   /// timeout. The retry re-casts the input and is not itself protected.
   /// </summary>
   public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
   {
       try
       {
           object[] arrDataIn = (object[])pDataIN;
           object[] arrDataOut;
           int ret = com.EjecutarSQL(arrDataIn, out arrDataOut, out pStError);
           pDataOUT = arrDataOut;
           return ret;
       }
       catch (System.ServiceModel.FaultException e)
       {
           throw new COMException(e.Message);
       }
       catch (System.ServiceModel.CommunicationException e)
       {
           // A connection failure reconnects through InicializaServer before the single retry.
           InicializaServer();
           // pDataIN is cast again because the arrDataIn declared in the try block is out of scope
           // in this handler.
           object[] arrDataIn = (object[])pDataIN;
           object[] arrDataOut;
           int ret = com.EjecutarSQL(arrDataIn, out arrDataOut, out pStError);
           pDataOUT = arrDataOut;
           return ret;

       }
       catch (System.TimeoutException e)
       {
           throw new COMException(e.GetType().FullName + "  " + Message);
       }
       catch (Exception e)
       {
           throw new COMException(e.GetType().FullName + "  " + e.Message); }
   }



        public void Dispose()
        {
            // Nothing is done if Set_Appserver was never called.
            if (this.com != null)
            {
                // A faulted channel is aborted, because Close on it would throw. Otherwise Close
                // ends the session normally.
                if (((IClientChannel)this.com).State == CommunicationState.Faulted)
                {
                    ((IClientChannel)this.com).Abort();
                }
                else {
                    ((IClientChannel)this.com).Close();
                }
            }
        }


    }


}
