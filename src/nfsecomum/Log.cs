using System;
using System.IO;

namespace nfsecomum
{
    // Log do integrador: cada linha, com data e hora, no arquivo integrador_nfse.log da pasta de trabalho.
    public static class Log
    {
        const string ARQUIVO = "integrador_nfse.log";

        public static void WriteLine(string linha)
        {
            File.AppendAllText(ARQUIVO, DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss") + " " + linha + Environment.NewLine);
        }
    }
}
