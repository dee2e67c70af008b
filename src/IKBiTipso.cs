/*
 * Declares the COM-visible set of calls that KBiTipso implements: setting the server and service,
 * logging in, and passing argument arrays, SQL, company and program data through to the remote
 * service, with results in out parameters.
 */
using System;
using System.Runtime.InteropServices;

namespace KBiTipsoBD
{
    [ComVisible(true), GuidAttribute("4E9B5830-A8BF-4C80-96BB-0D6FB0C5CAD8")]
    public interface IKBiTipso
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
