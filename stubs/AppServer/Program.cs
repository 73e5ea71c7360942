// Stand-in for the application server: started as PORT USER PASSWORD PROVIDER..., it serves the
// IKEd3evexWCF contract on 127.0.0.1 until the process is ended.
using System;
using System.Linq;
using System.Threading;

namespace AppServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            AppServerHost host = new AppServerHost(int.Parse(args[0]), args[1], args[2], args.Skip(3).ToArray());
            host.Start();
            Console.WriteLine("Servidor de aplicaciones (sustituto) en 127.0.0.1:" + host.Port);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
