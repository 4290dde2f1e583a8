// Stand-in for the application server that KRlEntidBD connects to, which can't be had here and
// is not rebuilt: it hosts IKRlEntidWCF over net.tcp without security, one instance per session,
// checks logins against the USER=PASSWORD pairs it is started with and answers every other call
// from what the call sends. No database stands behind it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using KRlEntidBD.ServiceReference;

namespace AppServer
{
    // Mono passes a thrown FaultException's message to the client only with exception details on.
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class KRlEntidService : IKRlEntidWCF
    {
        internal static Dictionary<string, string> Users = new Dictionary<string, string>();

        string user;
        string company;
        readonly List<string> providers = new List<string>();

        static string Show(object value)
        {
            object[] values = value as object[];
            if (values != null)
                return "{" + string.Join(", ", values.Select(Show)) + "}";
            return value == null ? "null" : value is string ? "\"" + value + "\"" : Convert.ToString(value);
        }

        void Log(string operation, params object[] args)
        {
            Console.WriteLine("[{0}/{1}] {2}({3})", user, company, operation, string.Join(", ", args.Select(Show)));
        }

        // Writes the call's line to the console and refuses it until the session has logged in.
        void Call(string operation, params object[] args)
        {
            Log(operation, args);
            if (user == null)
                throw new FaultException("Debe iniciar sesion antes de llamar a " + operation);
        }

        void Use(string providerName)
        {
            if (!providers.Contains(providerName))
                providers.Add(providerName);
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Log("ProgramLogin", pDataIN[0]);
            string password;
            if (Users.TryGetValue(Convert.ToString(pDataIN[0]), out password) && password == Convert.ToString(pDataIN[1]))
            {
                user = Convert.ToString(pDataIN[0]);
                pDataOUT = new object[] { user };
                pStError = "";
                return 0;
            }
            pDataOUT = new object[0];
            pStError = "Usuario o clave incorrectos";
            return 1;
        }

        public DateTime BuscarFechaServidor()
        {
            Log("BuscarFechaServidor");
            return DateTime.Now;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Call("AsignaEmpresa", (object)pDataIN);
            company = Convert.ToString(pDataIN[0]);
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Call("Generic", (object)pDataIN);
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Call("EjecutarSQL", (object)pDataIN);
            pDataOUT = new object[] { company }.Concat(pDataIN).ToArray();
            pStError = "";
            return 0;
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Call("GenerarRMT", (object)pDataIN);
            return pDataIN.Length;
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Call("BuscarPathProgramaArreglo", pArrPrograma, pStParams, pStTipUsua, pStCodUsua);
            pDataOUT = pArrPrograma.Select(p => (object)string.Format("{0}/{1}/{2}?{3}", pStTipUsua, pStCodUsua, p, pStParams)).ToArray();
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Call("ActualizarSalidas", pStCodProg);
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            Call("AS_GetRecords", ProviderName, Count, Options, CommandText, Params, OwnerData);
            Use(ProviderName);
            RecsOut = Count;
            return ProviderName + ": " + Show(CommandText) + " " + Show(Params);
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Call("AS_ApplyUpdates", ProviderName, Delta, MaxErrors, OwnerData);
            Use(ProviderName);
            ErrorCount = 0;
            return null;
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Call("AS_DataRequest", ProviderName, Data);
            Use(ProviderName);
            return Data[0];
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            Call("AS_GetParams", ProviderName, OwnerData);
            Use(ProviderName);
            return ProviderName;
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            Call("AS_RowRequest", ProviderName, Row, RequestType, OwnerData);
            Use(ProviderName);
            return Row;
        }

        public object AS_GetProviderNames()
        {
            Call("AS_GetProviderNames");
            return string.Join(",", providers);
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Call("AS_Execute", ProviderName, CommandText, Params, OwnerData);
            Use(ProviderName);
        }
    }

    public static class Program
    {
        /// <summary>
        /// Opens the service at net.tcp://localhost:{port}/IKRlEntidWCF for the given USER=PASSWORD
        /// pairs; the caller closes or aborts the host it gets back.
        /// </summary>
        public static ServiceHost Open(int port, params string[] userPasswords)
        {
            foreach (string pair in userPasswords)
            {
                int split = pair.IndexOf('=');
                KRlEntidService.Users[pair.Substring(0, split)] = pair.Substring(split + 1);
            }
            ServiceHost host = new ServiceHost(typeof(KRlEntidService));
            host.AddServiceEndpoint(typeof(IKRlEntidWCF), new NetTcpBinding(SecurityMode.None), "net.tcp://localhost:" + port + "/IKRlEntidWCF");
            host.Open();
            return host;
        }

        static void Main(string[] args)
        {
            Open(int.Parse(args[0]), args.Skip(1).ToArray());
            Console.WriteLine("AppServer listening on net.tcp://localhost:{0}/IKRlEntidWCF", args[0]);
            System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);
        }
    }
}
