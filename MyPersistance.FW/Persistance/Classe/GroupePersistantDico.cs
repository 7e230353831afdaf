using System.Collections;
using System.Runtime.CompilerServices;
using MyException.FW.Classe;
using MyPersistance.FW.Helper;
using MyPersistance.FW.Persistance.Interface;

namespace MyPersistance.FW.Persistance.Classe
{
    /// <summary>
    /// Groupe de données rangées par clé, dans l'ordre d'ajout. Une clé peut revenir plusieurs fois :
    /// la lecture prend la première entrée de la clé, et les méthodes "AndRemove" la retirent, ce qui
    /// relit dans l'ordre des objets enregistrés sous une même clé.
    /// </summary>
    public partial class GroupePersistantDico : DonneePersistanteBase, IGroupePersistance
    {
        private readonly List<DonneePersistanteBase> _donnees = new List<DonneePersistanteBase>();

        public GroupePersistantDico() : this(string.Empty)
        {
        }

        public GroupePersistantDico(string cle) : base(cle)
        {
        }

        #region Accès

        public int Count => _donnees.Count;

        /// <summary> Première donnée de la clé, null si la clé est absente </summary>
        public DonneePersistanteBase this[string cle] => Trouver(cle);

        public bool Contains(string cle) => IndexOf(cle) >= 0;

        /// <summary> Vrai si la clé ou la clé Gray est présente </summary>
        public bool Contains(string cle, string cleGray) => Contains(cle) || (cleGray != null && Contains(cleGray));

        public void Add(DonneePersistanteBase donnee)
        {
            _donnees.Add(donnee);
        }

        /// <summary> Retire la première donnée de la clé </summary>
        public bool Remove(string cle)
        {
            int index = IndexOf(cle);
            if (index < 0)
            {
                return false;
            }
            _donnees.RemoveAt(index);
            return true;
        }

        public IEnumerable<DonneePersistanteBase> Enumerer() => _donnees;

        public IEnumerator<DonneePersistanteBase> GetEnumerator() => _donnees.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        public GroupePersistantDico ToGroupePersistantDico() => this;

        /// <summary> Ajoute les enfants de la racine du XML </summary>
        public void RemplirFromXML(string xml) => ConvertisseurFromXML.RemplirFromXML(this, xml);

        #endregion

        #region Valeurs

        /// <summary> Ajoute la valeur sous la clé ; sans clé, le texte de l'argument sert de clé (AjouterValeur(Type) : "Type") </summary>
        public void AjouterValeur<T>(T valeur, [CallerArgumentExpression(nameof(valeur))] string cle = null)
        {
            _donnees.Add(new ProprieteString(cle, PersistanceHelper.GetStringForXmlByObject(valeur)));
        }

        /// <summary> Ajoute la valeur sous la clé, sauf si elle vaut la valeur par défaut (qui est alors rendue à la lecture) </summary>
        public void AjouterValeur<T>(T valeur, string cle, T defaut)
        {
            if (!EqualityComparer<T>.Default.Equals(valeur, defaut))
            {
                AjouterValeur(valeur, cle);
            }
        }

        /// <summary>
        /// Ajoute une valeur de type quelconque : sa sorte (EnumTypeRetour) sous cleType et son texte sous cleValeur ;
        /// EnumTypeRetour.ChargerValeurInconnueSelonTypeRetour la relit.
        /// </summary>
        public void AjouterValeurInconnue(object valeur, string cleType, string cleValeur)
        {
            AjouterValeur(EnumTypeRetourHelper.GetTypeRetour(valeur), cleType);
            AjouterValeur(valeur, cleValeur);
        }

        /// <summary> Remplace la valeur de la clé à sa place (l'ajoute si la clé est absente) ; vrai si elle a été remplacée </summary>
        public bool RemplacerValeur<T>(T valeur, string cle)
        {
            int index = IndexOf(cle);
            var propriete = new ProprieteString(cle, PersistanceHelper.GetStringForXmlByObject(valeur));
            if (index < 0)
            {
                _donnees.Add(propriete);
            }
            else
            {
                _donnees[index] = propriete;
            }
            return index >= 0;
        }

        /// <summary>
        /// Valeur au bout du chemin : les premières clés sont des groupes imbriqués, la dernière la propriété.
        /// Chemin absent : defaut. Rien n'est retiré.
        /// </summary>
        public T GetValeurParChemin<T>(T defaut, params string[] chemin)
        {
            GroupePersistantDico groupe = this;
            for (int i = 0; i < chemin.Length - 1 && groupe != null; i++)
            {
                groupe = groupe.GetDonnee(chemin[i]) as GroupePersistantDico;
            }
            return groupe == null || chemin.Length == 0 ? defaut : groupe.GetPropriete(chemin[chemin.Length - 1], null, defaut);
        }

