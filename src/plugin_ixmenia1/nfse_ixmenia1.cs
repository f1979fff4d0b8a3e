/*
 * Maps NFS-e invoice XML messages to plain classes for System.Xml.Serialization.XmlSerializer.
 * There are no methods: the serializer reads the attributes to pick element and attribute names,
 * including hyphenated names that C# identifiers cannot hold, to pick XSD types, and to decide
 * which members are written. An invoice is NFSe wrapping infNFSe, which composes Id, prest, TomS,
 * repeated det (serv plus ISSST) and total (Ret and ISS). The request and reply roots share a
 * CNPJ, an optional xmldsig Signature built from the *Type classes, and a versao attribute. Reply
 * roots also carry sit and mot fields.
 */
namespace nfse_ixmenia1 {
    [System.Xml.Serialization.XmlRootAttribute(Namespace = "", IsNullable = false)]
    public class Id {
        /// <summary>
        /// The element name cNFS-e contains a hyphen, which a C# identifier cannot, so the name is
        /// set here. DataType maps the string to the XSD positiveInteger type.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("cNFS-e", DataType = "positiveInteger")]
        public string cNFSe;

        public string mod;

        public string serie;

        [System.Xml.Serialization.XmlElementAttribute("nNFS-e", DataType = "token")]
        public string nNFSe;

        /// <summary>
        /// DataType date makes the serializer write only the calendar part, in yyyy-MM-dd form, and
        /// drop the time of day. There is no dEmiSpecified flag, so this element is always written;
        /// left unset, it goes out as the date of DateTime.MinValue.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(DataType = "date")]
        public System.DateTime dEmi;

        /// <summary>
        /// dEmi keeps no time of day, so the issue time travels only here, as free text.
        /// </summary>
        public string hEmi;

        [System.Xml.Serialization.XmlElementAttribute(DataType = "integer")]
        public string tpNF;

        public string refNF;

        [System.Xml.Serialization.XmlElementAttribute(DataType = "integer")]
        public string tpImp;

        [System.Xml.Serialization.XmlElementAttribute(DataType = "token")]
        public string tpEmis;

        [System.Xml.Serialization.XmlElementAttribute(DataType = "token")]
        public string cancelada;

        /// <summary>
        /// Each array item becomes its own motCanc element directly under Id, with no wrapper
        /// element. A null array writes no motCanc at all.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("motCanc", DataType = "token")]
        public string[] motCanc;

        /// <summary>
        /// Written as a date only, and only while dataCancSpecified is true.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(DataType = "date")]
        public System.DateTime dataCanc;

        /// <summary>
        /// XmlSerializer's Specified convention: the flag gates writing dataCanc, and it is set to
        /// true on read when the element is present. Code that fills dataCanc must also set this
        /// flag, or the date is silently left out.
        /// </summary>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool dataCancSpecified;

        [System.Xml.Serialization.XmlElementAttribute(DataType = "token")]
        public string notaSub;

        [System.Xml.Serialization.XmlElementAttribute(DataType = "token")]
        public string canhoto;

        [System.Xml.Serialization.XmlElementAttribute(DataType = "token")]
        public string ambienteEmi;

        [System.Xml.Serialization.XmlElementAttribute(DataType = "token")]
        public string formaEmi;

        [System.Xml.Serialization.XmlElementAttribute(DataType = "token")]
        public string empreitadaGlobal;

        public string codRPS;

        [System.Xml.Serialization.XmlElementAttribute(DataType = "token")]
        public string rps;

        public string serierps;

        /// <summary>
        /// Like dataCanc, this date is optional and is gated by the flag below. Without that flag
        /// it would always be written, even when unset.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(DataType = "date")]
        public System.DateTime dataEmissaoRpsPapel;

        /// <summary>
        /// Must be set to true together with dataEmissaoRpsPapel. A reader can test it to tell an
        /// absent element from a DateTime default.
        /// </summary>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool dataEmissaoRpsPapelSpecified;
    }

    /// <summary>
    /// Certificate carrier inside KeyInfo. Because of XmlType, its child element is qualified in
    /// the xmldsig namespace.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.w3.org/2000/09/xmldsig#")]
    public class X509DataType {
        /// <summary>
        /// The byte array is written as base64 text inside X509Certificate and decoded back to
        /// bytes on read.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(DataType = "base64Binary")]
        public byte[] X509Certificate;
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.w3.org/2000/09/xmldsig#")]
    public class KeyInfoType {

        public X509DataType X509Data;

        /// <summary>
        /// DataType ID types this attribute as an XML ID, so it can be the target of a
        /// same-document reference.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute(DataType = "ID")]
        public string Id;
    }

    /// <summary>
    /// SignatureValue element of the signature: raw signature bytes plus an optional Id attribute.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.w3.org/2000/09/xmldsig#")]
    public class SignatureValueType {

        [System.Xml.Serialization.XmlAttributeAttribute(DataType = "ID")]
        public string Id;

        /// <summary>
        /// XmlText makes the bytes the element's own text content, as base64, rather than a child
        /// element.
        /// </summary>
        [System.Xml.Serialization.XmlTextAttribute(DataType = "base64Binary")]
        public byte[] Value;
    }

