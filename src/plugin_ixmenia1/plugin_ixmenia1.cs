/*
 * Converts ABRASF-style NFS-e requests from the host (nfsetipos types) into a municipal web
 * service's own XML (nfse_ixmenia1 types), signs them, and sends them through
 * nfse.ServicosService. It then rewrites each reply as an ABRASF response in the abrasf.org.br
 * nfse.xsd namespace. The operations are linked by small files in a relative "lotes" directory. A
 * lot send stores series.number under CNPJ.protocol. The status check reads that file and stores
 * the access key under CNPJ.series.number. Queries and cancellations later read that key back, so
 * a lot must be sent, then checked, before its note can be fully returned or cancelled. Rejected
 * queries can trigger an inutilização of the RPS number, and every network path may change the
 * process-wide ServicePointManager settings.
 */
using System;
using System.Data;
using System.Xml.Serialization;
using System.IO;
using System.Xml;
using System.Text;

using System.Net;
using nfse;
using System.Security.Cryptography.X509Certificates;

namespace plugins
{
    /// <summary>
    /// Implements nfsecomum.IPluginSolucao with no instance fields. Calls share state only through
    /// the lotes files, the integrator XML files touched by Atualiza, and the process-wide
    /// ServicePointManager settings.
    /// </summary>
    public class plugin_ixmenia1 : nfsecomum.IPluginSolucao
    {
        /// <summary>
        /// Value handed back to the host by Versao; the longer VERSAO string is only written into
        /// log lines.
        /// </summary>
        const string VERSAONOVA = "8";
        const string VERSAO = "v8 12/08/2025";


        // 03/09/21 - Alterado para usar o estado do Prestador para gerar a chave
        // 04/11/21 - Ajustada formatação do valor nas TAGS de Descontos e odas as demais referente a valores

        // 20/11/21 - Enviar nome do municipio e nao apenas o codigo

        const string CABECALHO = "<ns2:cabecalho versao=\"3\" xmlns:ns2=\"http://nfe.sjp.pr.gov.br/cabecalho_v03.xsd\"><versaoDados>3</versaoDados></ns2:cabecalho>";
        const string NAMESPACE = "";
        /// <summary>
        /// Model code written into Id.mod of each converted note, and placed between the CNPJ and
        /// the padded series inside the key built by MontaChaveAcesso.
        /// </summary>
        const string MODELO_NFSE = "98";
        const int SANTIAGO = 4317400;

        /// <summary>
        /// Merges integrador_nfse_complementos.xml into integrador_nfse.xml. For each complemento
        /// node, the last child supplies a value and the node just before it supplies an RPS
        /// reference. Every note whose first child text equals that reference gets a Complemento
        /// element named inutiliza_automaticamente carrying that value. It runs at the start of
        /// each lot send, before the series check and the conversion.
        /// </summary>
        private void Atualiza(string cnpj)
        {
            string complemento = "";
            // Nothing happens unless RetornaArquivo finds the complement file.
            if (RetornaArquivo() == true)
            {
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.Load("integrador_nfse_complementos.xml");
                // FirstChild.NextSibling expects the document to open with an XML declaration, so
                // that the next node is the root element whose children are iterated.
                XmlNode DocElem = xmlDoc.FirstChild.NextSibling;
                foreach (XmlNode node in DocElem)
                {
                    XmlNode child = node.FirstChild;
                    // The first child of each entry is skipped; the scan starts at its second
                    // child and walks the remaining siblings in document order.
                    child = child.NextSibling;
                    while (child != null)
                    {
                        if (child.LocalName.Equals("complemento"))
                        {
                            // The value comes from the last child of complemento and the reference
                            // from its previous sibling, so the element order inside each entry is
                            // part of the file format.
                            XmlNode Prestador_CpfCnpj = child.LastChild;
                            complemento = Prestador_CpfCnpj.InnerText;
                            string Referencia = child.PreviousSibling.InnerText;
                            XmlDocument xmlDocNotas = new XmlDocument();
                            XmlNode DocElemNotas;
                            XmlNode rpsNumero;
                            XmlNode rpsSerie;
                            // integrador_nfse.xml is reloaded for each complemento node and saved
                            // after each match, so additions from earlier complementos are already
                            // on disk when the next one is processed.
                            xmlDocNotas.Load("integrador_nfse.xml");
                            DocElemNotas = xmlDocNotas.FirstChild.NextSibling;
                            foreach (XmlNode node2 in DocElemNotas)
                            {
                                // A note entry is matched only on the text of its first child.
                                rpsNumero = node2.FirstChild;
                                rpsSerie = node2.LastChild;
                                if (rpsNumero.InnerText == Referencia)
                                {
                                    // The new elements take the root's namespace so they sit
                                    // beside the existing note data; a note matched by two
                                    // complementos receives two Complemento elements.
                                    XmlElement nodeParent = xmlDocNotas.CreateElement("Complemento", xmlDocNotas.DocumentElement.NamespaceURI);
                                    XmlElement Campo = xmlDocNotas.CreateElement("Nome", xmlDocNotas.DocumentElement.NamespaceURI);
                                    XmlElement Valor = xmlDocNotas.CreateElement("Valor", xmlDocNotas.DocumentElement.NamespaceURI);
                                    Campo.InnerText = "inutiliza_automaticamente";
                                    Valor.InnerText = complemento;
                                    rpsNumero.ParentNode.AppendChild(nodeParent);
                                    nodeParent.AppendChild(Campo);
                                    nodeParent.AppendChild(Valor);
                                    xmlDocNotas.Save("integrador_nfse.xml");
                                }
                            }

                        }
                        child = child.NextSibling;
                    }
                }
                // Deletion happens only after all entries are merged. If any load or save above
                // throws, the file stays and is processed again on the next send.
                File.Delete("C:\\inetpub\\Services\\IntegradorNFSe\\bin\\integrador_nfse_complementos.xml");
            }
        }

        /// <summary>
        /// Reports VERSAONOVA through the ref argument.
        /// </summary>
        public void Versao(ref string versao)
        {
            versao = VERSAONOVA;
        }

        //INFORMAR AS URL'S DE PRODUÇÃO E HOMOLOGAÇÃO conforme solicitado pelo municipio.
        public void RetornaURLs(ref string producao, ref string homologacao)
        {
            // Fixed production and homologation WSDL addresses returned through the ref arguments;
            // the operation methods use the url parameter they receive instead.
            producao = "https://nfse.MUNICIPIO.UF.gov.br/portal/Servicos?wsdl";
            homologacao = "https://nfsehomol.MUNICIPIO.UF.gov.br/portal/Servicos?wsdl";

        }

        /// <summary>
        /// Has the shape of a RemoteCertificateValidationCallback: it logs the server certificate
        /// name and accepts the TLS connection only when sslPolicyErrors is None.
        /// </summary>
        static bool ValidaCertificado(object sender, X509Certificate certificate, X509Chain chain, System.Net.Security.SslPolicyErrors sslPolicyErrors)
        {
            nfsecomum.Log.WriteLine("Validando certificado: " + certificate.GetName());
            return sslPolicyErrors == System.Net.Security.SslPolicyErrors.None;
        }

