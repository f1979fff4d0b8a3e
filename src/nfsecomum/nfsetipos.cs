// Tipos ABRASF 2.01 dos pedidos que o integrador entrega ao plug-in, com os complementos
// (Complemento...) que o integrador acrescenta a partir do que sabe do prestador.
namespace nfsetipos {
    /// <summary>
    /// Root of the batch-send request: the ABRASF EnviarLoteRpsEnvio plus the complements.
    /// XmlSerializer writes every field as an element in the ABRASF namespace, in declaration
    /// order, under a root element named after this class.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.abrasf.org.br/nfse.xsd")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace = "http://www.abrasf.org.br/nfse.xsd", IsNullable = false)]
    public class BeltaroEnviarLoteRpsEnvio {
        /// <summary>
        /// As a field, it is written as an element named after the field. The XmlRoot on its own
        /// type only applies when that type is serialized by itself.
        /// </summary>
        public EnviarLoteRpsEnvio EnviarLoteRpsEnvio;

        public tcComplementoLote ComplementoLote;

        /// <summary>
        /// XmlElement on an array writes each item as a repeated ComplementoRps sibling with no
        /// wrapping element. A null array writes nothing.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("ComplementoRps")]
        public tcComplementoRps[] ComplementoRps;

        /// <summary>
        /// Repeated the same flat way. Each entry carries its own IdentificacaoRps and SeqServico.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("ComplementoServicos")]
        public tcComplementoServico[] ComplementoServicos;

        /// <summary>
        /// A null string leaves the element out, as with every reference-typed field in these
        /// types.
        /// </summary>
        public string Ambiente;
    }

    /// <summary>
    /// Each query or cancel wrapper holds the plain ABRASF request in a field of the same name.
    /// That gives one extra element level under the wrapper's root.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.abrasf.org.br/nfse.xsd")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace = "http://www.abrasf.org.br/nfse.xsd", IsNullable = false)]
    public class BeltaroConsultarLoteRpsEnvio {
        public ConsultarLoteRpsEnvio ConsultarLoteRpsEnvio;
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.abrasf.org.br/nfse.xsd")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace = "http://www.abrasf.org.br/nfse.xsd", IsNullable = false)]
    public class BeltaroConsultarNfseRpsEnvio {
        public ConsultarNfseRpsEnvio ConsultarNfseRpsEnvio;
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.abrasf.org.br/nfse.xsd")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace = "http://www.abrasf.org.br/nfse.xsd", IsNullable = false)]
    public class BeltaroConsultarNfseEnvio {
        /// <summary>
        /// The field name decides the inner element, so it is ConsultarNfseFaixaEnvio even though
        /// the wrapper is named ConsultarNfseEnvio.
        /// </summary>
        public ConsultarNfseFaixaEnvio ConsultarNfseFaixaEnvio;
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.abrasf.org.br/nfse.xsd")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace = "http://www.abrasf.org.br/nfse.xsd", IsNullable = false)]
    public class BeltaroCancelarNfseEnvio {
        public CancelarNfseEnvio CancelarNfseEnvio;
    }

    /// <summary>
    /// Carries the provider's name, address and contact, for which tcLoteRps and
    /// tcIdentificacaoPrestador have no field.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.abrasf.org.br/nfse.xsd")]
    public class tcComplementoLote {
        public tcDadosPrestador DadosPrestador;

        public string NomeMunicipioPrestador;
    }

    /// <summary>
    /// Every field is a string, so any one left null is simply omitted from that entry.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.abrasf.org.br/nfse.xsd")]
    public class tcComplementoRps {
        public string NomeMunicipioTomador;

        public string InscricaoEstadualTomador;

        public string Observacao;
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.abrasf.org.br/nfse.xsd")]
    public class tcComplementoServico {
        public tcIdentificacaoRps IdentificacaoRps;

        public string SeqServico;

        public tcDadosServico Servico;
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.abrasf.org.br/nfse.xsd")]
    public class tcDadosPrestador {
        public tcIdentificacaoPrestador IdentificacaoPrestador;

