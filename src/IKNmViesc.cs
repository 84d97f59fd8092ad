/*
 * Declares the COM-visible contract for connecting to a server, logging in and running the
 * program-level calls. Most inputs and outputs are plain object values, which the implementing
 * class casts to object[] before forwarding them.
 */
using System;
using System.Runtime.InteropServices;

namespace KNmViescBD
{
    [ComVisible(true), Guid("422EFFBE-0CBA-43E8-9441-A8E60AA8727D")]
    public interface IKNmViesc
    {
        void Set_Appserver(string valueA, string valueB);

        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
        int Generic(object pDataIN, out object pDataOUT);
        DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);
        int GenerarRMT(object pDataIN);
        void AsignaEmpresa(object pDataIN);
        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);

    }
}
