/*
 * Calls the plug-in's helpers directly, and also AssinadorXml and ServicosService, each time
 * against a fresh Ambiente, so the configurador and any lotes files live in a temporary working
 * folder. xUnit builds a new instance of this class for every Fact, so ambiente and plugin are
 * recreated each time, and Dispose stops the server, restores the previous folder and deletes the
 * temporary one.
 */
using System;
using System.IO;
using System.Reflection;
using System.Security.Cryptography.Xml;
using System.Xml;
using Xunit;

namespace plugin_ixmenia1.Tests
{
    // As regras em que os trabalhos se apoiam.
    public class RegrasTests : IDisposable
    {
        readonly Ambiente ambiente = new Ambiente();
        readonly plugins.plugin_ixmenia1 plugin = new plugins.plugin_ixmenia1();

        public void Dispose()
        {
            ambiente.Dispose();
        }

        [Fact]
        public void FormataValorUsaPontoDecimalSemSeparadorDeMilhar()
        {
            // The culture is pt-BR, which uses a comma, yet the text has a dot and no group
            // separators; 1234567.891 ends with two decimals, 1234567.89, and zero gives 0.00.
            Assert.Equal("1234567.89", plugin.FormataValor(1234567.891m));
            Assert.Equal("0.00", plugin.FormataValor(0));
        }

        [Fact]
        public void MontaNumeroSerieSeparaSerieENumero()
        {
            string numero = "", serie = "";
            // " 1 . 25 " is split at the dot and trimmed into series 1 and number 25; without a
            // dot the whole value becomes the number and the series stays empty.
            plugins.plugin_ixmenia1.montaNumeroSerie(" 1 . 25 ", ref numero, ref serie);
            Assert.Equal(("25", "1"), (numero, serie));
            numero = serie = "";
            plugins.plugin_ixmenia1.montaNumeroSerie(" 42 ", ref numero, ref serie);
            Assert.Equal(("42", ""), (numero, serie));
        }

        [Fact]
        public void RetornaNumeroNfseTiraOAnoDosNumerosLongos()
        {
            // The 12-digit value loses its first four digits and then its leading zeros
            // (202600000123 gives 123); a short value only loses leading zeros, and an empty one
            // gives "0".
            Assert.Equal("123", plugins.plugin_ixmenia1.retornaNumeroNfse("202600000123"));
            Assert.Equal("42", plugins.plugin_ixmenia1.retornaNumeroNfse("00042"));
            Assert.Equal("0", plugins.plugin_ixmenia1.retornaNumeroNfse(""));
        }

        [Fact]
        public void VerificaRetornoOKDevolveOLoteOuOMotivoCortado()
        {
            string lote = "", motivo = "";
            Assert.True(plugin.VerificaRetornoOK("<confirmaLote><cLote>7</cLote><sit>100</sit></confirmaLote>", ref lote, ref motivo));
            Assert.Equal("7", lote);

            // The motive quotes a 200-digit value; the expected motivo keeps the text around it
            // but drops the quoted part together with its apostrophes.
            string mot = "Erro 1001 - cvc-pattern-valid: the value '" + new string('9', 200) + "' is not facet-valid for CEP";
            Assert.False(plugin.VerificaRetornoOK("<confirmaLote><sit>200</sit><mot>" + mot + "</mot></confirmaLote>", ref lote, ref motivo));
            Assert.Equal("Erro 1001 - cvc-pattern-valid: the value  is not facet-valid for CEP", motivo);
        }

        [Fact]
        public void VerificaRetornoOKRetChaveAcessoRecusaQuandoASegundaNotaFoiRecusada()
        {
            string chave = "";
            Assert.True(plugin.VerificaRetornoOKRetChaveAcesso("<resultadoLote><NFSe><chvAcessoNFSe>K1</chvAcessoNFSe><sit>100</sit></NFSe></resultadoLote>", ref chave));
            Assert.Equal("K1", chave);
            // The first NFSe is accepted, but a second one with sit 200 is enough to make the
            // whole reply count as refused.
            Assert.False(plugin.VerificaRetornoOKRetChaveAcesso("<resultadoLote><NFSe><chvAcessoNFSe>K1</chvAcessoNFSe><sit>100</sit></NFSe><NFSe><sit>200</sit></NFSe></resultadoLote>", ref chave));
        }