        public string RazaoSocial;

        public string NomeFantasia;

        public tcEndereco Endereco;

        public tcContato Contato;
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.abrasf.org.br/nfse.xsd")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace = "http://www.abrasf.org.br/nfse.xsd", IsNullable = false)]
    public class EnviarLoteRpsEnvio {
        public tcLoteRps LoteRps;
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.abrasf.org.br/nfse.xsd")]
    public class tcLoteRps {
        /// <summary>
        /// Kept as a string, so leading zeros survive exactly as given.
        /// </summary>
        public string NumeroLote;

        public tcCpfCnpj CpfCnpj;

        /// <summary>
        /// A plain int that is not computed from ListaRps; the caller keeps it matching the array
        /// length. Value types are always written, so an unset count appears as 0.
        /// </summary>
        public int QuantidadeRps;

        /// <summary>
        /// Written as a ListaRps element with one Rps child per array item.
        /// </summary>
        [System.Xml.Serialization.XmlArrayItemAttribute("Rps", IsNullable = false)]
        public tcDeclaracaoPrestacaoServico[] ListaRps;
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.abrasf.org.br/nfse.xsd")]
    public class tcCpfCnpj {
        /// <summary>
        /// Choice element: Item is written under the name that ItemElementName selects. For
        /// example, ItemElementName = Cpf and Item = "123" give &lt;Cpf&gt;123&lt;/Cpf&gt;.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("Cnpj", typeof(string))]
        [System.Xml.Serialization.XmlElementAttribute("Cpf", typeof(string))]
        [System.Xml.Serialization.XmlChoiceIdentifierAttribute("ItemElementName")]
        public string Item;

        /// <summary>
        /// XmlIgnore keeps the selector out of the XML. Its default is Cnpj, the enum's first
        /// member, so a selector that is never set writes Cnpj.
        /// </summary>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public ItemChoiceType ItemElementName;
    }

    /// <summary>
    /// IncludeInSchema = false marks this enum as existing only to steer the Cnpj/Cpf choice.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.abrasf.org.br/nfse.xsd", IncludeInSchema = false)]
    public enum ItemChoiceType {
        Cnpj,

        Cpf,
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.abrasf.org.br/nfse.xsd")]
    public class tcDeclaracaoPrestacaoServico {
        public tcInfDeclaracaoPrestacaoServico InfDeclaracaoPrestacaoServico;
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.abrasf.org.br/nfse.xsd")]
    public class tcInfDeclaracaoPrestacaoServico {
        public tcInfRps Rps;

        public tcDadosServico Servico;

        public tcIdentificacaoPrestador Prestador;

        public tcDadosTomador Tomador;

        /// <summary>
        /// A value type, so the element is always present and holds 0 if never assigned.
        /// </summary>
        public sbyte OptanteSimplesNacional;
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.abrasf.org.br/nfse.xsd")]
    public class tcInfRps {
        public tcIdentificacaoRps IdentificacaoRps;

        /// <summary>
        /// Always written as an xs:dateTime with its time part. An unassigned field serializes as
        /// DateTime.MinValue.
        /// </summary>
        public System.DateTime DataEmissao;
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.abrasf.org.br/nfse.xsd")]
    public class tcIdentificacaoRps {
        public string Numero;

        public string Serie;
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.abrasf.org.br/nfse.xsd")]
    public class tcIdentificacaoPrestador {
        public tcCpfCnpj CpfCnpj;

        public string InscricaoMunicipal;
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.abrasf.org.br/nfse.xsd")]
    public class tcDadosServico {
        public tcValoresDeclaracaoServico Valores;

        public string ItemListaServico;

        public string CodigoTributacaoMunicipio;

        public string Discriminacao;