    /// <summary>
    /// DigestMethod element of a Reference. Only its Algorithm attribute is mapped.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.w3.org/2000/09/xmldsig#")]
    public class ReferenceTypeDigestMethod {

        /// <summary>
        /// DefaultValue equals the initializer, so the serializer omits the Algorithm attribute
        /// while it holds this SHA-1 URI. A reader that finds no attribute keeps the same URI from
        /// the initializer.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute(DataType = "anyURI")]
        [System.ComponentModel.DefaultValueAttribute("http://www.w3.org/2000/09/xmldsig#sha1")]
        public string Algorithm = "http://www.w3.org/2000/09/xmldsig#sha1";
    }

    /// <summary>
    /// One Transform step of a Reference: an algorithm URI plus any number of XPath children.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.w3.org/2000/09/xmldsig#")]
    public class TransformType {

        /// <summary>
        /// Each array item is written as a separate XPath element with no wrapper. A null array
        /// writes none.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("XPath")]
        public string[] XPath;

        /// <summary>
        /// An enum attribute is written as the URI from the member's XmlEnum, not as the C# member
        /// name. It has no DefaultValue, so it is always written. An unset field yields the
        /// enveloped-signature URI, because that member is the enum's zero value.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public TTransformURI Algorithm;
    }

    /// <summary>
    /// Reference element that ties the signature to the signed content through URI, transforms and
    /// digest.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.w3.org/2000/09/xmldsig#")]
    public class ReferenceType {

        /// <summary>
        /// XmlArrayItem produces a Transforms wrapper with one Transform child per array item.
        /// IsNullable false means null entries get no xsi:nil element.
        /// </summary>
        [System.Xml.Serialization.XmlArrayItemAttribute("Transform", IsNullable = false)]
        public TransformType[] Transforms;

        public ReferenceTypeDigestMethod DigestMethod;

        /// <summary>
        /// Digest bytes are written as base64 text, the same way as X509Certificate.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(DataType = "base64Binary")]
        public byte[] DigestValue;

        [System.Xml.Serialization.XmlAttributeAttribute(DataType = "ID")]
        public string Id;

        /// <summary>
        /// Written as an attribute only when non-null. DataType anyURI types it for schema export.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute(DataType = "anyURI")]
        public string URI;

        [System.Xml.Serialization.XmlAttributeAttribute(DataType = "anyURI")]
        public string Type;
    }

    /// <summary>
    /// SignatureMethod element. It holds just the Algorithm URI, which defaults to rsa-sha1.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.w3.org/2000/09/xmldsig#")]
    public class SignedInfoTypeSignatureMethod {

        /// <summary>
        /// Omitted from output while equal to the default rsa-sha1 URI, as with DigestMethod. It is
        /// restored from the initializer when absent on read.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute(DataType = "anyURI")]
        [System.ComponentModel.DefaultValueAttribute("http://www.w3.org/2000/09/xmldsig#rsa-sha1")]
        public string Algorithm = "http://www.w3.org/2000/09/xmldsig#rsa-sha1";
    }

    /// <summary>
    /// CanonicalizationMethod element. It names the XML C14N algorithm applied to SignedInfo.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.w3.org/2000/09/xmldsig#")]
    public class SignedInfoTypeCanonicalizationMethod {

        /// <summary>
        /// Same default handling as the other Algorithm fields: the attribute is left out while it
        /// holds the C14N URI.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute(DataType = "anyURI")]
        [System.ComponentModel.DefaultValueAttribute("http://www.w3.org/TR/2001/REC-xml-c14n-20010315")]
        public string Algorithm = "http://www.w3.org/TR/2001/REC-xml-c14n-20010315";
    }

    /// <summary>
    /// SignedInfo block. Only one Reference field is mapped, so exactly one Reference element can
    /// be written or read here.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.w3.org/2000/09/xmldsig#")]
    public class SignedInfoType {

        public SignedInfoTypeCanonicalizationMethod CanonicalizationMethod;

        public SignedInfoTypeSignatureMethod SignatureMethod;

        public ReferenceType Reference;

        [System.Xml.Serialization.XmlAttributeAttribute(DataType = "ID")]
        public string Id;
    }

    /// <summary>
    /// The root attribute lets a Signature be serialized on its own. When it is embedded as the
    /// Signature field of a message, the field's XmlElement namespace gives the same qualified
    /// name.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.w3.org/2000/09/xmldsig#")]
    [System.Xml.Serialization.XmlRootAttribute("Signature", Namespace = "http://www.w3.org/2000/09/xmldsig#", IsNullable = false)]
    public class SignatureType {

        public SignedInfoType SignedInfo;

        public SignatureValueType SignatureValue;

        public KeyInfoType KeyInfo;

        [System.Xml.Serialization.XmlAttributeAttribute(DataType = "ID")]
        public string Id;
    }

    /// <summary>
    /// One installment of a payment schedule: item number, identifier, optional due date and
    /// amount.
    /// </summary>
    [System.Xml.Serialization.XmlRootAttribute(Namespace = "", IsNullable = false)]
    public class fat {
        [System.Xml.Serialization.XmlElementAttribute(DataType = "positiveInteger")]
        public string nItem;

        public string nFat;

        /// <summary>
        /// Written as a date only, and only when dVencSpecified is true.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(DataType = "date")]
        public System.DateTime dVenc;

