/*
 * Each public operation passes its argument to Invoca. Invoca escapes the request XML into the
 * arg0 element of a SOAP 1.1 envelope, posts it synchronously to Url with ClientCertificates
 * attached, and returns the unwrapped reply. A SOAP Fault, an error status or an unparsable body
 * ends in an exception. Url and ClientCertificates are read again on every call.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Xml;

namespace nfse
{
    // Cliente do web service SOAP do município (serviço ServicosService em .../portal/Servicos):
    // cada operação envia um envelope SOAP 1.1 com o XML do pedido no seu único argumento e devolve o XML da resposta.
    public class ServicosService
    {
        const string NAMESPACE = "http://servicos.nfse/";

        public string Url;

        /// <summary>
        /// Copied into a new handler on every call, so any change applies from the next operation
        /// on.
        /// </summary>
        public X509CertificateCollection ClientCertificates = new X509CertificateCollection();

        public string enviarLoteNotas(string arg0)
        {
            return Invoca("enviarLoteNotas", arg0);
        }

        public string obterCriticaLote(string arg0)
        {
            return Invoca("obterCriticaLote", arg0);
        }

        public string obterLoteNotaFiscal(string arg0)
        {
            return Invoca("obterLoteNotaFiscal", arg0);
        }

        public string cancelarNotaFiscal(string arg0)
        {
            return Invoca("cancelarNotaFiscal", arg0);
        }

        public string inutilizacao(string arg0)
        {
            return Invoca("inutilizacao", arg0);
        }

        private string Invoca(string operacao, string xml)
        {
            // Escape turns the request XML into text, so that <a> becomes &lt;a&gt;. The server
            // then receives it as the string value of arg0, which has no namespace prefix.
            string envelope = "<soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"><soap:Body>" +
                "<ns:" + operacao + " xmlns:ns=\"" + NAMESPACE + "\"><arg0>" + System.Security.SecurityElement.Escape(xml) + "</arg0></ns:" + operacao + ">" +
                "</soap:Body></soap:Envelope>";

            HttpClientHandler handler = new HttpClientHandler();
            handler.ClientCertificates.AddRange(ClientCertificates);
            using (HttpClient cliente = new HttpClient(handler))
            {
                HttpRequestMessage pedido = new HttpRequestMessage(HttpMethod.Post, Url);
                pedido.Content = new StringContent(envelope, Encoding.UTF8, "text/xml");
                // SOAP 1.1 over HTTP expects this header, and every operation sends the same empty
                // quoted value.
                pedido.Headers.Add("SOAPAction", "\"\"");
                HttpResponseMessage resposta = cliente.Send(pedido);
                string texto = new StreamReader(resposta.Content.ReadAsStream()).ReadToEnd();

                XmlDocument doc = new XmlDocument();
                try
                {
                    doc.LoadXml(texto);
                }
                catch (XmlException)
                {
                    // For a body that is not XML, an error status is reported first. With a
                    // success status the XmlException itself is rethrown.
                    resposta.EnsureSuccessStatusCode();
                    throw;
                }
                // The fault is checked before the status, so a fault reply that comes with an
                // error status reports its faultstring rather than the bare status.
                XmlNodeList fault = doc.GetElementsByTagName("Fault", "http://schemas.xmlsoap.org/soap/envelope/");
                if (fault.Count > 0)
                    throw new Exception("SOAP Fault: " + fault[0]["faultstring"]?.InnerText);
                resposta.EnsureSuccessStatusCode();

                XmlNode corpo = doc.GetElementsByTagName("Body", "http://schemas.xmlsoap.org/soap/envelope/")[0];
                // Assumes Body's first child is the response element and that its first child
                // holds the returned XML as escaped text. InnerText unescapes it.
                return corpo.FirstChild.FirstChild.InnerText;
            }
        }
    }
}
