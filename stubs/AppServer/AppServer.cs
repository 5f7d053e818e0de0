// Stand-in for the application server that KNmRacom forwards to: the real one is a whole host program
// and is not rebuilt here. It hosts IKNmRacomWCF on net.tcp://localhost:PORT/IKNmRacomWCF, one
// instance per session, and answers each call from that call's input and the session's state; it
// runs no SQL and reaches no database.
using KNmRacomBD.ServiceReference;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.Threading;

namespace AppServer
{
    // Mono's WCF passes a FaultException's text to the client only with exception details on.
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class KNmRacomService : IKNmRacomWCF
    {
        string user;
        string company;
        readonly List<string> providers = new List<string>();

        void CheckLogin()
        {
            if (user == null)
            {
                throw new FaultException("There is no login in this session");
            }
        }

        void UseProvider(string ProviderName)
        {
            CheckLogin();
            if (!providers.Contains(ProviderName))
            {
                providers.Add(ProviderName);
            }
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            string name = pDataIN != null && pDataIN.Length > 0 ? Convert.ToString(pDataIN[0]) : null;
            if (string.IsNullOrEmpty(name))
            {
                pDataOUT = null;
                pStError = "Login refused: no user given";
                return 1;
            }
            user = name;
            pDataOUT = new object[] { user };
            pStError = "";
            return 0;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            UseProvider(ProviderName);
            RecsOut = Params.Length;
            return ProviderName + "|" + CommandText + "|" + string.Join(",", Params);
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            UseProvider(ProviderName);
            if (Delta is byte[])
            {
                ErrorCount = 0;
                return null;
            }
            ErrorCount = 1;
            return Delta;
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            UseProvider(ProviderName);
            return string.Join(",", Data);
        }

        public object AS_GetProviderNames()
        {
            CheckLogin();
            return string.Join(",", providers);
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            UseProvider(ProviderName);
            return OwnerData;
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            UseProvider(ProviderName);
            return Row;
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            UseProvider(ProviderName);
            OwnerData = CommandText;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            CheckLogin();
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            CheckLogin();
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            CheckLogin();
            if (string.IsNullOrEmpty(pStCodProg))
            {
                throw new FaultException("No program code given");
            }
            Console.WriteLine("{0} left program {1}", user, pStCodProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            CheckLogin();
            pDataOUT = pArrPrograma.Select(code => (object)Path.Combine(pStParams, code + ".exe")).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            CheckLogin();
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            CheckLogin();
            company = Convert.ToString(pDataIN[0]);
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            CheckLogin();
            if (string.IsNullOrEmpty(Convert.ToString(pDataIN[0])))
            {
                pDataOUT = null;
                pStError = "No SQL statement given";
                return 1;
            }
            pDataOUT = new object[] { company }.Concat(pDataIN).ToArray();
            pStError = "";
            return 0;
        }
    }

    public static class Program
    {
        /// <summary>
        /// Opens the service on net.tcp://localhost:port/IKNmRacomWCF; the caller closes the host.
        /// </summary>
        public static ServiceHost Start(int port)
        {
            var host = new ServiceHost(typeof(KNmRacomService));
            host.AddServiceEndpoint(typeof(IKNmRacomWCF), new NetTcpBinding(SecurityMode.None), "net.tcp://localhost:" + port + "/IKNmRacomWCF");
            host.Open();
            return host;
        }

        static void Main(string[] args)
        {
            Start(int.Parse(args[0]));
            Console.WriteLine("Application server stand-in listening on port {0}; Ctrl+C stops it", args[0]);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
