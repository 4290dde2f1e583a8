/*
 * Declares the COM-visible contract that KRlEntid implements, under a fixed GUID. COM clients bind
 * to these members through that GUID and, when early-bound, by their order, so changing a
 * signature or reordering members breaks existing callers.
 */
using System;
using System.Runtime.InteropServices;

namespace KRlEntidBD
{
    [Guid("8B23ADA1-1D47-4AA8-B418-BA15369BC3F4")]
    [ComVisible(true)]
    public interface IKRlEntid
    {
        void Set_Appserver(String valueA, String valueB);
        int ProgramLogin(Object p_data_in, out object p_data_out, out String p_txtError);
        int Generic(object pDataIN, out object pDataOUT);
        DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(object pArrPrograma, String pStParams, String pStTipUsua, String pStCodUsua, out object pDataOUT);
        int GenerarRMT(object pDataIN);
        void AsignaEmpresa(object pDataIN);

        int EjecutarSQL(object pDataIN, out object pDataOUT, out String pStError);


    }
}