        /// <summary> Place la valeur à la position donnée, à la place de celle de la même clé </summary>
        public void InsererValeur<T>(T valeur, string cle, int index = 0)
        {
            Remove(cle);
            _donnees.Insert(Math.Min(index, _donnees.Count), new ProprieteString(cle, PersistanceHelper.GetStringForXmlByObject(valeur)));
        }

        /// <summary> Texte de la propriété (clé puis clé Gray), null si absente </summary>
        public string GetPropriete(string cle, string cleGray = null)
        {
            return LireTexte(cle, cleGray, false, out _, out _);
        }

        public string GetPropriete(string cle, string cleGray, string defaut)
        {
            return Lire(cle, cleGray, defaut, null, false);
        }

        public T GetPropriete<T>(string cle, string cleGray = null, T defaut = default, Func<string, T> convert = null)
        {
            return Lire(cle, cleGray, defaut, convert, false);
        }

        public T GetPropriete<T>(string cle, T defaut)
        {
            return Lire<T>(cle, null, defaut, null, false);
        }

        public string GetProprieteAndRemove(string cle, string cleGray = null)
        {
            return LireTexte(cle, cleGray, true, out _, out _);
        }

        public string GetProprieteAndRemove(string cle, string cleGray, string defaut)
        {
            return Lire(cle, cleGray, defaut, null, true);
        }

        /// <summary>
        /// Lit et retire la propriété de la clé, ou à défaut celle de la clé Gray (passée alors par convert
        /// s'il est donné). Clé absente : defaut. Texte qui n'est pas du type T : FormatException.
        /// </summary>
        public T GetProprieteAndRemove<T>(string cle, string cleGray = null, T defaut = default, Func<string, T> convert = null)
        {
            return Lire(cle, cleGray, defaut, convert, true);
        }

        public T GetProprieteAndRemove<T>(string cle, T defaultValue)
        {
            return Lire<T>(cle, null, defaultValue, null, true);
        }

        public T? GetProprieteAsNullableAndRemove<T>(string cle, string cleGray = null, T? defaut = null, Func<string, T?> convert = null) where T : struct
        {
            return Lire(cle, cleGray, defaut, convert, true);
        }

        /// <summary> Lit et retire la propriété de la clé, passée par convert s'il est donné ; clé absente : null </summary>
        public T? GetProprieteAsNullableAndRemove<T>(string cle, Func<string, T?> convert) where T : struct
        {
            if (convert == null)
                return Lire<T?>(cle, null, null, null, true);
            string texte = GetProprieteAndRemove(cle);
            return texte == null ? null : convert(texte);
        }

        public DateTime? GetProprieteDateTimeAndRemove(string cle, string cleGray = null, DateTime? defaut = null)
        {
            return Lire(cle, cleGray, defaut, null, true);
        }

        public DateTime GetProprieteDateTimeAndRemove(string cle, string cleGray, DateTime defaut)
        {
            return Lire(cle, cleGray, defaut, null, true);
        }

        /// <summary> Ajoute une liste de valeurs simples sous la clé </summary>
        public GroupePersistantList AjouterFromIList(IEnumerable valeurs, string cle)
        {
            var liste = AjouterGroupeList(cle);
            if (valeurs != null)
            {
                foreach (object valeur in valeurs)
                {
                    liste.AjouterValeur(valeur);
                }
            }
            return liste;
        }

        /// <summary> Remplit la liste avec les valeurs simples de la clé (ou de la clé Gray) et retire la clé </summary>
        public void FillIListAndRemove<T>(ICollection<T> liste, string cle, string cleGray = null)
        {
            var groupe = GetGroupeListAndRemove(cle, cleGray);
            if (groupe == null)
            {
                return;
            }
            foreach (var donnee in groupe)
            {
                liste.Add(PersistanceHelper.GetObjectFromString<T>((donnee as ProprietePersistanteBase)?.GetValeurString()));
            }
        }

        /// <summary> Valeurs texte de la liste de la clé (ou de la clé Gray), null si elle est absente ; rien n'est retiré </summary>
        public List<string> GetList(string cle, string cleGray = null)
        {
            var groupe = GetDonnee(cle, cleGray) as GroupePersistantList;
            return groupe?.Select(d => (d as ProprietePersistanteBase)?.GetValeurString()).ToList();
        }

