using System;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.ServiceModel;
using KNmRecirBD;
using KNmRecirServer;
using Xunit;

namespace KNmRecirBD.Tests
{
    /// <summary>
    /// Each test hosts the stand-in service on its own loopback port and drives KNmRecir as the
    /// older applications do.
    /// </summary>
    public class KNmRecirTests : IDisposable
    {
        private readonly int puerto;
        private ServiceHost host;

        public KNmRecirTests()
        {
            TcpListener libre = new TcpListener(IPAddress.Loopback, 0);
            libre.Start();
            puerto = ((IPEndPoint)libre.LocalEndpoint).Port;
            libre.Stop();
            host = KNmRecirServicio.AbrirHost(puerto);
        }

        public void Dispose()
        {
            host.Abort();
        }

        /// <summary>
        /// Drops every open session: the host goes away and a new one listens on the same port.
        /// </summary>
        private void Reinicia()
        {
            host.Abort();
            host = KNmRecirServicio.AbrirHost(puerto);
        }

        private KNmRecir Conecta()
        {
            KNmRecir recir = new KNmRecir();
            recir.Set_Appserver("localhost", puerto.ToString());
            return recir;
        }

        private KNmRecir ConectaYEntra()
        {
            KNmRecir recir = Conecta();
            object datos;
            string error;
            Assert.Equal(0, recir.ProgramLogin(new object[] { "ana", "clave" }, out datos, out error));
            return recir;
        }

        [Fact]
        public void ProgramLogin_DevuelveUsuarioOError()
        {
            using (KNmRecir recir = Conecta())
            {
                object datos;
                string error;
                Assert.Equal(0, recir.ProgramLogin(new object[] { "ana", "clave" }, out datos, out error));
                Assert.Equal(new object[] { "ana" }, (object[])datos);

                Assert.Equal(1, recir.ProgramLogin(new object[] { "", "clave" }, out datos, out error));
                Assert.False(string.IsNullOrEmpty(error));
            }
        }
    }
}
