using System.Collections;
using MyPersistance.FW.Helper;
using MyPersistance.FW.Persistance.Interface;

namespace MyPersistance.FW.Persistance.Classe
{
    /// <summary>
    /// Liste ordonnée de données persistantes (valeurs ou groupes) rangée sous une clé.
    /// </summary>
    public partial class GroupePersistantList : DonneePersistanteBase, IGroupePersistance, IList<DonneePersistanteBase>
    {
        private readonly List<DonneePersistanteBase> _donnees;

        public GroupePersistantList(string cle) : this(cle, 0)
        {
        }

        public GroupePersistantList(string cle, int capacite) : base(cle)
        {
            _donnees = new List<DonneePersistanteBase>(Math.Max(capacite, 0));
        }

        public int Count => _donnees.Count;

        public bool IsReadOnly => false;

        public DonneePersistanteBase this[int index]
        {
            get => _donnees[index];
            set => _donnees[index] = value;
        }

        public void Add(DonneePersistanteBase donnee) => _donnees.Add(donnee);

        public void AddRange(IEnumerable<DonneePersistanteBase> donnees) => _donnees.AddRange(donnees);

        public void Insert(int index, DonneePersistanteBase donnee) => _donnees.Insert(index, donnee);

        public bool Remove(DonneePersistanteBase donnee) => _donnees.Remove(donnee);

        public void RemoveAt(int index) => _donnees.RemoveAt(index);

        public void Clear() => _donnees.Clear();

        public bool Contains(DonneePersistanteBase donnee) => _donnees.Contains(donnee);

        public int IndexOf(DonneePersistanteBase donnee) => _donnees.IndexOf(donnee);

        public void CopyTo(DonneePersistanteBase[] tableau, int index) => _donnees.CopyTo(tableau, index);

        public IEnumerable<DonneePersistanteBase> Enumerer() => _donnees;

        public IEnumerator<DonneePersistanteBase> GetEnumerator() => _donnees.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        public GroupePersistantList ToGroupePersistantList() => this;

        /// <summary> Ajoute une valeur simple (sa clé est sa position dans la liste) </summary>
        public void AjouterValeur(object valeur) => AjouterValeur(_donnees.Count.ToString(System.Globalization.CultureInfo.InvariantCulture), valeur);

        /// <summary> Ajoute une valeur simple sous sa clé </summary>
        public void AjouterValeur(string cle, object valeur) => _donnees.Add(new ProprieteString(cle, PersistanceHelper.GetStringForXmlByObject(valeur)));

        public GroupePersistantDico AjouterGroupe(string cle)
        {
            var groupe = new GroupePersistantDico(cle);
            _donnees.Add(groupe);
            return groupe;
        }

        /// <summary> Enregistre l'objet dans un nouveau groupe de la liste, de clé objet.Cle </summary>
        public GroupePersistantDico AjouterIEnregistrable(EnumEnregistrerArgs args, IEnregistrable objet)
        {
            if (objet == null)
            {
                return null;
            }
            var groupe = AjouterGroupe(objet.Cle);
            objet.Enregistrer(groupe, args);
            return groupe;
        }
    }
}
