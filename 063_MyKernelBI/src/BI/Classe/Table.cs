/*
 * Models a table placed on a diagram. It has a name, an alias and position and size settings, and
 * it holds a tree of fields (ChampBase, with ChampGroupe nodes holding children). Charger first
 * resets every property through Initialiser, then reads the scalar values and rebuilds the field
 * tree. Enregistrer writes the field tree and then the scalar values. Copy mirrors the properties
 * of another Table and then re-points every field's owner at this instance. The Nom setter keeps
 * Alias in step with the name until the alias is given its own value, and Identifiant exposes that
 * alias.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MyCore.FW.Classe;
using MyException.FW.Classe;
using GalroVik.FW.Interface;
using MyKernel.BI.Attribut;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Moteur.MyEnum;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;

namespace MyKernel.BI.BI.Classe
{
    [System.Diagnostics.DebuggerDisplay("Nom = {Nom}, Alias = {Alias}")]
    [ClasseAutomatized(Cle = "Table", HasPostCharger = true, HasPreEnregistrer = true, HasPostCopy = true)]
    public partial class Table : INom, IChampOwner, IIdentifiable, IHeritable, IEnregistrerHeritage
    {

        #region Constructeur

        /// <summary>
        /// Initialiser sets every property to its default value. This includes a Heritage at level
        /// 0, so a new table never has a null Heritage or field list.
        /// </summary>
        protected Table()
        {
            Initialiser();
            Champs = new List<ChampBase>();
        }

        /// <summary>
        /// Chaining to the protected constructor initialises the defaults before the name is set.
        /// Because Alias is still empty at that point, it takes the same value as the name.
        /// </summary>
        internal Table(string nom)
            : this()
        {
            Nom = nom;
        }

        #endregion Constructeur

        /// <summary>
        /// The identifier is the alias rather than the name. When fields are loaded from the Gray
        /// format, their parent group names are joined with it.
        /// </summary>
        public string Identifiant
        {
            get { return Alias; }
        }

        private string _alias;

        [ProprieteAutomatized(Cle = "Alias", ValeurParDefaut = "")]
        public string Alias
        {
            get { return _alias; }
            set { _alias = value; }
        }

        private List<ChampBase> _champs;

        [ProprieteAutomatized(IsPersistant = false, Cle = "Fields", CleGray = "GardaniaChampList", ValeurParDefaut = "$d => ChampBase.CreateFromPersistance(d, this)$", TypeDeCopie = EnumCasDeCopie.ListeDObjet)]
        public List<ChampBase> Champs
        {
            get { return _champs; }
            private set { _champs = value; }
        }

        public virtual string NomSQL
        {
            get { return Nom; }
        }
        public virtual void SetNomSQL(string nomSQL)
        {
            Nom = nomSQL;
        }

        private string _nom;

        [ProprieteAutomatized(Cle = "Name", CleGray = "Nom", ValeurParDefaut = "")]
        public string Nom
        {
            get { return _nom; }
            set
            {
                // The alias follows the name only while it is empty or still equal to the old
                // name. For example, Nom "A" with an empty alias gives Alias "A", and Nom "B" then
                // gives Alias "B". Once Alias is set to "X", later name changes leave it alone.
                if (string.IsNullOrEmpty(Alias) || (Alias == _nom)) Alias = value;

                _nom = value;
            }
        }

        private int? _haut;

        [ProprieteAutomatized(Cle = "Top", CleGray = "Haut", ValeurParDefaut = null)]
        public int? Haut
        {
            get { return _haut; }
            set { _haut = value; }
        }

        private int? _gauche;

        [ProprieteAutomatized(Cle = "Left", CleGray = "Gauche", ValeurParDefaut = null)]
        public int? Gauche
        {
            get { return _gauche; }
            set { _gauche = value; }
        }

        private int _hauteur;

        [ProprieteAutomatized(Cle = "Height", CleGray = "Hauteur", ValeurParDefaut = 200)]
        public int Hauteur
        {
            get { return _hauteur; }
            set { _hauteur = value; }
        }

        private int _largeur;

        [ProprieteAutomatized(Cle = "Width", CleGray = "Largeur", ValeurParDefaut = 200)]
        public int Largeur
        {
            get { return _largeur; }
            set { _largeur = value; }
        }

        private bool _isOuvert;

        [ProprieteAutomatized(Cle = "IsOpen", ValeurParDefaut = true)]
        public bool IsOuvert
        {
            get { return _isOuvert; }
            set { _isOuvert = value; }
        }

        private bool _isDeplacable;

        [ProprieteAutomatized(Cle = "IsMovable", ValeurParDefaut = true)]
        public bool IsDeplacable
        {
            get { return _isDeplacable; }

            set { _isDeplacable = value; }
        }

        private bool _isAutoSize;

        [ProprieteAutomatized(Cle = "IsAutoSize", ValeurParDefaut = false)]
        public bool IsAutoSize
        {
            get { return _isAutoSize; }

            set { _isAutoSize = value; }
        }

        #region IHeritable membres

        /// <summary>
        /// A value of -1 (or any value of 0 or less) makes ChampAEnregistrer save every field. A
        /// positive level restricts saving to inherited fields.
        /// </summary>
        public int NiveauHeritageAEnregistrer { get; set; } = -1;
        public void SetNiveauAEnregistrer(int niveau)
        {
            NiveauHeritageAEnregistrer = niveau;
        }

        private Heritage _heritage;
        [ProprieteAutomatized(IsPersistant = false,ValeurParDefaut = "$new Heritage()$",TypeDeCopie = EnumCasDeCopie.TypeDObjet)]
        public Heritage Heritage
        {
            get { return _heritage; }
            private set { _heritage = value; }
        }

        #endregion IHeritable membres

        public IEnumerable<T> EnumererChampSource<T>(string table) where T : class, IChampBase
        {
            return EnumererChampDest<T>();

        }

        /// <summary>
        /// The lookup runs over the whole flattened field tree, so fields nested inside groups can
        /// be found as well as root fields.
        /// </summary>
        public T GetChampByIdentifiant<T>(string id) where T : class, IChampBase
        {
            return EnumererChampDest<T>().GetByIdentifiant(id);
        }

        public T GetChampDestByIdentifiant<T>(string id) where T : class, IChampBase
        {
            return GetChampByIdentifiant<T>(id);
        }

        /// <summary>
        /// EnumererArbreChamp walks the tree including nested group members. OfType then filters
        /// the result to the requested field type, so groups drop out when T is a leaf type.
        /// </summary>
        public IEnumerable<T> EnumererChampDest<T>() where T : class, IChampBase
        {
            return Champs.EnumererArbreChamp().OfType<T>();
        }

        public string GetPrefixeIdentifiant()
        {
            // The prefix ends with the inheritance level text, so tables at different inheritance
            // levels get distinct prefixes.
            return StringCatalog.arw(-2049156029) + Heritage.LevelText();
        }

        #region IChampOwner membres

        public bool IsUtiliseDoubleCrochet { get { return false; } }

        public bool IsAjouterDoubleCrochet(IChampBase champ) { return false; }

        public bool IsSourceMultiRequete { get { return false; } }

        public bool IsAutoriserCalculSQL(EnumTypeExecution execution)
        {
            return true;
        }

        public bool IsModeleCharged()
        {
            return false;
        }

        #endregion IChampOwner membres

        protected virtual void SetQualificationChamp(Champ champ)
        {
            // Decimal fields are qualified as CEE and all other types as Nominale. This applies
            // only to fields loaded from the Gray format, because ChargerChamps calls this method
            // only for that format.
            champ.Qualification = champ.Type == EnumChamp.Decimal ? EnumQualification.CEE : EnumQualification.Nominale;
        }

        public void AjouterChampBase(ChampBase champ, ChampGroupe parent, int index = -1)
        {
            // A null parent means the field goes into the root list. An index of -1 appends the
            // field, and any other index inserts it at that position in the chosen list.
            if (parent == null)
            {
                if (index == -1) Champs.Add(champ);
                else Champs.Insert(index, champ);
            }
            else
            {
                if (index == -1) parent.Liste.Add(champ);
                else parent.Liste.Insert(index, champ);
            }

        }

        public void RetirerChampBase(ChampBase champ)
        {
            // The field's Parent decides which list it is removed from: the root list when Parent
            // is null, otherwise the parent group's list.
            if (champ.Parent == null)
            {
                Champs.Remove(champ);
            }
            else
            {
                champ.Parent.Liste.Remove(champ);
            }
        }

        /// <summary>
        ///   Initialise le champ de telle maniére qu'il puisse être un champ destination d'une table
        /// </summary>
        /// <param name="champ"></param>
        public void InitialiserChampTable(Champ champ)
        {
            // The field is first re-owned by this table. After that, any source links, the
            // aggregation, the formula, the calculation and all quality rules are cleared, so it
            // behaves as a plain destination column.
            champ.ChangeOwner(this, false);
            if (champ is ChampConso) ((ChampConso)champ).ChampSources.Clear();
            champ.ChampSource = null;

            // The type is taken from TypeAvecAgregation before the aggregation is reset to Aucune
            // on the next step.
            champ.Type = champ.TypeAvecAgregation;

            champ.Agregation = EnumAgregation.Aucune;
            champ.TexteFormule.SetTexte(string.Empty, champ.TexteFormule.Langue, champ.Owner);
            champ.Calcul = EnumCalcul.Aucun;

            champ.QualiteIsDansPlage = false;
            champ.QualiteIsUnique = false;
            champ.QualiteActionNonConforme = EnumActionNonConforme.LigneIgnoree;
            champ.QualitePlageModeleId = string.Empty;
            champ.QualitePlageChampId = string.Empty;
            champ.ValeurParDefautSiNonConforme = string.Empty;
            champ.QualiteSourcePlage = EnumQualiteSourcePlage.Source;
            champ.QualiteTexteFormuleValidation.SetTexte(string.Empty,champ.QualiteTexteFormuleValidation.Langue,champ.Owner);
        }

        #region Methodes privées

        private RetourAvecListErreur ChargerChamps(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool isChargerDepuisGray)
        {
            List<ChampGroupe> listGroupe = new List<ChampGroupe>();

            // The list key depends on the format, Gray or native. The list is removed from the
            // group once it has been read, and if it is absent the table simply keeps no fields.
            GroupePersistantList groupesPersisChamps = groupe.GetGroupeListAndRemove(isChargerDepuisGray ? StringCatalog.arw(-2049155979) : StringCatalog.arw(-2049156022));

            if (groupesPersisChamps == null)
            {
                return new RetourAvecListErreur();
            }

            foreach (GroupePersistantDico groupeChamp in groupesPersisChamps.OfType<GroupePersistantDico>())
            {
                ChampBase champ;
                champ = ChampBase.CreerChamp(groupeChamp, this, false);
                champ.Charger(groupeChamp, args, isChargerDepuisGray);
                // Only non-group fields loaded from Gray receive a computed qualification, because
                // native data already carries its own.
                if (isChargerDepuisGray && !champ.IsGroupe) SetQualificationChamp(((Champ)champ));

                string champGroupeParentNom = groupeChamp.GetProprieteAndRemove(isChargerDepuisGray ? StringCatalog.arw(-2049165365) : StringCatalog.arw(-2049172902));

                if (champGroupeParentNom != null)
                {
                    if (isChargerDepuisGray)
                    {
                        // Gray stores bare group names, so the name is prefixed with the table
                        // identifier to match the identifiers of the loaded groups.
                        champGroupeParentNom = ChampBase.JoindreNom(Identifiant, champGroupeParentNom);
                    }

                    // Only groups that appear earlier in the persisted list can be found here. A
                    // field whose parent is not found keeps a null Parent and is added to the root
                    // list.
                    ChampGroupe champParent = listGroupe.GetByIdentifiant(champGroupeParentNom);
                    champ.Parent = champParent;
                    if (champParent != null)
                    {
                        champ.Parent.Liste.Add(champ);
                    }
                    else Champs.Add(champ);
                }
                else
                {
                    Champs.Add(champ);
                }

                // A group is registered only after its own parent has been resolved, so that later
                // children can attach to it.
                if (champ.IsGroupe) listGroupe.Add(((ChampGroupe)champ));
            }
            return new RetourAvecListErreur();
        }

        private void EnregistrerChamps(GroupePersistantDico groupe, EnumEnregistrerArgs args)
        {
            // The flattened tree is written as one list, and each field records its parent group
            // name. ChargerChamps uses that name to rebuild the nesting.
            groupe.AjouterFromList(args, Champs.EnumererArbreChamp().Where(ChampAEnregistrer).ToList(), StringCatalog.arw(-2049156022));
        }

        private bool ChampAEnregistrer(ChampBase champ)
        {
            // The table's level decides what is saved. At a level of 0 or less every field is
            // saved; otherwise only fields whose own inheritance level is above 0 are saved.
            return NiveauHeritageAEnregistrer <= 0 || champ.Heritage.GetNiveauHeritage() > 0;
        }

        private void CloningOwner()
        {
            // Every field in the tree, nested ones included, is re-owned by this table.
            foreach (ChampBase champ in Champs.EnumererArbreChamp())
            {
                champ.ChangeOwner(this, false);
            }
        }

        #endregion Methodes privées

        #region IPersistance membres

        public virtual ICopyable CreerInstance()
        {
            return new Table();
        }

        public virtual RetourAvecListErreur Charger(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool isChargerDepuisGray)
        {
            // Resetting first ensures that properties missing from the group take their defaults
            // rather than keeping values from before the load.
            Initialiser();
            RetourAvecListErreur ret = new RetourAvecListErreur();

            // The alias is read before the name, so the Nom setter keeps a stored alias. For
            // example, Alias "X" followed by Nom "T" keeps "X". If no alias is stored, it stays
            // empty and then takes the value "T".
            Alias = groupe.GetProprieteAndRemove(StringCatalog.arw(-2049157559), null, string.Empty);
            Nom = groupe.GetProprieteAndRemove(StringCatalog.arw(-2049173913), StringCatalog.arw(-2049175298), string.Empty);
            // Position values are nullable. A missing key leaves them null, which matches
            // Enregistrer, where they are written only when they have a value.
            Haut = groupe.GetProprieteAsNullableAndRemove<int>(StringCatalog.arw(-2049155990), StringCatalog.arw(-2049156080), null);
            Gauche = groupe.GetProprieteAsNullableAndRemove<int>(StringCatalog.arw(-2049156067), StringCatalog.arw(-2049156086), null);
            Hauteur = groupe.GetProprieteAndRemove<int>(StringCatalog.arw(-2049156043), StringCatalog.arw(-2049156064), 200);
            Largeur = groupe.GetProprieteAndRemove<int>(StringCatalog.arw(-2049155630), StringCatalog.arw(-2049155618), 200);
            IsOuvert = groupe.GetProprieteAndRemove<bool>(StringCatalog.arw(-2049155640), null, true);
            IsDeplacable = groupe.GetProprieteAndRemove<bool>(StringCatalog.arw(-2049155589), null, true);
            IsAutoSize = groupe.GetProprieteAndRemove<bool>(StringCatalog.arw(-2049155605), null, false);

            RetourAvecListErreur ret2 = ChargerChamps(groupe, args,isChargerDepuisGray);
            // Errors from loading the fields are merged into the result only when that step
            // reports a failure.
            if (!ret2.IsOperationReussie) ret.AddRange(ret2);

            return ret;
        }

        public virtual void Enregistrer(GroupePersistantDico groupe, EnumEnregistrerArgs args)
        {
            // Fields are written first, filtered through ChampAEnregistrer according to
            // NiveauHeritageAEnregistrer.
            EnregistrerChamps(groupe, args);

            groupe.AjouterValeur(Alias, StringCatalog.arw(-2049157559), string.Empty);
            groupe.AjouterValeur(Nom, StringCatalog.arw(-2049173913), string.Empty);
            if (Haut.HasValue) groupe.AjouterValeur(Haut.Value, StringCatalog.arw(-2049155990));
            if (Gauche.HasValue) groupe.AjouterValeur(Gauche.Value, StringCatalog.arw(-2049156067));
            groupe.AjouterValeur(Hauteur, StringCatalog.arw(-2049156043), 200);
            groupe.AjouterValeur(Largeur, StringCatalog.arw(-2049155630), 200);
            groupe.AjouterValeur(IsOuvert, StringCatalog.arw(-2049155640), true);
            groupe.AjouterValeur(IsDeplacable, StringCatalog.arw(-2049155589), true);
            groupe.AjouterValeur(IsAutoSize, StringCatalog.arw(-2049155605), false);
        }

        public virtual void Copy(ICopyable elementACopier, CopyArgs copyArgs)
        {
            Table t = elementACopier as Table;
            // Copying from anything other than a Table raises InterneException, and the message
            // includes both type names.
            if (t == null) throw new InterneException(StringCatalog.arw(-2049177044) + elementACopier.GetType() + StringCatalog.arw(-2049176684) + GetType());
            this.Alias = t.Alias;
            Cloneur.CopyList(Champs, t.Champs, copyArgs);
            Nom = t.Nom;
            Haut = t.Haut;
            Gauche = t.Gauche;
            Hauteur = t.Hauteur;
            Largeur = t.Largeur;
            IsOuvert = t.IsOuvert;
            IsDeplacable = t.IsDeplacable;
            IsAutoSize = t.IsAutoSize;

            Heritage.Copy(t.Heritage, copyArgs);

            // Owners are reassigned only after the field list has been copied, so every field in
            // the tree ends up pointing at this table.
            CloningOwner();
        }

        /// <summary>
        /// These defaults match the default values given to AjouterValeur in Enregistrer and to the
        /// getters in Charger. The Heritage is recreated at level 0 each time this method runs.
        /// </summary>
        protected virtual void Initialiser()
        {
            Alias = string.Empty;
            Champs = new List<ChampBase>();
            Nom = string.Empty;
            Haut = null;
            Gauche = null;
            Hauteur = 200;
            Largeur = 200;
            IsOuvert = true;
            IsDeplacable = true;
            IsAutoSize = false;
            Heritage = new Heritage(0);
        }

        public virtual string Cle => StringCatalog.arw(-2049166109);

        #endregion IPersistance membres
    }
}