        /// <summary>
        /// Reports whether the complement file exists at the fixed absolute path that Atualiza also
        /// deletes.
        /// </summary>
        private bool RetornaArquivo()
        {
            string nomeArquivo = "C:\\inetpub\\Services\\IntegradorNFSe\\bin\\" + "integrador_nfse_complementos.xml";
            if (!File.Exists(nomeArquivo))
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// Sends the first RPS of a lot as a signed envioLote and answers with an
        /// EnviarLoteRpsResposta holding either the protocol or an E99 message. On success it
        /// leaves a lotes file that BeltaroConsultarLoteRps needs to know which series and number
        /// to query.
        /// </summary>
        public void BeltaroEnviarLoteRps(nfsetipos.BeltaroEnviarLoteRpsEnvio envio, string url, X509Certificate2 certificado, ref string resposta)
        {
            // Every public operation logs its name with VERSAO first, which ties each log section
            // to the plugin build that produced it.
            nfsecomum.Log.WriteLine("plugin_ixmenia1 BeltaroEnviarLoteRps " + VERSAO);

            string refProtNF = "";

            // UsaProtocoloTLS flag from the configurator for the lot's CNPJ; only the text "sim",
            // compared case-insensitively, counts as on.
            string temp = Funcoes.FunGenericas.BuscaComplementosConfigurador(envio.EnviarLoteRpsEnvio.LoteRps.CpfCnpj.Item, "UsaProtocoloTLS");

            // RETORNAR O NUMERO DO PROTOCOLO
            Atualiza(envio.ComplementoLote.DadosPrestador.IdentificacaoPrestador.CpfCnpj.Item);
            // Filled with the configurator series when the series check fails, so the error can
            // quote it.
            string mensagem = "";
            // The RPS series must equal the configurator key for the provider. Otherwise nothing
            // is converted or sent, and the final else answers E99 naming both series.
            if (!SerieDiferente(envio.EnviarLoteRpsEnvio.LoteRps.ListaRps[0].InfDeclaracaoPrestacaoServico.Rps.IdentificacaoRps.Serie, envio.ComplementoLote.DadosPrestador.IdentificacaoPrestador.CpfCnpj.Item, ref mensagem))
            {
                // Conversion uses only the first RPS of the list and the lot-level complements in
                // envio.
                nfse_ixmenia1.envioLote Envio = ConverteEnviarLoteRpsEnvio(envio.EnviarLoteRpsEnvio, envio);

                // Serialized into memory and read back as text, so the string can be patched
                // before it is parsed and signed.
                System.IO.Stream stream = new MemoryStream(512000);

                // Cria o serializador e serializa a classe para o stream
                System.Xml.Serialization.XmlSerializer X = new System.Xml.Serialization.XmlSerializer(typeof(nfse_ixmenia1.envioLote));

                X.Serialize(stream, Envio);

                stream.Seek(0, SeekOrigin.Begin);
                byte[] arrBytes = new byte[stream.Length];
                // MemoryStream returns all requested bytes in one Read, so a single call fills the
                // array with the whole document.
                stream.Read(arrBytes, 0, (int)stream.Length);
                String xml = System.Text.Encoding.UTF8.GetString(arrBytes);


                // Both namespace declarations are removed first so the root start tag becomes the
                // bare <envioLote> that the versao replacement needs to find.
                xml = xml.Replace(" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\"", "");
                xml = xml.Replace(" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\"", "");
                xml = xml.Replace("<envioLote>", "<envioLote versao=\"1.0\">");
                // Adds an encoding attribute to a declaration written without one; a declaration
                // in any other form is left as is.
                xml = xml.Replace("<?xml version=\"1.0\"?>", "<?xml version=\"1.0\" encoding=\"UTF-8\"?>");

                nfsecomum.Log.WriteLine("ENVIO convertido\r\n" + xml);
                XmlDocument doc = new XmlDocument();
                // Parsing checks that the patched text is well formed and gives the signer a DOM
                // to work on.
                doc.LoadXml(xml);

                if (certificado != null)
                {
                    // Signing is skipped when no certificate is passed; the element name handed to
                    // the signer differs per operation.
                    nfsecomum.AssinadorXml.AssinaXML(certificado, "NFS-e", null, null, ref doc);
                }

                // From here on the XmlDocument text, not the serialized string, is what gets
                // logged and sent.
                xml = doc.OuterXml;

                nfsecomum.Log.WriteLine("ENVIO assinado\r\n" + xml);

                // ServicePointManager settings are process-wide. Turning off Expect: 100-continue
                // and allowing TLS 1.0 to 1.2 here also affects every later request in the
                // process, including requests from methods that apply these settings only when the
                // flag is on.
                ServicePointManager.Expect100Continue = false;
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls |
                     SecurityProtocolType.Tls11 |
                     SecurityProtocolType.Tls12;

                if (temp.Equals("sim", StringComparison.OrdinalIgnoreCase))
                {
                    ServicePointManager.Expect100Continue = false;
                    ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls |
                         SecurityProtocolType.Tls11 |
                         SecurityProtocolType.Tls12;
                }

                // ENVIA LOTE
                nfse.ServicosService webservice_prefeitura = new nfse.ServicosService();
                // The target address is the caller's url, not the values from RetornaURLs.
                webservice_prefeitura.Url = url;
                // The client certificate is attached only for addresses that begin with lowercase
                // "https"; StartsWith here is case-sensitive.
                if (url.StartsWith("https"))
                {
                    webservice_prefeitura.ClientCertificates.Add(certificado);
                }

                nfsecomum.Log.WriteLine(" NOTA ENVIADA ");
                // Synchronous SOAP call with no surrounding try, so transport or SOAP faults
                // propagate to the host.
                String respostaPrefeitura = webservice_prefeitura.enviarLoteNotas(xml);
                // The raw reply is logged before any parsing, so it is kept even when the parsing
                // below throws.
                nfsecomum.Log.WriteLine("RESPOSTA\r\n" + respostaPrefeitura);

                // Filled from the first cLote of the reply, and returned to the host as the lot's
                // protocol.
                string numeroProtocolo = "";
                string msgProtocolo = "";

                // VerificaRetornoOK treats only a first sit of 100 as acceptance. A first sit of
                // 200 also fills msgProtocolo with the text prepared by retornaMotivo.
                if (VerificaRetornoOK(respostaPrefeitura, ref numeroProtocolo, ref msgProtocolo) == false)
                {
                    //PEGA MENSSAGEM DO ERRO PARA RETORNAR (msgProtocolo)
                    if (!msgProtocolo.Equals(""))
                    {
                        // SecurityElement.Escape turns <, >, &, quotes and apostrophes in the
                        // municipality's reason into entities inside Mensagem.
                        resposta = "<EnviarLoteRpsResposta xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\" xmlns=\"http://www.abrasf.org.br/nfse.xsd\">" +
"<ListaMensagemRetorno><MensagemRetorno>" +
"<Codigo>E99</Codigo>" +
"<Mensagem>" + System.Security.SecurityElement.Escape(msgProtocolo) + "</Mensagem>" +
"<Correcao>Corrigir dados de envio da nota NFS-e</Correcao>" +
"</MensagemRetorno>" +
"</ListaMensagemRetorno></EnviarLoteRpsResposta>";
                    }
                    else
                    {
                        // Used when the reply was not accepted and gave no reason, for example
                        // when sit is some other code or absent, or when the mot text was emptied.
                        resposta = "<EnviarLoteRpsResposta xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\" xmlns=\"http://www.abrasf.org.br/nfse.xsd\">" +
"<ListaMensagemRetorno><MensagemRetorno>" +
"<Codigo>E99</Codigo>" +
"<Mensagem>lote( " + envio.EnviarLoteRpsEnvio.LoteRps.NumeroLote + " )  enviando não recebido pela prefeitura</Mensagem>" +
"<Correcao>Verificar dados do lote enviado ou enviar um outro número de lote</Correcao>" +
"</MensagemRetorno>" +
"</ListaMensagemRetorno></EnviarLoteRpsResposta>";
                    }
                }    
                else
                {
                        // DataRecebimento is filled from the RPS emission date, not from any time
                        // in the municipality's reply.
                        resposta = "<EnviarLoteRpsResposta xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\" xmlns=\"http://www.abrasf.org.br/nfse.xsd\">" +
                    "<NumeroLote>" + envio.EnviarLoteRpsEnvio.LoteRps.NumeroLote + "</NumeroLote>"  +
                    "<DataRecebimento>" + envio.EnviarLoteRpsEnvio.LoteRps.ListaRps[0].InfDeclaracaoPrestacaoServico.Rps.DataEmissao.ToString("yyyy-MM-ddTHH:mm:ss")+"</DataRecebimento>" +
                    "<Protocolo>" + numeroProtocolo + "</Protocolo>" +
                    "</EnviarLoteRpsResposta>";
                    // File name for the later lookup: the provider CNPJ of the first RPS, a dot,
                    // then the cLote returned as protocol.
                    refProtNF = envio.EnviarLoteRpsEnvio.LoteRps.ListaRps[0].InfDeclaracaoPrestacaoServico.Prestador.CpfCnpj.Item + "." + numeroProtocolo;
                    // The RPS number goes through int to drop leading zeros. For example, "000045"
                    // becomes "45", the same form the conversion wrote into nNFSe.
                    int numero = Convert.ToInt32(envio.EnviarLoteRpsEnvio.LoteRps.ListaRps[0].InfDeclaracaoPrestacaoServico.Rps.IdentificacaoRps.Numero);
                    string chave = envio.EnviarLoteRpsEnvio.LoteRps.ListaRps[0].InfDeclaracaoPrestacaoServico.Rps.IdentificacaoRps.Serie.Trim() + "." + numero.ToString();
                    // GravaArquivo takes the content first and the file name second, so this
                    // writes series.number into lotes\CNPJ.protocol; an existing file of that name
                    // is kept unchanged.
                    GravaArquivo(chave, refProtNF);
                }

            }
            else
            {
                // E99 answer for a series mismatch, quoting the configurator value from
                // SerieDiferente next to the series in the RPS.
                resposta = "<EnviarLoteRpsResposta xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\" xmlns=\"http://www.abrasf.org.br/nfse.xsd\">" +
"<ListaMensagemRetorno><MensagemRetorno>" +
"<Codigo>E99</Codigo>" +
"<Mensagem>A serie [" + mensagem + "] no campo 'Chave' do configurador não é a mesma da Serie[" + envio.EnviarLoteRpsEnvio.LoteRps.ListaRps[0].InfDeclaracaoPrestacaoServico.Rps.IdentificacaoRps.Serie + "], que esta sendo enviada para a Prefeitura!</Mensagem>" +
"<Correcao>Colocar a serie correta no configurador do Integrador. As duas series devem possuir valores identicos</Correcao>" +
"</MensagemRetorno>" +
"</ListaMensagemRetorno></EnviarLoteRpsResposta>";

            }
        }

        /// <summary>
        /// Consults a lot in two steps. PedidoStatusLote first checks the lot's critique and stores
        /// the access key. Only if the lot is accepted are its notes fetched with
        /// obterLoteNotaFiscal and returned as CompNfse. A rejected lot yields the critique
        /// messages and, when allowed by the configurator, an inutilização of the RPS number
        /// recorded for the protocol.
        /// </summary>
        public void BeltaroConsultarLoteRps(nfsetipos.BeltaroConsultarLoteRpsEnvio envio, string url, X509Certificate2 certificado, ref string resposta)
        {
            nfsecomum.Log.WriteLine("plugin_ixmenia1 BeltaroConsultarLoteRps " + VERSAO);
            string temp = Funcoes.FunGenericas.BuscaComplementosConfigurador(envio.ConsultarLoteRpsEnvio.Prestador.CpfCnpj.Item, "UsaProtocoloTLS");
            // TENTAR RETORNAR O NUMERO DAS NOTAS
            string respostaProtocolo = "";

            // PedidoStatusLote must run first. On success it writes the access-key file that
            // MontaCompNfse reads back as CodigoVerificacao; on failure it fills respostaProtocolo
            // with a Situacao 3 response.
            if (PedidoStatusLote(envio, url, certificado, ref respostaProtocolo))
            {
                // Asks for a single note, using the series and number that the lot send stored
                // under lotes\CNPJ.protocol.
                nfse_ixmenia1.pedidoLoteNFSe pedido = ConverteConsultarLoteRpsEnvio(envio.ConsultarLoteRpsEnvio);
                System.IO.Stream stream = new MemoryStream(512000);
                System.Xml.Serialization.XmlSerializer X = new System.Xml.Serialization.XmlSerializer(typeof(nfse_ixmenia1.pedidoLoteNFSe));
                X.Serialize(stream, pedido);

                stream.Seek(0, SeekOrigin.Begin);
                byte[] arrBytes = new byte[stream.Length];
                stream.Read(arrBytes, 0, (int)stream.Length);
                String xml = System.Text.Encoding.UTF8.GetString(arrBytes);

                // The root start tag is replaced only when it matches this exact text, attribute
                // order included; any other form is sent as serialized.
                xml = xml.Replace("<pedidoLoteNFSe xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\">",
                    "<pedidoLoteNFSe versao=\"1.0\">");

                nfsecomum.Log.WriteLine("ENVIO convertido\r\n" + xml);
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(xml);

                if (certificado != null)
                {
                    // Query requests are signed against the serieNotaFiscal element.
                    nfsecomum.AssinadorXml.AssinaXML(certificado, "serieNotaFiscal", null, null, ref doc);
                }
               
                xml = doc.OuterXml;

                nfsecomum.Log.WriteLine("ENVIO assinado\r\n" + xml);


                // Unlike the send, this method applies the TLS settings only when the configurator
                // flag is "sim".
                if (temp.Equals("sim", StringComparison.OrdinalIgnoreCase))            
                {
                    ServicePointManager.Expect100Continue = false;
                    ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls |
                         SecurityProtocolType.Tls11 |
                         SecurityProtocolType.Tls12;
                }


                nfse.ServicosService webservice_prefeitura = new nfse.ServicosService();

                webservice_prefeitura.Url = url;
                if (url.StartsWith("https"))
                {
                    webservice_prefeitura.ClientCertificates.Add(certificado);
                }
                // The call is outside the try, so a failing request reaches the host as an
                // exception instead of the E99 answer below.
                string respostaPrefeitura = webservice_prefeitura.obterLoteNotaFiscal(xml);
                nfsecomum.Log.WriteLine("RESPOSTA\r\n" + respostaPrefeitura);
                try
                {

                    XmlDocument xmlDoc = new XmlDocument();
                    XmlNodeList elemList = null;
                    xmlDoc.LoadXml(respostaPrefeitura);
                    // sit is searched in any namespace, and only its first occurrence decides the
                    // outcome.
                    elemList = xmlDoc.GetElementsByTagName("sit", "*");
                    if ((elemList != null) && (elemList.Count > 0) && (elemList[0].InnerText.Equals("100")))
                    {
                        // A first sit of 100 gives Situacao 4 with the note list built from the
                        // reply.
                        resposta = "<?xml version=\"1.0\" encoding=\"UTF-8\"?><ConsultarLoteRpsResposta xmlns=\"http://www.abrasf.org.br/nfse.xsd\"><Situacao>4</Situacao>" +
                        "<ListaNfse>" + MontaCompNfse(respostaPrefeitura, envio.ConsultarLoteRpsEnvio.Prestador.CpfCnpj.Item) + "</ListaNfse></ConsultarLoteRpsResposta>";
                    }
                    else
                    {
                        // The first mot is read without a count check; if the reply has none, the
                        // index throws and the catch answers Situacao 1.
                        XmlNodeList motList = xmlDoc.GetElementsByTagName("mot", "*");

                        // RETORNAR XML COMP NFSE COM  <ListaMensagemRetorno> de NFSE
                        string listaErro = "";
                        // Situation defaults to 3, and a first sit of 217 maps to 2; every other
                        // non-100 code keeps 3.
                        string situacao = "3";
                        if ((elemList != null) && (elemList.Count > 0) && (elemList[0].InnerText.Equals("217")))
                            situacao = "2";

                       // The error code is the four characters starting at index 5 of the first
                       // mot; for example, "ABCDE1234 text" gives "1234". A mot shorter than nine
                       // characters throws and ends in the catch.
                       listaErro = listaErro + "<MensagemRetorno><Codigo>" + motList[0].InnerText.Substring(5, 4) + "</Codigo><Mensagem>" + System.Security.SecurityElement.Escape(motList[0].InnerText) + "</Mensagem></MensagemRetorno>";

                        resposta = "<ConsultarLoteRpsResposta xmlns=\"http://www.abrasf.org.br/nfse.xsd\"><Situacao>" + situacao + "</Situacao>" +
                            "<ListaMensagemRetorno>" + listaErro + "</ListaMensagemRetorno></ConsultarLoteRpsResposta>";
                    }


                }
                catch
                {
                    nfsecomum.Log.WriteLine("Nota com erro 2: catch");
                    // Any exception while reading the reply, including a reply that is not XML,
                    // becomes Situacao 1 with a generic E99.
                    resposta = "<ConsultarLoteRpsResposta xmlns=\"http://www.abrasf.org.br/nfse.xsd\"><Situacao>1</Situacao>" +
                    "<ListaMensagemRetorno><MensagemRetorno>" +
                    "<Codigo>E99</Codigo>" +
                    "<Mensagem>Erro de exceção no plugin_ixmenia1</Mensagem>" +
                    "<Correcao>Verficiar Log do integrador para identificar erro.</Correcao>" +
                    "</MensagemRetorno>" +
                    "</ListaMensagemRetorno></ConsultarLoteRpsResposta>";
                }

            }
            else   
            // INUTILIZA NUMERO DA NOTA
            {
                // Reached when PedidoStatusLote rejected the lot; the same CNPJ.protocol file
                // supplies the series and number to release.
                string refProtNF = envio.ConsultarLoteRpsEnvio.Prestador.CpfCnpj.Item + "." + envio.ConsultarLoteRpsEnvio.Protocolo;
                string protocolo = BuscaProtocolo(refProtNF);
                string numero = "";
                string serie = "";
                montaNumeroSerie(protocolo, ref numero, ref serie);
                // When no lotes file exists for the protocol, BuscaProtocolo gives an empty
                // string, no number is found, and the rejection is returned unchanged.
                if (numero == "")
                {
                    resposta = respostaProtocolo;
                }
                else
                {
                    // INUTILIZA NUMERO NOTA
                    string temComplemento = Funcoes.FunGenericas.BuscaComplementosConfigurador(envio.ConsultarLoteRpsEnvio.Prestador.CpfCnpj.Item, "inutiliza_automaticamente");
                    nfsecomum.Log.WriteLine("Faz inutilização: " + temComplemento);
                    string resposta2 = "";
                    // An empty configurator value counts as consent, as does S in any case; any
                    // other value, such as N, skips the inutilização.
                    if ((temComplemento.Equals("")) || (temComplemento.ToUpper().Equals("S")))
                        InutilizaNumeroNota(envio.ConsultarLoteRpsEnvio.Prestador.CpfCnpj.Item, serie, numero, url, certificado, ref resposta2);
                    // The answer stays the PedidoStatusLote rejection. A non-empty E90 entry from
                    // InutilizaNumeroNota is spliced in before the closing ListaMensagemRetorno
                    // tag so it joins the existing list. This path is not inside a try, so
                    // exceptions from the inutilização reach the host.
                    resposta = respostaProtocolo;
                    if (!resposta2.Equals(""))
                        resposta = resposta.Replace("</ListaMensagemRetorno>", resposta2 + "</ListaMensagemRetorno>");


                }

            }

        }


        /// <summary>
        /// Not supported here: always answers with the host's not-implemented response.
        /// </summary>
        public void BeltaroEnviarLoteRpsSincrono(nfsetipos.BeltaroEnviarLoteRpsEnvio envio, string url, X509Certificate2 certificado, int tentativas, int intervalo, ref string resposta)
        {
            nfsecomum.Log.WriteLine("plugin_ixmenia1 BeltaroEnviarLoteRpsSincrono " + VERSAO);
            resposta = nfsecomum.Rotinas.OperacaoNaoImplementada("EnviarLoteRpsSincrono");
        }

        /// <summary>
        /// Queries one note by RPS number and series through obterLoteNotaFiscal. On acceptance it
        /// returns the CompNfse built from the reply. Otherwise it returns the first mot as an
        /// error and, unless the configurator disables it, requests inutilização of that RPS
        /// number, appending the E90 confirmation to the error list.
        /// </summary>
        public void BeltaroConsultarNfseRps(nfsetipos.BeltaroConsultarNfseRpsEnvio envio, string url, X509Certificate2 certificado, ref string resposta)
        {
            nfsecomum.Log.WriteLine("plugin_ixmenia1 BeltaroConsultarNfseRps " + VERSAO);
            string temp = Funcoes.FunGenericas.BuscaComplementosConfigurador(envio.ConsultarNfseRpsEnvio.Prestador.CpfCnpj.Item, "UsaProtocoloTLS");
            // Number and series come straight from the request, so no lotes file is read to build
            // this query.
            nfse_ixmenia1.pedidoLoteNFSe pedido = ConverteConsultarNfseRpsEnvio(envio.ConsultarNfseRpsEnvio);
            System.IO.Stream stream = new MemoryStream(512000);
            System.Xml.Serialization.XmlSerializer X = new System.Xml.Serialization.XmlSerializer(typeof(nfse_ixmenia1.pedidoLoteNFSe));
            X.Serialize(stream, pedido);

            stream.Seek(0, SeekOrigin.Begin);
            byte[] arrBytes = new byte[stream.Length];
            stream.Read(arrBytes, 0, (int)stream.Length);
            String xml = System.Text.Encoding.UTF8.GetString(arrBytes);

            xml = xml.Replace("<pedidoLoteNFSe xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\">",
                    "<pedidoLoteNFSe versao=\"1.0\">");


            nfsecomum.Log.WriteLine("ENVIO convertido\r\n" + xml);
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(xml);

            if (certificado != null)
            {
                nfsecomum.AssinadorXml.AssinaXML(certificado, "serieNotaFiscal", null, null, ref doc);
            }

            xml = doc.OuterXml;

            nfsecomum.Log.WriteLine("ENVIO assinado\r\n" + xml);

            if (temp.Equals("sim", StringComparison.OrdinalIgnoreCase))            
            {
                ServicePointManager.Expect100Continue = false;
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls |
                     SecurityProtocolType.Tls11 |
                     SecurityProtocolType.Tls12;
            }

            nfse.ServicosService webservice_prefeitura = new nfse.ServicosService();

            webservice_prefeitura.Url = url;
            // Expect: 100-continue is switched off here even when the TLS flag is not set.
            ServicePointManager.Expect100Continue = false;
            if (url.StartsWith("https"))
            {
                webservice_prefeitura.ClientCertificates.Add(certificado);
            }
            string respostaPrefeitura = webservice_prefeitura.obterLoteNotaFiscal(xml);
            nfsecomum.Log.WriteLine("RESPOSTA\r\n" + respostaPrefeitura);
            try
            {

                XmlDocument xmlDoc = new XmlDocument();
                XmlNodeList elemList = null;
                xmlDoc.LoadXml(respostaPrefeitura);
                elemList = xmlDoc.GetElementsByTagName("sit", "*");
                // A first sit of 100 means the note exists; its data comes only from the reply and
                // the stored access key.
                if ((elemList != null) && (elemList.Count > 0) && (elemList[0].InnerText.Equals("100")))
                {
                    resposta = "<?xml version=\"1.0\" encoding=\"UTF-8\"?><ConsultarNfseRpsResposta xmlns=\"http://www.abrasf.org.br/nfse.xsd\">" +
                    MontaCompNfse(respostaPrefeitura, envio.ConsultarNfseRpsEnvio.Prestador.CpfCnpj.Item) + "</ConsultarNfseRpsResposta>";
                }
                else
                {
                    // Same error extraction as in the lot query: first mot in any namespace, with
                    // the code taken from the four characters at index 5.
                    elemList = xmlDoc.GetElementsByTagName("mot", "*");
                    // RETORNAR XML COMP NFSE COM  <ListaMensagemRetorno> de NFSE
                    string listaErro = "";
                    listaErro = listaErro + "<MensagemRetorno><Codigo>" + elemList[0].InnerText.Substring(5, 4) + "</Codigo><Mensagem>" + System.Security.SecurityElement.Escape(elemList[0].InnerText) + "</Mensagem></MensagemRetorno>";
                    resposta = "<ConsultarNfseRpsResposta xmlns=\"http://www.abrasf.org.br/nfse.xsd\"><ListaMensagemRetorno>" + listaErro + "</ListaMensagemRetorno></ConsultarNfseRpsResposta>";
                    // INUTILIZA NUMERO DA NOTA
                    string listaErro2 = "";
                    // The number passes through int, so "0012" is sent for inutilização as "12";
                    // non-numeric text throws and ends in the catch.
                    int numero = Convert.ToInt32(envio.ConsultarNfseRpsEnvio.IdentificacaoRps.Numero);
                    string temComplemento = Funcoes.FunGenericas.BuscaComplementosConfigurador(envio.ConsultarNfseRpsEnvio.Prestador.CpfCnpj.Item, "inutiliza_automaticamente");
                    // Inutilização follows any rejected query without inspecting the reason, as
                    // long as inutiliza_automaticamente is empty or S.
                    if ((temComplemento.Equals("")) || (temComplemento.ToUpper().Equals("S")))
                        InutilizaNumeroNota(envio.ConsultarNfseRpsEnvio.Prestador.CpfCnpj.Item, envio.ConsultarNfseRpsEnvio.IdentificacaoRps.Serie.Trim(), numero.ToString(), url, certificado, ref listaErro2);
                    // listaErro2 stays empty unless the inutilização reply contained
                    // protocolosInutilizacao.
                    if (!listaErro2.Equals(""))
                        resposta = resposta.Replace("</ListaMensagemRetorno>", listaErro2 + "</ListaMensagemRetorno>");
                }


            }
            catch
            {
                nfsecomum.Log.WriteLine("Nota com erro 2: catch");
                // Exceptions from parsing, a missing mot or the inutilização call all end here
                // with E99. In the last case the inutilização request may already have been sent.
                resposta = "<ConsultarNfseRpsResposta xmlns=\"http://www.abrasf.org.br/nfse.xsd\"><ListaMensagemRetorno><MensagemRetorno>" +
                    "<Codigo>E99</Codigo>" +
                    "<Mensagem>Erro de exceção no plugin_ixmenia1</Mensagem>" +
                    "<Correcao>Verficiar Log do integrador para identificar erro.</Correcao>" +
                    "</MensagemRetorno>" +
                    "</ListaMensagemRetorno></ConsultarNfseRpsResposta>";
            }
        }


        /// <summary>
        /// Handles a range query by asking only for the initial number of the range, with the
        /// series taken from the provider's configurator key. The reply is mapped like the other
        /// queries, without any inutilização.
        /// </summary>
        public void BeltaroConsultarNfse(nfsetipos.BeltaroConsultarNfseEnvio envio, string url, X509Certificate2 certificado, ref string resposta)
        {
            nfsecomum.Log.WriteLine("plugin_ixmenia1 BeltaroConsultarNfse " + VERSAO);
            string temp = Funcoes.FunGenericas.BuscaComplementosConfigurador(envio.ConsultarNfseFaixaEnvio.Prestador.CpfCnpj.Item, "UsaProtocoloTLS");
            // ConverteConsultarNfseEnvio sets notaFinal equal to notaInicial, so the request
            // covers one note regardless of the final number given.
            nfse_ixmenia1.pedidoLoteNFSe pedido = ConverteConsultarNfseEnvio(envio.ConsultarNfseFaixaEnvio);
            System.IO.Stream stream = new MemoryStream(512000);
            System.Xml.Serialization.XmlSerializer X = new System.Xml.Serialization.XmlSerializer(typeof(nfse_ixmenia1.pedidoLoteNFSe));
            X.Serialize(stream, pedido);

            stream.Seek(0, SeekOrigin.Begin);
            byte[] arrBytes = new byte[stream.Length];
            stream.Read(arrBytes, 0, (int)stream.Length);
            String xml = System.Text.Encoding.UTF8.GetString(arrBytes);

            xml = xml.Replace("<pedidoLoteNFSe xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\">",
                    "<pedidoLoteNFSe versao=\"1.0\">");

            nfsecomum.Log.WriteLine("ENVIO convertido\r\n" + xml);
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(xml);

            if (certificado != null)
            {
                nfsecomum.AssinadorXml.AssinaXML(certificado, "serieNotaFiscal", null, null, ref doc);
            }

            xml = doc.OuterXml;

            nfsecomum.Log.WriteLine("ENVIO assinado\r\n" + xml);

            if (temp.Equals("sim", StringComparison.OrdinalIgnoreCase))            
            {
                ServicePointManager.Expect100Continue = false;
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls |
                     SecurityProtocolType.Tls11 |
                     SecurityProtocolType.Tls12;
            }

            nfse.ServicosService webservice_prefeitura = new nfse.ServicosService();

            webservice_prefeitura.Url = url;
            if (url.StartsWith("https"))
            {
                webservice_prefeitura.ClientCertificates.Add(certificado);
            }
            string respostaPrefeitura = webservice_prefeitura.obterLoteNotaFiscal(xml);
            nfsecomum.Log.WriteLine("RESPOSTA\r\n" + respostaPrefeitura);
            try
            {

                XmlDocument xmlDoc = new XmlDocument();
                XmlNodeList elemList = null;
                xmlDoc.LoadXml(respostaPrefeitura);
                elemList = xmlDoc.GetElementsByTagName("sit", "*");
                if ((elemList != null) && (elemList.Count > 0) && (elemList[0].InnerText.Equals("100")))
                {
                    // The note data is wrapped in ListaNfse inside ConsultarNfseFaixaResposta.
                    resposta = "<?xml version=\"1.0\" encoding=\"UTF-8\"?><ConsultarNfseFaixaResposta xmlns=\"http://www.abrasf.org.br/nfse.xsd\">" +
                    "<ListaNfse>" + MontaCompNfse(respostaPrefeitura, envio.ConsultarNfseFaixaEnvio.Prestador.CpfCnpj.Item) + "</ListaNfse></ConsultarNfseFaixaResposta>";
                }
                else
                {
                    elemList = xmlDoc.GetElementsByTagName("mot", "*");
                    // RETORNAR XML COMP NFSE COM  <ListaMensagemRetorno> de NFSE
                    string listaErro = "";
                    listaErro = listaErro + "<MensagemRetorno><Codigo>" + elemList[0].InnerText.Substring(5, 4) + "</Codigo><Mensagem>" + System.Security.SecurityElement.Escape(elemList[0].InnerText) + "</Mensagem></MensagemRetorno>";
                    resposta = "<ConsultarNfseFaixaResposta xmlns=\"http://www.abrasf.org.br/nfse.xsd\"><ListaMensagemRetorno>" + listaErro + "</ListaMensagemRetorno></ConsultarNfseFaixaResposta>";
                }


            }
            catch
            {
                nfsecomum.Log.WriteLine("Nota com erro 2: catch");
                // Covers parse failures and replies that have neither a sit of 100 nor any mot.
                resposta = "<ConsultarNfseFaixaResposta xmlns=\"http://www.abrasf.org.br/nfse.xsd\"><ListaMensagemRetorno><MensagemRetorno>" +
                    "<Codigo>E99</Codigo>" +
                    "<Mensagem>Erro de exceção no plugin_ixmenia1</Mensagem>" +
                    "<Correcao>Verficiar Log do integrador para identificar erro.</Correcao>" +
                    "</MensagemRetorno>" +
                    "</ListaMensagemRetorno></ConsultarNfseFaixaResposta>";
            }
        }

        /// <summary>
        /// Cancels a note. Cancellation code 5 becomes an inutilização of the note number through
        /// InutilizaNumeroNotaViaCancel. Any other code sends pedCancelaNFSe carrying the access
        /// key stored when the lot was checked.
        /// </summary>
        public void BeltaroCancelarNfse(nfsetipos.BeltaroCancelarNfseEnvio envio, string url, X509Certificate2 certificado, ref string resposta)
        {
            nfsecomum.Log.WriteLine("plugin_ixmenia1 BeltaroCancelarNfse " + VERSAO);
            string temp = Funcoes.FunGenericas.BuscaComplementosConfigurador(envio.CancelarNfseEnvio.Pedido.InfPedidoCancelamento.IdentificacaoNfse.CpfCnpj.Item, "UsaProtocoloTLS");

            // Code 5 never calls cancelarNotaFiscal; the number is released instead, and the whole
            // answer is built by InutilizaNumeroNotaViaCancel.
            if (envio.CancelarNfseEnvio.Pedido.InfPedidoCancelamento.CodigoCancelamento == 5)
            {
                //substituida
                string mensagemNotaCancelada2 = "";
                // The series comes from the trimmed configurator key, because the cancel request
                // carries only the note number.
                string strSerie = Funcoes.FunGenericas.BuscaChaveConfigurador(envio.CancelarNfseEnvio.Pedido.InfPedidoCancelamento.IdentificacaoNfse.CpfCnpj.Item).Trim();
                // retornaNumeroNfse normalizes the note number before it is sent for inutilização.
                InutilizaNumeroNotaViaCancel(envio.CancelarNfseEnvio.Pedido.InfPedidoCancelamento.IdentificacaoNfse.CpfCnpj.Item, strSerie, retornaNumeroNfse(envio.CancelarNfseEnvio.Pedido.InfPedidoCancelamento.IdentificacaoNfse.Numero), url, certificado, ref mensagemNotaCancelada2, envio);
                resposta = mensagemNotaCancelada2;
            }
            else
            {
                // ConverteCancelarNfseEnvio looks up lotes\CNPJ.series.number; if that file cannot
                // be read, chvAcessoNFSe is sent empty.
                nfse_ixmenia1.pedCancelaNFSe pedido = ConverteCancelarNfseEnvio(envio.CancelarNfseEnvio);
                System.IO.Stream stream = new MemoryStream(512000);
                System.Xml.Serialization.XmlSerializer X = new System.Xml.Serialization.XmlSerializer(typeof(nfse_ixmenia1.pedCancelaNFSe));
                X.Serialize(stream, pedido);

                stream.Seek(0, SeekOrigin.Begin);
                byte[] arrBytes = new byte[stream.Length];
                stream.Read(arrBytes, 0, (int)stream.Length);
                String xml = System.Text.Encoding.UTF8.GetString(arrBytes);

                // Logged before the root tag is patched, so the log shows the raw serialized form.
                nfsecomum.Log.WriteLine("ENVIO convertido\r\n" + xml);

                xml = xml.Replace("<pedCancelaNFSe xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\">",
                    "<pedCancelaNFSe versao=\"1.0\">");
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(xml);

                if (certificado != null)
                {
                    // The document text replaces xml only inside this block; without a certificate
                    // the patched string is sent as it is.
                    nfsecomum.AssinadorXml.AssinaXML(certificado, "motivo", null, null, ref doc);
                    xml = doc.OuterXml;
                }

                nfsecomum.Log.WriteLine("ENVIO assinado\r\n" + xml);

                if (temp.Equals("sim", StringComparison.OrdinalIgnoreCase))
                {
                    ServicePointManager.Expect100Continue = false;
                    ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls |
                         SecurityProtocolType.Tls11 |
                         SecurityProtocolType.Tls12;
                }

                nfse.ServicosService webservice_prefeitura = new nfse.ServicosService();

                webservice_prefeitura.Url = url;
                if (url.StartsWith("https"))
                {
                    webservice_prefeitura.ClientCertificates.Add(certificado);
                }
                // cancelarNotaFiscal is called outside the try, so its failures reach the host
                // directly.
                string respostaPrefeitura = webservice_prefeitura.cancelarNotaFiscal(xml);
                nfsecomum.Log.WriteLine("RESPOSTA\r\n" + respostaPrefeitura);
                try
                {

                    XmlDocument xmlDoc = new XmlDocument();
                    XmlNodeList elemList = null;
                    xmlDoc.LoadXml(respostaPrefeitura);
                    elemList = xmlDoc.GetElementsByTagName("sit", "*");
                    if ((elemList != null) && (elemList.Count > 0) && (elemList[0].InnerText.Equals("100")))
                    {
                        // MontaRetCancelamento reads CNPJ and dhRecbto from the reply; if either
                        // is absent its index throws and the catch below answers E99.
                        resposta = "<?xml version=\"1.0\" encoding=\"UTF-8\"?><CancelarNfseResposta xmlns=\"http://www.abrasf.org.br/nfse.xsd\">" +
                        MontaRetCancelamento(respostaPrefeitura, envio) + "</CancelarNfseResposta>";
                    }
                    else
                    {
                        elemList = xmlDoc.GetElementsByTagName("mot", "*");
                        // respostaPrefeitura is reused to hold the formatted error entry, which is
                        // then wrapped in the list.
                        respostaPrefeitura = "<MensagemRetorno><Codigo>" + elemList[0].InnerText.Substring(5, 4) + "</Codigo><Mensagem>" + System.Security.SecurityElement.Escape(elemList[0].InnerText) + "</Mensagem></MensagemRetorno>";
                        resposta = "<CancelarNfseResposta xmlns=\"http://www.abrasf.org.br/nfse.xsd\"><ListaMensagemRetorno>" + respostaPrefeitura + "</ListaMensagemRetorno></CancelarNfseResposta>";
                    }


                }
                catch
                {
                    nfsecomum.Log.WriteLine("Nota com erro 2: catch");
                    resposta = "<CancelarNfseResposta xmlns=\"http://www.abrasf.org.br/nfse.xsd\"><ListaMensagemRetorno><MensagemRetorno>" +
                        "<Codigo>E99</Codigo>" +
                        "<Mensagem>Erro de exceção no plugin_ixmenia1</Mensagem>" +
                        "<Correcao>Verficiar Log do integrador para identificar erro.</Correcao>" +
                        "</MensagemRetorno>" +
                        "</ListaMensagemRetorno></CancelarNfseResposta>";
                }
            }
        }


        /// <summary>
        /// Asks obterCriticaLote for the status of the lot whose protocol the host supplies. On
        /// acceptance it stores the returned access key under lotes\CNPJ.series.number and returns
        /// true. Otherwise it fills resposta with a Situacao 3 ConsultarLoteRpsResposta listing the
        /// mot texts and returns false.
        /// </summary>
        public bool PedidoStatusLote(nfsetipos.BeltaroConsultarLoteRpsEnvio envio, string url, X509Certificate2 certificado, ref string resposta)
        {
            nfsecomum.Log.WriteLine("plugin_ixmenia1 PedidoStatusLote " + VERSAO);
            string temp = Funcoes.FunGenericas.BuscaComplementosConfigurador(envio.ConsultarLoteRpsEnvio.Prestador.CpfCnpj.Item, "UsaProtocoloTLS");
            string xml;
            // Built by string concatenation rather than serialization; CNPJ and protocol are
            // inserted as given, without escaping.
            xml = "<?xml version=\"1.0\" encoding=\"UTF-8\"?><pedidoStatusLote versao=\"1.0\"><CNPJ>" +
              envio.ConsultarLoteRpsEnvio.Prestador.CpfCnpj.Item + "</CNPJ><cLote>" + envio.ConsultarLoteRpsEnvio.Protocolo + "</cLote></pedidoStatusLote>";
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(xml);

            if (certificado != null)
            {
                // Status requests are signed against the cLote element.
                nfsecomum.AssinadorXml.AssinaXML(certificado, "cLote", null, null, ref doc);
            }

            xml = doc.OuterXml;

            nfsecomum.Log.WriteLine("ENVIO assinado\r\n" + xml);

            if (temp.Equals("sim", StringComparison.OrdinalIgnoreCase))            
            {
                ServicePointManager.Expect100Continue = false;
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls |
                     SecurityProtocolType.Tls11 |
                     SecurityProtocolType.Tls12;
            }

            nfse.ServicosService webservice_prefeitura = new nfse.ServicosService();

            webservice_prefeitura.Url = url;
            ServicePointManager.Expect100Continue = false;
            if (url.StartsWith("https"))
            {
                webservice_prefeitura.ClientCertificates.Add(certificado);
            }
            nfsecomum.Log.WriteLine(" obterCriticaLote() Enviado ");
            // This reply is where the access key chvAcessoNFSe is obtained; it is later used as
            // CodigoVerificacao and in cancellation.
            string retorno = webservice_prefeitura.obterCriticaLote(xml);
            nfsecomum.Log.WriteLine("RESPOSTA\r\n" + retorno);

            string numeroProtocolo = "";

            // Accepted only when the first sit is 100 and any second sit is not 200.
            if (VerificaRetornoOKRetChaveAcesso(retorno, ref numeroProtocolo) == false)
            {
                string listaErro = retornaMesagemRetorno(retorno);
                // retornaMesagemRetorno writes an empty Correcao in every entry; it is removed
                // here so each entry has only Codigo and Mensagem.
                listaErro = listaErro.Replace("<Correcao></Correcao>", "");
                resposta = "<ConsultarLoteRpsResposta xmlns=\"http://www.abrasf.org.br/nfse.xsd\"><Situacao>3</Situacao>" +
                            "<ListaMensagemRetorno>" + listaErro + "</ListaMensagemRetorno></ConsultarLoteRpsResposta>";
                return false;
            }
            else
            {
                string refProtNF = envio.ConsultarLoteRpsEnvio.Prestador.CpfCnpj.Item + "." + envio.ConsultarLoteRpsEnvio.Protocolo;
                // Recovers the series.number written by the lot send. If the file is missing both
                // parts stay empty and the key file is named with the CNPJ followed by two dots.
                string protocolo = BuscaProtocolo(refProtNF);
                string serie = "";
                string numero = "";
                montaNumeroSerie(protocolo, ref numero, ref serie);
                // Builds the key-file name; for a CNPJ C, series 1 and number 45 it is C.1.45.
                string[] registros = { envio.ConsultarLoteRpsEnvio.Prestador.CpfCnpj.Item, ".", serie.Trim(), ".", numero.Trim() };
                refProtNF = String.Concat(registros);
                // Content first, name second: the access key is written into that file. An
                // existing file is not overwritten, so the first key stored for a note is the one
                // later read.
                GravaArquivo(numeroProtocolo, refProtNF);
                return true;
            }
        }

        /// <summary>
        /// Requests inutilização of one series and number. When the reply contains
        /// protocolosInutilizacao, it sets retorno to an E90 entry meant to be spliced into an
        /// existing ListaMensagemRetorno; otherwise retorno keeps the value the caller passed in.
        /// </summary>
        public void InutilizaNumeroNota(string cnpj, string serie, string numero, string url, X509Certificate2 certificado, ref string retorno)
        {
            nfsecomum.Log.WriteLine("plugin_ixmenia1 InutilizaNumeroNota " + VERSAO);
            nfse_ixmenia1.solicitacaoInutilizacao inutiliza = ConverteInutilizaEnvio(cnpj, serie, numero);
            System.IO.Stream stream = new MemoryStream(512000);
            System.Xml.Serialization.XmlSerializer X = new System.Xml.Serialization.XmlSerializer(typeof(nfse_ixmenia1.solicitacaoInutilizacao));
            X.Serialize(stream, inutiliza);

            stream.Seek(0, SeekOrigin.Begin);
            byte[] arrBytes = new byte[stream.Length];
            stream.Read(arrBytes, 0, (int)stream.Length);
            String xml = System.Text.Encoding.UTF8.GetString(arrBytes);
            nfsecomum.Log.WriteLine("ENVIO convertido\r\n" + xml);
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(xml);

            if (certificado != null)
            {
                // Inutilização requests are signed against the numerosInutilizados element.
                nfsecomum.AssinadorXml.AssinaXML(certificado, "numerosInutilizados", null, null, ref doc);
            }

            xml = doc.OuterXml;

            nfsecomum.Log.WriteLine("ENVIO assinado\r\n" + xml);

            // This path does not read the UsaProtocoloTLS flag and uses whatever
            // ServicePointManager protocols are already set in the process.
            nfse.ServicosService webservice_prefeitura = new nfse.ServicosService();

            webservice_prefeitura.Url = url;
            ServicePointManager.Expect100Continue = false;
            if (url.StartsWith("https"))
            {
                webservice_prefeitura.ClientCertificates.Add(certificado);
            }
            string respostaPrefeitura = webservice_prefeitura.inutilizacao(xml);
            nfsecomum.Log.WriteLine("RESPOSTA\r\n" + respostaPrefeitura);
            XmlDocument xmlDoc = new XmlDocument();
            // Parsing is outside the try, so a reply that is not XML throws to the caller; the
            // ConsultarNfseRps path catches it, while the lot-query path does not.
            xmlDoc.LoadXml(respostaPrefeitura);
            XmlNodeList elemList = null;
            try
            {
                // The tag name is matched without a namespace wildcard, so it must appear with
                // exactly this qualified name.
                elemList = xmlDoc.GetElementsByTagName("protocolosInutilizacao");
                if ((elemList != null) && (elemList.Count > 0))
                {
                    // E90 tells the host that this series and number were inutilizados by the
                    // municipality.
                    retorno = "<MensagemRetorno><Codigo>E90</Codigo> <Mensagem>Nota número [ " + numero + " ] da serie [ " + serie + " ], foi inutilizada na prefeitura!</Mensagem></MensagemRetorno>";
                }
            }
            catch
            {
                retorno = "";
            }

        }

        /// <summary>
        /// Sends the same inutilização request as InutilizaNumeroNota, but honours the
        /// UsaProtocoloTLS flag and always produces a complete CancelarNfseResposta. Success gives
        /// a confirmation with CodigoCancelamento 5, a rejection gives the first mensagem element
        /// as E90, and an exception gives E99.
        /// </summary>
        public void InutilizaNumeroNotaViaCancel(string cnpj, string serie, string numero, string url, X509Certificate2 certificado, ref string retorno, nfsetipos.BeltaroCancelarNfseEnvio envio)
        {
            // The flag is read for the CNPJ in the cancel request, while the cnpj argument goes
            // into the request body.
            string temp = Funcoes.FunGenericas.BuscaComplementosConfigurador(envio.CancelarNfseEnvio.Pedido.InfPedidoCancelamento.IdentificacaoNfse.CpfCnpj.Item, "UsaProtocoloTLS");
            nfsecomum.Log.WriteLine("plugin_ixmenia1 InutilizaNumeroNota " + VERSAO);
            nfse_ixmenia1.solicitacaoInutilizacao inutiliza = ConverteInutilizaEnvio(cnpj, serie, numero);
            System.IO.Stream stream = new MemoryStream(512000);
            System.Xml.Serialization.XmlSerializer X = new System.Xml.Serialization.XmlSerializer(typeof(nfse_ixmenia1.solicitacaoInutilizacao));
            X.Serialize(stream, inutiliza);

            stream.Seek(0, SeekOrigin.Begin);
            byte[] arrBytes = new byte[stream.Length];
            stream.Read(arrBytes, 0, (int)stream.Length);
            String xml = System.Text.Encoding.UTF8.GetString(arrBytes);
            nfsecomum.Log.WriteLine("ENVIO convertido\r\n" + xml);
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(xml);

            if (certificado != null)
            {
                nfsecomum.AssinadorXml.AssinaXML(certificado, "numerosInutilizados", null, null, ref doc);
            }

            xml = doc.OuterXml;

            nfsecomum.Log.WriteLine("ENVIO assinado\r\n" + xml);

            if (temp.Equals("sim", StringComparison.OrdinalIgnoreCase))            
            {
                ServicePointManager.Expect100Continue = false;
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls |
                     SecurityProtocolType.Tls11 |
                     SecurityProtocolType.Tls12;
            }

            nfse.ServicosService webservice_prefeitura = new nfse.ServicosService();

            webservice_prefeitura.Url = url;
            ServicePointManager.Expect100Continue = false;
            if (url.StartsWith("https"))
            {
                webservice_prefeitura.ClientCertificates.Add(certificado);
            }
            string respostaPrefeitura = webservice_prefeitura.inutilizacao(xml);
            nfsecomum.Log.WriteLine("RESPOSTA\r\n" + respostaPrefeitura);
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.LoadXml(respostaPrefeitura);
            XmlNodeList elemList = null;

            try
            {
                // Success is the presence of protocolosInutilizacao, not a sit code.
                elemList = xmlDoc.GetElementsByTagName("protocolosInutilizacao");
                if ((elemList != null) && (elemList.Count > 0))
                {
                    retorno = "<?xml version=\"1.0\" encoding=\"UTF-8\"?><CancelarNfseResposta xmlns=\"http://www.abrasf.org.br/nfse.xsd\">" +
                    MontaRetCancelamentoInutilizacao(respostaPrefeitura, envio) + "</CancelarNfseResposta>";
                }
                else
                {
                    // mensagem is accepted in any namespace; a reply with neither element throws
                    // on the index and ends in the catch.
                    elemList = xmlDoc.GetElementsByTagName("mensagem", "*");
                    retorno = "<?xml version=\"1.0\" encoding=\"UTF-8\"?><CancelarNfseResposta xmlns=\"http://www.abrasf.org.br/nfse.xsd\"><ListaMensagemRetorno><MensagemRetorno><Codigo>E90</Codigo> <Mensagem>" + System.Security.SecurityElement.Escape(elemList[0].InnerText) + "</Mensagem></MensagemRetorno></ListaMensagemRetorno></CancelarNfseResposta>";

                }
            }
            catch
            {
                // This error form has no XML declaration, unlike the two answers above.
                retorno = "<CancelarNfseResposta xmlns=\"http://www.abrasf.org.br/nfse.xsd\"><ListaMensagemRetorno><MensagemRetorno>" +
                    "<Codigo>E99</Codigo>" +
                    "<Mensagem>Erro de exceção no plugin_ixmenia1</Mensagem>" +
                    "<Correcao>Verficiar Log do integrador para identificar erro.</Correcao>" +
                    "</MensagemRetorno>" +
                    "</ListaMensagemRetorno></CancelarNfseResposta>";
            }
        }

        /// <summary>
        /// Maps the first RPS of an ABRASF lot onto envioLote: identification and access key,
        /// provider, taker, free text, one det per service line of that RPS, and totals. Amounts
        /// pass through FormataValor, and Simples Nacional providers get zeroed ISS fields.
        /// </summary>
        private nfse_ixmenia1.envioLote ConverteEnviarLoteRpsEnvio(nfsetipos.EnviarLoteRpsEnvio orig, nfsetipos.BeltaroEnviarLoteRpsEnvio envio)
        {
            nfse_ixmenia1.envioLote envioLote = new nfse_ixmenia1.envioLote();

            // LOTE
            envioLote.CNPJ = orig.LoteRps.CpfCnpj.Item;
            // Sized by QuantidadeRps; the code below fills element 0 from the first RPS.
            envioLote.NFSe = new nfse_ixmenia1.NFSe[envio.EnviarLoteRpsEnvio.LoteRps.QuantidadeRps];
            envioLote.NFSe[0] = new nfse_ixmenia1.NFSe();
            envioLote.NFSe[0].infNFSe = new nfse_ixmenia1.infNFSe();

            nfse_ixmenia1.infNFSe Inf_NFSe;
            Inf_NFSe = envioLote.NFSe[0].infNFSe;

            envioLote.versao = "1.0";
            Inf_NFSe.versao = "1.1";

            // NFSe;
            Inf_NFSe.Id = new nfse_ixmenia1.Id();
            Inf_NFSe.Id.mod = MODELO_NFSE;

            //Obtem os objetos da DMS
            nfsetipos.tcInfRps rps = orig.LoteRps.ListaRps[0].InfDeclaracaoPrestacaoServico.Rps;
            nfsetipos.tcInfDeclaracaoPrestacaoServico DeclaracaoPrestacaoServico = orig.LoteRps.ListaRps[0].InfDeclaracaoPrestacaoServico;
            nfsetipos.tcDadosServico ListaServicos = DeclaracaoPrestacaoServico.Servico;

            // The lot number becomes cNFSe and the last block of the access key. It and the RPS
            // number must be integer text, or Convert.ToInt32 throws.
            int lote = Convert.ToInt32(envio.EnviarLoteRpsEnvio.LoteRps.NumeroLote);
            Inf_NFSe.Id.cNFSe = lote.ToString();
            int nota = Convert.ToInt32(rps.IdentificacaoRps.Numero);
            Inf_NFSe.Id.nNFSe = nota.ToString();
            // The series is copied untrimmed here, while MontaChaveAcesso trims it before padding.
            Inf_NFSe.Id.serie = rps.IdentificacaoRps.Serie;
            Inf_NFSe.Id.tpNF = "1";
            // dhTrans uses a space between date and time, dEmi keeps the DateTime, and hEmi holds
            // only hours and minutes.
            envioLote.dhTrans = rps.DataEmissao.ToString("yyyy-MM-dd HH:mm:ss");
            Inf_NFSe.Id.dEmi = rps.DataEmissao;
            Inf_NFSe.Id.hEmi = rps.DataEmissao.ToString("HH:mm");
            // The key is built from the provider's state, the lot CNPJ, the series, the normalized
            // note number and the lot number.
            string refNF = MontaChaveAcesso(envio.ComplementoLote.DadosPrestador.Endereco.Uf, envioLote.CNPJ, Inf_NFSe.Id.serie,
                Inf_NFSe.Id.nNFSe, lote.ToString());
            Inf_NFSe.Id.refNF = refNF;
            Inf_NFSe.Id.tpEmis = "N";
            Inf_NFSe.Id.cancelada = "N";
            Inf_NFSe.Id.canhoto = "1";
            // An Ambiente of exactly "p" gives ambienteEmi 1; any other value, including "P",
            // gives 2.
            if (!envio.Ambiente.Equals("p"))
                Inf_NFSe.Id.ambienteEmi = "2";
            else
                Inf_NFSe.Id.ambienteEmi = "1";

            envioLote.NFSe[0].infNFSe.Id.formaEmi = "2";
            envioLote.NFSe[0].infNFSe.Id.empreitadaGlobal = "2";

            Inf_NFSe.prest = new nfse_ixmenia1.prest();
            Inf_NFSe.prest.CNPJ = orig.LoteRps.ListaRps[0].InfDeclaracaoPrestacaoServico.Prestador.CpfCnpj.Item;
            Inf_NFSe.prest.xNome = envio.ComplementoLote.DadosPrestador.RazaoSocial;
            Inf_NFSe.prest.xFant = envio.ComplementoLote.DadosPrestador.NomeFantasia;
            Inf_NFSe.prest.IM = envio.ComplementoLote.DadosPrestador.IdentificacaoPrestador.InscricaoMunicipal;
            if (envio.ComplementoLote.DadosPrestador.Contato != null)
                Inf_NFSe.prest.xEmail = envio.ComplementoLote.DadosPrestador.Contato.Email;
            Inf_NFSe.prest.xSite = "";
            Inf_NFSe.prest.end = new nfse_ixmenia1.end();
            Inf_NFSe.prest.end.xLgr = envio.ComplementoLote.DadosPrestador.Endereco.Endereco;
            Inf_NFSe.prest.end.nro = envio.ComplementoLote.DadosPrestador.Endereco.Numero;
            Inf_NFSe.prest.end.xCpl = envio.ComplementoLote.DadosPrestador.Endereco.Complemento;
            Inf_NFSe.prest.end.xBairro = envio.ComplementoLote.DadosPrestador.Endereco.Bairro;
            Inf_NFSe.prest.end.cMun = envio.ComplementoLote.DadosPrestador.Endereco.CodigoMunicipio.ToString();
            Inf_NFSe.prest.end.xMun = envio.ComplementoLote.NomeMunicipioPrestador;
            Inf_NFSe.prest.end.UF = envio.ComplementoLote.DadosPrestador.Endereco.Uf;
            Inf_NFSe.prest.end.CEP = envio.ComplementoLote.DadosPrestador.Endereco.Cep;
            // A country code of 0 is treated as absent and replaced by 1058.
            if (envio.ComplementoLote.DadosPrestador.Endereco.CodigoPais != 0)
                Inf_NFSe.prest.end.cPais = envio.ComplementoLote.DadosPrestador.Endereco.CodigoPais.ToString();
            else
            {
                Inf_NFSe.prest.end.cPais = "1058";
            }
            
            // xPais is filled only for 1058; other country codes leave it unset.
            if (Inf_NFSe.prest.end.cPais.Equals("1058"))
                Inf_NFSe.prest.end.xPais = "Brasil";
            if (envio.ComplementoLote.DadosPrestador.Contato != null)
                Inf_NFSe.prest.fone = envio.ComplementoLote.DadosPrestador.Contato.Telefone;
            // OptanteSimplesNacional 1 maps to regimeTrib 1, and every other value maps to 3.
            if (orig.LoteRps.ListaRps[0].InfDeclaracaoPrestacaoServico.OptanteSimplesNacional == 1)
                Inf_NFSe.prest.regimeTrib = "1";
            else
                Inf_NFSe.prest.regimeTrib = "3";

            // TOMADOR
            Inf_NFSe.TomS = new nfse_ixmenia1.TomS();
            nfse_ixmenia1.TomS Tomador = Inf_NFSe.TomS;
            nfsetipos.tcDadosTomador T = DeclaracaoPrestacaoServico.Tomador;
            if (T.IdentificacaoTomador != null)
            {
                if (T.IdentificacaoTomador.CpfCnpj != null)
                {
                    // Maps the ABRASF CPF/CNPJ choice onto the target's choice enum: Cnpj becomes
                    // CNPJ and anything else becomes CPF.
                    Tomador.ItemElementName = T.IdentificacaoTomador.CpfCnpj.ItemElementName == nfsetipos.ItemChoiceType.Cnpj ? nfse_ixmenia1.ItemChoiceType.CNPJ : nfse_ixmenia1.ItemChoiceType.CPF;
                    Tomador.Item = T.IdentificacaoTomador.CpfCnpj.Item;
                }
                Tomador.IM = T.IdentificacaoTomador.InscricaoMunicipal;

            }
            Tomador.xNome = T.RazaoSocial;
            if (T.Endereco != null)
            {
                Tomador.ender = new nfse_ixmenia1.ender();
                Tomador.ender.xLgr = T.Endereco.Endereco;
                Tomador.ender.nro = T.Endereco.Numero;
                Tomador.ender.xCpl = T.Endereco.Complemento;
                Tomador.ender.xBairro = T.Endereco.Bairro;
                Tomador.ender.cMun = T.Endereco.CodigoMunicipio.ToString();
                // The taker's city name comes from the first RPS complement, since the ABRASF
                // address carries only the code.
                Tomador.ender.xMun = envio.ComplementoRps[0].NomeMunicipioTomador;
                Tomador.ender.UF = T.Endereco.Uf;
                if (T.Endereco.Cep != null)
                    Tomador.ender.CEP = T.Endereco.Cep;
                if (T.Endereco.CodigoPais != 0)
                    Tomador.ender.cPais = T.Endereco.CodigoPais.ToString();
                else
                    Tomador.ender.cPais = "1058";
                if (Tomador.ender.cPais == "1058")
                    Tomador.ender.xPais = "Brasil";
            }
            // The state registration also comes from the first RPS complement. IM is set again
            // only when identification exists, so a null IdentificacaoTomador leaves it unset.
            Tomador.IE = envio.ComplementoRps[0].InscricaoEstadualTomador; 
            if (T.IdentificacaoTomador != null)
                Tomador.IM = T.IdentificacaoTomador.InscricaoMunicipal;
            if (T.Contato != null)
            {
                Tomador.fone = T.Contato.Telefone;
                Tomador.xEmail = T.Contato.Email;
            }

            int codMunicipioPrestador = envio.ComplementoLote.DadosPrestador.Endereco.CodigoMunicipio;
            int codMunicipioIncidencia = DeclaracaoPrestacaoServico.Servico.CodigoMunicipio;
            // Carries the service's municipality code; for example, provider 1000001 and service
            // 1000002 give "1000002", and equal codes give the shared value.
            if (codMunicipioIncidencia != codMunicipioPrestador)
            {
                Inf_NFSe.infAdicLT = codMunicipioIncidencia.ToString();
            }
            else
                Inf_NFSe.infAdicLT = codMunicipioPrestador.ToString();

            // SERVICO - INFADIC
            string discriminacao = "";
            // Free text comes from the first RPS complement's Observacao; a null anywhere along
            // that path leaves it empty, and infAdic unset.
            if ((envio.ComplementoRps != null) && (envio.ComplementoRps.Length > 0) && (envio.ComplementoRps[0] != null) && (envio.ComplementoRps[0].Observacao != null))
            {
                discriminacao = envio.ComplementoRps[0].Observacao;
            }
            if (!string.IsNullOrEmpty(discriminacao))
            {
                // Texts over 256 characters are cut into 256-character pieces, up to 999 pieces.
                if (discriminacao.Length > 256)
                {
                    // The piece count rounds up. For example, 600 characters give 2 full pieces
                    // and a remainder of 88, so qtde is 3 and the pieces cover 0-255, 256-511 and
                    // 512-599.
                    int resto = discriminacao.Length % 256;
                    int qtde = discriminacao.Length / 256;
                    if (resto != 0)
                        qtde = qtde + 1;
                    if (qtde > 999)
                        qtde = 999;
                    Inf_NFSe.infAdic = new String[qtde];
                    // qtde now holds the last index. The last piece takes everything that remains,
                    // so under the 999 cap it can exceed 256 characters.
                    qtde = qtde - 1;
                    for (int i = 0; i <= qtde; i++)
                    {
                        String parte = "";
                        if (i != qtde)
                            parte = discriminacao.Substring(i * 256, 256);
                        else
                            parte = discriminacao.Substring(i * 256, discriminacao.Length - (i * 256));
                        Inf_NFSe.infAdic[i] = parte;
                    }
                }
                else
                {
                    // Only on this short-text path is the Simples Nacional sentence added as a
                    // second entry; long texts are sent without it.
                    if (orig.LoteRps.ListaRps[0].InfDeclaracaoPrestacaoServico.OptanteSimplesNacional == 1)
                    {
                        Inf_NFSe.infAdic = new string[2];
                        Inf_NFSe.infAdic[0] = discriminacao;
                        Inf_NFSe.infAdic[1] = " Documento emitido por ME ou EPP optante pelo Simples NacionaI.";
                    }
                    else
                    {
                        Inf_NFSe.infAdic = new string[1];
                        Inf_NFSe.infAdic[0] = discriminacao;
                    }
                }
            }

            //VALORES
            nfsetipos.tcValoresDeclaracaoServico v = ListaServicos.Valores;
            // det is sized by the count of service lines for this RPS, and j fills it in the order
            // the loop meets them; both use the same number test, so the array is filled exactly.
            int qtdSevicos = quantidadeServicos(envio, rps.IdentificacaoRps.Numero);
            Inf_NFSe.det = new nfse_ixmenia1.det[qtdSevicos];
            int j = 0;

            // Walks every service complement of the lot and keeps those of the RPS being
            // converted; the test is exact string equality on the raw RPS number.
            for (int i = 0; i < envio.ComplementoServicos.Length; i++)
            {
                // SO OS SERVICOS DESTE RPS
                if (!envio.ComplementoServicos[i].IdentificacaoRps.Numero.Equals(rps.IdentificacaoRps.Numero))
                    continue;
                Inf_NFSe.det[j] = new nfse_ixmenia1.det();
                nfse_ixmenia1.det ListaServicosNFSe = Inf_NFSe.det[j];
                j++;
                ListaServicosNFSe.serv = new nfse_ixmenia1.serv();
                nfse_ixmenia1.serv Servico = ListaServicosNFSe.serv;

                ListaServicosNFSe.nItem = envio.ComplementoServicos[i].SeqServico;
                // Dots are removed from the municipal code; for example, "01.07" becomes "0107". A
                // null code throws.
                Servico.cServ = envio.ComplementoServicos[i].Servico.CodigoTributacaoMunicipio.Replace(".", "");
                // The service list item is sent only when present and not "0", with dots removed
                // the same way.
                if (envio.ComplementoServicos[i].Servico.ItemListaServico != null && (!envio.ComplementoServicos[i].Servico.ItemListaServico.Trim().Equals("0")))
                    Servico.cLCServ = envio.ComplementoServicos[i].Servico.ItemListaServico.Replace(".", "");
                Servico.xServ = envio.ComplementoServicos[i].Servico.Discriminacao;
                Servico.localTributacao = envio.ComplementoServicos[i].Servico.CodigoMunicipio.ToString();
                Servico.localVerifResServ = "1";
                Servico.uTrib = "UN";
                Servico.qTrib = "1";
                // vUnit is the value before the unconditional discount. For example, ValorServicos
                // 90 with discount 10 gives vUnit "100.00", vServ "90.00" and vDesc "10.00".
                Servico.vUnit = FormataValor(envio.ComplementoServicos[i].Servico.Valores.ValorServicos + envio.ComplementoServicos[i].Servico.Valores.DescontoIncondicionado);

                decimal vServ = envio.ComplementoServicos[i].Servico.Valores.ValorServicos;
                Servico.vServ = FormataValor(vServ);
                Servico.vDesc = FormataValor(envio.ComplementoServicos[i].Servico.Valores.DescontoIncondicionado);

                decimal ValorServicos = envio.ComplementoServicos[i].Servico.Valores.ValorServicos;
                // ISS retention is decided by the RPS-level IssRetido, not per service line.
                // Retained ISS goes in the ISSST group; otherwise it goes in vBCISS, pISS and
                // vISS.
                if (v.IssRetido == 1)
                {
                    ListaServicosNFSe.ISSST = new nfse_ixmenia1.ISSST();
                    if (!(orig.LoteRps.ListaRps[0].InfDeclaracaoPrestacaoServico.OptanteSimplesNacional == 1))
                    {
                        ListaServicosNFSe.ISSST.pISSST = FormataValor(envio.ComplementoServicos[i].Servico.Valores.Aliquota);
                        ListaServicosNFSe.ISSST.vISSST = FormataValor(envio.ComplementoServicos[i].Servico.Valores.ValorIss);
                        ListaServicosNFSe.ISSST.vBCST = FormataValor(ValorServicos);
                    }
                    else
                    {
                        ListaServicosNFSe.ISSST.pISSST = FormataValor(0);
                        ListaServicosNFSe.ISSST.vISSST = FormataValor(0);
                        ListaServicosNFSe.ISSST.vBCST = FormataValor(0);
                    }
                }
                else
                {
                    if (!(orig.LoteRps.ListaRps[0].InfDeclaracaoPrestacaoServico.OptanteSimplesNacional == 1))
                    {
                        Servico.vBCISS = FormataValor(ValorServicos);
                        Servico.pISS = FormataValor(envio.ComplementoServicos[i].Servico.Valores.Aliquota);
                        Servico.vISS = FormataValor(envio.ComplementoServicos[i].Servico.Valores.ValorIss);
                    }
                    else
                    {
                        Servico.vBCISS = FormataValor(0);
                        Servico.pISS = FormataValor(0);
                        Servico.vISS = FormataValor(0);
                    }
                }

                // The remaining retentions (IR, COFINS, CSLL, PIS) follow the same pattern as
                // INSS. Each is written only when its value is above zero, using the line's
                // service value as base.
                if (envio.ComplementoServicos[i].Servico.Valores.ValorInss > 0)
                {
                    Servico.vBCINSS = FormataValor(ValorServicos);
                    // The rate is derived from the value; for example, INSS 11 on ValorServicos
                    // 100 gives 11.00. A service value of 0 with a positive retention raises
                    // DivideByZeroException, which nothing in the plugin catches.
                    decimal valor = (envio.ComplementoServicos[i].Servico.Valores.ValorInss * 100) / ValorServicos;
                    Servico.pRetINSS = FormataValor(valor);
                    Servico.vRetINSS = FormataValor(envio.ComplementoServicos[i].Servico.Valores.ValorInss);
                }
                if (envio.ComplementoServicos[i].Servico.Valores.ValorIr > 0)
                {
                    Servico.vBCRetIR = FormataValor(ValorServicos);
                    decimal valor = (envio.ComplementoServicos[i].Servico.Valores.ValorIr * 100) / ValorServicos;
                    Servico.pRetIR = FormataValor(valor);
                    Servico.vRetIR = FormataValor(envio.ComplementoServicos[i].Servico.Valores.ValorIr);
                }
                if (envio.ComplementoServicos[i].Servico.Valores.ValorCofins > 0)
                {
                    Servico.vBCCOFINS = FormataValor(ValorServicos);
                    decimal valor = (envio.ComplementoServicos[i].Servico.Valores.ValorCofins * 100) / ValorServicos;
                    Servico.pRetCOFINS = FormataValor(valor);
                    Servico.vRetCOFINS = FormataValor(envio.ComplementoServicos[i].Servico.Valores.ValorCofins);
                }
                if (envio.ComplementoServicos[i].Servico.Valores.ValorCsll > 0)
                {
                    decimal valor = (envio.ComplementoServicos[i].Servico.Valores.ValorCsll * 100) / ValorServicos;
                    Servico.vBCCSLL = FormataValor(ValorServicos);
                    Servico.pRetCSLL = FormataValor(valor);
                    Servico.vRetCSLL = FormataValor(envio.ComplementoServicos[i].Servico.Valores.ValorCsll);
                }
                if (envio.ComplementoServicos[i].Servico.Valores.ValorPis > 0)
                {
                    Servico.vBCPISPASEP = FormataValor(ValorServicos);
                    decimal valor = (envio.ComplementoServicos[i].Servico.Valores.ValorPis * 100) / ValorServicos;
                    Servico.pRetPISPASEP = FormataValor(valor);
                    Servico.vRetPISPASEP = FormataValor(envio.ComplementoServicos[i].Servico.Valores.ValorPis);
                }
            } //fim do for

            // Totals use the RPS-level values, not a sum of the service lines.
            Inf_NFSe.total = new nfse_ixmenia1.total();
            // vServ and vtNF are both net of the unconditional discount.
            Inf_NFSe.total.vServ = FormataValor(v.ValorServicos - v.DescontoIncondicionado);
            Inf_NFSe.total.vDesc = FormataValor(v.DescontoIncondicionado);
            Inf_NFSe.total.vtNF = FormataValor(v.ValorServicos - v.DescontoIncondicionado);
            // The liquid total subtracts every federal retention and, when ISS is retained, the
            // ISS too. For example, 1000 with PIS 6.50, COFINS 30 and retained ISS 50 gives vtLiq
            // "913.50".
            decimal RetornoImpostoTotal = v.ValorCofins + v.ValorPis + v.ValorInss + v.ValorCsll + v.ValorIr;
            if (v.IssRetido == 1)
                RetornoImpostoTotal = RetornoImpostoTotal + v.ValorIss;
            Inf_NFSe.total.vtLiq = FormataValor(v.ValorServicos - RetornoImpostoTotal - v.DescontoIncondicionado);

            // The retention group is always filled, with "0.00" for taxes that are absent.
            Inf_NFSe.total.Ret = new nfse_ixmenia1.Ret();
            Inf_NFSe.total.Ret.vRetCOFINS = FormataValor(v.ValorCofins);
            Inf_NFSe.total.Ret.vRetCSLL = FormataValor(v.ValorCsll);
            Inf_NFSe.total.Ret.vRetINSS = FormataValor(v.ValorInss);
            Inf_NFSe.total.Ret.vRetIR = FormataValor(v.ValorIr);
            Inf_NFSe.total.Ret.vRetPISPASEP = FormataValor(v.ValorPis);

            Inf_NFSe.total.ISS = new nfse_ixmenia1.ISS();
            // Same retained and Simples Nacional split as in the service lines, with ValorServicos
            // minus the discount as base.
            if (v.IssRetido == 1)
            {
                if (!(orig.LoteRps.ListaRps[0].InfDeclaracaoPrestacaoServico.OptanteSimplesNacional == 1))
                {
                    Inf_NFSe.total.ISS.vBCSTISS = FormataValor(v.ValorServicos - v.DescontoIncondicionado);
                    Inf_NFSe.total.ISS.vSTISS = FormataValor(v.ValorIss);
                }
                else
                {
                    Inf_NFSe.total.ISS.vBCSTISS = FormataValor(0);
                    Inf_NFSe.total.ISS.vSTISS = FormataValor(0);
                }
            }
            else
            {
                if (!(orig.LoteRps.ListaRps[0].InfDeclaracaoPrestacaoServico.OptanteSimplesNacional == 1))
                {
                    Inf_NFSe.total.ISS.vBCISS = FormataValor(v.ValorServicos - v.DescontoIncondicionado);
                    Inf_NFSe.total.ISS.vISS = FormataValor(v.ValorIss);
                }
                else
                {
                    Inf_NFSe.total.ISS.vBCISS = FormataValor(0);
                    Inf_NFSe.total.ISS.vISS = FormataValor(0);
                }
            }

            return envioLote;
        }

        /// <summary>
        /// Builds a single-note query from the series and number the lot send stored under
        /// lotes\CNPJ.protocol; notaInicial and notaFinal are the same number, and both stay empty
        /// when the file is missing.
        /// </summary>
        public nfse_ixmenia1.pedidoLoteNFSe ConverteConsultarLoteRpsEnvio(nfsetipos.ConsultarLoteRpsEnvio orig)
        {
            string refProtNF = orig.Prestador.CpfCnpj.Item + "." + orig.Protocolo;
            string protocolo = BuscaProtocolo(refProtNF);
            string numero = "";
            string serie = "";
            montaNumeroSerie(protocolo, ref numero, ref serie);

            nfse_ixmenia1.pedidoLoteNFSe emissao = new nfse_ixmenia1.pedidoLoteNFSe();
            emissao.versao = "1.0";
            emissao.CNPJ = orig.Prestador.CpfCnpj.Item;
            emissao.notaInicial = numero;
            emissao.notaFinal = numero;
            emissao.serieNotaFiscal = serie;

            return emissao;
        }

        /// <summary>
        /// Builds a single-note query from the RPS identification, with the number normalized
        /// through int and the series trimmed.
        /// </summary>
        public nfse_ixmenia1.pedidoLoteNFSe ConverteConsultarNfseRpsEnvio(nfsetipos.ConsultarNfseRpsEnvio orig)
        {
            nfse_ixmenia1.pedidoLoteNFSe emissao = new nfse_ixmenia1.pedidoLoteNFSe();
            emissao.versao = "1.0";
            emissao.CNPJ = orig.Prestador.CpfCnpj.Item;
            int numero = Convert.ToInt32(orig.IdentificacaoRps.Numero);
            emissao.notaInicial = numero.ToString();
            emissao.notaFinal = numero.ToString();
            emissao.serieNotaFiscal = orig.IdentificacaoRps.Serie.Trim();

            return emissao;
        }
        /// <summary>
        /// The series comes from the untrimmed configurator key, and only the range's initial
        /// number is used, after retornaNumeroNfse.
        /// </summary>
        public nfse_ixmenia1.pedidoLoteNFSe ConverteConsultarNfseEnvio(nfsetipos.ConsultarNfseFaixaEnvio orig)
        {
            string serie = Funcoes.FunGenericas.BuscaChaveConfigurador(orig.Prestador.CpfCnpj.Item);
            nfse_ixmenia1.pedidoLoteNFSe emissao = new nfse_ixmenia1.pedidoLoteNFSe();
            emissao.versao = "1.0";
            emissao.CNPJ = orig.Prestador.CpfCnpj.Item;
            emissao.notaInicial = retornaNumeroNfse(orig.Faixa.NumeroNfseInicial.Trim());
            emissao.notaFinal = emissao.notaInicial;
            emissao.serieNotaFiscal = serie;

            return emissao;
        }
        /// <summary>
        /// Builds the cancel request with the access key stored under lotes\CNPJ.series.number. The
        /// key-file name uses the number normalized by retornaNumeroNfse and int, and motivo is
        /// always 1.
        /// </summary>
        public nfse_ixmenia1.pedCancelaNFSe ConverteCancelarNfseEnvio(nfsetipos.CancelarNfseEnvio orig)
        {
            string strSerie = Funcoes.FunGenericas.BuscaChaveConfigurador(orig.Pedido.InfPedidoCancelamento.IdentificacaoNfse.CpfCnpj.Item);
            nfsecomum.Log.WriteLine("serie:" + strSerie);
            nfse_ixmenia1.pedCancelaNFSe emissao = new nfse_ixmenia1.pedCancelaNFSe();
            string strnota = retornaNumeroNfse(orig.Pedido.InfPedidoCancelamento.IdentificacaoNfse.Numero);
            int numero = Convert.ToInt32(strnota);
            string[] registros = { orig.Pedido.InfPedidoCancelamento.IdentificacaoNfse.CpfCnpj.Item, ".", strSerie.Trim(), ".", numero.ToString() };
            string refProtNF = String.Concat(registros);
            // Empty when the key file cannot be opened, in which case the request carries an empty
            // chvAcessoNFSe.
            string chave = BuscaChaveAcesso(refProtNF);

            emissao.versao = "1.0";
            emissao.CNPJ = orig.Pedido.InfPedidoCancelamento.IdentificacaoNfse.CpfCnpj.Item;
            emissao.chvAcessoNFSe = chave;
            emissao.motivo = "1";


            return emissao;
        }

        /// <summary>
        /// Builds a request for one number in one series; numeroSolicitacao is fixed at 1.
        /// </summary>
        public nfse_ixmenia1.solicitacaoInutilizacao ConverteInutilizaEnvio(string cnpj, string serie, string numero)
        {
            // A single DateTime reading keeps dataSolicitacao and horaSolicitacao consistent with
            // each other.
            DateTime horaAgora = DateTime.Now;
            nfse_ixmenia1.solicitacaoInutilizacao inutiliza = new nfse_ixmenia1.solicitacaoInutilizacao();
            inutiliza.cnpjContribuinte = cnpj;
            inutiliza.numeroSolicitacao = "1";
            inutiliza.dataSolicitacao = horaAgora;
            inutiliza.horaSolicitacao = horaAgora.ToString("HH:mm");

            inutiliza.numerosInutilizados = new nfse_ixmenia1.inutilizar[1];
            inutiliza.numerosInutilizados[0] = new nfse_ixmenia1.inutilizar();
            inutiliza.numerosInutilizados[0].numero = numero;
            inutiliza.numerosInutilizados[0].serie = serie;

            return inutiliza;
        }


        /// <summary>
        /// Counts service complements whose RPS number equals numeroRps exactly;
        /// ConverteEnviarLoteRpsEnvio uses it to size det before filling it with the same test.
        /// </summary>
        public int quantidadeServicos(nfsetipos.BeltaroEnviarLoteRpsEnvio envio, string numeroRps)
        {
            int qtde = 0;
            for (int i = 0; i < envio.ComplementoServicos.Length; i++)
            {
                if (envio.ComplementoServicos[i].IdentificacaoRps.Numero.Equals(numeroRps))
                {
                    qtde = qtde + 1;
                }
            }
            return qtde;
        }


        /// <summary>
        /// Maps a two-letter state abbreviation in any case to the IBGE state code that opens the
        /// access key; unknown values give 0, and a null uf throws.
        /// </summary>
        public int retornaCodIbgeUF(string uf)
        {
            switch (uf.ToLower())
            {
                case "ro": return 11;
                case "ac": return 12;
                case "am": return 13;
                case "rr": return 14;
                case "pa": return 15;
                case "ap": return 16;
                case "to": return 17;
                case "ma": return 21;
                case "pi": return 22;
                case "ce": return 23;
                case "rn": return 24;
                case "pb": return 25;
                case "pe": return 26;
                case "al": return 27;
                case "se": return 28;
                case "ba": return 29;
                case "mg": return 31;
                case "es": return 32;
                case "rj": return 33;
                case "sp": return 35;
                case "pr": return 41;
                case "sc": return 42;
                case "rs": return 43;
                case "ms": return 50;
                case "mt": return 51;
                case "go": return 52;
                case "df": return 53;
                default: return 0;
            }
        }

        /// <summary>
        /// Formats with two decimals, removes '.', then turns ',' into '.'. This expects a current
        /// culture with '.' for grouping and ',' for decimals, such as pt-BR, where 1234.5 becomes
        /// "1.234,50", then "1234,50", then "1234.50".
        /// </summary>
        public string FormataValor(decimal valor)
        {
            string temp = valor.ToString("N2").Replace(".", "").Replace(",", ".");
            return temp;
        }

        /// <summary>
        /// Reads the obterCriticaLote reply. chaveAcesso gets the first chvAcessoNFSe even when the
        /// result is false. The result is true only for a first sit of 100 not followed by a second
        /// sit of 200, so sits 100 then 200 give false and a single 100 gives true.
        /// </summary>
        public bool VerificaRetornoOKRetChaveAcesso(string resp, ref string chaveAcesso)
        {
            bool flag = false;
            XmlDocument xmlDoc = new XmlDocument();
            // LoadXml is outside the try, so a reply that is not XML throws through
            // PedidoStatusLote to the host.
            xmlDoc.LoadXml(resp);
            XmlNodeList elemList = null;
            XmlNodeList elemList2 = null;
            try
            {
                elemList = xmlDoc.GetElementsByTagName("chvAcessoNFSe");
                elemList2 = xmlDoc.GetElementsByTagName("sit");
                if ((elemList != null) && (elemList.Count > 0))
                    chaveAcesso = elemList[0].InnerText;
                if ((elemList2 != null) && (elemList2.Count > 0))
                {
                    if (elemList2[0].InnerText.Equals("100"))
                        flag = true;
                    if (elemList2.Count > 1)
                    {
                        if (elemList2[1].InnerText.Equals("200"))
                        {
                            flag = false;
                        }
                    }
                }
                return flag;
            } catch (Exception exc)
            {
                nfsecomum.Log.WriteLine("Erro VerificaRetornoOKRetChaveAcesso(): " + exc.ToString());
                return false;
            }
        }

        /// <summary>
        /// Reads the enviarLoteNotas reply. lote gets the first cLote, and true is returned for a
        /// first sit of 100. For a first sit of 200, motivo gets the text prepared by
        /// retornaMotivo; every other case returns false with motivo empty.
        /// </summary>
        public bool VerificaRetornoOK(string resp, ref string lote, ref string motivo)
        {
            XmlDocument XmlDoc = new XmlDocument();
            // Parsing comes before the try, so invalid XML reaches the caller as an exception.
            XmlDoc.LoadXml(resp);
            XmlNodeList elemList = null;
            XmlNodeList elemList2 = null;
            motivo = "";
            try
            {
                elemList = XmlDoc.GetElementsByTagName("cLote");
                elemList2 = XmlDoc.GetElementsByTagName("sit");
                if ((elemList != null) && (elemList.Count > 0))
                    lote = elemList[0].InnerText;
                if ((elemList2 != null) && (elemList2.Count > 0))
                {
                    if (elemList2[0].InnerText.Equals("100"))
                        return true;
                    if (elemList2[0].InnerText.Equals("200"))
                    {
                        //pegar msg retornoEnvioLoteNFSe
                        motivo = retornaMotivo(resp);

                    }
                }
            }
            catch
            {
                return false;
            }
            return false;
        }

        /// <summary>
        /// Returns the first mot text. When it is longer than 200 characters and contains "the
        /// value", the character after that phrase's trailing space and everything up to and
        /// including the next apostrophe are dropped. For example, "the value 'abc' is invalid"
        /// becomes "the value  is invalid".
        /// </summary>
        private string retornaMotivo(string resp)
        {
            string retorno = "";
            XmlDocument XmlDoc = new XmlDocument();
            XmlDoc.LoadXml(resp);
            XmlNodeList elemList = null;
            elemList = XmlDoc.GetElementsByTagName("mot");
            try
            {
                if ((elemList != null) && (elemList.Count > 0))
                {
                    retorno = elemList[0].InnerText;
                    nfsecomum.Log.WriteLine("<MOT>:" + retorno);
                    if (retorno.Length > 200)
                    {
                        if (retorno.ToLower().Contains("the value"))
                        {
                            int pos = retorno.ToLower().IndexOf("the value");
                            String temp = retorno.Substring(0, pos + 10);
                            String temp2 = retorno.Substring(pos + 11, retorno.Length - (pos + 11));
                            // If no apostrophe follows, IndexOf gives -1 and the Substring below
                            // keeps temp2 whole.
                            pos = temp2.ToUpper().IndexOf("'");
                            temp2 = temp2.Substring(pos + 1, temp2.Length - (pos + 1));
                            retorno = temp + temp2;
                        }
                    }
                }



                return retorno;



            }
            catch
            {
                // Any exception, such as text ending right after the phrase, gives an empty
                // reason, which makes the lot send fall back to its generic message.
                nfsecomum.Log.WriteLine("Verifique retorno da prefeitura. Ocorreu erro de exceção ao realizar tratamento na tag <mot>!");
                retorno = "";
                return retorno;

            }
        }

        /// <summary>
        /// Turns every mot child of every motivos element (any namespace) into a MensagemRetorno.
        /// The code is the four characters at index 5, and angle brackets become parentheses before
        /// escaping. Without motivos it returns a fixed entry with code 9999.
        /// </summary>
        private string retornaMesagemRetorno(string resp)
        {
            nfsecomum.Log.WriteLine("Processando Lista de mensagem de erro: ");
            string listaErro = "";
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.LoadXml(resp);
            XmlNodeList elemList = xmlDoc.GetElementsByTagName("motivos", "*");
            if ((elemList != null) && (elemList.Count > 0))
            {


                string retornoNota = elemList[0].FirstChild.Value;
                // Recuperando os motivos
                XmlNodeList lMotivos = xmlDoc.GetElementsByTagName("motivos", "*");
                if (lMotivos != null && lMotivos.Count > 0)
                {
                    for (int j = 0; j < lMotivos.Count; j++)
                    {
                        XmlNode motivos = lMotivos[j];
                        var codDesc = "";
                        var mensagem = "";
                        // descErro keeps its empty value, so every entry has an empty Correcao
                        // that PedidoStatusLote later removes.
                        var descErro = "";
                        foreach (XmlNode item in motivos.ChildNodes)
                        {

                            if (item.LocalName.Equals("mot"))
                            {
                                mensagem = item.InnerText;
                                // A mot shorter than nine characters throws here; nothing in this
                                // method or in PedidoStatusLote catches it.
                                codDesc = mensagem.Substring(5, 4);
                                mensagem = mensagem.Replace("<", "(");
                                mensagem = mensagem.Replace(">", ")");
                                descErro = descErro.Replace("<", "(");
                                descErro = descErro.Replace(">", ")");
                                listaErro = listaErro + "<MensagemRetorno><Codigo>" + codDesc + "</Codigo><Mensagem>" + System.Security.SecurityElement.Escape(mensagem) + "</Mensagem><Correcao>" + descErro + "</Correcao></MensagemRetorno>";
                            }

                        }
                    }

                }


                return listaErro;

            }
            else

                return "<MensagemRetorno><Codigo>9999</Codigo><Mensagem>Erro XML retorno. Não foi encontrada lista de erros TAG <motivos>!</Mensagem><Correcao>Verificar Log de resposta da prefeitura</Correcao></MensagemRetorno>";

        }

        /// <summary>
        /// Splits stored series.number text at the first dot; for example, "1.45" gives series "1"
        /// and number "45". Without a dot, the whole trimmed text is the number and serie keeps the
        /// value the caller passed. A null protocolo throws.
        /// </summary>
        public static void montaNumeroSerie(string protocolo, ref string numero, ref string serie)
        {
            int posicao = protocolo.IndexOf(".");
            nfsecomum.Log.WriteLine("posicao:" + posicao);
            if (posicao >= 0)
            {
                serie = protocolo.Substring(0, posicao);
                // The length is everything after the first dot, so any further dot stays inside
                // the number.
                numero = protocolo.Substring(posicao + 1, protocolo.Length - serie.Length - 1);
                serie = serie.Trim();
                numero = numero.Trim();
                nfsecomum.Log.WriteLine("numero:" + numero + " serie:" + serie);
            }
            else
            {
                numero = protocolo.Trim();
                nfsecomum.Log.WriteLine("numero:" + numero);
            }
        }

        /// <summary>
        /// Builds the ABRASF cancel confirmation from the request's note data plus the reply's
        /// first CNPJ (any namespace) and first dhRecbto. The reported CodigoCancelamento is always
        /// 2, and the space in dhRecbto becomes 'T'.
        /// </summary>
        public static string MontaRetCancelamento(string respPrefeitura, nfsetipos.BeltaroCancelarNfseEnvio envio)
        {
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.LoadXml(respPrefeitura);
            XmlNodeList elemList = xmlDoc.GetElementsByTagName("CNPJ", "*");
            string CPFCNPJ = elemList[0].InnerText;
            string DATACORR = "";

            XmlNodeList elemList2 = xmlDoc.GetElementsByTagName("dhRecbto");
            DATACORR = elemList2[0].InnerText;

            string retorno = "<RetCancelamento><NfseCancelamento versao=\"2.01\"><Confirmacao><Pedido><InfPedidoCancelamento><IdentificacaoNfse>" +
            "<Numero>" + retornaNumeroNfse(envio.CancelarNfseEnvio.Pedido.InfPedidoCancelamento.IdentificacaoNfse.Numero) + "</Numero>" +
            "<CpfCnpj><Cnpj>" + CPFCNPJ + "</Cnpj></CpfCnpj>" +
            "<InscricaoMunicipal>" + envio.CancelarNfseEnvio.Pedido.InfPedidoCancelamento.IdentificacaoNfse.InscricaoMunicipal + "</InscricaoMunicipal>" +
            "<CodigoMunicipio>" + envio.CancelarNfseEnvio.Pedido.InfPedidoCancelamento.IdentificacaoNfse.CodigoMunicipio.ToString() + "</CodigoMunicipio>" +
            "</IdentificacaoNfse><CodigoCancelamento>2</CodigoCancelamento></InfPedidoCancelamento></Pedido>" +
            "<DataHora>" + DATACORR.Replace(" ", "T") + "</DataHora></Confirmacao></NfseCancelamento></RetCancelamento>";
            return retorno;
        }

        /// <summary>
        /// Cancel confirmation for the code-5 path: CodigoCancelamento 5, the CNPJ from
        /// cnpjContribuinte when present (empty otherwise), and the local current time as DataHora.
        /// </summary>
        public static string MontaRetCancelamentoInutilizacao(string respPrefeitura, nfsetipos.BeltaroCancelarNfseEnvio envio)
        {
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.LoadXml(respPrefeitura);
            XmlNodeList elemList = xmlDoc.GetElementsByTagName("cnpjContribuinte", "*");
            string CPFCNPJ = (elemList.Count > 0) ? elemList[0].InnerText : "";
            string DATACORR = "";

            DATACORR = System.DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss");


            // xmlns="" on RetCancelamento takes the confirmation out of the ABRASF default
            // namespace declared by the enclosing CancelarNfseResposta.
            string retorno = "<RetCancelamento xmlns=\"\"><NfseCancelamento versao=\"2.01\"><Confirmacao><Pedido><InfPedidoCancelamento><IdentificacaoNfse>" +
            "<Numero>" + retornaNumeroNfse(envio.CancelarNfseEnvio.Pedido.InfPedidoCancelamento.IdentificacaoNfse.Numero) + "</Numero>" +
            "<CpfCnpj><Cnpj>" + CPFCNPJ + "</Cnpj></CpfCnpj>" +
            "<InscricaoMunicipal>" + envio.CancelarNfseEnvio.Pedido.InfPedidoCancelamento.IdentificacaoNfse.InscricaoMunicipal + "</InscricaoMunicipal>" +
            "<CodigoMunicipio>" + envio.CancelarNfseEnvio.Pedido.InfPedidoCancelamento.IdentificacaoNfse.CodigoMunicipio.ToString() + "</CodigoMunicipio>" +
            "</IdentificacaoNfse><CodigoCancelamento>5</CodigoCancelamento></InfPedidoCancelamento></Pedido><DataHora>" + DATACORR + "</DataHora></Confirmacao></NfseCancelamento></RetCancelamento>";
            return retorno;
        }

        /// <summary>
        /// Builds one CompNfse from a query reply. The number comes from nNFS-e in any namespace,
        /// series and dhRecbto are read without a namespace, and CodigoVerificacao is the access
        /// key stored under lotes\CNPJ.series.number. Fields absent from the reply are fixed: Tipo
        /// and Status 1, OptanteSimplesNacional 2, IncentivoFiscal 2.
        /// </summary>
        public string MontaCompNfse(string respPrefeitura, string cnpj)
        {

            XmlDocument xmlDoc = new XmlDocument();

            xmlDoc.LoadXml(respPrefeitura);

            XmlNodeList elemList = xmlDoc.GetElementsByTagName("nNFS-e", "*");
            XmlNodeList elemList3 = xmlDoc.GetElementsByTagName("serie");
            XmlNodeList elemList2 = xmlDoc.GetElementsByTagName("dhRecbto");

            string serie = "";
            string nfse = "";
            if ((elemList3 != null) && (elemList3.Count > 0))
                serie = elemList3[0].InnerText;
            if ((elemList != null) && (elemList.Count > 0))
                nfse = elemList[0].InnerText;
            nfsecomum.Log.WriteLine("serie:" + serie + "   nota:" + nfse);
            // The key-file name uses the raw series and nNFS-e text, so it matches the stored file
            // only when the municipality writes them in the same form used when the key was saved.
            string[] registros = { cnpj, ".", serie, ".", nfse };
            string refNF = String.Concat(registros);
            string CHAVE = BuscaChaveAcesso(refNF);

            string status = "1";

            string numeroNfse = "";
            // When the configurator parameter for the prefecture's note number is off, the number
            // is normalized by retornaNumeroNfse; otherwise the raw nNFS-e text is kept. Both read
            // elemList[0] without a count check, so a reply without nNFS-e throws, which each
            // caller's catch handles.
            if (!Funcoes.FunGenericas.CarregaParamNumeroNotaPrefeitura(cnpj))
            {
                numeroNfse = retornaNumeroNfse(elemList[0].InnerText);
            }
            else
                numeroNfse = elemList[0].InnerText;

            string DATACORR = "";
            if ((elemList2 != null) && (elemList2.Count > 0))
            {
                DATACORR = elemList2[0].InnerText;
                DATACORR = DATACORR.Replace(" ", "T");
            }
            string incentivoFiscal = "2";
            // A value shorter than 12 characters, such as a date alone or an empty string, gets a
            // midnight time appended; the same text fills both DataEmissao fields and Competencia.
            if (DATACORR.Length < 12)
                DATACORR = DATACORR + "T00:00:00";
            // The RPS identification repeats the NFS-e number, and the series is read directly
            // from the reply again, which throws if serie is absent.
            string retorno = "<CompNfse><Nfse><InfNfse><Numero>" + numeroNfse + "</Numero><CodigoVerificacao>" + CHAVE +
                "</CodigoVerificacao><DataEmissao>" + DATACORR + "</DataEmissao>" +
                "<DeclaracaoPrestacaoServico><InfDeclaracaoPrestacaoServico><Rps>" +
                "<IdentificacaoRps><Numero>" + numeroNfse + "</Numero><Serie>" + elemList3[0].InnerText + "</Serie><Tipo>" + status + "</Tipo></IdentificacaoRps>" +
                "<DataEmissao>" + DATACORR + "</DataEmissao> <Status>1</Status></Rps><Competencia>" + DATACORR + "</Competencia>" +
                "<OptanteSimplesNacional>2</OptanteSimplesNacional>" +
                "<IncentivoFiscal>" + incentivoFiscal + "</IncentivoFiscal>" +
                "</InfDeclaracaoPrestacaoServico></DeclaracaoPrestacaoServico></InfNfse>" +
                "</Nfse></CompNfse>";
            return retorno;
        }

        /// <summary>
        /// Writes dado as the only line of lotes\&lt;chave&gt;, creating the directory relative to
        /// the current directory when needed. An existing file is left untouched, so the first
        /// value stored under a name is kept.
        /// </summary>
        private void GravaArquivo(string dado, string chave)
        {
            if (!System.IO.Directory.Exists("lotes"))
                System.IO.Directory.CreateDirectory("lotes");
            if (!System.IO.File.Exists("lotes\\" + chave))
            {
                System.IO.StreamWriter grava = new System.IO.StreamWriter("lotes\\" + chave);
                grava.WriteLine(dado);
                grava.Close();
            }

        }

        /// <summary>
        /// Returns the first line of lotes\&lt;chave&gt;. When the file cannot be opened, it logs
        /// the missing name and returns an empty string.
        /// </summary>
        private string BuscaChaveAcesso(string chave)
        {
            string protocolo = "";
            try
            {
                System.IO.StreamReader leitura = new System.IO.StreamReader("lotes\\" + chave);
                protocolo = leitura.ReadLine();
                leitura.Close();
                return protocolo;
            }
            catch
            {
                nfsecomum.Log.WriteLine("Arquivo [" + chave + "], ou a Chave de Acesso não foram localizados!");
                return protocolo;
            }

        }

        /// <summary>
        /// Same read as BuscaChaveAcesso without the log line; used for the CNPJ.protocol files
        /// that hold series.number.
        /// </summary>
        private string BuscaProtocolo(string chave)
        {
            string protocolo = "";
            try
            {
                System.IO.StreamReader leitura = new System.IO.StreamReader("lotes\\" + chave);
                protocolo = leitura.ReadLine();
                leitura.Close();
                return protocolo;
            }
            catch
            {
                return protocolo;
            }

        }

        /// <summary>
        /// Concatenates the state code, CNPJ, model, series right-padded with '0' to three
        /// characters, and note and lot numbers left-padded to nine digits. For example, state PR
        /// gives 41, series "1" gives "100", note 45 gives "000000045" and lot 7 gives "000000007".
        /// Longer parts are not truncated, so the key length follows the input.
        /// </summary>
        private string MontaChaveAcesso(string uf, string cnpj, string serie, string numeroNfse, string numeroLote)
        {
            //Chave: código do estado (IBGE) / CNPJ / Modelo / Serie / Número da Nota / Número do Lote
            int estado = retornaCodIbgeUF(uf);
            string[] registros = { estado.ToString(), cnpj, MODELO_NFSE, serie.Trim().PadRight(3, '0'), numeroNfse.PadLeft(9, '0'), numeroLote.PadLeft(9, '0') };
            string chaveAcesso = String.Concat(registros);
            return chaveAcesso;
        }

        // USADO
        public bool SerieDiferente(string serieEnvioDMS, string cnpj, ref string serieConfigurador)
        {
            serieConfigurador = Funcoes.FunGenericas.BuscaChaveConfigurador(cnpj).Trim();
            nfsecomum.Log.WriteLine("serieEnvioDMS:" + serieEnvioDMS + " serieConfigurador:" + serieConfigurador);

            if (!serieConfigurador.Equals(serieEnvioDMS.Trim()))
                return true;
            else
                return false;
        }
        /// <summary>
        /// Normalizes a note number to plain integer text. Values longer than 11 characters after
        /// trimming lose their first four characters; for example, "000100000123" becomes "123".
        /// Leading zeros vanish, empty text gives "0", and numbers above int.MaxValue throw
        /// OverflowException.
        /// </summary>
        public static string retornaNumeroNfse(string numeroNfse)
        {
            int numeroRetorno = 0;
            if (numeroNfse.Trim().Length > 11)
                numeroNfse = long.Parse(numeroNfse.Substring(4)).ToString();
            if ((numeroNfse != null) && (numeroNfse != ""))
                numeroRetorno = int.Parse(numeroNfse);
            return numeroRetorno.ToString();

        }


    }

}
