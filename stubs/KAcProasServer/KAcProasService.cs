// Stand-in for the Kactus application server, the WCF service behind IKAcProasWCF, which can't be had here.
// It answers each call from that call's own input and keeps the providers' data packets in memory.
using System;
using System.Collections.Generic;
using System.ServiceModel;
using KAcProasBD.ServiceReference;

namespace KAcProasServer
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class KAcProasService : IKAcProasWCF
    {
        private static readonly Dictionary<string, object> Providers = new Dictionary<string, object>();
        private string user;

        public static ServiceHost Open(int port)
        {
            ServiceHost host = new ServiceHost(typeof(KAcProasService));
            host.AddServiceEndpoint(typeof(IKAcProasWCF), new NetTcpBinding(SecurityMode.Transport),
                "net.tcp://localhost:" + port + "/IKAcProasWCF");
            host.Open();
            return host;
        }

        public static void Main(string[] args)
        {
            ServiceHost host = Open(int.Parse(args[0]));
            Console.WriteLine("KAcProasServer listening at " + host.Description.Endpoints[0].Address + "; Enter stops it");
            Console.ReadLine();
            host.Close();
        }

        private void Call(string operation, object first, bool loginNeeded = true)
        {
            object[] items = first as object[];
            Console.WriteLine(operation + " " + (items != null ? string.Join(",", items) : first));
            if (loginNeeded && user == null)
                throw new FaultException("Sesión no iniciada");
        }

        private static object Provider(string ProviderName)
        {
            lock (Providers)
            {
                if (!Providers.ContainsKey(ProviderName))
                    throw new FaultException("Proveedor no encontrado: " + ProviderName);
                return Providers[ProviderName];
            }
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Call("ProgramLogin", pDataIN, false);
            pDataOUT = null;
            pStError = "";
            if (string.IsNullOrEmpty(Convert.ToString(pDataIN[0])))
            {
                pStError = "Usuario requerido";
                return 1;
            }
            user = Convert.ToString(pDataIN[0]);
            pDataOUT = pDataIN;
            return 0;
        }

        public DateTime BuscarFechaServidor()
        {
            Call("BuscarFechaServidor", null, false);
            return DateTime.Now;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Call("AS_ApplyUpdates", ProviderName);
            lock (Providers)
                Providers[ProviderName] = Delta;
            ErrorCount = 0;
            return null;
        }

        public object AS_GetProviderNames()
        {
            Call("AS_GetProviderNames", null);
            lock (Providers)
                return string.Join(",", Providers.Keys);
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            Call("AS_GetRecords", ProviderName);
            RecsOut = 1;
            return Provider(ProviderName);
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            Call("AS_GetParams", ProviderName);
            return Provider(ProviderName);
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            Call("AS_RowRequest", ProviderName);
            Provider(ProviderName);
            return Row;
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Call("AS_DataRequest", ProviderName);
            Provider(ProviderName);
            return string.Join(",", Data);
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Call("AS_Execute", ProviderName);
            Provider(ProviderName);
            Params = CommandText;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Call("Generic", pDataIN);
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Call("ActualizarSalidas", pStCodProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Call("BuscarPathProgramaArreglo", pArrPrograma);
            pDataOUT = pArrPrograma;
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Call("GenerarRMT", pDataIN);
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Call("AsignaEmpresa", pDataIN);
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Call("EjecutarSQL", pDataIN);
            pDataOUT = pDataIN;
            pStError = "";
            return 0;
        }

        public int Procesar(object[] pDataIn, out object[] pDataOut, out string pStError)
        {
            Call("Procesar", pDataIn);
            pDataOut = pDataIn;
            pStError = "";
            return 0;
        }

        public int Progreso(object[] pDataIn, out object[] pDataOut, out string pStError)
        {
            Call("Progreso", pDataIn);
            pDataOut = pDataIn;
            pStError = "";
            return 0;
        }
    }
}
