using MyPersistance.FW.Helper;

namespace MyPersistance.FW.Persistance.Classe
{
    /// <summary>
    /// Noeud de l'arbre persistant : une propriété (feuille), un dictionnaire ou une liste, rangé sous sa clé.
    /// </summary>
    public abstract partial class DonneePersistanteBase
    {
        protected DonneePersistanteBase(string cle)
        {
            Cle = cle ?? string.Empty;
        }

        public string Cle { get; set; }

        public string GetKey() => Cle;

        /// <summary> Copie profonde du noeud </summary>
        public DonneePersistanteBase Clone() => ToGroupePersistantBinaire().ToDonneePersistante();

        /// <summary> Forme binaire du noeud et de tout ce qu'il contient </summary>
        public GroupePersistantBinaire ToGroupePersistantBinaire()
        {
            return GroupePersistantBinaire.Creer(this);
        }

        /// <summary> Ecrit le noeud en binaire dans le flux (signature d'écriture d'une entrée de zip) </summary>
        public void EnregistrerFichierBinaire(string nomEntree, Stream stream)
        {
            using (var writer = new BinaryWriter(stream, System.Text.Encoding.UTF8, true))
            {
                ConvertisseurToBinaire.ToBinaire(this, writer);
            }
        }

        /// <summary> Ecrit le noeud en XML (UTF-8) dans le flux </summary>
        public void EnregistrerFichierXML(string nomEntree, Stream stream)
        {
            using (var writer = new StreamWriter(stream, new System.Text.UTF8Encoding(false), 4096, true))
            {
                writer.Write(ConvertisseurToXML.ToXML(this));
            }
        }

        public string ToStringXML()
        {
            return ConvertisseurToXML.ToStringXML(this);
        }

        public override string ToString()
        {
            return ConvertisseurToXML.ToStringXML(this);
        }
    }

    /// <summary> Feuille de l'arbre : une valeur sous une clé </summary>
    public abstract partial class ProprietePersistanteBase : DonneePersistanteBase
    {
        protected ProprietePersistanteBase(string cle) : base(cle)
        {
        }

        /// <summary> Valeur sous sa forme texte, telle qu'elle est écrite en XML et en binaire </summary>
        public abstract string GetValeurString();

        /// <summary> La valeur lue dans le type demandé ; FormatException si elle n'en est pas </summary>
        public T As<T>()
        {
            return PersistanceHelper.GetObjectFromString<T>(GetValeurString());
        }
    }

    public partial class ProprietePersistante<T> : ProprietePersistanteBase
    {
        public ProprietePersistante(string cle, T valeur) : base(cle)
        {
            Valeur = valeur;
        }

        public T Valeur { get; set; }

        public override string GetValeurString()
        {
            return PersistanceHelper.GetStringForXmlByObject(Valeur);
        }
    }

    /// <summary> Propriété dont la valeur est gardée en texte (null permis) </summary>
    public partial class ProprieteString : ProprietePersistante<string>
    {
        public ProprieteString(string cle, string valeur) : base(cle, valeur)
        {
        }

        public override string GetValeurString()
        {
            return Valeur;
        }

        /// <summary> La clé lue comme membre de l'énumération </summary>
        public T CleAsEnum<T>() where T : struct, Enum
        {
            return PersistanceHelper.GetObjectFromString<T>(Cle);
        }

        /// <summary> Lit une couleur écrite "A;R;G;B", "R;G;B", en entier ARGB ou par son nom </summary>
        public static System.Drawing.Color AsColor(string valeur)
        {
            return PersistanceHelper.ConvertirCouleur(valeur);
        }
    }
}