        /// <summary> Valeurs texte de la liste de la clé, retirée ; liste vide si la clé est absente </summary>
        public List<string> GetListAndRemove(string cle, string cleGray = null)
        {
            var valeurs = new List<string>();
            FillIListAndRemove(valeurs, cle, cleGray);
            return valeurs;
        }

        #endregion

        #region Groupes

        public GroupePersistantDico AjouterGroupe(string cle)
        {
            var groupe = new GroupePersistantDico(cle);
            _donnees.Add(groupe);
            return groupe;
        }

        public GroupePersistantList AjouterGroupeList(string cle, int capacite = 0)
        {
            var liste = new GroupePersistantList(cle, capacite);
            _donnees.Add(liste);
            return liste;
        }

        public DonneePersistanteBase GetDonnee(string cle, string cleGray = null)
        {
            return Trouver(cle) ?? (cleGray == null ? null : Trouver(cleGray));
        }

        public T GetDonnee<T>(string cle, string cleGray = null) where T : DonneePersistanteBase
        {
            return GetDonnee(cle, cleGray) as T;
        }

        public DonneePersistanteBase GetDonneeAndRemove(string cle, string cleGray = null)
        {
            int index = IndexOf(cle);
            if (index < 0 && cleGray != null)
            {
                index = IndexOf(cleGray);
            }
            if (index < 0)
            {
                return null;
            }
            var donnee = _donnees[index];
            _donnees.RemoveAt(index);
            return donnee;
        }

        public GroupePersistantDico GetGroupeDicoAndRemove(string cle, string cleGray = null)
        {
            return RetirerGroupe<GroupePersistantDico>(cle, cleGray);
        }

        public GroupePersistantList GetGroupeListAndRemove(string cle, string cleGray = null)
        {
            return RetirerGroupe<GroupePersistantList>(cle, cleGray);
        }

        #endregion

        #region IEnregistrable

        /// <summary>
        /// Enregistre l'objet dans un groupe sous la clé (à défaut sous objet.Cle). isNewGroupe : le groupe
        /// remplace les entrées déjà présentes sous cette clé, au lieu de s'y ajouter. Un objet null n'écrit rien.
        /// </summary>
        public GroupePersistantDico AjouterIEnregistrable(EnumEnregistrerArgs args, IEnregistrable objet, bool isNewGroupe = false, string cleGroupePersistant = null)
        {
            if (objet == null)
            {
                return null;
            }
            string cle = string.IsNullOrEmpty(cleGroupePersistant) ? objet.Cle : cleGroupePersistant;
            if (isNewGroupe)
            {
                while (Remove(cle))
                {
                }
            }
            var groupe = AjouterGroupe(cle);
            objet.Enregistrer(groupe, args);
            return groupe;
        }

        /// <summary>
        /// Recharge l'objet depuis le groupe de la clé (à défaut objet.Cle), ou de la clé Gray, et retire ce
        /// groupe. Groupe absent ou objet null : l'objet reste tel quel et le retour est sans erreur.
        /// </summary>
        public RetourAvecListErreur ChargerIEnregistrable(bool isChargerDepuisGray, EnumEnregistrerArgs args, IEnregistrable objet, string cle = null, string cleGray = null)
        {
            if (objet == null)
            {
                return new RetourAvecListErreur();
            }
            var groupe = GetGroupeDicoAndRemove(string.IsNullOrEmpty(cle) ? objet.Cle : cle, cleGray);
            return groupe == null ? new RetourAvecListErreur() : objet.Charger(groupe, args, isChargerDepuisGray);
        }

        /// <summary> Enregistre chaque objet de la liste dans un groupe (de clé objet.Cle) d'une liste rangée sous la clé </summary>
        public GroupePersistantList AjouterFromList<T>(EnumEnregistrerArgs args, IEnumerable<T> liste, string cle) where T : IEnregistrable
        {
            var groupeListe = AjouterGroupeList(cle);
            if (liste != null)
            {
                foreach (T objet in liste)
                {
                    groupeListe.AjouterIEnregistrable(args, objet);
                }
            }
            return groupeListe;
        }

        /// <summary>
        /// Recrée les objets de la liste de la clé (ou de la clé Gray) : creer fabrique chaque objet depuis
        /// son groupe, qui le charge ensuite. La liste est retirée du groupe.
        /// </summary>
        public List<T> GetListAndRemove<T>(bool isChargerDepuisGray, EnumEnregistrerArgs args, string cle, string cleGray, Func<GroupePersistantDico, T> creer) where T : IEnregistrable
        {
            var objets = new List<T>();
            ChargerListe(objets, isChargerDepuisGray, args, cle, cleGray, creer);
            return objets;
        }

