/*
 * Declares the COM contract, fixed by its interface GUID, that KNmRacom exposes for login, generic
 * requests, server date, program paths, company selection and SQL. Set_Appserver supplies the
 * service host and port before the other calls work.
 */
using System;
using System.Runtime.InteropServices;

namespace KNmRacomBD
{
    [Guid("670242A2-0066-4AD7-8852-742FA6F623F7")]
    [ComVisible(true)]
    public interface IKNmRacom
    {

        void Set_Appserver(string host, string port);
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
