/*
 * Declares the COM-visible contract, under a fixed interface GUID, for calls forwarded to a remote
 * application server: login, generic requests, server date, program paths, SQL execution,
 * processing and progress. Payloads are typed object, and results come back through return values
 * and out parameters; KAcProas implements it.
 */
using System;
using System.Runtime.InteropServices;
using Midas;

namespace KAcProasBD
{
    [Guid("0D286CC6-BB4D-449E-9ACC-205B264509B2")]
    [ComVisible(true)]
    public interface IKAcProas
    {
        void Set_Appserver(string host, string port);
        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
        int Generic(object pDataIN, out object pDataOUT);
        DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua,
          string pStCodUsua, out object pDataOUT);
        int GenerarRMT(object pDataIN);
        void AsignaEmpresa(object pDataIN);
        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
        int Procesar(object pDataIn, out object pDataOut, out string pStError);
        int Progreso(object pDataIn, out object pDataOut, out string pStError);

      
    }
}