        [Fact]
        public void ListaDeErrosMontadaDosMotivos()
        {
            // The method is not public, so it is found by name through reflection; renaming it
            // makes GetMethod return null and the Invoke fail at run time.
            MethodInfo retornaMesagemRetorno = typeof(plugins.plugin_ixmenia1).GetMethod("retornaMesagemRetorno", BindingFlags.NonPublic | BindingFlags.Instance);
            string lista = (string)retornaMesagemRetorno.Invoke(plugin, new object[] {
                "<resultadoLote><NFSe><sit>200</sit><motivos><mot>Erro 0203 - falta &lt;xNome&gt;</mot><mot>Erro 0204 - CEP</mot></motivos></NFSe></resultadoLote>" });
            // Each mot becomes one MensagemRetorno: Codigo is the four digits after "Erro ", the
            // escaped angle brackets turn into parentheses, and Correcao is left empty. A refusal
            // with no mot at all falls back to code 9999.
            Assert.Equal("<MensagemRetorno><Codigo>0203</Codigo><Mensagem>Erro 0203 - falta (xNome)</Mensagem><Correcao></Correcao></MensagemRetorno>" +
                "<MensagemRetorno><Codigo>0204</Codigo><Mensagem>Erro 0204 - CEP</Mensagem><Correcao></Correcao></MensagemRetorno>", lista);
            Assert.StartsWith("<MensagemRetorno><Codigo>9999</Codigo>", (string)retornaMesagemRetorno.Invoke(plugin, new object[] { "<resultadoLote><NFSe><sit>200</sit></NFSe></resultadoLote>" }));
        }

        [Fact]
        public void MontaCompNfseComESemNumeroNotaPrefeitura()
        {
            const string RESPOSTA = "<resPedidoLoteNFSe><CNPJ>11222333000181</CNPJ><dhRecbto>2026-12-11 10:00:00</dhRecbto><NFS-e><infNFSe><Id>" +
                "<serie>1</serie><nNFS-e>202600000123</nNFS-e></Id></infNFSe></NFS-e><sit>100</sit></resPedidoLoteNFSe>";
            Directory.CreateDirectory("lotes");
            // MontaCompNfse reads CodigoVerificacao from the file lotes\cnpj.serie.numero; its
            // first line, CHAVE123, is expected in the reply.
            File.WriteAllText("lotes\\11222333000181.1.202600000123", "CHAVE123\n");

            string comp = plugin.MontaCompNfse(RESPOSTA, "11222333000181");
            // By default the number is shortened as retornaNumeroNfse does (123), and dhRecbto is
            // rewritten in the ISO form with a T.
            Assert.StartsWith("<CompNfse><Nfse><InfNfse><Numero>123</Numero><CodigoVerificacao>CHAVE123</CodigoVerificacao><DataEmissao>2026-12-11T10:00:00</DataEmissao>", comp);
            Assert.Contains("<IdentificacaoRps><Numero>123</Numero><Serie>1</Serie>", comp);

            // The configurador is read again on every lookup, so the Complemento added to the file
            // here takes effect at once and keeps the full number 202600000123.
            ambiente.Complemento("NumeroNotaPrefeitura", "sim");
            Assert.StartsWith("<CompNfse><Nfse><InfNfse><Numero>202600000123</Numero>", plugin.MontaCompNfse(RESPOSTA, "11222333000181"));
        }

        [Fact]
        public void AssinaturaLogoAposATagEVerificavel()
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml("<pedidoLoteNFSe><CNPJ>1</CNPJ><serieNotaFiscal>1</serieNotaFiscal><fim/></pedidoLoteNFSe>");
            // The Signature goes right after the last serieNotaFiscal element, that is, before
            // fim; the id and uri arguments are passed as null.
            nfsecomum.AssinadorXml.AssinaXML(ambiente.Certificado, "serieNotaFiscal", null, null, ref doc);

            XmlElement assinatura = (XmlElement)doc.GetElementsByTagName("Signature", SignedXml.XmlDsigNamespaceUrl)[0];
            Assert.Equal("serieNotaFiscal", assinatura.PreviousSibling.Name);
            SignedXml signedXml = new SignedXml(doc);
            signedXml.LoadXml(assinatura);
            Assert.True(signedXml.CheckSignature());

            // The reference covers the whole document, so changing CNPJ, which lies outside the
            // tagged element, still breaks the signature.
            doc.DocumentElement["CNPJ"].InnerText = "2";
            Assert.False(signedXml.CheckSignature());
        }

        [Fact]
        public void ServicosServiceLancaExcecaoNaFalhaSoap()
        {
            nfse.ServicosService servico = new nfse.ServicosService();
            servico.Url = ambiente.Url;
            // Assert.Throws requires the exact Exception type, not a subclass, so this checks that
            // the SOAP fault comes back as a plain Exception whose message starts with the prefix.
            Exception erro = Assert.Throws<Exception>(() => servico.obterCriticaLote("não é XML"));
            Assert.StartsWith("SOAP Fault:", erro.Message);
        }
    }
}
