// Stand-in do web service SOAP de NFS-e do município (ServicosService), que não pode ser usado aqui:
// um servidor SOAP 1.1 nesta máquina (HttpListener) que atende em qualquer caminho sob o prefixo, confere a
// assinatura dos pedidos e faz o trabalho das cinco operações que o plug-in chama, com o estado em memória.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Security.Cryptography.Xml;
using System.Text;
using System.Threading;
using System.Xml;
using System.Xml.Linq;

namespace ServicosNfse
{
    public class Servidor
    {
        static readonly XNamespace SOAP = "http://schemas.xmlsoap.org/soap/envelope/";
        const string NAMESPACE = "http://servicos.nfse/";

        class Nota
        {
            public XElement Xml;
            public string Chave;
        }

        HttpListener listener;
        int ultimoLote;
        int ultimoProtocolo;
        // chaves: "cnpj|cLote" e "cnpj|serie|numero"
        readonly Dictionary<string, List<XElement>> lotes = new Dictionary<string, List<XElement>>();
        readonly Dictionary<string, Nota> notas = new Dictionary<string, Nota>();
        readonly HashSet<string> inutilizadas = new HashSet<string>();

        public void Inicia(string prefixo)
        {
            listener = new HttpListener();
            listener.Prefixes.Add(prefixo);
            listener.Start();
            new Thread(Atende) { IsBackground = true }.Start();
        }

        public void Para()
        {
            listener.Close();
        }

