/*
 * Runs xUnit tests that drive KNmRecir against KNmRecirServicio, hosted on a free loopback port
 * that each test instance picks. The constructor opens the host and Dispose aborts it. Reinicia
 * closes the host and reopens it on the same port, which drops every session, so tests can check
 * which calls fail and which succeed after a dropped connection. Server faults and dropped
 * channels are expected to reach the caller as COMException.
 */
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
        /// <summary>
        /// The port stays fixed for the instance, so Reinicia can reopen on it and channels already
        /// built by KNmRecir still reach the new host.
        /// </summary>
        private readonly int puerto;
        private ServiceHost host;

        public KNmRecirTests()
        {
            // Port 0 lets the OS choose a free loopback port; the listener is stopped so the
            // service host can bind that port.
            TcpListener libre = new TcpListener(IPAddress.Loopback, 0);
            libre.Start();
            puerto = ((IPEndPoint)libre.LocalEndpoint).Port;
            libre.Stop();
            host = KNmRecirServicio.AbrirHost(puerto);
        }

        public void Dispose()
        {
            // Abort does not wait for open sessions to end, unlike the Close used in Reinicia.
            host.Abort();
        }

        /// <summary>
        /// Drops every open session: the host goes away and a new one listens on the same port.
        /// Under Mono the next call on an old channel fails with a TimeoutException.
        /// </summary>
        private void Reinicia()
        {
            // The new host creates fresh per-session instances whose usuario is null, while the
            // static proveedores and Comandos keep their contents.
            host.Close();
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
            // Every service method except ProgramLogin calls ValidaSesion, so the tests that use
            // this helper need this login first.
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

                // An empty user makes the service return 1 with "Usuario requerido" in pStError.
                Assert.Equal(1, recir.ProgramLogin(new object[] { "", "clave" }, out datos, out error));
                Assert.False(string.IsNullOrEmpty(error));
            }
        }

        [Fact]
        public void ProveedoresDeDatos_AtraviesanIAppServer()
        {
            using (KNmRecir recir = ConectaYEntra())
            {
                Midas.IAppServer app = recir;
                // The Guid keeps the row unique, because the provider rows are static and shared
                // by every session and test.
                string fila = "fila-" + Guid.NewGuid();
                object owner = null, parametros = DBNull.Value;
                int errores, registros;
                Assert.Equal("Empleados,Empresas,Nomina", app.AS_GetProviderNames());
                // The service returns null here; the test expects KNmRecir to hand it back as
                // DBNull.Value.
                Assert.Equal(DBNull.Value, app.AS_ApplyUpdates("Empleados", fila, 0, out errores, ref owner));
                Assert.Equal(0, errores);

                // A Count of -1 takes every matching row; the test expects the added row among
                // them and RecsOut equal to the number of lines.
                string[] filas = ((string)app.AS_GetRecords("Empleados", -1, out registros, 0, null, ref parametros, ref owner)).Split('\n');
                Assert.Contains(fila, filas);
                Assert.Equal(filas.Length, registros);
                // Params went in as DBNull.Value and the test expects it back as an empty string.
                Assert.Equal("", parametros);
                parametros = new object[] { "p" };
                // Count 5 still gives one record, because only the added row contains its own Guid
                // text.
                Assert.Equal(fila, app.AS_GetRecords("Empleados", 5, out registros, 0, fila, ref parametros, ref owner));
                Assert.Equal(1, registros);
                Assert.Equal("", parametros);

                // The row count after the colon depends on other tests, so only the prefix is
                // checked.
                Assert.StartsWith("Empleados:", (string)app.AS_GetParams("Empleados", ref owner));
                // RowRequest answers "RequestType:Row", so 3 and the row give "3:" followed by the
                // row.
                Assert.Equal("3:" + fila, app.AS_RowRequest("Empleados", fila, 3, ref owner));
                // A DBNull.Value argument is expected to join to nothing, giving "Empleados:".
                Assert.Equal("Empleados:", app.AS_DataRequest("Empleados", DBNull.Value));
                Assert.Equal("Empleados:a,b", app.AS_DataRequest("Empleados", new object[] { "a", "b" }));
                app.AS_Execute("Empleados", "UPDATE " + fila, ref parametros, ref owner);
                // Comandos is shared by all sessions, so the test checks membership rather than
                // equality.
                Assert.Contains("UPDATE " + fila, KNmRecirServicio.Comandos);
            }
        }

        [Fact]
        public void Generic_DevuelveCuentaYDatos()
        {
            using (KNmRecir recir = ConectaYEntra())
            {
                object datos;
                Assert.Equal(2, recir.Generic(new object[] { "a", 7 }, out datos));
                Assert.Equal(new object[] { "a", 7 }, (object[])datos);
                // DBNull.Value is expected to arrive as the one-element array {""}, so the count
                // is 1.
                Assert.Equal(1, recir.Generic(DBNull.Value, out datos));
                Assert.Equal(new object[] { "" }, (object[])datos);
            }
        }

        [Fact]
        public void BuscarFechaServidor_DevuelveRelojDelServidor()
        {
            using (KNmRecir recir = ConectaYEntra())
            {
                // Client and server share the machine clock, so one minute either way allows for
                // call time.
                Assert.InRange(recir.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
            }
        }

        [Fact]
        public void ServiciosDeEmpresaYPrograma_LleganAlServidor()
        {
            using (KNmRecir recir = ConectaYEntra())
            {
                object datos;
                string error;
                recir.AsignaEmpresa(new object[] { "EMP01" });
                recir.EjecutarSQL(new object[] { "SELECT 1" }, out datos, out error);
                // The company is kept per session and echoed by EjecutarSQL as the second element.
                Assert.Equal(new object[] { "ana", "EMP01", "SELECT 1" }, (object[])datos);

                recir.ActualizarSalidas("NM001");
                // The service prefixes each program with "programas/" and ignores the other
                // arguments.
                recir.BuscarPathProgramaArreglo(new object[] { "NM001", "NM002" }, "", "A", "ana", out datos);
                Assert.Equal(new object[] { "programas/NM001", "programas/NM002" }, (object[])datos);
                Assert.Equal(3, recir.GenerarRMT(new object[] { 1, 2, 3 }));
            }
        }

        [Fact]
        public void EjecutarSQL_DevuelveResultadoDatosYError()
        {
            using (KNmRecir recir = ConectaYEntra())
            {
                object datos;
                string error;
                Assert.Equal(0, recir.EjecutarSQL(new object[] { "SELECT 1" }, out datos, out error));
                // Without AsignaEmpresa the session's company keeps its initial empty string.
                Assert.Equal(new object[] { "ana", "", "SELECT 1" }, (object[])datos);
                Assert.Equal("", error);
                Assert.Equal(1, recir.EjecutarSQL(new object[] { "" }, out datos, out error));
                Assert.Equal("Sentencia vacia", error);
            }
        }

        [Fact]
        public void ConexionCaida_ReintentaSoloDondeCorresponde()
        {
            using (KNmRecir recir = ConectaYEntra())
            {
                object datos, owner = null, parametros = "";
                string error;
                int registros, errores;
                // A write whose outcome is unknown is not sent again, but the channel is rebuilt.
                Reinicia();
                // The first call after a drop is expected to fail without being resent. The second
                // returns 0 with "ana", which on a fresh session needs a new ProgramLogin, since
                // ValidaSesion would otherwise fault.
                Assert.Throws<COMException>(() => recir.EjecutarSQL(new object[] { "SELECT 1" }, out datos, out error));
                Assert.Equal(0, recir.EjecutarSQL(new object[] { "SELECT 1" }, out datos, out error));
                Assert.Equal("ana", ((object[])datos)[0]);
                Reinicia();
                // Like EjecutarSQL, AS_ApplyUpdates is a write and is expected to fail after a
                // drop.
                Assert.Throws<COMException>(() => recir.AS_ApplyUpdates("Empleados", "x", 0, out errores, ref owner));
                Reinicia();
                // A read is expected to succeed right after a drop.
                Assert.NotNull(recir.AS_GetRecords("Empleados", 1, out registros, 0, "", ref parametros, ref owner));
            }

            // Each of these calls is also expected to fail on its first use after a drop.
            Action<KNmRecir>[] sinReintento =
            {
                r => { object o = null, p = null; r.AS_Execute("Empleados", "X", ref p, ref o); },
                r => { object d; r.Generic(new object[] { "a" }, out d); },
                r => r.BuscarFechaServidor()
            };
            foreach (Action<KNmRecir> llamada in sinReintento)
            {
                // Each call gets its own connection, so each is the first call to meet the dropped
                // channel.
                using (KNmRecir recir = ConectaYEntra())
                {
                    Reinicia();
                    Assert.Throws<COMException>(() => llamada(recir));
                }
            }

            using (KNmRecir recir = ConectaYEntra())
            {
                object datos;
                string error;
                Reinicia();
                // The test expects a login after a drop to return 0 and still give non-empty error
                // text.
                Assert.Equal(0, recir.ProgramLogin(new object[] { "ana", "clave" }, out datos, out error));
                Assert.False(string.IsNullOrEmpty(error));
            }
        }

        [Fact]
        public void Errores_LleganComoCOMException()
        {
            using (KNmRecir recir = Conecta())
            {
                // The FaultException message is expected as the COMException message.
                Assert.Equal("No ha iniciado sesion", Assert.Throws<COMException>(() => recir.AS_GetProviderNames()).Message);
            }
            using (KNmRecir recir = ConectaYEntra())
            {
                object owner = null;
                Assert.Contains("Proveedor desconocido", Assert.Throws<COMException>(() => recir.AS_GetParams("Otro", ref owner)).Message);
                Assert.Throws<COMException>(() => recir.ActualizarSalidas(""));
            }
            // Without Set_Appserver a call is expected to fail as a COMException.
            Assert.Throws<COMException>(() => new KNmRecir().BuscarFechaServidor());
        }

        [Fact]
        public void Dispose_CierraElCanal()
        {
            KNmRecir recir = ConectaYEntra();
            recir.Dispose();
            object datos;
            // After Dispose the channel is closed, so any further call is expected to fail.
            Assert.Throws<COMException>(() => recir.Generic(new object[] { "a" }, out datos));
        }
    }
}
