// A parte do integrador, num exemplo curto: lê o pedido ABRASF de um arquivo, chama o plug-in e mostra a resposta.
// Em example/: dotnet run -- OPERACAO PEDIDO.xml [URL]   (Versao e RetornaURLs não pedem arquivo)
using System;
using System.Globalization;
using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Xml.Serialization;

namespace example
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            // Only Versao and RetornaURLs may be given alone; every other operation needs the
            // request file in args[1]. So an operation given alone fails here with the usage text,
            // while an unknown name followed by a file reaches the default case instead, and both
            // return 1.
            if ((args.Length == 0) || ((args.Length == 1) && (args[0] != "Versao") && (args[0] != "RetornaURLs")))
            {
                Console.Error.WriteLine("uso: dotnet run -- OPERACAO PEDIDO.xml [URL]");
                return 1;
            }
            // O integrador roda em pt-BR: o plug-in formata os valores nessa cultura (FormataValor).
            CultureInfo.DefaultThreadCurrentCulture = CultureInfo.CurrentCulture = new CultureInfo("pt-BR");
            // The plug-in is reached only through IPluginSolucao, as the integrator does. Every
            // call below reports through ref strings, so resposta and homologacao start empty and
            // stay empty if the plug-in writes nothing to them.
            nfsecomum.IPluginSolucao plugin = new plugins.plugin_ixmenia1();
            string resposta = "";
            string homologacao = "";
            // Without a third argument, requests go to the local default on port 8085; a third
            // argument replaces the whole URL.
            string url = args.Length > 2 ? args[2] : "http://127.0.0.1:8085/portal/Servicos";
            // Certificado autoassinado no lugar do certificado A1 do prestador.
            X509Certificate2 certificado = new CertificateRequest("CN=Prestador", RSA.Create(2048), HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1)
                .CreateSelfSigned(DateTimeOffset.Now.AddDays(-1), DateTimeOffset.Now.AddYears(1));
            // Each request case deserializes args[1] into its own request type before the call. A
            // file whose root does not match that type makes Le throw, and Main then ends with the
            // exception rather than a return code.
            switch (args[0])
            {
                case "Versao":
                    plugin.Versao(ref resposta);
                    break;
                case "RetornaURLs":
                    plugin.RetornaURLs(ref resposta, ref homologacao);
                    // Both URLs are joined into one two-line text, so the single Console.WriteLine
                    // below prints them together.
                    resposta = "produção: " + resposta + Environment.NewLine + "homologação: " + homologacao;
                    break;
                case "EnviarLoteRps":
                    plugin.BeltaroEnviarLoteRps(Le<nfsetipos.BeltaroEnviarLoteRpsEnvio>(args[1]), url, certificado, ref resposta);
                    break;
                case "ConsultarLoteRps":
                    plugin.BeltaroConsultarLoteRps(Le<nfsetipos.BeltaroConsultarLoteRpsEnvio>(args[1]), url, certificado, ref resposta);
                    break;
                case "EnviarLoteRpsSincrono":
                    // The synchronous send is the only call with extra arguments: 1 for tentativas
                    // and 0 for intervalo.
                    plugin.BeltaroEnviarLoteRpsSincrono(Le<nfsetipos.BeltaroEnviarLoteRpsEnvio>(args[1]), url, certificado, 1, 0, ref resposta);
                    break;
                case "ConsultarNfseRps":
                    plugin.BeltaroConsultarNfseRps(Le<nfsetipos.BeltaroConsultarNfseRpsEnvio>(args[1]), url, certificado, ref resposta);
                    break;
                case "ConsultarNfse":
                    plugin.BeltaroConsultarNfse(Le<nfsetipos.BeltaroConsultarNfseEnvio>(args[1]), url, certificado, ref resposta);
                    break;
                case "CancelarNfse":
                    plugin.BeltaroCancelarNfse(Le<nfsetipos.BeltaroCancelarNfseEnvio>(args[1]), url, certificado, ref resposta);
                    break;
                default:
                    Console.Error.WriteLine("Operação desconhecida: " + args[0]);
                    return 1;
            }
            Console.WriteLine(resposta);
            return 0;
        }

        /// <summary>
        /// The path is taken relative to the current folder, and a missing or unreadable file
        /// throws here without being caught.
        /// </summary>
        private static T Le<T>(string arquivo)
        {
            using (StreamReader leitura = new StreamReader(arquivo))
                return (T)new XmlSerializer(typeof(T)).Deserialize(leitura);
        }
    }
}
