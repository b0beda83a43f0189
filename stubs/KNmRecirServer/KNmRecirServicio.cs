// Stand-in for the real application server: there is no database and no real data provider here.
// It answers each call from its input and the session's state so that KNmRecirBD can be run and
// tested. Under Mono an object-typed value can only be primitive, so rows and lists go as strings.
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using KNmRecirBD.ServiceReference;

namespace KNmRecirServer
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class KNmRecirServicio : IKNmRecirWCF
    {
        /// <summary>
        /// Rows of each data provider, shared by every session of the server.
        /// </summary>
        private static readonly Dictionary<string, List<string>> proveedores = new Dictionary<string, List<string>>
        {
            { "Empleados", new List<string>() },
            { "Empresas", new List<string>() },
            { "Nomina", new List<string>() }
        };

        /// <summary>
        /// Command texts received by AS_Execute, in order.
        /// </summary>
        public static readonly List<string> Comandos = new List<string>();

        private string usuario;
        private string empresa = "";
        private string programa;

        /// <summary>
        /// Opens a host of this service at net.tcp://localhost:{puerto}/IKNmRecirWCF.
        /// </summary>
        public static ServiceHost AbrirHost(int puerto)
        {
            ServiceHost host = new ServiceHost(typeof(KNmRecirServicio));
            host.AddServiceEndpoint(typeof(IKNmRecirWCF), new NetTcpBinding(SecurityMode.None), "net.tcp://localhost:" + puerto + "/IKNmRecirWCF");
            host.Open();
            return host;
        }

        private void ValidaSesion()
        {
            if (usuario == null)
                throw new FaultException("No ha iniciado sesion");
        }

        private List<string> Proveedor(string ProviderName)
        {
            ValidaSesion();
            List<string> filas;
            if (ProviderName == null || !proveedores.TryGetValue(ProviderName, out filas))
                throw new FaultException("Proveedor desconocido: " + ProviderName);
            return filas;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            List<string> filas = Proveedor(ProviderName);
            lock (filas)
                filas.Add(Convert.ToString(Delta));
            ErrorCount = 0;
            return null;
        }

        /// <summary>
        /// Returns the rows that contain CommandText, up to Count of them (all when Count is
        /// negative), one a line.
        /// </summary>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            List<string> filas = Proveedor(ProviderName);
            string[] salida;
            lock (filas)
                salida = filas.Where(f => f.Contains(CommandText)).Take(Count < 0 ? filas.Count : Count).ToArray();
            RecsOut = salida.Length;
            return string.Join("\n", salida);
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Proveedor(ProviderName);
            return ProviderName + ":" + string.Join(",", Data);
        }

        public object AS_GetProviderNames()
        {
            ValidaSesion();
            return string.Join(",", proveedores.Keys);
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            List<string> filas = Proveedor(ProviderName);
            lock (filas)
                return ProviderName + ":" + filas.Count;
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            Proveedor(ProviderName);
            return RequestType + ":" + Row;
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Proveedor(ProviderName);
            lock (Comandos)
                Comandos.Add(CommandText);
        }

        /// <summary>
        /// pDataIN is {user, password}. The password is not checked: there is no user store here.
        /// </summary>
        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            string usuarioIN = pDataIN != null && pDataIN.Length > 0 ? Convert.ToString(pDataIN[0]) : "";
            if (usuarioIN == "")
            {
                pDataOUT = new object[0];
                pStError = "Usuario requerido";
                return 1;
            }
            usuario = usuarioIN;
            pDataOUT = new object[] { usuario };
            pStError = "";
            return 0;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            ValidaSesion();
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            ValidaSesion();
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            ValidaSesion();
            if (string.IsNullOrEmpty(pStCodProg))
                throw new FaultException("Codigo de programa requerido");
            programa = pStCodProg;
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            ValidaSesion();
            pDataOUT = pArrPrograma.Select(p => (object)("programas/" + p)).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            ValidaSesion();
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            ValidaSesion();
            empresa = Convert.ToString(pDataIN[0]);
        }

        /// <summary>
        /// Runs nothing: pDataIN is {statement}, and the answer is the session's user, company and
        /// that statement. An empty statement returns 1 with the reason in pStError.
        /// </summary>
        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            ValidaSesion();
            string sentencia = Convert.ToString(pDataIN[0]);
            pDataOUT = new object[] { usuario, empresa, sentencia };
            pStError = sentencia == "" ? "Sentencia vacia" : "";
            return sentencia == "" ? 1 : 0;
        }
    }
}