        /// <summary>
        /// Gates writing dVenc, and is set on read when the element is present. Leave it false to
        /// omit the due date.
        /// </summary>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool dVencSpecified;

        /// <summary>
        /// Amount held as a string, so its decimal separator and digits are whatever the filling
        /// code supplies.
        /// </summary>
        public string vFat;

        [System.Xml.Serialization.XmlElementAttribute(DataType = "token")]
        public string tipoVencFat;

        public string descTipoVencFat;
    }

    /// <summary>
    /// ISS total group, serialized under total as the ISS element because the field there has the
    /// same name.
    /// </summary>
    [System.Xml.Serialization.XmlRootAttribute(Namespace = "", IsNullable = false)]
    public class ISS {

        public string vBCISS;

        public string vISS;

        public string vBCSTISS;

        public string vSTISS;
    }

    /// <summary>
    /// Withheld-amount group, written as total's Ret child. Each value is a string, written
    /// verbatim.
    /// </summary>
    [System.Xml.Serialization.XmlRootAttribute(Namespace = "", IsNullable = false)]
    public class Ret {
        public string vRetIR;

        public string vRetPISPASEP;

        public string vRetCOFINS;

        public string vRetCSLL;

        public string vRetINSS;
    }

    /// <summary>
    /// Invoice totals. Ret and ISS are nested elements, and the remaining fields are string
    /// amounts, written in declaration form exactly as set.
    /// </summary>
    [System.Xml.Serialization.XmlRootAttribute(Namespace = "", IsNullable = false)]
    public class total {
        public string vServ;

        public string vRedBCCivil;

        public string vDesc;

        public string vtNF;

        public string vtLiq;

        public string totalAproxTrib;

        public Ret Ret;

        public string vtLiqFaturas;

        public ISS ISS;
    }

    /// <summary>
    /// ST group of one det item. Rates and amounts are kept as strings.
    /// </summary>
    [System.Xml.Serialization.XmlRootAttribute(Namespace = "", IsNullable = false)]
    public class ISSST {

        public string vRedBCST;

        public string vBCST;

        public string pISSST;

        public string vISSST;
    }

    /// <summary>
    /// One service line. Every amount, rate and quantity is a string, so a value such as "1500.00"
    /// goes out exactly as assigned. Formatting and rounding must therefore be done by the code
    /// that fills these fields.
    /// </summary>
    [System.Xml.Serialization.XmlRootAttribute(Namespace = "", IsNullable = false)]
    public class serv {
        public string cServ;

        /// <summary>
        /// Mapped to XSD positiveInteger while stored as a string, like cNFSe.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(DataType = "positiveInteger")]
        public string cLCServ;

        public string xServ;

        [System.Xml.Serialization.XmlElementAttribute(DataType = "token")]
        public string localTributacao;

        [System.Xml.Serialization.XmlElementAttribute(DataType = "token")]
        public string localVerifResServ;

        public string uTrib;

        public string qTrib;

        public string vUnit;

        public string vServ;

        public string vDesc;

        public string vBCISS;

        public string pISS;

        public string vISS;

        public string vBCINSS;

        public string pRetINSS;

        public string vRetINSS;

        public string vRed;

        public string vBCRetIR;

        public string pRetIR;

        public string vRetIR;

        public string vBCCOFINS;

        public string pRetCOFINS;

        public string vRetCOFINS;

        public string vBCCSLL;

        public string pRetCSLL;

        public string vRetCSLL;

        public string vBCPISPASEP;

        public string pRetPISPASEP;

        public string vRetPISPASEP;

        public string totalAproxTribServ;
    }

    /// <summary>
    /// One item of the invoice. infNFSe repeats det elements directly, each holding its item
    /// number, a serv and an optional ISSST.
    /// </summary>
    [System.Xml.Serialization.XmlRootAttribute(Namespace = "", IsNullable = false)]
    public class det {
        [System.Xml.Serialization.XmlElementAttribute(DataType = "positiveInteger")]
        public string nItem;

        public serv serv;

        public ISSST ISSST;
    }

    /// <summary>
    /// Carrier block. Its fields map to elements of the same names, and codes such as cMunTrans and
    /// cPaisTrans are typed as XSD token.
    /// </summary>
    [System.Xml.Serialization.XmlRootAttribute(Namespace = "", IsNullable = false)]
    public class transportadora {
        public string xNomeTrans;

        public string xCpfCnpjTrans;

        public string xInscEstTrans;

        [System.Xml.Serialization.XmlElementAttribute(DataType = "token")]
        public string xPlacaTrans;

        public string xEndTrans;

        [System.Xml.Serialization.XmlElementAttribute(DataType = "token")]
        public string cMunTrans;

        public string xMunTrans;

        public string xUfTrans;

        [System.Xml.Serialization.XmlElementAttribute(DataType = "token")]
        public string cPaisTrans;

        public string xPaisTrans;

        [System.Xml.Serialization.XmlElementAttribute(DataType = "token")]
        public string vTipoFreteTrans;
    }

    /// <summary>
    /// Work-site address and registration numbers, mapped field by field to elements of the same
    /// names.
    /// </summary>
    [System.Xml.Serialization.XmlRootAttribute(Namespace = "", IsNullable = false)]
    public class dadosDaObra {
        public string xLogObra;