        /// <summary> Vide la liste puis la remplit des objets de la clé (voir l'autre surcharge) ; valeurParDefaut fabrique chaque objet </summary>
        public RetourAvecListErreur GetListAndRemove<T>(ICollection<T> liste, bool isChargerDepuisGray, EnumEnregistrerArgs args, string cle, string cleGray = null, Func<GroupePersistantDico, T> valeurParDefaut = null) where T : IEnregistrable
        {
            liste.Clear();
            return ChargerListe(liste, isChargerDepuisGray, args, cle, cleGray, valeurParDefaut);
        }

        public RetourAvecListErreur GetListAndRemove<T>(ICollection<T> liste, bool isChargerDepuisGray, EnumEnregistrerArgs args, string cle, Func<GroupePersistantDico, T> valeurDefaut) where T : IEnregistrable
        {
            return GetListAndRemove(liste, isChargerDepuisGray, args, cle, null, valeurDefaut);
        }

        private RetourAvecListErreur ChargerListe<T>(ICollection<T> liste, bool isChargerDepuisGray, EnumEnregistrerArgs args, string cle, string cleGray, Func<GroupePersistantDico, T> creer) where T : IEnregistrable
        {
            var retour = new RetourAvecListErreur();
            var groupeListe = GetGroupeListAndRemove(cle, cleGray);
            if (groupeListe == null)
            {
                return retour;
            }
            if (creer == null)
            {
                throw new ArgumentNullException(nameof(creer));
            }
            foreach (var groupe in groupeListe.OfType<GroupePersistantDico>())
            {
                T objet = creer(groupe);
                if (objet == null)
                {
                    continue;
                }
                retour.AddRange(objet.Charger(groupe, args, isChargerDepuisGray));
                liste.Add(objet);
            }
            return retour;
        }

        #endregion

        #region Membres privés

        private int IndexOf(string cle)
        {
            for (int i = 0; i < _donnees.Count; i++)
            {
                if (string.Equals(_donnees[i].Cle, cle, StringComparison.Ordinal))
                {
                    return i;
                }
            }
            return -1;
        }

        private DonneePersistanteBase Trouver(string cle)
        {
            int index = IndexOf(cle);
            return index < 0 ? null : _donnees[index];
        }

        private TGroupe RetirerGroupe<TGroupe>(string cle, string cleGray) where TGroupe : DonneePersistanteBase
        {
            foreach (string c in new[] { cle, cleGray })
            {
                int index = c == null ? -1 : _donnees.FindIndex(d => d is TGroupe && string.Equals(d.Cle, c, StringComparison.Ordinal));
                if (index >= 0)
                {
                    var groupe = (TGroupe)_donnees[index];
                    _donnees.RemoveAt(index);
                    return groupe;
                }
            }
            return null;
        }

        /// <summary> Texte de la première propriété de la clé, sinon de la clé Gray </summary>
        private string LireTexte(string cle, string cleGray, bool isRetirer, out bool isTrouve, out bool isDepuisGray)
        {
            isDepuisGray = false;
            int index = IndexOfPropriete(cle);
            if (index < 0 && cleGray != null)
            {
                index = IndexOfPropriete(cleGray);
                isDepuisGray = index >= 0;
            }
            isTrouve = index >= 0;
            if (!isTrouve)
            {
                return null;
            }
            var propriete = (ProprietePersistanteBase)_donnees[index];
            if (isRetirer)
            {
                _donnees.RemoveAt(index);
            }
            return propriete.GetValeurString();
        }

        private int IndexOfPropriete(string cle)
        {
            return _donnees.FindIndex(d => d is ProprietePersistanteBase && string.Equals(d.Cle, cle, StringComparison.Ordinal));
        }

        private T Lire<T>(string cle, string cleGray, T defaut, Func<string, T> convert, bool isRetirer)
        {
            string texte = LireTexte(cle, cleGray, isRetirer, out bool isTrouve, out bool isDepuisGray);
            if (!isTrouve)
            {
                return defaut;
            }
            if (isDepuisGray && convert != null)
            {
                return convert(texte);
            }
            try
            {
                return PersistanceHelper.GetObjectFromString<T>(texte);
            }
            catch (FormatException exc)
            {
                throw new FormatException(string.Format(System.Globalization.CultureInfo.InvariantCulture, "Propriété '{0}' : {1}", isDepuisGray ? cleGray : cle, exc.Message), exc);
            }
        }

        #endregion
    }
}
