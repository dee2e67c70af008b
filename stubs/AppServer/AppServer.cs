// A stand-in for the application server, a host program that can't be had here. It serves the
// project's own contract IKBiTipsoWCF on net.tcp://localhost:PORT/KBiTipso, prints each call with
// what it received, and makes each answer from what the call received.
using System;
using System.Collections.Generic;
using System.ServiceModel;
using KBiTipsoBD.ServiceReference;
using KactusDiscovery;

namespace AppServer
{
    // Mono's WCF sends a FaultException's text only with IncludeExceptionDetailInFaults.
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class Server : IKBiTipsoWCF
    {
        bool loggedIn;
        readonly List<string> providers = new List<string>();

        /// <summary>Opens the service on localhost:port and returns its host.</summary>
        public static ServiceHost Start(int port)
        {
            var host = new ServiceHost(typeof(Server));
            KnownTypesSerializerBehavior.Apply(host.AddServiceEndpoint(typeof(IKBiTipsoWCF), new NetTcpBinding(SecurityMode.None),
                                                                       "net.tcp://localhost:" + port + "/KBiTipso"));
            host.Open();
            return host;
        }

        static void Main(string[] args)
        {
            ServiceHost host = Start(int.Parse(args[0]));
            Console.WriteLine("Listening on " + host.Description.Endpoints[0].Address + "; press Enter to stop.");
            Console.ReadLine();
            host.Close();
        }

        static string Show(object value)
        {
            object[] items = value as object[];
            if (items != null)
                return "{ " + string.Join(", ", Array.ConvertAll(items, Show)) + " }";
            if (value is string)
                return "\"" + value + "\"";
            return value == null ? "null" : value.ToString();
        }

        /// <summary>Prints the call, and refuses it on a session that has not logged in.</summary>
        void Received(string operation, params object[] values)
        {
            Console.WriteLine(operation + " " + string.Join(" ", Array.ConvertAll(values, Show)));
            if (!loggedIn && operation != "ProgramLogin")
                throw new FaultException(operation + ": this session has not logged in");
        }

        void Provider(string ProviderName)
        {
            if (!providers.Contains(ProviderName))
                providers.Add(ProviderName);
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Received("ProgramLogin", (object)pDataIN);
            pDataOUT = pDataIN;
            if (pDataIN == null || pDataIN.Length == 0 || string.IsNullOrEmpty(pDataIN[0] as string))
            {
                pStError = "ProgramLogin: no user was given";
                return 1;
            }
            loggedIn = true;
            pStError = "";
            return 0;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Received("AS_ApplyUpdates", ProviderName, Delta, MaxErrors, OwnerData);
            Provider(ProviderName);
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            Received("AS_GetRecords", ProviderName, Count, Options, CommandText, Params, OwnerData);
            Provider(ProviderName);
            RecsOut = Params == null ? 0 : Params.Length;
            return Params;
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Received("AS_DataRequest", ProviderName, Data);
            Provider(ProviderName);
            return Data;
        }

        public object AS_GetProviderNames()
        {
            Received("AS_GetProviderNames");
            return string.Join(",", providers);
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            Received("AS_GetParams", ProviderName, OwnerData);
            Provider(ProviderName);
            return ProviderName;
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            Received("AS_RowRequest", ProviderName, Row, RequestType, OwnerData);
            Provider(ProviderName);
            return Row;
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Received("AS_Execute", ProviderName, CommandText, Params, OwnerData);
            Provider(ProviderName);
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Received("Generic", (object)pDataIN);
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            Received("BuscarFechaServidor");
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Received("ActualizarSalidas", pStCodProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Received("BuscarPathProgramaArreglo", pArrPrograma, pStParams, pStTipUsua, pStCodUsua);
            pDataOUT = pArrPrograma;
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Received("GenerarRMT", (object)pDataIN);
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Received("AsignaEmpresa", (object)pDataIN);
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Received("EjecutarSQL", (object)pDataIN);
            pDataOUT = pDataIN;
            pStError = "";
            return pDataIN.Length;
        }
    }
}
