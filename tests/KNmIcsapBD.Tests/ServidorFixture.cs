namespace KNmIcsapBD.Tests
{
    using System;
    using System.Diagnostics;
    using System.IO;
    using System.Net;
    using System.Net.Sockets;
    using Xunit;

    /// <summary>
    /// Runs the built stand-in application server under mono on a free loopback port, and can
    /// restart it on the same port.
    /// </summary>
    public class ServidorFixture : IDisposable
    {
        public string Puerto { get; private set; }
        readonly string g_exe;
        Process g_proceso;

        public ServidorFixture()
        {
            DirectoryInfo salida = new DirectoryInfo(AppContext.BaseDirectory);
            DirectoryInfo raiz = salida;
            while (!File.Exists(Path.Combine(raiz.FullName, "KNmIcsapBD.slnx")))
                raiz = raiz.Parent;
            // The stand-in is built with the same configuration as the tests.
            g_exe = Path.Combine(raiz.FullName, "stubs", "AppServer", "bin", salida.Parent.Name, "net48", "AppServer.exe");
            Puerto = PuertoLibre();
            Inicia();
        }

        public static string PuertoLibre()
        {
            TcpListener libre = new TcpListener(IPAddress.Loopback, 0);
            libre.Start();
            string puerto = ((IPEndPoint)libre.LocalEndpoint).Port.ToString();
            libre.Stop();
            return puerto;
        }

        void Inicia()
        {
            g_proceso = Process.Start(new ProcessStartInfo("mono", g_exe + " " + Puerto) { RedirectStandardOutput = true });
            g_proceso.StandardOutput.ReadLine();
        }

        public void Reinicia()
        {
            Dispose();
            Inicia();
        }

        public void Dispose()
        {
            g_proceso.Kill();
            g_proceso.WaitForExit();
        }

        /// <summary>
        /// A KNmIcsap pointed at the stand-in and logged in as the given user.
        /// </summary>
        public KNmIcsap Conecta(string usuario, out object datos)
        {
            KNmIcsap server = new KNmIcsap();
            server.Set_Appserver("127.0.0.1", Puerto);
            string error;
            Assert.Equal(0, server.ProgramLogin(new object[] { usuario }, out datos, out error));
            return server;
        }

        public KNmIcsap Conecta()
        {
            object datos;
            return Conecta("ana", out datos);
        }
    }

    [CollectionDefinition("Servidor")]
    public class ServidorCollection : ICollectionFixture<ServidorFixture>
    {
    }
}
