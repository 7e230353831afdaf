/*
 * Stores a named lookup table: an ordered list of column names, one default value per column, and
 * a dictionary that maps each key to an array of values. Each instance gets an identifier built
 * from a catalogue prefix and a new GUID, unless a loaded ID replaces it. The values are guarded
 * by IsCharged: reading Valeurs before loading has succeeded throws InterneException, so
 * Enregistrer and CopyValeurs also depend on that flag. Charger resets the state, reads the ID,
 * version, columns, defaults and name, and then parses the values with ChargerValeurs.
 * ChargerValeurs handles two entry layouts and leaves the table unloaded when it sees a legacy
 * marker.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MyCore.FW.Classe;
using MyException.FW.Classe;
using GalroVik.FW.Interface;
using MyIdentity.BI.MyEditeur;
using MyKernel.BI.Attribut;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.Persistance.Interface;
using MyKernel.BI.Persistance.MyEnum;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;
using MyTranslation.FW;

namespace MyKernel.BI.BI.Classe
{
    /// <summary>
    ///   Représente une table permettant de traduire une colonne  d'une table en une autre colonne d'une table.
    /// </summary>
    [System.Diagnostics.DebuggerDisplay("Id = {Identifiant}, Nom = {Nom}")]
    [ClasseAutomatized(Cle = "CorrespondenceTable",HasPreEnregistrer = true,HasPostCharger = true,HasPostCopy = true)]
    public sealed partial class TableCorrespondance : INom, IPersistableFichier, IComparable, ICopyable, IEnregistrable
    {
        #region Constructeur

        /// <summary>
        /// Initialiser does not touch Identifiant, so the GUID-based identifier assigned here
        /// survives a later Charger whose group has no ID.
        /// </summary>
        public TableCorrespondance()
        {
            Initialiser();
            Identifiant = StringCatalog.arw(-2049155686) + System.Guid.NewGuid();
        }

        public TableCorrespondance(string nom) : this()
        {
            Nom = nom;
        }

        #endregion Constructeur

        EnumTypeStockageFichier IPersistableFichier.TypeStockageFichier => EnumTypeStockageFichier.XML;

        #region Propriétés

        private string _identifiant;

        [ProprieteAutomatized(Cle = "ID", IsInitialiser = false, IsChargerSiPropExiste = true)]
        public string Identifiant
        {
            get { return _identifiant; }
            private set { _identifiant = value; }
        }

        public void SetIdentifiant(string newIdentifiant)
        {
            Identifiant = newIdentifiant;
        }

        private bool _isCharged;

        [ProprieteAutomatized(IsPersistant = false, ValeurParDefaut = false)]
        public bool IsCharged
        {
            get { return _isCharged; }
            set { _isCharged = value; }
        }

        private bool _isModified;
        [ProprieteAutomatized(IsPersistant = false,ValeurParDefaut = false)]
        public bool IsModified
        {
            get { return _isModified;}
            set { _isModified = value;}
        }

        private string _version;

        [ProprieteAutomatized(Cle = "Version",ValeurParDefaut = "$Editeur.Version.ToString()$",IsChargerSiPropExiste = true)]
        private string Version
        {
            get { return _version; }
            set { _version = value; }
        }

        private List<string> _nomColonnesList;

        [ProprieteAutomatized(Cle = "Columns", CleGray = "ColonneNames", ValeurParDefaut = "$new List<string>()$", TypeDeCopie = EnumCasDeCopie.ListeDeTypeDeBase)]
        public List<string> NomColonnesList
        {
            get { return _nomColonnesList; }
            private set { _nomColonnesList = value; }
        }

        private Dictionary<string, string[]> _valeurs;

        [ProprieteAutomatized(IsPersistant = false,IsCopyable = false, ValeurParDefaut = "$new Dictionary<string, string[]>()$")]
        public Dictionary<string, string[]> Valeurs
        {
            get
            {
                // The value data counts as available only once ChargerValeurs or Copy has set
                // IsCharged. Until then, every read through this property throws.
                if (!IsCharged) throw new InterneException(StringCatalog.arw(-2049155699));
                return _valeurs;
            }
            private set { _valeurs = value; }
        }

        private List<string> _valeursParDefaut;

        [ProprieteAutomatized(Cle = "DefaultValue", ValeurParDefaut = "$new List<string>()$", TypeDeCopie = EnumCasDeCopie.ListeDeTypeDeBase)]
        public List<string> ValeursParDefaut
        {
            get { return _valeursParDefaut; }
            private set { _valeursParDefaut = value; }
        }

        private string _nom;

        [ProprieteAutomatized(Cle = "Name", CleGray = "Nom", ValeurParDefaut = "")]
        public string Nom
        {
            get { return _nom; }
            set { _nom = value; }
        }

        #endregion Propriétés

        #region IComparable membres

        public int CompareTo(object obj)
        {
            TableCorrespondance tableCorrespondance = obj as TableCorrespondance;
            if(tableCorrespondance==null) throw new InterneException(StringCatalog.arw(-2049155732));
            // Tables are ordered by name using the current culture. A null argument or one of
            // another type throws InterneException instead of being sorted.
            return String.Compare(Nom, tableCorrespondance.Nom, StringComparison.CurrentCulture);
        }

        #endregion IComparable membres

        #region Methodes privées

        private void EnregistrerValeurs(GroupePersistantDico groupe)
        {
            // Each key becomes one sub-group that holds the key and its full value array. This
            // method reads Valeurs, so the table must be loaded before it is saved.
            GroupePersistantList liste = groupe.AjouterGroupeList(Cle, Valeurs.Count);

            foreach (KeyValuePair<string, string[]> valeur in Valeurs)
            {
                GroupePersistantDico groupeVariable = new GroupePersistantDico(Cle);
                liste.Add(groupeVariable);
                groupeVariable.AjouterValeur(valeur.Key, StringCatalog.arw(-2049173731));
                groupeVariable.AjouterFromIList(valeur.Value.ToList(), StringCatalog.arw(-2049155802));
            }
        }

        private RetourAvecListErreur ChargerValeurs(GroupePersistantDico groupe)
        {
            // This method uses the backing field because the Valeurs getter would throw while
            // IsCharged is still false.
            if (_valeurs != null) _valeurs.Clear();
            else _valeurs = new Dictionary<string, string[]>();
            string nomColonne;
            GroupePersistantList listVariable = groupe.GetGroupeListAndRemove(Cle, StringCatalog.arw(-2049157477));
            bool isV1Contains = groupe.Contains(StringCatalog.arw(-2049164195));
            // Entries are parsed only when the legacy marker is absent and the value list exists.
            if (!isV1Contains && listVariable != null)//Nouvelle Version
            {
                bool isValeurDefaut = false;
                foreach (GroupePersistantDico varGrp in listVariable)
                {
                    nomColonne = varGrp.GetProprieteAndRemove(StringCatalog.arw(-2049173731));
                    if (nomColonne != null)
                    {
                        // An entry stored under either of the two single-value keys becomes a
                        // one-element array. For such entries, a repeated key overwrites the
                        // earlier entry instead of failing.
                        bool isValeurUnique = varGrp.Contains(StringCatalog.arw(-2049173749), StringCatalog.arw(-2049155336));
                        string valeurUnique = varGrp.GetProprieteAndRemove(StringCatalog.arw(-2049173749), StringCatalog.arw(-2049155336), string.Empty);
                        // For the two names checked here, the single value is also appended to the
                        // defaults list.
                        if ((StringCatalog.arw(-2049155375) == nomColonne) || (StringCatalog.arw(-2049155386) == nomColonne))
                        {
                            ValeursParDefaut.Add(valeurUnique);
                        }
                        if (isValeurUnique)
                        {

                            if (_valeurs.ContainsKey(nomColonne))
                            {
                                _valeurs[nomColonne] = new[] { valeurUnique };
                            }
                            else
                            {
                                _valeurs.Add(nomColonne, new[] { valeurUnique });
                            }
                            isValeurDefaut = true;
                        }
                        else if (varGrp.Contains(StringCatalog.arw(-2049155802)))
                        {
                            List<string> valeurs = varGrp.GetListAndRemove(StringCatalog.arw(-2049155802));
                            // List entries use Dictionary.Add, which throws ArgumentException if
                            // the key has already been loaded.
                            _valeurs.Add(nomColonne, valeurs.ToArray());
                        }
                    }
                }
                if (isValeurDefaut)
                {
                    // If any single-value entry was read, one extra column is appended. Its name
                    // is the translated value label plus a catalogue suffix.
                    NomColonnesList.Add(Traduction.rs_Valeur + StringCatalog.arw(-2049155349));
                }
                while (ValeursParDefaut.Count < NomColonnesList.Count) ValeursParDefaut.Add(string.Empty);
                IsCharged = true;
            }
            else IsCharged = !isV1Contains;
            return new RetourAvecListErreur();
        }

        private void CopyValeurs(TableCorrespondance tab)
        {
            // IsCharged has already been copied from the source, so the source's Valeurs is read
            // only when it is readable. Each array is duplicated with ToArray, so edits to one
            // table's values do not affect the other.
            if (IsCharged)
            {
                Valeurs = new Dictionary<string, string[]>();
                foreach (KeyValuePair<string, string[]> valeur in tab.Valeurs)
                {
                    Valeurs.Add(valeur.Key, valeur.Value.ToArray());
                }
            }
        }

        #endregion Methodes privées

        #region IPersistance membres

        public ICopyable CreerInstance()
        {
            return new TableCorrespondance();
        }

        public RetourAvecListErreur Charger(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool isChargerDepuisGray)
        {
            Initialiser();

            RetourAvecListErreur ret = new RetourAvecListErreur();

            // The ID and version are replaced only when present, so missing keys keep the
            // generated identifier and the current editor version.
            if(groupe.Contains(StringCatalog.arw(-2049175324)))Identifiant = groupe.GetProprieteAndRemove(StringCatalog.arw(-2049175324));
            if (groupe.Contains(StringCatalog.arw(-2049169119))) Version = groupe.GetProprieteAndRemove(StringCatalog.arw(-2049169119));

            groupe.FillIListAndRemove(NomColonnesList, StringCatalog.arw(-2049164957), StringCatalog.arw(-2049155438));
            groupe.FillIListAndRemove(ValeursParDefaut, StringCatalog.arw(-2049155375));
            Nom = groupe.GetProprieteAndRemove(StringCatalog.arw(-2049173913), StringCatalog.arw(-2049175298), string.Empty);

            RetourAvecListErreur ret2 = ChargerValeurs(groupe);

            if (!ret2.IsOperationReussie) ret.AddRange(ret2);
            return ret;
        }

        public void Enregistrer(GroupePersistantDico groupe, EnumEnregistrerArgs args)
        {
            EnregistrerValeurs(groupe);

            groupe.AjouterValeur(Identifiant, StringCatalog.arw(-2049175324));
            groupe.AjouterValeur(Version, StringCatalog.arw(-2049169119), Editeur.Version.ToString());
            groupe.AjouterFromIList(NomColonnesList, StringCatalog.arw(-2049164957));
            groupe.AjouterFromIList(ValeursParDefaut, StringCatalog.arw(-2049155375));
            groupe.AjouterValeur(Nom, StringCatalog.arw(-2049173913), string.Empty);
        }

        public void Copy(ICopyable elementACopier, CopyArgs copyArgs)
        {
            TableCorrespondance tab = elementACopier as TableCorrespondance;
            if (tab == null) throw new InterneException(StringCatalog.arw(-2049177044) + elementACopier.GetType() + StringCatalog.arw(-2049176684) + GetType());
            // The copy takes the source identifier and flags too, so both tables report the same
            // Identifiant.
            this.Identifiant = tab.Identifiant;
            this.IsCharged = tab.IsCharged;
            this.IsModified = tab.IsModified;
            this.Version = tab.Version;
            this.NomColonnesList = new List<string>(tab.NomColonnesList);
            this.ValeursParDefaut = new List<string>(tab.ValeursParDefaut);
            this.Nom = tab.Nom;
            CopyValeurs(tab);
        }

        private void Initialiser()
        {
            IsCharged = false;
            IsModified = false;
            // The version defaults to the running editor version. Enregistrer passes the same
            // value as its default.
            Version = Editeur.Version.ToString();
            NomColonnesList = new List<string>();
            Valeurs = new Dictionary<string, string[]>();
            ValeursParDefaut = new List<string>();
            Nom = string.Empty;
        }

        public string Cle => StringCatalog.arw(-2049155449);

        #endregion IPersistance membres
    }
}