        private void Atende()
        {
            while (listener.IsListening)
            {
                HttpListenerContext contexto;
                try
                {
                    contexto = listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                Responde(contexto);
            }
        }

        private void Responde(HttpListenerContext contexto)
        {
            XElement corpo;
            try
            {
                XElement operacao = XDocument.Load(contexto.Request.InputStream).Root.Element(SOAP + "Body").Elements().First();
                string resposta;
                lock (this)
                    resposta = Processa(operacao.Name.LocalName, operacao.Elements().First().Value);
                corpo = new XElement(XName.Get(operacao.Name.LocalName + "Response", NAMESPACE), new XElement("return", resposta));
            }
            catch (Exception exc)
            {
                contexto.Response.StatusCode = 500;
                corpo = new XElement(SOAP + "Fault", new XElement("faultcode", "soap:Server"), new XElement("faultstring", exc.Message));
            }
            byte[] bytes = Encoding.UTF8.GetBytes(new XElement(SOAP + "Envelope", new XAttribute(XNamespace.Xmlns + "soap", SOAP), new XElement(SOAP + "Body", corpo)).ToString(SaveOptions.DisableFormatting));
            contexto.Response.ContentType = "text/xml; charset=utf-8";
            contexto.Response.OutputStream.Write(bytes, 0, bytes.Length);
            contexto.Response.Close();
        }

        public string Processa(string operacao, string xml)
        {
            XmlDocument doc = new XmlDocument();
            doc.PreserveWhitespace = true;
            doc.LoadXml(xml);
            XElement pedido = XElement.Parse(doc.DocumentElement.OuterXml);
            string recusa = AssinaturaValida(doc) ? null : "Erro 0100 - Assinatura digital do pedido inválida";
            string resposta;
            switch (operacao)
            {
                case "enviarLoteNotas": resposta = EnviarLoteNotas(pedido, recusa); break;
                case "obterCriticaLote": resposta = ObterCriticaLote(pedido, recusa); break;
                case "obterLoteNotaFiscal": resposta = ObterLoteNotaFiscal(pedido, recusa); break;
                case "cancelarNotaFiscal": resposta = CancelarNotaFiscal(pedido, recusa); break;
                case "inutilizacao": resposta = Inutilizacao(pedido, recusa); break;
                default: throw new InvalidOperationException("Operação desconhecida: " + operacao);
            }
            return "<?xml version=\"1.0\" encoding=\"UTF-8\"?>" + resposta;
        }

        private static bool AssinaturaValida(XmlDocument doc)
        {
            XmlNodeList assinaturas = doc.GetElementsByTagName("Signature", SignedXml.XmlDsigNamespaceUrl);
            if (assinaturas.Count == 0)
                return true;
            SignedXml signedXml = new SignedXml(doc);
            try
            {
                signedXml.LoadXml((XmlElement)assinaturas[0]);
                return signedXml.CheckSignature();
            }
            catch (CryptographicException)
            {
                return false;
            }
        }

        private static string Agora()
        {
            return DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
        }

        private static XElement NotaRecusada(string mot)
        {
            return new XElement("NFSe", new XElement("sit", "200"), new XElement("motivos", new XElement("mot", mot)));
        }

        private static string Resposta(string raiz, params object[] conteudo)
        {
            return new XElement(raiz, new XAttribute("versao", "1.0"), conteudo).ToString(SaveOptions.DisableFormatting);
        }

        private string EnviarLoteNotas(XElement envioLote, string recusa)
        {
            string cnpj = (string)envioLote.Element("CNPJ");
            if (recusa != null)
                return Resposta("confirmaLote", new XElement("CNPJ", cnpj), new XElement("dhRecbto", Agora()), new XElement("sit", "200"), new XElement("mot", recusa));

            string cLote = (++ultimoLote).ToString();
            List<XElement> resultado = new List<XElement>();
            foreach (XElement nfse in envioLote.Elements("NFS-e"))
            {
                XElement inf = nfse.Element("infNFSe");
                XElement id = inf.Element("Id");
                string serie = (string)id.Element("serie");
                string numero = (string)id.Element("nNFS-e");
                string chaveNota = cnpj + "|" + serie + "|" + numero;
                if (notas.ContainsKey(chaveNota))
                    resultado.Add(NotaRecusada("Erro 0201 - NFS-e número " + numero + " da série " + serie + " já autorizada"));
                else if (inutilizadas.Contains(chaveNota))
                    resultado.Add(NotaRecusada("Erro 0202 - Número " + numero + " da série " + serie + " foi inutilizado"));
                else if (string.IsNullOrEmpty((string)inf.Element("TomS")?.Element("xNome")))
                    resultado.Add(NotaRecusada("Erro 0203 - Nome do tomador (xNome) não informado"));
                else
                {
                    // Chave: código do estado (os dois primeiros dígitos do município IBGE) / CNPJ / Modelo / Série / Número / Lote
                    string estado = ((string)inf.Element("prest").Element("end").Element("cMun")).Substring(0, 2);
                    string chave = estado + cnpj + (string)id.Element("mod") + serie.Trim().PadRight(3, '0') + numero.PadLeft(9, '0') + ((string)id.Element("cNFS-e")).PadLeft(9, '0');
                    notas[chaveNota] = new Nota { Xml = nfse, Chave = chave };
                    resultado.Add(new XElement("NFSe", new XElement("chvAcessoNFSe", chave), new XElement("sit", "100")));
                }
            }
            lotes[cnpj + "|" + cLote] = resultado;
            return Resposta("confirmaLote", new XElement("CNPJ", cnpj), new XElement("cLote", cLote), new XElement("dhRecbto", Agora()), new XElement("sit", "100"));
        }

        private string ObterCriticaLote(XElement pedidoStatusLote, string recusa)
        {
            string cnpj = (string)pedidoStatusLote.Element("CNPJ");
            string cLote = (string)pedidoStatusLote.Element("cLote");
            List<XElement> resultado;
            if (recusa != null)
                resultado = new List<XElement> { NotaRecusada(recusa) };
            else if (!lotes.TryGetValue(cnpj + "|" + cLote, out resultado))
                resultado = new List<XElement> { NotaRecusada("Erro 0301 - Lote " + cLote + " não encontrado para o CNPJ " + cnpj) };
            return Resposta("resultadoLote", new XElement("CNPJ", cnpj), new XElement("cLote", cLote), resultado);
        }

        private string ObterLoteNotaFiscal(XElement pedidoLoteNFSe, string recusa)
        {
            string cnpj = (string)pedidoLoteNFSe.Element("CNPJ");
            string serie = (string)pedidoLoteNFSe.Element("serieNotaFiscal");
            long inicial, final;
            long.TryParse((string)pedidoLoteNFSe.Element("notaInicial"), out inicial);
            long.TryParse((string)pedidoLoteNFSe.Element("notaFinal"), out final);
            List<XElement> encontradas = new List<XElement>();
            for (long numero = inicial; recusa == null && numero <= final; numero++)
            {
                Nota nota;
                if (notas.TryGetValue(cnpj + "|" + serie + "|" + numero, out nota))
                    encontradas.Add(nota.Xml);
            }
            if (recusa == null && encontradas.Count == 0)
                recusa = "Erro 0401 - Nenhuma NFS-e da série " + serie + " entre os números " + inicial + " e " + final;
            if (recusa != null)
                return Resposta("resPedidoLoteNFSe", new XElement("CNPJ", cnpj), new XElement("dhRecbto", Agora()), new XElement("sit", "200"), new XElement("mot", recusa));
            return Resposta("resPedidoLoteNFSe", new XElement("CNPJ", cnpj), new XElement("dhRecbto", Agora()), encontradas, new XElement("sit", "100"));
        }

        private string CancelarNotaFiscal(XElement pedCancelaNFSe, string recusa)
        {
            string cnpj = (string)pedCancelaNFSe.Element("CNPJ");
            string chave = (string)pedCancelaNFSe.Element("chvAcessoNFS-e");
            Nota nota = notas.Where(n => n.Key.StartsWith(cnpj + "|") && n.Value.Chave == chave).Select(n => n.Value).FirstOrDefault();
            if (recusa == null && nota == null)
                recusa = "Erro 0501 - NFS-e de chave de acesso " + chave + " não encontrada";
            else if (recusa == null && (string)nota.Xml.Element("infNFSe").Element("Id").Element("cancelada") == "S")
                recusa = "Erro 0502 - NFS-e de chave de acesso " + chave + " já está cancelada";
            if (recusa != null)
                return Resposta("resCancelaNFSe", new XElement("CNPJ", cnpj), new XElement("chvAcessoNFS-e", chave), new XElement("dhRecbto", Agora()), new XElement("sit", "200"), new XElement("mot", recusa));

            nota.Xml.Element("infNFSe").Element("Id").SetElementValue("cancelada", "S");
            return Resposta("resCancelaNFSe", new XElement("CNPJ", cnpj), new XElement("chvAcessoNFS-e", chave), new XElement("dhRecbto", Agora()),
                new XElement("nProt", ++ultimoProtocolo), new XElement("sit", "100"));
        }

        private string Inutilizacao(XElement solicitacao, string recusa)
        {
            string cnpj = (string)solicitacao.Element("cnpjContribuinte");
            List<XElement> protocolos = new List<XElement>();
            List<string> mensagens = new List<string>();
            if (recusa != null)
                mensagens.Add(recusa);
            else
            {
                foreach (XElement inutilizar in solicitacao.Element("numerosInutilizados").Elements("inutilizar"))
                {
                    string numero = (string)inutilizar.Attribute("numero");
                    string serie = (string)inutilizar.Attribute("serie");
                    string chaveNota = cnpj + "|" + serie + "|" + numero;
                    if (notas.ContainsKey(chaveNota))
                        mensagens.Add("Erro 0601 - Número " + numero + " da série " + serie + " pertence a uma NFS-e autorizada");
                    else if (!inutilizadas.Add(chaveNota))
                        mensagens.Add("Erro 0602 - Número " + numero + " da série " + serie + " já foi inutilizado");
                    else
                        protocolos.Add(new XElement("inutilizado", new XAttribute("numero", numero), new XAttribute("serie", serie), ++ultimoProtocolo));
                }
            }
            if (protocolos.Count > 0)
                mensagens.Insert(0, protocolos.Count + " número(s) inutilizado(s)");
            DateTime agora = DateTime.Now;
            return Resposta("retornoSolicitacaoInutilizacao", new XElement("numeroSolicitacao", (string)solicitacao.Element("numeroSolicitacao")),
                new XElement("cnpjContribuinte", cnpj), new XElement("dataRetornoSolicitacao", agora.ToString("yyyy-MM-dd")),
                new XElement("horaRetornoSolicitacao", agora.ToString("HH:mm:ss")), new XElement("mensagem", string.Join("; ", mensagens)),
                protocolos.Count > 0 ? new XElement("protocolosInutilizacao", protocolos) : null);
        }
    }
}
