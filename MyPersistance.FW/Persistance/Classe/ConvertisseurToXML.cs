using System.Text;
using System.Xml;

namespace MyPersistance.FW.Persistance.Classe
{
    /// <summary>
    /// Ecrit un arbre persistant en XML : &lt;Groupe Cle=".."&gt; pour un dictionnaire, &lt;Liste Cle=".."&gt;
    /// pour une liste, &lt;Propriete Cle=".."&gt;texte&lt;/Propriete&gt; pour une valeur (Null="true" pour null,
    /// Base64="true" pour un texte qui a des caractères interdits en XML). La clé est un attribut, elle peut
    /// donc être vide ou contenir n'importe quel caractère.
    /// </summary>
    public static partial class ConvertisseurToXML
    {
        internal const string BaliseGroupe = "Groupe";
        internal const string BaliseListe = "Liste";
        internal const string BalisePropriete = "Propriete";
        internal const string AttributCle = "Cle";
        internal const string AttributNull = "Null";
        internal const string AttributBase64 = "Base64";

        /// <summary> Texte XML du noeud (sans déclaration, il s'écrit donc dans un fichier de tout encodage) </summary>
        public static string ToXML(DonneePersistanteBase donnee)
        {
            return ToStringXML(donnee);
        }

        public static string ToStringXML(DonneePersistanteBase donnee)
        {
            var texte = new StringBuilder();
            var parametres = new XmlWriterSettings
            {
                OmitXmlDeclaration = true,
                Indent = true,
                // \r est écrit &#xD; : sans cela la lecture XML le changerait en \n.
                NewLineHandling = NewLineHandling.Entitize,
            };
            using (XmlWriter writer = XmlWriter.Create(texte, parametres))
            {
                Ecrire(writer, donnee);
            }
            return texte.ToString();
        }

        private static void Ecrire(XmlWriter writer, DonneePersistanteBase donnee)
        {
            switch (donnee)
            {
                case ProprietePersistanteBase propriete:
                    writer.WriteStartElement(BalisePropriete);
                    writer.WriteAttributeString(AttributCle, AttributTexte(donnee.Cle));
                    EcrireValeur(writer, propriete.GetValeurString());
                    writer.WriteEndElement();
                    break;
                case GroupePersistantDico groupe:
                    EcrireGroupe(writer, BaliseGroupe, groupe.Cle, groupe);
                    break;
                case GroupePersistantList liste:
                    EcrireGroupe(writer, BaliseListe, liste.Cle, liste);
                    break;
                default:
                    throw new NotSupportedException(donnee?.GetType().FullName);
            }
        }

        private static void EcrireGroupe(XmlWriter writer, string balise, string cle, IEnumerable<DonneePersistanteBase> enfants)
        {
            writer.WriteStartElement(balise);
            writer.WriteAttributeString(AttributCle, AttributTexte(cle));
            foreach (var enfant in enfants)
            {
                Ecrire(writer, enfant);
            }
            writer.WriteEndElement();
        }

        private static void EcrireValeur(XmlWriter writer, string valeur)
        {
            if (valeur == null)
            {
                writer.WriteAttributeString(AttributNull, "true");
            }
            else if (IsTexteXmlValide(valeur))
            {
                writer.WriteString(valeur);
            }
            else
            {
                writer.WriteAttributeString(AttributBase64, "true");
                writer.WriteString(Convert.ToBase64String(Encoding.UTF8.GetBytes(valeur)));
            }
        }

        /// <summary> Une clé qui a des caractères interdits en XML est écrite "base64:..." </summary>
        private static string AttributTexte(string cle)
        {
            return IsTexteXmlValide(cle) && !cle.StartsWith(PrefixeCleBase64, StringComparison.Ordinal)
                ? cle
                : PrefixeCleBase64 + Convert.ToBase64String(Encoding.UTF8.GetBytes(cle));
        }

        internal const string PrefixeCleBase64 = "base64:";

        private static bool IsTexteXmlValide(string texte)
        {
            try
            {
                XmlConvert.VerifyXmlChars(texte);
                return true;
            }
            catch (XmlException)
            {
                return false;
            }
        }
    }
}
