/*
 * Defines the COM-visible interface, identified by a fixed GUID, that KNmContp implements.
 * Set_Appserver selects the service endpoint and must run before the other members, which forward
 * login, generic data, server date, SQL and related requests.
 */
namespace KNmContpBD
{
    using System;
    using System.Runtime.InteropServices;
    
    [ComVisible(true), Guid("F9EFE9DC-6769-4090-9C60-F3E911143127")]
    public interface IKNmContp
    {
        void Set_Appserver(string baseAddress, string serviceName);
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
