using System.Text;
using System.Xml;
using System.Xml.Linq;
using MyPersistance.FW.Persistance.Interface;

namespace MyPersistance.FW.Persistance.Classe
{
    /// <summary>
    /// Relit le XML écrit par ConvertisseurToXML. derniereCleACharger : la lecture des enfants de la racine
    /// s'arrête après l'enfant de cette clé (lecture partielle).
    /// </summary>
    public static partial class ConvertisseurFromXML
    {
        /// <summary> Ajoute au groupe les enfants de l'élément racine du XML </summary>
        public static void RemplirFromXML(IGroupePersistance groupe, string xml, string derniereCleACharger = null)
        {
            Remplir(groupe, Lire(XmlReader.Create(new StringReader(xml))), derniereCleACharger);
        }

        public static void RemplirFromXML(IGroupePersistance groupe, Stream stream, string derniereCleACharger = null)
        {
            Remplir(groupe, Lire(XmlReader.Create(stream)), derniereCleACharger);
        }

        public static void RemplirFromXML(IGroupePersistance groupe, XmlReader reader, string derniereCleACharger = null)
        {
            Remplir(groupe, Lire(reader), derniereCleACharger);
        }

        /// <summary> Groupe de l'élément racine (sa clé comprise) </summary>
        public static GroupePersistantDico GroupeFromXML(XmlReader reader, string derniereCleACharger, bool isSauvegarde)
        {
            XElement racine = Lire(reader);
            var groupe = new GroupePersistantDico(LireCle(racine));
            Remplir(groupe, racine, derniereCleACharger);
            return groupe;
        }

        public static GroupePersistantDico GroupeFromXML(Stream stream, string derniereCleACharger, bool isSauvegarde)
        {
            return GroupeFromXML(XmlReader.Create(stream), derniereCleACharger, isSauvegarde);
        }

        /// <summary> Vrai si un noeud du XML a cette clé ; le flux est remis à sa position </summary>
        public static bool IsContainsKey(Stream stream, string cle)
        {
            long position = stream.CanSeek ? stream.Position : 0;
            try
            {
                return Lire(XmlReader.Create(stream)).DescendantsAndSelf().Any(e => LireCle(e) == cle);
            }
            finally
            {
                if (stream.CanSeek)
                {
                    stream.Position = position;
                }
            }
        }

        private static XElement Lire(XmlReader reader)
        {
            // Les blancs sont gardés : une valeur faite d'espaces se relit telle quelle.
            return XElement.Load(reader, LoadOptions.PreserveWhitespace);
        }

        private static void Remplir(IGroupePersistance groupe, XElement racine, string derniereCleACharger)
        {
            foreach (XElement element in racine.Elements())
            {
                DonneePersistanteBase donnee = Creer(element);
                groupe.Add(donnee);
                if (derniereCleACharger != null && donnee.Cle == derniereCleACharger)
                {
                    return;
                }
            }
        }

        private static DonneePersistanteBase Creer(XElement element)
        {
            string cle = LireCle(element);
            switch (element.Name.LocalName)
            {
                case ConvertisseurToXML.BalisePropriete:
                    return new ProprieteString(cle, LireValeur(element));
                case ConvertisseurToXML.BaliseGroupe:
                    var groupe = new GroupePersistantDico(cle);
                    Remplir(groupe, element, null);
                    return groupe;
                case ConvertisseurToXML.BaliseListe:
                    var liste = new GroupePersistantList(cle);
                    Remplir(liste, element, null);
                    return liste;
                default:
                    throw new XmlException(string.Format(System.Globalization.CultureInfo.InvariantCulture, "Elément inconnu : {0}", element.Name));
            }
        }

        private static string LireCle(XElement element)
        {
            string cle = (string)element.Attribute(ConvertisseurToXML.AttributCle) ?? string.Empty;
            return cle.StartsWith(ConvertisseurToXML.PrefixeCleBase64, StringComparison.Ordinal)
                ? Encoding.UTF8.GetString(Convert.FromBase64String(cle.Substring(ConvertisseurToXML.PrefixeCleBase64.Length)))
                : cle;
        }

        private static string LireValeur(XElement element)
        {
            if ((bool?)element.Attribute(ConvertisseurToXML.AttributNull) == true)
            {
                return null;
            }
            return (bool?)element.Attribute(ConvertisseurToXML.AttributBase64) == true
                ? Encoding.UTF8.GetString(Convert.FromBase64String(element.Value))
                : element.Value;
        }
    }
}