        public string xComplObra;

        public string vNumeroObra;

        public string xBairroObra;

        [System.Xml.Serialization.XmlElementAttribute(DataType = "token")]
        public string xCepObra;

        [System.Xml.Serialization.XmlElementAttribute(DataType = "token")]
        public string cCidadeObra;

        public string xCidadeObra;

        public string xUfObra;

        [System.Xml.Serialization.XmlElementAttribute(DataType = "token")]
        public string cPaisObra;

        public string xPaisObra;

        public string numeroArt;

        public string numeroCei;

        public string numeroProj;

        public string numeroMatri;
    }

    /// <summary>
    /// Address layout used by TomS. It has the same fields as end, but the element name here is
    /// ender.
    /// </summary>
    [System.Xml.Serialization.XmlRootAttribute(Namespace = "", IsNullable = false)]
    public class ender {
        public string xLgr;

        public string nro;

        public string xCpl;

        public string xBairro;

        [System.Xml.Serialization.XmlElementAttribute(DataType = "token")]
        public string cMun;

        public string xMun;

        public string UF;

        [System.Xml.Serialization.XmlElementAttribute(DataType = "token")]
        public string CEP;

        [System.Xml.Serialization.XmlElementAttribute(DataType = "token")]
        public string cPais;

        public string xPais;
    }

    /// <summary>
    /// Recipient block. The recipient is identified by exactly one of a CNPJ or a CPF element.
    /// </summary>
    [System.Xml.Serialization.XmlRootAttribute(Namespace = "", IsNullable = false)]
    public class TomS {
        /// <summary>
        /// Item is written under whichever element name ItemElementName selects. For example,
        /// ItemElementName = CPF writes a CPF element with Item's text. The enum's zero value is
        /// CNPJ, so leaving the selector unset writes CNPJ whatever Item holds. On read, the
        /// serializer sets ItemElementName from the element it found.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("CNPJ", typeof(string), DataType = "token")]
        [System.Xml.Serialization.XmlElementAttribute("CPF", typeof(string), DataType = "token")]

        [System.Xml.Serialization.XmlChoiceIdentifierAttribute("ItemElementName")]
        public string Item;

        /// <summary>
        /// Never written itself. It exists only to select Item's element name through
        /// XmlChoiceIdentifier.
        /// </summary>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public ItemChoiceType ItemElementName;

        public string xNome;

        /// <summary>
        /// Serialized as an ender element using the ender class.
        /// </summary>
        public ender ender;

        public string xEmail;

        public string IE;

        public string IM;

        public string IME;

        [System.Xml.Serialization.XmlElementAttribute(DataType = "token")]
        public string fone;

        [System.Xml.Serialization.XmlElementAttribute(DataType = "token")]
        public string fone2;
    }

    [System.Xml.Serialization.XmlRootAttribute(Namespace = "", IsNullable = false)]
    public class end {
        public string xLgr;

        public string nro;

        public string xCpl;

        public string xBairro;

        [System.Xml.Serialization.XmlElementAttribute(DataType = "token")]
        public string cMun;

        public string xMun;

        public string UF;

        [System.Xml.Serialization.XmlElementAttribute(DataType = "token")]
        public string CEP;

        [System.Xml.Serialization.XmlElementAttribute(DataType = "token")]
        public string cPais;

        public string xPais;
    }

    /// <summary>
    /// Provider block. Unlike TomS, it only has a CNPJ element, so it has no choice selector.
    /// </summary>
    [System.Xml.Serialization.XmlRootAttribute(Namespace = "", IsNullable = false)]
    public class prest {
        [System.Xml.Serialization.XmlElementAttribute(DataType = "token")]
        public string CNPJ;

        public string xNome;

        public string xFant;

        public string IM;

        public string xEmail;

        public string xSite;

        /// <summary>
        /// A field named end of type end, so the address element is end, not ender.
        /// </summary>
        public end end;
        [System.Xml.Serialization.XmlElementAttribute(DataType = "token")]
        public string fone;

        [System.Xml.Serialization.XmlElementAttribute(DataType = "token")]
        public string fone2;

        public string IE;

        [System.Xml.Serialization.XmlElementAttribute(DataType = "token")]
        public string regimeTrib;
    }

    /// <summary>
    /// Reply to a batch submission: receipt time, situation code sit and message mot, each kept as
    /// text.
    /// </summary>
    [System.Xml.Serialization.XmlRootAttribute(Namespace = "", IsNullable = false)]
    public class confirmaLote {
        [System.Xml.Serialization.XmlElementAttribute(DataType = "token")]
        public string CNPJ;

        public string cLote;

        public string dhRecbto;

        [System.Xml.Serialization.XmlElementAttribute(DataType = "positiveInteger")]
        public string sit;

        public string mot;

        [System.Xml.Serialization.XmlElementAttribute(Namespace = "http://www.w3.org/2000/09/xmldsig#")]
        public SignatureType Signature;

        /// <summary>
        /// DefaultValue matches the initializer, so XmlSerializer leaves versao out while it is
        /// "1.0". A reader that finds no versao keeps "1.0" from the initializer, and any other
        /// value is written as an attribute. The same pairing appears on every message root below.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValueAttribute("1.0")]
        public string versao = "1.0";
    }

