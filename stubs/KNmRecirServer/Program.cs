// Stand-in application server: hosts KNmRecirServicio on the port given as the first argument
// until Enter or Ctrl-C.
using System;
using System.ServiceModel;
using System.Threading;

namespace KNmRecirServer
{
    class Program
    {
        static void Main(string[] args)
        {
            ServiceHost host = KNmRecirServicio.AbrirHost(int.Parse(args[0]));
            Console.WriteLine("KNmRecirServer escuchando en " + host.Description.Endpoints[0].Address);
            ManualResetEvent fin = new ManualResetEvent(false);
            Console.CancelKeyPress += (s, e) => { e.Cancel = true; fin.Set(); };
            // With no console input (ReadLine gives null) only Ctrl-C stops it.
            new Thread(() => { if (Console.ReadLine() != null) fin.Set(); }) { IsBackground = true }.Start();
            fin.WaitOne();
            host.Close();
        }
    }
}
