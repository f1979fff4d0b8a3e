/*
 * These xUnit tests drive the plug-in's NFS-e jobs through a fresh Ambiente per test instance,
 * which Dispose releases after each test. Each helper loads a request from an XML file with
 * Ambiente.Le, changes a field or two, calls the matching plug-in method with the environment's
 * Url and Certificado, and returns the text written to the ref resposta. Assertions check
 * substrings of that reply or of integrador_nfse.log. Order matters inside a test: a lote or RPS
 * query only finds a note after Envia has sent it, and protocols count up within one Ambiente.
 */
using System;
using System.IO;
using System.Linq;
using nfsetipos;
using Xunit;

namespace plugin_ixmenia1.Tests
{
    // Um teste por trabalho do plug-in, pela IPluginSolucao, contra o stand-in da cidade.
    public class TrabalhosTests : IDisposable
    {
        /// <summary>
        /// Expected CodigoVerificacao of note 1 once its lote query succeeds; used only in
        /// ConsultarLoteRpsDevolveACompNfseComAChaveDeAcesso.
        /// </summary>
        const string CHAVE_NOTA_1 = "431122233300018198100000000001000000001";
        /// <summary>
        /// One per test instance, so state such as the protocol counter starts over in each test.
        /// </summary>
        readonly Ambiente ambiente = new Ambiente();

        public void Dispose()
        {
            ambiente.Dispose();
        }

        /// <summary>
        /// Each call reads EnviarLoteRps.xml afresh, so changes from an earlier call never carry
        /// over; muda runs before mudaEnvio.
        /// </summary>
        private string Envia(Action<tcInfDeclaracaoPrestacaoServico> muda = null, Action<BeltaroEnviarLoteRpsEnvio> mudaEnvio = null)
        {
            BeltaroEnviarLoteRpsEnvio envio = Ambiente.Le<BeltaroEnviarLoteRpsEnvio>("EnviarLoteRps.xml");
            // Only the first RPS of the lote is handed to muda.
            muda?.Invoke(envio.EnviarLoteRpsEnvio.LoteRps.ListaRps[0].InfDeclaracaoPrestacaoServico);
            mudaEnvio?.Invoke(envio);
            // The plug-in writes its reply into this ref string, which must be assigned before the
            // call.
            string resposta = "";
            ambiente.Plugin.BeltaroEnviarLoteRps(envio, ambiente.Url, ambiente.Certificado, ref resposta);
            return resposta;
        }

        /// <summary>
        /// Queries the lote by the protocol that an earlier Envia returned, starting at "1" in each
        /// test.
        /// </summary>
        private string ConsultaLote(string protocolo)
        {
            BeltaroConsultarLoteRpsEnvio envio = Ambiente.Le<BeltaroConsultarLoteRpsEnvio>("ConsultarLoteRps.xml");
            envio.ConsultarLoteRpsEnvio.Protocolo = protocolo;
            string resposta = "";
            ambiente.Plugin.BeltaroConsultarLoteRps(envio, ambiente.Url, ambiente.Certificado, ref resposta);
            return resposta;
        }

        /// <summary>
        /// Queries by RPS number only; the series and other fields come from ConsultarNfseRps.xml.
        /// </summary>
        private string ConsultaRps(string numero)
        {
            BeltaroConsultarNfseRpsEnvio envio = Ambiente.Le<BeltaroConsultarNfseRpsEnvio>("ConsultarNfseRps.xml");
            envio.ConsultarNfseRpsEnvio.IdentificacaoRps.Numero = numero;
            string resposta = "";
            ambiente.Plugin.BeltaroConsultarNfseRps(envio, ambiente.Url, ambiente.Certificado, ref resposta);
            return resposta;
        }

        /// <summary>
        /// The caller picks the request file, so one helper serves both the plain cancel and the
        /// substitution cancel.
        /// </summary>
        private string Cancela(string arquivo, string numero)
        {
            BeltaroCancelarNfseEnvio envio = Ambiente.Le<BeltaroCancelarNfseEnvio>(arquivo);
            envio.CancelarNfseEnvio.Pedido.InfPedidoCancelamento.IdentificacaoNfse.Numero = numero;
            string resposta = "";
            ambiente.Plugin.BeltaroCancelarNfse(envio, ambiente.Url, ambiente.Certificado, ref resposta);
            return resposta;
        }

        /// <summary>
        /// Checks the version string "8", the production URL's wsdl suffix and that the
        /// homologation URL contains "homol".
        /// </summary>
        [Fact]
        public void VersaoERetornaURLs()
        {
            string versao = "", producao = "", homologacao = "";
            ambiente.Plugin.Versao(ref versao);
            ambiente.Plugin.RetornaURLs(ref producao, ref homologacao);
            Assert.Equal("8", versao);
            Assert.EndsWith("/portal/Servicos?wsdl", producao);
            Assert.Contains("homol", homologacao);
        }