    /// <summary>
    /// Query by CNPJ and batch code. The Signature element is placed in the xmldsig namespace
    /// through its XmlElement attribute.
    /// </summary>
    [System.Xml.Serialization.XmlRootAttribute(Namespace = "", IsNullable = false)]
    public class pedidoStatusLote {
        [System.Xml.Serialization.XmlElementAttribute(DataType = "token")]
        public string CNPJ;

        public string cLote;

        [System.Xml.Serialization.XmlElementAttribute(Namespace = "http://www.w3.org/2000/09/xmldsig#")]
        public SignatureType Signature;

        [System.ComponentModel.DefaultValueAttribute("1.0")]
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string versao = "1.0";
    }

    /// <summary>
    /// Batch result. Each entry is a short NFSe1 status record, not a full invoice.
    /// </summary>
    [System.Xml.Serialization.XmlRootAttribute(Namespace = "", IsNullable = false)]
    public class resultadoLote {
        [System.Xml.Serialization.XmlElementAttribute(DataType = "token")]
        public string CNPJ;

        public string cLote;

        /// <summary>
        /// Repeated NFSe elements with no wrapper, each mapped to NFSe1.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("NFSe")]
        public NFSe1[] NFSe;

        [System.Xml.Serialization.XmlElementAttribute(Namespace = "http://www.w3.org/2000/09/xmldsig#")]
        public SignatureType Signature;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValueAttribute("1.0")]
        public string versao = "1.0";
    }

    /// <summary>
    /// The XML type name NFSe keeps this class apart from the NFSe class, whose type name is NFS-e.
    /// The serializer needs distinct type names, and the element names also differ: NFSe here,
    /// NFS-e there.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(TypeName = "NFSe")]
    [System.Xml.Serialization.XmlRootAttribute("NFSe", Namespace = "", IsNullable = false)]
    public class NFSe1 {
        public string chvAcessoNFSe;

        [System.Xml.Serialization.XmlElementAttribute(DataType = "positiveInteger")]
        public string sit;

        /// <summary>
        /// XmlArrayItem yields a motivos wrapper with one mot child per string. Null entries are
        /// not written.
        /// </summary>
        [System.Xml.Serialization.XmlArrayItemAttribute("mot", IsNullable = false)]
        public string[] motivos;
    }

    /// <summary>
    /// Standalone form of the motivos wrapper, with repeated mot elements. It has the same shape
    /// that NFSe1.motivos produces.
    /// </summary>
    [System.Xml.Serialization.XmlRootAttribute(Namespace = "", IsNullable = false)]
    public class motivos {
        [System.Xml.Serialization.XmlElementAttribute("mot")]
        public string[] mot;
    }

    /// <summary>
    /// Request carrying only CNPJ, batch code and signature.
    /// </summary>
    [System.Xml.Serialization.XmlRootAttribute(Namespace = "", IsNullable = false)]
    public class pedidoCancelamentoLote {
        [System.Xml.Serialization.XmlElementAttribute(DataType = "token")]
        public string CNPJ;

        public string cLote;

