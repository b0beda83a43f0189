// Plays the older application's part: where that application creates the COM object
// "KNmRecirBD.KNmRecir", this creates the class itself (there is no COM here).
// Arguments: host port user password [company]
using System;
using KNmRecirBD;

namespace Example
{
    class Program
    {
        static int Main(string[] args)
        {
            // The using block disposes the server object on both exits, including the early return
            // 1.
            using (KNmRecir server = new KNmRecir())
            {
                server.Set_Appserver(args[0], args[1]);
                object datos;
                string error;
                // A nonzero result or any error text counts as a failed login; args[2] is the user
                // and args[3] the password.
                if (server.ProgramLogin(new object[] { args[2], args[3] }, out datos, out error) != 0 || !string.IsNullOrEmpty(error))
                {
                    Console.WriteLine("Login fallido: " + error);
                    return 1;
                }
                // On success the service returns the one-element array {user}.
                Console.WriteLine("Login: " + string.Join(",", (object[])datos));
                // The company is "EMPRESA01" when no fifth argument is given.
                server.AsignaEmpresa(new object[] { args.Length > 4 ? args[4] : "EMPRESA01" });
                Console.WriteLine("Fecha del servidor: " + server.BuscarFechaServidor());
                Console.WriteLine("Proveedores: " + server.AS_GetProviderNames());

                object owner = null;
                object parametros = DBNull.Value;
                int errores, registros;
                server.AS_ApplyUpdates("Empleados", "1001;Ana Perez", 0, out errores, ref owner);
                // A Count of -1 asks for every row that contains "1001", so this returns the row
                // added just above.
                object filas = server.AS_GetRecords("Empleados", -1, out registros, 0, "1001", ref parametros, ref owner);
                Console.WriteLine("AS_GetRecords (" + registros + "): " + filas);

                // On KNmRecirServicio nothing is run: the result is 0 and the data is the
                // session's user, company and statement.
                int resultado = server.EjecutarSQL(new object[] { "SELECT COUNT(*) FROM EMPLEADOS" }, out datos, out error);
                Console.WriteLine("EjecutarSQL: " + resultado + " " + string.Join(" | ", (object[])datos) + " " + error);
                return 0;
            }
        }
    }
}
