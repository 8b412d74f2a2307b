// Stand-in for the application server that KNmIcsapBD talks to, a host program that cannot be had
// here. It hosts the library's own contract over net.tcp with Mono's WCF, keeps no database and
// answers each call with values built from what the call sends.
// Run: mono AppServer.exe PORT
namespace AppServer
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;
    using System.ServiceModel;
    using System.ServiceModel.Channels;
    using System.ServiceModel.Description;
    using System.ServiceModel.Dispatcher;
    using System.Threading;
    using System.Xml;
    using KNmIcsapBD.ServiceReference;

    /// <summary>
    /// One instance per session. Every call but ProgramLogin needs the session logged in, and a
    /// call whose required input is empty answers with a fault naming it.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class AppServerService : IAppServerService
    {
        /// <summary>
        /// Logins accepted by this process, so a client can see a replayed login.
        /// </summary>
        static int g_logins;
        string g_usuario;
        readonly List<string> g_proveedores = new List<string>();

        void Sesion()
        {
            if (g_usuario == null)
                throw new FaultException("Sesion sin ingreso: llame primero a ProgramLogin");
        }

        void Valida(string nombre, object valor)
        {
            Sesion();
            if (valor == null || valor as string == "" || (valor is object[] && ((object[])valor).Length == 0))
                throw new FaultException("Falta el dato " + nombre);
        }

        /// <summary>
        /// Checks the provider name and records it among the session's providers.
        /// </summary>
        void Proveedor(string ProviderName)
        {
            Valida("ProviderName", ProviderName);
            if (!g_proveedores.Contains(ProviderName))
                g_proveedores.Add(ProviderName);
        }

        /// <summary>
        /// The operation's name with its inputs, arrays written as {"a","b"} and null as null.
        /// </summary>
        static string Eco(string operacion, params object[] valores)
        {
            return operacion + "(" + string.Join("|", valores.Select(v => v == null ? "null" : v is object[]
                ? "{" + string.Join(",", ((object[])v).Select(i => "\"" + i + "\"")) + "}"
                : Convert.ToString(v))) + ")";
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            string usuario = pDataIN != null && pDataIN.Length > 0 ? Convert.ToString(pDataIN[0]) : "";
            if (usuario == "")
            {
                pDataOUT = new object[0];
                pStError = "Usuario vacio: ingrese el usuario";
                return 1;
            }
            g_usuario = usuario;
            pDataOUT = new object[] { usuario, Interlocked.Increment(ref g_logins) };
            pStError = "";
            return 0;
        }

        /// <summary>
        /// With no database every change applies: no error and a null answer.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Proveedor(ProviderName);
            Valida("Delta", Delta);
            ErrorCount = 0;
            OwnerData = Eco("AS_ApplyUpdates", ProviderName, Delta, MaxErrors);
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            Proveedor(ProviderName);
            RecsOut = Count;
            return Eco("AS_GetRecords", ProviderName, Count, Options, CommandText, Params, OwnerData);
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Proveedor(ProviderName);
            Valida("Data", Data);
            return Eco("AS_DataRequest", ProviderName, Data);
        }

        /// <summary>
        /// The providers this session has named so far.
        /// </summary>
        public object AS_GetProviderNames()
        {
            Sesion();
            return string.Join(",", g_proveedores);
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            Proveedor(ProviderName);
            return Eco("AS_GetParams", ProviderName, OwnerData);
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            Proveedor(ProviderName);
            return Eco("AS_RowRequest", ProviderName, Row, RequestType, OwnerData);
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Proveedor(ProviderName);
            Valida("CommandText", CommandText);
            Params = Eco("AS_Execute", ProviderName, CommandText, Params);
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Valida("pDataIN", pDataIN);
            pDataOUT = new object[] { "Generic" }.Concat(pDataIN).ToArray();
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            Sesion();
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Valida("pStCodProg", pStCodProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Valida("pArrPrograma", pArrPrograma);
            pDataOUT = pArrPrograma.Select(p => (object)(pStTipUsua + "/" + pStCodUsua + "/" + p + " " + pStParams)).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Valida("pDataIN", pDataIN);
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Valida("pDataIN", pDataIN);
        }

        /// <summary>
        /// Item 0 is the SQL text, the rest its values; nothing is run, the statement comes back.
        /// </summary>
        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Valida("pDataIN", pDataIN);
            Valida("SQL", pDataIN[0]);
            pDataOUT = new object[] { "EjecutarSQL" }.Concat(pDataIN).ToArray();
            pStError = "";
            return 0;
        }
    }

    /// <summary>
    /// Mono's fault replies carry no RelatesTo header, so the client never matches them: this sets
    /// it to the request's MessageId when it is missing.
    /// </summary>
    class Relaciona : IDispatchMessageInspector, IEndpointBehavior
    {
        public object AfterReceiveRequest(ref Message request, IClientChannel channel, InstanceContext instanceContext)
        {
            return request.Headers.MessageId;
        }

        public void BeforeSendReply(ref Message reply, object correlationState)
        {
            if (reply != null && reply.Headers.RelatesTo == null)
                reply.Headers.RelatesTo = (UniqueId)correlationState;
        }

        public void AddBindingParameters(ServiceEndpoint endpoint, BindingParameterCollection bindingParameters) { }
        public void ApplyClientBehavior(ServiceEndpoint endpoint, ClientRuntime clientRuntime) { }
        public void Validate(ServiceEndpoint endpoint) { }

        public void ApplyDispatchBehavior(ServiceEndpoint endpoint, EndpointDispatcher endpointDispatcher)
        {
            endpointDispatcher.DispatchRuntime.MessageInspectors.Add(this);
        }
    }

    /// <summary>
    /// Mono's net.tcp listener checks each new connection against the channels it has accepted,
    /// and loses the connection (its open then times out) when one of them is closing and its
    /// socket is already disposed.
    /// Put in place of that list, this one keeps nothing, so the check never runs.
    /// </summary>
    class SinCanales<T> : SynchronizedCollection<T>
    {
        protected override void InsertItem(int index, T item) { }
    }

    class Program
    {
        static void Main(string[] args)
        {
            ServiceHost host = new ServiceHost(typeof(AppServerService));
            ServiceEndpoint endpoint = host.AddServiceEndpoint(typeof(IAppServerService), new NetTcpBinding(SecurityMode.None), "net.tcp://127.0.0.1:" + args[0] + "/");
            endpoint.Behaviors.Add(new Relaciona());
            host.Open();
            BindingFlags privado = BindingFlags.NonPublic | BindingFlags.Instance;
            object listener = host.ChannelDispatchers[0].Listener;
            listener = listener.GetType().GetField("inner_listener", privado).GetValue(listener);
            listener.GetType().GetField("accepted_channels", privado).SetValue(listener, new SinCanales<IDuplexSessionChannel>());
            Console.WriteLine("AppServer escuchando en " + endpoint.Address);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
