using System;
using System.Xml;

namespace Funcoes
{
    // Leitura do arquivo configurador do integrador (integrador_nfse.xml na pasta de trabalho):
    // um elemento por prestador, o CNPJ como primeiro filho, Chave (a série do RPS) e Complemento (Nome, Valor).
    public static class FunGenericas
    {
        const string CONFIGURADOR = "integrador_nfse.xml";

        private static XmlNode BuscaPrestador(string cnpj)
        {
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.Load(CONFIGURADOR);
            foreach (XmlNode node in xmlDoc.DocumentElement)
            {
                if ((node.FirstChild != null) && (node.FirstChild.InnerText == cnpj))
                    return node;
            }
            return null;
        }

        public static string BuscaChaveConfigurador(string cnpj)
        {
            XmlNode prestador = BuscaPrestador(cnpj);
            if ((prestador == null) || (prestador["Chave"] == null))
                return "";
            return prestador["Chave"].InnerText;
        }

        public static string BuscaComplementosConfigurador(string cnpj, string nome)
        {
            XmlNode prestador = BuscaPrestador(cnpj);
            if (prestador != null)
            {
                foreach (XmlNode complemento in prestador.ChildNodes)
                {
                    if ((complemento.LocalName == "Complemento") && (complemento["Nome"] != null) && (complemento["Nome"].InnerText == nome) && (complemento["Valor"] != null))
                        return complemento["Valor"].InnerText;
                }
            }
            return "";
        }

        // Verdadeiro quando o complemento NumeroNotaPrefeitura é "S" ou "sim": o número da NFS-e da prefeitura fica como está.
        public static bool CarregaParamNumeroNotaPrefeitura(string cnpj)
        {
            string valor = BuscaComplementosConfigurador(cnpj, "NumeroNotaPrefeitura").Trim();
            return valor.Equals("S", StringComparison.OrdinalIgnoreCase) || valor.Equals("sim", StringComparison.OrdinalIgnoreCase);
        }
    }
}
