using System;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Xml.Serialization;
using Xunit;

// O plug-in lê e grava caminhos relativos à pasta de trabalho: um teste por vez.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace plugin_ixmenia1.Tests
{
    // Como o integrador: uma pasta de trabalho nova com o configurador do exemplo, o stand-in da cidade
    // numa porta livre desta máquina, o plug-in por IPluginSolucao e um certificado autoassinado.
    public class Ambiente : IDisposable
    {
        public readonly nfsecomum.IPluginSolucao Plugin = new plugins.plugin_ixmenia1();
        /// <summary>
        /// Valid from a day before now, so it is already in force when a test signs. Each Ambiente
        /// makes a new 2048-bit RSA key.
        /// </summary>
        public readonly X509Certificate2 Certificado = new CertificateRequest("CN=Prestador", RSA.Create(2048), HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1)
            .CreateSelfSigned(DateTimeOffset.Now.AddDays(-1), DateTimeOffset.Now.AddYears(1));
        public readonly string Url;
        static readonly string exemplos = Path.Combine(AppContext.BaseDirectory, "exemplos");
        readonly ServicosNfse.Servidor servidor = new ServicosNfse.Servidor();
        /// <summary>
        /// Saved before the constructor changes directory, so Dispose can restore it.
        /// </summary>
        readonly string pastaAnterior = Directory.GetCurrentDirectory();
        readonly string pasta = Directory.CreateTempSubdirectory("plugin_ixmenia1").FullName;

        public Ambiente()
        {
            // Set for the current thread and as the default for new ones. pt-BR writes decimals
            // with a comma, so a dot in the plug-in's output shows it does not follow the culture.
            CultureInfo.DefaultThreadCurrentCulture = CultureInfo.CurrentCulture = new CultureInfo("pt-BR");
            // Copied rather than read in place, since Complemento rewrites this file.
            File.Copy(Path.Combine(exemplos, "integrador_nfse.xml"), Path.Combine(pasta, "integrador_nfse.xml"));
            // Set after the copy. From here on, integrador_nfse.xml, integrador_nfse.log and lotes
            // resolve inside the temporary folder.
            Directory.SetCurrentDirectory(pasta);
            // Port 0 lets the system pick a free port. The listener is stopped so the server can
            // bind to that port.
            TcpListener livre = new TcpListener(IPAddress.Loopback, 0);
            livre.Start();
            int porta = ((IPEndPoint)livre.LocalEndpoint).Port;
            livre.Stop();
            servidor.Inicia("http://127.0.0.1:" + porta + "/");
            Url = "http://127.0.0.1:" + porta + "/portal/Servicos";
        }

        /// <summary>
        /// Reads from exemplos beside the test binaries, not from the working directory.
        /// </summary>
        public static T Le<T>(string arquivo)
        {
            using (FileStream leitura = File.OpenRead(Path.Combine(exemplos, arquivo)))
                return (T)new XmlSerializer(typeof(T)).Deserialize(leitura);
        }

        // Acrescenta um Complemento ao prestador do configurador.
        public void Complemento(string nome, string valor)
        {
            string xml = File.ReadAllText("integrador_nfse.xml");
            // Each call inserts one more Complemento before every </Prestador>. The name and value
            // go in as raw text.
            File.WriteAllText("integrador_nfse.xml", xml.Replace("</Prestador>", "<Complemento><Nome>" + nome + "</Nome><Valor>" + valor + "</Valor></Complemento></Prestador>"));
        }

        public void Dispose()
        {
            // The directory is restored before the delete, because a folder in use as the current
            // directory may not be deletable.
            servidor.Para();
            Directory.SetCurrentDirectory(pastaAnterior);
            Directory.Delete(pasta, true);
        }
    }
}