        /// <summary>
        /// Two sends in one Ambiente get protocols 1 and then 2.
        /// </summary>
        [Fact]
        public void EnviarLoteRpsDevolveOProtocolo()
        {
            Assert.Contains("<NumeroLote>1</NumeroLote><DataRecebimento>2026-12-11T10:30:00</DataRecebimento><Protocolo>1</Protocolo>", Envia());
            Assert.Contains("<Protocolo>2</Protocolo>", Envia());
        }

        [Fact]
        public void EnviarLoteRpsSemIdentificacaoDoTomadorEComServicoDeOutroRps()
        {
            // A tomador with no identification is still accepted and gets protocol 1.
            Assert.Contains("<Protocolo>1</Protocolo>", Envia(inf => inf.Tomador.IdentificacaoTomador = null));

            BeltaroEnviarLoteRpsEnvio outro = Ambiente.Le<BeltaroEnviarLoteRpsEnvio>("EnviarLoteRps.xml");
            outro.ComplementoServicos[0].IdentificacaoRps.Numero = "2";
            outro.ComplementoServicos[0].Servico.Discriminacao = "Serviço do RPS 2";
            // The second send appends complement services that belong to RPS 2; the log check then
            // expects only the complement for the sent RPS to reach the request.
            Assert.Contains("<Protocolo>2</Protocolo>", Envia(null, envio => envio.ComplementoServicos = envio.ComplementoServicos.Concat(outro.ComplementoServicos).ToArray()));
            Assert.DoesNotContain("Serviço do RPS 2", File.ReadAllText("integrador_nfse.log"));
        }

        [Fact]
        public void EnviarLoteRpsDaTardeMandaAHoraEm24Horas()
        {
            // At 15:30, a 12-hour clock would write 03:30; both log fields must show 15:30.
            Envia(inf => inf.Rps.DataEmissao = new DateTime(2026, 12, 11, 15, 30, 0));
            string log = File.ReadAllText("integrador_nfse.log");
            Assert.Contains("<dhTrans>2026-12-11 15:30:00</dhTrans>", log);
            Assert.Contains("<hEmi>15:30</hEmi>", log);
        }

        [Fact]
        public void EnviarLoteRpsComSerieDiferenteDoConfiguradorDaE99()
        {
            // The configurator's key holds series 1, so series 2 is refused with E99 before any
            // protocol is issued.
            string resposta = Envia(inf => inf.Rps.IdentificacaoRps.Serie = "2");
            Assert.Contains("<Codigo>E99</Codigo><Mensagem>A serie [1] no campo 'Chave' do configurador não é a mesma da Serie[2]", resposta);
            Assert.DoesNotContain("Protocolo", resposta);
        }

        [Fact]
        public void ConsultarLoteRpsDevolveACompNfseComAChaveDeAcesso()
        {
            Envia();
            string resposta = ConsultaLote("1");
            // Situacao 4 and the note's number and key show that the lote was processed and the
            // note issued.
            Assert.Contains("<Situacao>4</Situacao><ListaNfse><CompNfse><Nfse><InfNfse><Numero>1</Numero><CodigoVerificacao>" + CHAVE_NOTA_1 + "</CodigoVerificacao>", resposta);
        }

        [Fact]
        public void ConsultarLoteRpsDeNotaRecusadaDevolveOErroEInutilizaONumero()
        {
            // A missing razão social makes the city refuse the note with 0203, so the lote query
            // reports Situacao 3 and the number is voided with E90.
            Envia(inf => inf.Tomador.RazaoSocial = null);
            string resposta = ConsultaLote("1");
            Assert.Contains("<Situacao>3</Situacao>", resposta);
            Assert.Contains("<Codigo>0203</Codigo><Mensagem>Erro 0203 - Nome do tomador (xNome) não informado</Mensagem>", resposta);
            Assert.Contains("<Codigo>E90</Codigo> <Mensagem>Nota número [ 1 ] da serie [ 1 ], foi inutilizada na prefeitura!</Mensagem>", resposta);
        }

        [Fact]
        public void ConsultarLoteRpsENfseRpsNaoInutilizamQuandoOConfiguradorDizQueNao()
        {
            // Set before Envia so both queries below see automatic voiding switched off; the
            // refused RPS 1 then gives 0401 with no E90.
            ambiente.Complemento("inutiliza_automaticamente", "N");
            Envia(inf => inf.Tomador.RazaoSocial = null);
            string resposta = ConsultaLote("1");
            Assert.Contains("<Codigo>0203</Codigo>", resposta);
            Assert.DoesNotContain("E90", resposta);
            resposta = ConsultaRps("1");
            Assert.Contains("<Codigo>0401</Codigo>", resposta);
            Assert.DoesNotContain("E90", resposta);
        }

