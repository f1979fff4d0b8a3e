// Stand-in do web service de NFS-e do município: dotnet run --project stubs/ServicosNfse -- http://127.0.0.1:8085/
using System;
using System.Threading;

namespace ServicosNfse
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            string prefixo = args.Length > 0 ? args[0] : "http://127.0.0.1:8085/";
            new Servidor().Inicia(prefixo);
            Console.WriteLine("ServicosNfse (stand-in do web service do município) ouvindo em " + prefixo);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
