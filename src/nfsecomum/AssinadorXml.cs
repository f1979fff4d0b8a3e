using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Xml;

namespace nfsecomum
{
    public static class AssinadorXml
    {
        // Assina o documento inteiro (Reference URI ""), envelopada, RSA-SHA1 com digest SHA1, e põe a
        // Signature logo após o elemento 'tag'. Os dois parâmetros do meio não são usados.
        public static void AssinaXML(X509Certificate2 certificado, string tag, string id, string uri, ref XmlDocument doc)
        {
            SignedXml signedXml = new SignedXml(doc);
            signedXml.SigningKey = certificado.GetRSAPrivateKey();
            signedXml.SignedInfo.CanonicalizationMethod = SignedXml.XmlDsigC14NTransformUrl;
            signedXml.SignedInfo.SignatureMethod = SignedXml.XmlDsigRSASHA1Url;

            Reference reference = new Reference("");
            reference.DigestMethod = SignedXml.XmlDsigSHA1Url;
            reference.AddTransform(new XmlDsigEnvelopedSignatureTransform());
            reference.AddTransform(new XmlDsigC14NTransform());
            signedXml.AddReference(reference);

            KeyInfo keyInfo = new KeyInfo();
            keyInfo.AddClause(new KeyInfoX509Data(certificado));
            signedXml.KeyInfo = keyInfo;
            signedXml.ComputeSignature();

            XmlNodeList elementos = doc.GetElementsByTagName(tag);
            XmlNode elemento = elementos[elementos.Count - 1];
            elemento.ParentNode.InsertAfter(doc.ImportNode(signedXml.GetXml(), true), elemento);
        }
    }
}
