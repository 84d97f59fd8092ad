// Stand-in for the application server that KNmViesc calls (contract ServiceReference.IKNmViescWCF),
// which with its database and business logic can't be had here. One SQLite database in memory,
// shared by all sessions, holds the data; the sign-in is plain and has no user table.
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.Threading;
using KactusDiscovery;
using KNmViescBD.ServiceReference;
using Mono.Data.Sqlite;

namespace KNmViescServer
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession)]
    public class KNmViescService : IKNmViescWCF
    {
        static SqliteConnection db = Open();
        string user;
        string company;

        static SqliteConnection Open()
        {
            SqliteConnection connection = new SqliteConnection("Data Source=:memory:");
            connection.Open();
            new SqliteCommand("CREATE TABLE SALIDAS (PROGRAMA TEXT, USUARIO TEXT, FECHA TEXT)", connection).ExecuteNonQuery();
            return connection;
        }

        static void Main(string[] args)
        {
            string port = args.Length > 0 ? args[0] : "8523";
            Host(int.Parse(port));
            Console.WriteLine("Listening on net.tcp://localhost:" + port + "/IKNmViescWCF");
            Thread.Sleep(Timeout.Infinite);
        }

        /// <summary>
        /// Opens a host for this service at net.tcp://localhost:port/IKNmViescWCF.
        /// </summary>
        public static ServiceHost Host(int port)
        {
            ServiceHost host = new ServiceHost(typeof(KNmViescService));
            ServiceEndpoint endpoint = host.AddServiceEndpoint(typeof(IKNmViescWCF), new NetTcpBinding(SecurityMode.None),
                "net.tcp://localhost:" + port + "/IKNmViescWCF");
            KnownTypesSerializerBehavior.Apply(endpoint);
            host.Description.Behaviors.Find<ServiceDebugBehavior>().IncludeExceptionDetailInFaults = true;
            host.Open();
            return host;
        }

        /// <summary>
        /// Runs a statement with values as @p1, @p2, ... and answers at most count rows (all when
        /// count is negative), each an object[].
        /// </summary>
        static List<object> Run(string sql, object[] values, int count)
        {
            lock (db)
                using (SqliteCommand command = new SqliteCommand(sql, db))
                {
                    for (int i = 0; values != null && i < values.Length; i++)
                        command.Parameters.AddWithValue("@p" + (i + 1), values[i]);
                    List<object> rows = new List<object>();
                    using (SqliteDataReader reader = command.ExecuteReader())
                        while ((count < 0 || rows.Count < count) && reader.Read())
                        {
                            object[] row = new object[reader.FieldCount];
                            reader.GetValues(row);
                            rows.Add(row.Select(v => v is DBNull ? null : v).ToArray());
                        }
                    return rows;
                }
        }

        static string Table(string name)
        {
            return "\"" + name.Replace("\"", "\"\"") + "\"";
        }

        static string Show(object value)
        {
            object[] items = value as object[];
            return items == null ? Convert.ToString(value) : "{" + string.Join(", ", items.Select(Show)) + "}";
        }

        /// <summary>
        /// Prints the call, and refuses it when the session has not logged in.
        /// </summary>
        void Call(string operation, params object[] args)
        {
            Console.WriteLine("[" + user + "/" + company + "] " + operation + Show(args));
            if (user == null)
                throw new FaultException("The session has not logged in (ProgramLogin first)");
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Console.WriteLine("ProgramLogin{" + pDataIN?.FirstOrDefault() + ", ...}");
            pDataOUT = null;
            pStError = "";
            if (pDataIN == null || pDataIN.Length < 1 || string.IsNullOrEmpty(pDataIN[0] as string))
                pStError = "The user is missing";
            else if (pDataIN.Length < 2 || string.IsNullOrEmpty(pDataIN[1] as string))
                pStError = "The password is missing";
            else
            {
                user = (string)pDataIN[0];
                pDataOUT = new object[] { user, DateTime.Now };
                return 0;
            }
            return 1;
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Call("EjecutarSQL", pDataIN);
            pDataOUT = null;
            pStError = "";
            try
            {
                pDataOUT = Run((string)pDataIN[0], pDataIN.Skip(1).ToArray(), -1).ToArray();
                return 0;
            }
            catch (SqliteException e)
            {
                pStError = e.Message;
                return 1;
            }
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            Call("AS_GetRecords", ProviderName, Count, Options, CommandText, Params);
            bool none = Params.Length == 1 && "".Equals(Params[0]);
            List<object> rows = Run(CommandText == "" ? "SELECT * FROM " + Table(ProviderName) : CommandText, none ? null : Params, Count);
            RecsOut = rows.Count;
            return rows.ToArray();
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Call("AS_Execute", ProviderName, CommandText, Params);
            Run(CommandText, Params as object[] ?? new object[] { Params }, 0);
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Call("AS_ApplyUpdates", ProviderName, Delta, MaxErrors);
            List<object> errors = new List<object>();
            foreach (object[] row in (object[])Delta)
                try
                {
                    Run("INSERT INTO " + Table(ProviderName) + " VALUES (" + string.Join(", ", row.Select((v, i) => "@p" + (i + 1))) + ")", row, 0);
                }
                catch (SqliteException e)
                {
                    errors.Add(e.Message);
                }
            ErrorCount = errors.Count;
            return errors.Count == 0 ? null : errors.ToArray();
        }

        public object AS_GetProviderNames()
        {
            Call("AS_GetProviderNames");
            return string.Join(",", Run("SELECT name FROM sqlite_master WHERE type = 'table'", null, -1).Select(r => ((object[])r)[0]));
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            Call("AS_GetParams", ProviderName);
            return Run("SELECT name FROM pragma_table_info(@p1)", new object[] { ProviderName }, -1).Select(r => ((object[])r)[0]).ToArray();
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            Call("AS_RowRequest", ProviderName, Row, RequestType);
            return Run("SELECT * FROM " + Table(ProviderName) + " WHERE rowid = @p1", new object[] { Row }, 1).FirstOrDefault();
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Call("AS_DataRequest", ProviderName, Data);
            return Data;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Call("Generic", pDataIN);
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            Call("BuscarFechaServidor");
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Call("ActualizarSalidas", pStCodProg);
            Run("INSERT INTO SALIDAS VALUES (@p1, @p2, @p3)", new object[] { pStCodProg, user, DateTime.Now }, 0);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Call("BuscarPathProgramaArreglo", pArrPrograma, pStParams, pStTipUsua, pStCodUsua);
            pDataOUT = pArrPrograma.Select(code => (object)(code + ".exe")).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Call("GenerarRMT", pDataIN);
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Call("AsignaEmpresa", pDataIN);
            company = Convert.ToString(pDataIN[0]);
        }
    }
}