        /// <summary>
        /// An int, so it is always written and an unset code appears as 0.
        /// </summary>
        public int CodigoMunicipio;
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.abrasf.org.br/nfse.xsd")]
    public class tcValoresDeclaracaoServico {
        /// <summary>
        /// Decimals are written in invariant format, with a dot separator and the scale kept, so
        /// 150.50m becomes 150.50. Unset amounts still appear as 0.
        /// </summary>
        public decimal ValorServicos;

        public decimal ValorPis;

        public decimal ValorCofins;

        public decimal ValorInss;

        public decimal ValorIr;

        public decimal ValorCsll;

        public decimal ValorIss;

        public decimal Aliquota;

        public decimal DescontoIncondicionado;

        /// <summary>
        /// Like the other sbyte flags, it is always written as a number.
        /// </summary>
        public sbyte IssRetido;
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.abrasf.org.br/nfse.xsd")]
    public class tcDadosTomador {
        public tcIdentificacaoTomador IdentificacaoTomador;

        public string RazaoSocial;

        public tcEndereco Endereco;

        public tcContato Contato;
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.abrasf.org.br/nfse.xsd")]
    public class tcIdentificacaoTomador {
        public tcCpfCnpj CpfCnpj;

        public string InscricaoMunicipal;
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.abrasf.org.br/nfse.xsd")]
    public class tcEndereco {
        /// <summary>
        /// A field named like its type gives nested markup, for example an Endereco element inside
        /// the Endereco element of tcDadosTomador.
        /// </summary>
        public string Endereco;

        public string Numero;

        public string Complemento;

        public string Bairro;

        /// <summary>
        /// CodigoMunicipio and CodigoPais are ints, so both are always written, as 0 when unset.
        /// </summary>
        public int CodigoMunicipio;

        public string Uf;

        public int CodigoPais;

        public string Cep;
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.abrasf.org.br/nfse.xsd")]
    public class tcContato {
        public string Telefone;

        public string Email;
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.abrasf.org.br/nfse.xsd")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace = "http://www.abrasf.org.br/nfse.xsd", IsNullable = false)]
    public class ConsultarLoteRpsEnvio {
        public tcIdentificacaoPrestador Prestador;

        public string Protocolo;
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.abrasf.org.br/nfse.xsd")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace = "http://www.abrasf.org.br/nfse.xsd", IsNullable = false)]
    public class ConsultarNfseRpsEnvio {
        public tcIdentificacaoRps IdentificacaoRps;

        public tcIdentificacaoPrestador Prestador;
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.abrasf.org.br/nfse.xsd")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace = "http://www.abrasf.org.br/nfse.xsd", IsNullable = false)]
    public class ConsultarNfseFaixaEnvio {
        public tcIdentificacaoPrestador Prestador;

        public ConsultarNfseFaixaEnvioFaixa Faixa;
    }

    /// <summary>
    /// AnonymousType leaves this type without a named schema type. It appears only as the content
    /// of the Faixa element.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, Namespace = "http://www.abrasf.org.br/nfse.xsd")]
    public class ConsultarNfseFaixaEnvioFaixa {
        public string NumeroNfseInicial;
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.abrasf.org.br/nfse.xsd")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace = "http://www.abrasf.org.br/nfse.xsd", IsNullable = false)]
    public class CancelarNfseEnvio {
        public tcPedidoCancelamento Pedido;
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.abrasf.org.br/nfse.xsd")]
    public class tcPedidoCancelamento {
        public tcInfPedidoCancelamento InfPedidoCancelamento;
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.abrasf.org.br/nfse.xsd")]
    public class tcInfPedidoCancelamento {
        public tcIdentificacaoNfse IdentificacaoNfse;

        /// <summary>
        /// An sbyte, so it is always written and holds 0 if never assigned.
        /// </summary>
        public sbyte CodigoCancelamento;
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.abrasf.org.br/nfse.xsd")]
    public class tcIdentificacaoNfse {
        public string Numero;

        public tcCpfCnpj CpfCnpj;

        public string InscricaoMunicipal;

        /// <summary>
        /// Always written. Leading zeros cannot be represented because it is an int.
        /// </summary>
        public int CodigoMunicipio;
    }
}