        [System.Xml.Serialization.XmlElementAttribute(Namespace = "http://www.w3.org/2000/09/xmldsig#")]
        public SignatureType Signature;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValueAttribute("1.0")]
        public string versao = "1.0";
    }

    /// <summary>
    /// Reply with receipt time, sit and mot, in the same layout as confirmaLote.
    /// </summary>
    [System.Xml.Serialization.XmlRootAttribute(Namespace = "", IsNullable = false)]
    public class confirmaCancelamentoLote {
        [System.Xml.Serialization.XmlElementAttribute(DataType = "token")]
        public string CNPJ;

        public string cLote;

        public string dhRecbto;

        [System.Xml.Serialization.XmlElementAttribute(DataType = "positiveInteger")]
        public string sit;

        public string mot;

        [System.Xml.Serialization.XmlElementAttribute(Namespace = "http://www.w3.org/2000/09/xmldsig#")]
        public SignatureType Signature;

        [System.ComponentModel.DefaultValueAttribute("1.0")]
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string versao = "1.0";
    }

    /// <summary>
    /// Range request. Invoice numbers are optional token strings, the issue-date bounds are
    /// optional dates, and the series is optional.
    /// </summary>
    [System.Xml.Serialization.XmlRootAttribute(Namespace = "", IsNullable = false)]
    public class pedidoLoteNFSe {
        [System.Xml.Serialization.XmlElementAttribute(DataType = "token")]
        public string CNPJ;

        [System.Xml.Serialization.XmlElementAttribute(DataType = "token")]
        public string notaInicial;

        [System.Xml.Serialization.XmlElementAttribute(DataType = "token")]
        public string notaFinal;

        /// <summary>
        /// Written only when emissaoInicialSpecified is true. emissaoFinal follows the same rule
        /// with its own flag.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(DataType = "date")]
        public System.DateTime emissaoInicial;

        /// <summary>
        /// Set this flag to send the lower date bound. It is set on read when the element is
        /// present.
        /// </summary>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool emissaoInicialSpecified;

        [System.Xml.Serialization.XmlElementAttribute(DataType = "date")]
        public System.DateTime emissaoFinal;

        /// <summary>
        /// Must be set for emissaoFinal to be written.
        /// </summary>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool emissaoFinalSpecified;

        public string serieNotaFiscal;

        [System.Xml.Serialization.XmlElementAttribute(Namespace = "http://www.w3.org/2000/09/xmldsig#")]
        public SignatureType Signature;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValueAttribute("1.0")]
        public string versao = "1.0";
    }

    /// <summary>
    /// Reply holding the full invoices found, as repeated NFS-e elements.
    /// </summary>
    [System.Xml.Serialization.XmlRootAttribute(Namespace = "", IsNullable = false)]
    public class resPedidoLoteNFSe {
        [System.Xml.Serialization.XmlElementAttribute(DataType = "token")]
        public string CNPJ;

        public string dhRecbto;

        /// <summary>
        /// Each array item becomes one NFS-e element mapped to the NFSe class.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("NFS-e")]
        public NFSe[] NFSe;

        [System.Xml.Serialization.XmlElementAttribute(DataType = "positiveInteger")]
        public string sit;

        [System.Xml.Serialization.XmlElementAttribute(Namespace = "http://www.w3.org/2000/09/xmldsig#")]
        public SignatureType Signature;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValueAttribute("1.0")]
        public string versao = "1.0";
    }

    /// <summary>
    /// Request naming one invoice by its access key, plus a motivo token.
    /// </summary>
    [System.Xml.Serialization.XmlRootAttribute(Namespace = "", IsNullable = false)]
    public class pedCancelaNFSe {
        [System.Xml.Serialization.XmlElementAttribute(DataType = "token")]
        public string CNPJ;

        /// <summary>
        /// The element name needs the hyphen, hence the explicit chvAcessoNFS-e. Every class below
        /// that has this field maps it the same way.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("chvAcessoNFS-e")]
        public string chvAcessoNFSe;

        [System.Xml.Serialization.XmlElementAttribute(DataType = "token")]
        public string motivo;

        [System.Xml.Serialization.XmlElementAttribute(Namespace = "http://www.w3.org/2000/09/xmldsig#")]
        public SignatureType Signature;

        [System.ComponentModel.DefaultValueAttribute("1.0")]
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string versao = "1.0";
    }

    /// <summary>
    /// Reply with a protocol number nProt alongside sit and mot.
    /// </summary>
    [System.Xml.Serialization.XmlRootAttribute(Namespace = "", IsNullable = false)]
    public class resCancelaNFSe {
        [System.Xml.Serialization.XmlElementAttribute(DataType = "token")]
        public string CNPJ;

        [System.Xml.Serialization.XmlElementAttribute("chvAcessoNFS-e")]
        public string chvAcessoNFSe;

        public string dhRecbto;

        public string nProt;

        [System.Xml.Serialization.XmlElementAttribute(DataType = "positiveInteger")]
        public string sit;

        public string mot;

        [System.Xml.Serialization.XmlElementAttribute(Namespace = "http://www.w3.org/2000/09/xmldsig#")]
        public SignatureType Signature;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValueAttribute("1.0")]
        public string versao = "1.0";
    }

    /// <summary>
    /// Request for one invoice by access key.
    /// </summary>
    [System.Xml.Serialization.XmlRootAttribute(Namespace = "", IsNullable = false)]
    public class pedidoNFSe {
        [System.Xml.Serialization.XmlElementAttribute(DataType = "token")]
        public string CNPJ;

        [System.Xml.Serialization.XmlElementAttribute("chvAcessoNFS-e")]
        public string chvAcessoNFSe;

        [System.Xml.Serialization.XmlElementAttribute(Namespace = "http://www.w3.org/2000/09/xmldsig#")]
        public SignatureType Signature;

        [System.ComponentModel.DefaultValueAttribute("1.0")]
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string versao = "1.0";
    }

    /// <summary>
    /// Reply carrying at most one full invoice, as a single NFS-e element.
    /// </summary>
    [System.Xml.Serialization.XmlRootAttribute(Namespace = "", IsNullable = false)]
    public class resPedidoNFSe {
        [System.Xml.Serialization.XmlElementAttribute(DataType = "token")]
        public string CNPJ;

        [System.Xml.Serialization.XmlElementAttribute("chvAcessoNFS-e")]
        public string chvAcessoNFSe;

        public string dhRecbto;

        [System.Xml.Serialization.XmlElementAttribute("NFS-e")]
        public NFSe NFSe;

        [System.Xml.Serialization.XmlElementAttribute(DataType = "positiveInteger")]
        public string sit;

        public string mot;

        [System.Xml.Serialization.XmlElementAttribute(Namespace = "http://www.w3.org/2000/09/xmldsig#")]
        public SignatureType Signature;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValueAttribute("1.0")]
        public string versao = "1.0";
    }

    /// <summary>
    /// Request by access key, with the same fields as pedidoNFSe.
    /// </summary>
    [System.Xml.Serialization.XmlRootAttribute(Namespace = "", IsNullable = false)]
    public class pedConsultaTrans {
        [System.Xml.Serialization.XmlElementAttribute(DataType = "token")]
        public string CNPJ;

        [System.Xml.Serialization.XmlElementAttribute("chvAcessoNFS-e")]
        public string chvAcessoNFSe;

        [System.Xml.Serialization.XmlElementAttribute(Namespace = "http://www.w3.org/2000/09/xmldsig#")]
        public SignatureType Signature;

        [System.ComponentModel.DefaultValueAttribute("1.0")]
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string versao = "1.0";
    }

    /// <summary>
    /// Reply that carries the invoice's own state in sitNFS-e, separately from the reply's sit
    /// code.
    /// </summary>
    [System.Xml.Serialization.XmlRootAttribute(Namespace = "", IsNullable = false)]
    public class resConsultaTrans {
        [System.Xml.Serialization.XmlElementAttribute(DataType = "token")]
        public string CNPJ;

        [System.Xml.Serialization.XmlElementAttribute("chvAcessoNFS-e")]
        public string chvAcessoNFSe;

        public string dhRecbto;

        public string nProt;

        /// <summary>
        /// A token string under a hyphenated element name, distinct from sit.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("sitNFS-e", DataType = "token")]
        public string sitNFSe;

        [System.Xml.Serialization.XmlElementAttribute(DataType = "positiveInteger")]
        public string sit;

        public string mot;

        [System.Xml.Serialization.XmlElementAttribute(Namespace = "http://www.w3.org/2000/09/xmldsig#")]
        public SignatureType Signature;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValueAttribute("1.0")]
        public string versao = "1.0";
    }

    /// <summary>
    /// Request by access key, with the same shape as pedidoNFSe.
    /// </summary>
    [System.Xml.Serialization.XmlRootAttribute(Namespace = "", IsNullable = false)]
    public class pedidoNFSePNG {
        [System.Xml.Serialization.XmlElementAttribute(DataType = "token")]
        public string CNPJ;

        [System.Xml.Serialization.XmlElementAttribute("chvAcessoNFS-e")]
        public string chvAcessoNFSe;

        [System.Xml.Serialization.XmlElementAttribute(Namespace = "http://www.w3.org/2000/09/xmldsig#")]
        public SignatureType Signature;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValueAttribute("1.0")]
        public string versao = "1.0";
    }

    /// <summary>
    /// Reply whose image content is a plain string under NFS-ePNG. Because it is not a byte array,
    /// the serializer does no base64 conversion, and the text is kept as received.
    /// </summary>
    [System.Xml.Serialization.XmlRootAttribute(Namespace = "", IsNullable = false)]
    public class resPedidoLoteNFSePNG {
        [System.Xml.Serialization.XmlElementAttribute(DataType = "token")]
        public string CNPJ;

        public string dhRecbto;

        [System.Xml.Serialization.XmlElementAttribute("NFS-ePNG")]
        public string NFSePNG;

        [System.Xml.Serialization.XmlElementAttribute(DataType = "positiveInteger")]
        public string sit;

        public string mot;

        [System.Xml.Serialization.XmlElementAttribute(Namespace = "http://www.w3.org/2000/09/xmldsig#")]
        public SignatureType Signature;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValueAttribute("1.0")]
        public string versao = "1.0";
    }

    /// <summary>
    /// Request listing numbers to be voided, with request number, taxpayer CNPJ, date and time.
    /// </summary>
    [System.Xml.Serialization.XmlRootAttribute(Namespace = "", IsNullable = false)]
    public class solicitacaoInutilizacao {
        [System.Xml.Serialization.XmlElementAttribute(DataType = "positiveInteger")]
        public string numeroSolicitacao;

        [System.Xml.Serialization.XmlElementAttribute(DataType = "token")]
        public string cnpjContribuinte;

        [System.Xml.Serialization.XmlElementAttribute(DataType = "date")]
        public System.DateTime dataSolicitacao;

        public string horaSolicitacao;

        /// <summary>
        /// No item name is given, so each array item is written as an element named after its type,
        /// inutilizar, inside a numerosInutilizados wrapper.
        /// </summary>
        [System.Xml.Serialization.XmlArrayItemAttribute(IsNullable = false)]
        public inutilizar[] numerosInutilizados;

        [System.Xml.Serialization.XmlElementAttribute(Namespace = "http://www.w3.org/2000/09/xmldsig#")]
        public SignatureType Signature;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValueAttribute("1.0")]
        public string versao = "1.0";
    }

    /// <summary>
    /// One number and series pair, both written as attributes, so the element itself has no
    /// content.
    /// </summary>
    [System.Xml.Serialization.XmlRootAttribute(Namespace = "", IsNullable = false)]
    public class inutilizar {
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string numero;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string serie;
    }

    /// <summary>
    /// Standalone form of the wrapper, with repeated inutilizar children. It has the same shape as
    /// the field in solicitacaoInutilizacao.
    /// </summary>
    [System.Xml.Serialization.XmlRootAttribute(Namespace = "", IsNullable = false)]
    public class numerosInutilizados {
        [System.Xml.Serialization.XmlElementAttribute("inutilizar")]
        public inutilizar[] inutilizar;
    }

    /// <summary>
    /// Reply to the voiding request, with a date, a time string, a message and one inutilizado per
    /// processed number.
    /// </summary>
    [System.Xml.Serialization.XmlRootAttribute(Namespace = "", IsNullable = false)]
    public class retornoSolicitacaoInutilizacao {
        [System.Xml.Serialization.XmlElementAttribute(DataType = "positiveInteger")]
        public string numeroSolicitacao;

        [System.Xml.Serialization.XmlElementAttribute(DataType = "token")]
        public string cnpjContribuinte;

        [System.Xml.Serialization.XmlElementAttribute(DataType = "date")]
        public System.DateTime dataRetornoSolicitacao;

        public string horaRetornoSolicitacao;

        public string mensagem;

        /// <summary>
        /// Items are written as inutilizado elements inside a protocolosInutilizacao wrapper, named
        /// after the field.
        /// </summary>
        [System.Xml.Serialization.XmlArrayItemAttribute(IsNullable = false)]
        public inutilizado[] protocolosInutilizacao;

        [System.Xml.Serialization.XmlElementAttribute(Namespace = "http://www.w3.org/2000/09/xmldsig#")]
        public SignatureType Signature;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValueAttribute("1.0")]
        public string versao = "1.0";
    }

    /// <summary>
    /// Number and series as attributes, with the protocol text as the element's content.
    /// </summary>
    [System.Xml.Serialization.XmlRootAttribute(Namespace = "", IsNullable = false)]
    public class inutilizado {
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string numero;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string serie;

        /// <summary>
        /// XmlText makes Value the element's text rather than a child element.
        /// </summary>
        [System.Xml.Serialization.XmlTextAttribute()]
        public string Value;
    }

    /// <summary>
    /// Standalone wrapper holding repeated inutilizado elements.
    /// </summary>
    [System.Xml.Serialization.XmlRootAttribute(Namespace = "", IsNullable = false)]
    public class protocolosInutilizacao {
        [System.Xml.Serialization.XmlElementAttribute("inutilizado")]
    public inutilizado[] inutilizado;
    }
    
    /// <summary>
    /// Holds repeated fat elements directly, with no further wrapper.
    /// </summary>
    [System.Xml.Serialization.XmlRootAttribute(Namespace = "", IsNullable = false)]
    public class faturas {
        [System.Xml.Serialization.XmlElementAttribute("fat")]
        public fat[] fat;
    }

    /// <summary>
    /// Submission of one or more invoices under a transmission timestamp kept as text.
    /// </summary>
    [System.Xml.Serialization.XmlRootAttribute(Namespace = "", IsNullable = false)]
    public class envioLote {
        [System.Xml.Serialization.XmlElementAttribute(DataType = "token")]
        public string CNPJ;

        public string dhTrans;

        /// <summary>
        /// Each invoice is written as an NFS-e sibling element. A null array writes none.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("NFS-e")]
        public NFSe[] NFSe;

        [System.Xml.Serialization.XmlElementAttribute(Namespace = "http://www.w3.org/2000/09/xmldsig#")]
        public SignatureType Signature;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValueAttribute("1.0")]
        public string versao = "1.0";
    }

    /// <summary>
    /// The type and root names carry the hyphen, so the invoice element is NFS-e. The XML type name
    /// also keeps it apart from NFSe1.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(TypeName = "NFS-e")]
    [System.Xml.Serialization.XmlRootAttribute("NFS-e", Namespace = "", IsNullable = false)]
    public class NFSe {
        public infNFSe infNFSe;
    }

    /// <summary>
    /// Invoice body. Its children appear as Id, prest, TomS, the repeated det items, total and the
    /// additional-information fields.
    /// </summary>
    [System.Xml.Serialization.XmlRootAttribute(Namespace = "", IsNullable = false)]
    public class infNFSe {
        public Id Id;

        public prest prest;

        public TomS TomS;

        /// <summary>
        /// det items are written as siblings with no wrapper, so the number of det elements equals
        /// the array length.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("det")]
        public det[] det;

        public total total;

        [System.Xml.Serialization.XmlElementAttribute(DataType = "token")]
        public string infAdicLT;

        /// <summary>
        /// Repeated infAdic elements, one per string.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("infAdic")]
        public string[] infAdic;

        /// <summary>
        /// Unlike the message roots, versao here has no default, so it is written whenever non-null
        /// and omitted when null.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string versao;
    }

    /// <summary>
    /// Member names must match the element names listed on TomS.Item, because XmlChoiceIdentifier
    /// pairs them by name. IncludeInSchema false keeps the enum out of exported schemas.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(IncludeInSchema = false)]
    public enum ItemChoiceType {
        CNPJ,

        CPF,
    }

    /// <summary>
    /// Allowed Transform algorithms. The serializer writes and reads the URI strings, and any other
    /// URI on read fails to map to a member.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.w3.org/2000/09/xmldsig#")]
    public enum TTransformURI {
        /// <summary>
        /// Zero value of the enum, so it is the Algorithm of any TransformType whose field is left
        /// unset.
        /// </summary>
        [System.Xml.Serialization.XmlEnumAttribute("http://www.w3.org/2000/09/xmldsig#enveloped-signature")]
        httpwwww3org200009xmldsigenvelopedsignature,

        [System.Xml.Serialization.XmlEnumAttribute("http://www.w3.org/TR/2001/REC-xml-c14n-20010315")]
        httpwwww3orgTR2001RECxmlc14n20010315,
    }
}