        [Fact]
        public void EnviarLoteRpsSincronoNaoEstaImplementado()
        {
            string resposta = "";
            // The synchronous job answers with an E99 reply wrapped in its own response element
            // instead of calling the city.
            ambiente.Plugin.BeltaroEnviarLoteRpsSincrono(Ambiente.Le<BeltaroEnviarLoteRpsEnvio>("EnviarLoteRps.xml"), ambiente.Url, ambiente.Certificado, 3, 10, ref resposta);
            Assert.StartsWith("<EnviarLoteRpsSincronoResposta xmlns=\"http://www.abrasf.org.br/nfse.xsd\"><ListaMensagemRetorno><MensagemRetorno><Codigo>E99</Codigo>", resposta);
            Assert.Contains("EnviarLoteRpsSincrono não implementada", resposta);
        }

        [Fact]
        public void ConsultarNfseRpsEncontraANota()
        {
            Envia();
            // The reply must carry the note and the RPS number and series it came from.
            string resposta = ConsultaRps("1");
            Assert.Contains("<ConsultarNfseRpsResposta xmlns=\"http://www.abrasf.org.br/nfse.xsd\"><CompNfse><Nfse><InfNfse><Numero>1</Numero>", resposta);
            Assert.Contains("<IdentificacaoRps><Numero>1</Numero><Serie>1</Serie>", resposta);
        }

        [Fact]
        public void ConsultarNfseRpsNaoEncontradaDevolveOErroEInutilizaONumero()
        {
            Envia();
            // RPS 9 was never sent, so the reply holds 0401, voids number 9 with E90 and has no
            // CompNfse.
            string resposta = ConsultaRps("9");
            Assert.Contains("<Codigo>0401</Codigo>", resposta);
            Assert.Contains("<Codigo>E90</Codigo> <Mensagem>Nota número [ 9 ] da serie [ 1 ], foi inutilizada na prefeitura!</Mensagem>", resposta);
            Assert.DoesNotContain("CompNfse", resposta);
        }

        [Fact]
        public void ConsultarNfseEncontraPeloNumero()
        {
            Envia();
            string resposta = "";
            // The request file is used unchanged, and the reply comes back under
            // ConsultarNfseFaixaResposta.
            ambiente.Plugin.BeltaroConsultarNfse(Ambiente.Le<BeltaroConsultarNfseEnvio>("ConsultarNfse.xml"), ambiente.Url, ambiente.Certificado, ref resposta);
            Assert.Contains("<ConsultarNfseFaixaResposta xmlns=\"http://www.abrasf.org.br/nfse.xsd\"><ListaNfse><CompNfse><Nfse><InfNfse><Numero>1</Numero>", resposta);
        }

        [Fact]
        public void CancelarNfsePelaChaveDeAcessoConfirmaComCodigo2()
        {
            Envia();
            // The lote query of protocol 1 runs before the cancel.
            ConsultaLote("1");
            string resposta = Cancela("CancelarNfse.xml", "1");
            Assert.Contains("<RetCancelamento><NfseCancelamento versao=\"2.01\"><Confirmacao><Pedido><InfPedidoCancelamento><IdentificacaoNfse><Numero>1</Numero><CpfCnpj><Cnpj>11222333000181</Cnpj></CpfCnpj>", resposta);
            Assert.Contains("<CodigoCancelamento>2</CodigoCancelamento>", resposta);
            // A second cancel of the same note is expected to fail with 0502.
            Assert.Contains("<Codigo>0502</Codigo>", Cancela("CancelarNfse.xml", "1"));
        }

        [Fact]
        public void CancelarNfseSubstituidaInutilizaUmNumeroNaoUsado()
        {
            Envia();
            // Number 2 was never issued; cancelling it by substitution is confirmed with
            // CodigoCancelamento 5.
            string resposta = Cancela("CancelarNfseSubstituida.xml", "2");
            Assert.Contains("<IdentificacaoNfse><Numero>2</Numero>", resposta);
            Assert.Contains("<CodigoCancelamento>5</CodigoCancelamento>", resposta);
            // Number 1 was sent by Envia, so the same request for it is refused with 0601, which
            // the reply carries inside an E90 message.
            Assert.Contains("<Codigo>E90</Codigo> <Mensagem>Erro 0601 - Número 1 da série 1 pertence a uma NFS-e autorizada</Mensagem>", Cancela("CancelarNfseSubstituida.xml", "1"));
        }
    }
}
