/*
 * Models a join between two SQL fields: the two fields, the join type, a comparison operator, a
 * colour, one formula text per side and a tree of extra filters rooted at a "Root" group. Charger
 * resets every default, reads the scalar values and formulas from a GroupePersistantDico, then
 * calls PostCharger. PostCharger resolves the fields through the owner, rebinds the formulas, and
 * rebuilds the filter tree from a flat list. Enregistrer writes the filters first as a flat list,
 * then the scalar values. The owner has to be set, through a constructor, ChangerOwner or Copy,
 * before loading, because the load steps cast it to IChampOwner or test it as Modele.
 */
using MyCore.FW.Classe;
using MyCore.FW.Helper;
using MyException.FW.Classe;
using MyKernel.BI.Attribut;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Execution.Formule;
using MyKernel.BI.Execution.Formule.Helper;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;
using MyTranslation.FW.MyEnum;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace MyKernel.BI.BI.Classe
{
    /// <summary>
    ///     Représente une jointure entre deux champs
    /// </summary>
    [ClasseAutomatized(Cle = "Join", HasPreEnregistrer = true, HasPostCharger = true)]
    public sealed class Jointure : IHeritable, ICopyable, IEnregistrable
    {
        /// <summary>
        /// Owner of the join. It is used to look up fields during loading and to build filters in
        /// CreerFiltre. Charger never sets it, so it must already be assigned.
        /// </summary>
        private IGestionnaireChamp _owner;
        private IChampSQL _champ1;
        private IChampSQL _champ2;
        /// <summary>
        /// Field identifiers read back in PostCharger. They are only used there to look up the
        /// fields when no table and field name keys were stored.
        /// </summary>
        private string _idChamp1;
        private string _idChamp2;
        /// <summary>
        /// Table aliases loaded by Charger. Table1Id and Table2Id fall back to these while the
        /// matching field is unresolved or is not owned by a Table.
        /// </summary>
        private string _table1Id;
        private string _table2Id;

        #region Constructeur

        /// <summary>
        ///     Initialise une nouvelle instance de la classe <see cref="Jointure" />
        /// </summary>
        public Jointure()
        {
            // Runs before any other constructor body, because the Champ1 and Champ2 setters read
            // FormulePersonnalised1 and FormulePersonnalised2, which must already exist.
            InitialiserProprietes();
        }

        /// <summary>
        ///     Initialise une nouvelle instance de la classe <see cref="Jointure" />
        /// </summary>
        public Jointure(IGestionnaireChamp owner) : this()
        {
            _owner = owner;
        }

        /// <summary>
        ///     Initializes a new instance of the <see cref="Jointure" /> class
        /// </summary>
        /// <param name="champ1">The champ 1.</param>
        /// <param name="champ2">The champ 2.</param>
        public Jointure(IChampSQL champ1, IChampSQL champ2) : this()
        {
            // IsFormule1Perso is still false at this point. If the field's owner is a Table, the
            // setter writes "[identifier]" into the matching formula.
            Champ1 = champ1;
            Champ2 = champ2;
        }

        #endregion

        #region Méthodes internes

        /// <summary>
        /// Swaps the two sides so field 2 becomes field 1. Formulas, personalised texts and their
        /// flags are swapped together, so each one stays with its field. The backing fields are
        /// written directly, so the Champ setters do not rewrite the formula texts during the swap.
        /// </summary>
        internal void InverserSensJointure()
        {
            (_champ2, _champ1) = (_champ1, _champ2);
            (FormuleChamp1, this.FormuleChamp2) = (this.FormuleChamp2, this.FormuleChamp1);
            (FormulePersonnalised2, FormulePersonnalised1) = (FormulePersonnalised1, FormulePersonnalised2);
            (IsFormule2Perso, IsFormule1Perso) = (IsFormule1Perso, IsFormule2Perso);
            // The operator becomes whatever GetOperateurOpposer returns, so the comparison is
            // expressed from the other side.
            Operateur = this.Operateur.GetOperateurOpposer();
            // Only the two directional types change: Gauche becomes Droite and Droite becomes
            // Gauche. Any other value, such as Simple, is kept.
            Type = this.Type switch
            {
                EnumJointure.Gauche => EnumJointure.Droite,
                EnumJointure.Droite => EnumJointure.Gauche,
                _ => this.Type
            };
        }

        #endregion

        #region Properties

        ///<summary>
        ///     Représente les filtres de la jointures
        ///</summary>
        [ProprieteAutomatized(Cle = "FiltersSupp", ValeurParDefaut =
            "$new FiltreGroupe(\"Root\", null)$",
            TypeDeCopie = EnumCasDeCopie.TypeDObjet, IsPersistant = false)]
        public FiltreGroupe FiltresSupp { get; set; }

        /// <summary>Représente le champ de la première table</summary>
        [ProprieteAutomatized(IsPersistant = false, Cle = "", IsInitialiser = false)]
        public IChampSQL Champ1
        {
            get => _champ1;
            set
            {
                _champ1 = value;
                // A personalised formula is never overwritten when the field changes. Otherwise
                // the text is rebuilt only when the new field belongs to a Table; for identifier
                // "Montant" it becomes "[Montant]". A null or non-table field leaves the text as
                // it was.
                if (!IsFormule1Perso)
                {
                    if (_champ1?.Owner is Table)
                    {
                        FormulePersonnalised1.SetTexte("[" + Champ1.Identifiant + "]",
                            FormulePersonnalised1.Langue, _champ1?.Owner);
                    }
                }
            }
        }

        ///<summary>
        ///     Représente l'identifiant unique du champ de la table 1
        ///</summary>
        [ProprieteAutomatized(IsInitialiser = false, IsCopyable = false, ConditionCharger = "false", Cle = "Field1Id", ValeurParDefaut = null)]
        private string IdentifiantChamp1 => Champ1.Identifiant;

        ///<summary>
        ///     Représente l'identifiant unique du champ de la table 1
        ///</summary>
        [ProprieteAutomatized(IsPersistant = false, Cle = "Field1Id", ValeurParDefaut = "")]
        private string IdChamp1
        {
            get => _idChamp1;
            set => _idChamp1 = value;
        }

        /// <summary>Représente le champ de la seconde table</summary>
        [ProprieteAutomatized(IsPersistant = false, Cle = "", IsInitialiser = false)]
        public IChampSQL Champ2
        {
            get => _champ2;
            set
            {
                _champ2 = value;
                // Same rule as Champ1: a personalised formula 2 is kept, and otherwise
                // "[identifier]" is written only for a field owned by a Table.
                if (!IsFormule2Perso)
                {
                    if (_champ2?.Owner is Table)
                    {
                        FormulePersonnalised2.SetTexte("[" + Champ2.Identifiant + "]",
                            FormulePersonnalised2.Langue, _champ2?.Owner);
                    }
                }
            }
        }

        ///<summary>
        ///     Représente l'identifiant unique du champ de la table 2
        ///</summary>
        [ProprieteAutomatized(IsInitialiser = false, IsCopyable = false, ConditionCharger = "false",
            Cle = "Field2Id", ValeurParDefaut = "")]
        private string IdentifiantChamp2 => Champ2.Identifiant;

        ///<summary>
        ///     Représente l'identifiant unique du champ de la table 2
        ///</summary>
        [ProprieteAutomatized(IsPersistant = false, Cle = "Field2Id", ValeurParDefaut = "")]
        private string IdChamp2
        {
            get => _idChamp2;
            set => _idChamp2 = value;
        }

        /// <summary>
        ///     Représente l'identifiant unique de la table 1
        /// </summary>
        [ProprieteAutomatized(IsInitialiser = false, Cle = "Table1Id", ValeurParDefaut = "")]
        public string Table1Id
        {
            get
            {
                // The alias of the field's table wins. While Champ1 is null, which is the case
                // during PostCharger, the value loaded into _table1Id is returned instead.
                if (Champ1?.Owner is Table table1)
                {
                    return table1.Alias;
                }

                return _table1Id;
            }
            private set => _table1Id = value;
        }

        /// <summary>
        ///     Représente l'identifiant unique de la table 2
        /// </summary>
        [ProprieteAutomatized(IsInitialiser = false, Cle = "Table2Id", ValeurParDefaut = "")]
        public string Table2Id
        {
            get
            {
                // Same fallback as Table1Id, using Champ2 and _table2Id.
                if (Champ2?.Owner is Table table2)
                {
                    return table2.Alias;
                }

                return _table2Id;
            }
            private set => _table2Id = value;
        }

        /// <summary>
        /// Skips the first two characters and parses the rest as an EnumJointure name or number.
        /// For example, "xxGauche" gives Gauche. A parse failure throws InterneException. A value
        /// shorter than two characters throws from the range before parsing.
        /// </summary>
        private static EnumJointure ConvertirJointureGrey(string valeur)
        {
            if (Enum.TryParse(valeur[2..], out EnumJointure jointure))
            {
                return jointure;
            }

            throw new InterneException(string.Format("Type jointure {0} invalide", valeur));
        }

        /// <summary>Enum du type de jointure</summary>
        [ProprieteAutomatized(Cle = "TypeJoin", CleGray = "mrTypeJointure",
            NomFonctionConvertionGrayPink = "ConvertirJointureGrey", ValeurParDefaut = EnumJointure.Simple)]
        public EnumJointure Type { get; set; }

        /// <summary>
        /// Converter passed to GetProprieteAndRemove for the "mrOperateur" key; the actual mapping
        /// is done by OperateurHelper.
        /// </summary>
        private static EnumOperateur ConvertEnumOperateurGrey(string valeur)
        {
            return OperateurHelper.ConvertirOperateurGray(valeur);
        }

        /// <summary>
        ///     Représente l'opérateur
        /// </summary>
        [ProprieteAutomatized(Cle = "Operator", CleGray = "mrOperateur", NomFonctionConvertionGrayPink = "ConvertEnumOperateurGrey",
            ValeurParDefaut = EnumOperateur.EgalA)]
        public EnumOperateur Operateur { get; set; }


        /// <summary>
        ///     Représente la couleur de la jointure
        /// </summary>
        [ProprieteAutomatized(Cle = "Color", CleGray = "Couleur", NomFonctionConvertionGrayPink = "ConvertisseurGrayHelper.ConvertColorGrey",
            ValeurParDefaut = "$Color.FromArgb(50,50,50)$")]
        public Color Couleur { get; set; }

        ///<summary>
        ///     Représente si le texte est en dur
        ///</summary>
        [ProprieteAutomatized(Cle = "IsTexteEnDur", IsCopyable = false, IsInitialiser = false, ValeurParDefaut = false, ConditionEnregistrer = "false")]
        private bool IsTexteEnDur { get; set; }

        /// <summary>
        ///     Représente si la jointure est gérée par les filtres de jointure
        /// </summary>
        [ProprieteAutomatized(Cle = "IsFilterJoinGered", ValeurParDefaut = true)]
        public bool IsFiltreJointureGeree { get; private set; }

        /// <summary>
        ///     Représente la formule du champ 1 de la jointure
        /// </summary>
        [ProprieteAutomatized(Cle = "FormulePersonnalised1", ValeurParDefaut = "", TypeDeCopie = EnumCasDeCopie.TypeDObjet, ConditionEnregistrer = "IsFormule1Perso")]
        public TexteFormule FormulePersonnalised1 { get; private set; }

        /// <summary>
        ///     Représente la formule du champ 1
        /// </summary>
        [ProprieteAutomatized(IsPersistant = false, IsInitialiser = false)]
        internal FormuleBase FormuleChamp1 { get; set; }

        /// <summary>
        ///     Représente si le champ 1 possède une formule
        /// </summary>
        [ProprieteAutomatized(Cle = "IsFormule1Perso", ValeurParDefaut = false)]
        public bool IsFormule1Perso { get; set; }

        /// <summary>
        ///     Représente la formule du champ2 de la jointure
        /// </summary>
        [ProprieteAutomatized(Cle = "FormulePersonnalised2", ValeurParDefaut = "", TypeDeCopie = EnumCasDeCopie.TypeDObjet, ConditionEnregistrer = "IsFormule2Perso")]
        public TexteFormule FormulePersonnalised2 { get; private set; }

        /// <summary>
        ///     Représente la formule du champ 2
        /// </summary>
        [ProprieteAutomatized(IsPersistant = false, IsInitialiser = false)]
        internal FormuleBase FormuleChamp2 { get; set; }

        /// <summary>
        ///     Représente si le champ 2 possède une formule
        /// </summary>
        [ProprieteAutomatized(Cle = "IsFormule2Perso", ValeurParDefaut = false)]
        public bool IsFormule2Perso { get; set; }

        /// <summary>
        ///     Représente le type d'héritage
        /// </summary>
        [ProprieteAutomatized(IsPersistant = false, ValeurParDefaut = $"$new Heritage()$",
            TypeDeCopie = EnumCasDeCopie.TypeDObjet)]
        public Heritage Heritage { get; private set; }

        /// <summary>
        ///     Représente si les erreurs sont masquées
        /// </summary>
        [ProprieteAutomatized(Cle = "IsHideWarning", ValeurParDefaut = false, TypeDeCopie = EnumCasDeCopie.TypeDeBase)]
        public bool IsMasquerAvertissement { get; set; }

        #endregion

        #region Méthode interne

        /// <summary>
        /// Saves the filter tree as a flat list under cle, sized to the enumerated count. Each
        /// filter writes itself into its own sub-group. The nesting is not written here;
        /// ChargerFiltres restores it from each filter's GroupeParent.
        /// </summary>
        private static void EnregistrerFiltres(FiltreGroupe groupeFiltres, GroupePersistantDico groupe, string cle)
        {
            List<FiltreBase> filtres = groupeFiltres.Enumerer().ToList();
            GroupePersistantList groupeListe = groupe.AjouterGroupeList(cle, filtres.Count);
            foreach (FiltreBase filtre in filtres)
            {
                filtre.Enregistrer(groupeListe.AjouterGroupe(cle));
            }
        }

        /// <summary>
        /// Reads the flat list back, creating each entry through CreerFiltre. The group whose
        /// identifier matches "Root" becomes racine. Every other filter is attached either to
        /// racine or to the first FiltreGroupe in the whole list with the same identifier as its
        /// GroupeParent.
        /// </summary>
        private void ChargerFiltres(GroupePersistantDico groupe, string cle, out FiltreGroupe racine, EnumEnregistrerArgs args, bool isChargerDepuisGray)
        {
            List<FiltreBase> filtres = groupe.GetListAndRemove(isChargerDepuisGray, args, cle, null, this.CreerFiltre);

            racine = null;
            foreach (FiltreBase filtre in filtres)
            {
                // The root itself is not attached to any parent.
                if (filtre is FiltreGroupe filtreGroupe && filtre.Identifiant.IsIn("Root"))
                {
                    racine = filtreGroupe;
                    continue;
                }

                // Order matters only for "Root" children: racine must already have been met in the
                // list. Otherwise Parent is null and the filter is left out of the tree. Named
                // parents are searched in the whole list, so their position does not matter.
                filtre.Parent = filtre.GroupeParent.IsIn("Root") ? racine : filtres.OfType<FiltreGroupe>().FirstOrDefault(t => t.Identifiant == filtre.GroupeParent);
                filtre.Parent?.Liste.Add(filtre);
            }
        }

        #endregion Méthode interne

        /// <summary>
        ///     Change l'owner en fonction du nouveau
        /// </summary>
        /// <param name="owner">Nouvel owner</param>
        public void ChangerOwner(IGestionnaireChamp owner)
        {
            // Only replaces the reference. Fields, formulas and filters already resolved against
            // the previous owner are left as they are.
            _owner = owner;
        }

        /// <summary>
        /// Factory passed to GetListAndRemove, called once per stored filter. It reads and removes
        /// the "IsFilterGroup" marker. A matching value builds a FiltreGroupe; anything else,
        /// including an absent marker, builds a Filtre bound to the owner cast as IChampOwner.
        /// Identifiers are generated with this join as context.
        /// </summary>
        private FiltreBase CreerFiltre(GroupePersistantDico groupe)
        {
            // Empty by default, so a group without the marker is treated as a plain filter.
            string isGroupe = string.Empty;
            if (groupe.Contains("IsFilterGroup"))
            {
                isGroupe = groupe.GetProprieteAndRemove("IsFilterGroup", null);
            }

            if (isGroupe.IsIn("IsFilterGroup"))
            {
                string identifiant = GenerateurIdentifiant.GenererIdentifiant<FiltreBase>(this, false, FiltreGroupe.IdentifiantParDefaut);
                return new FiltreGroupe(identifiant, null);
            }
            else
            {
                string identifiant = GenerateurIdentifiant.GenererIdentifiant<FiltreBase>(this, false, Filtre.IdentifiantParDefaut);
                return new Filtre((IChampOwner)_owner, identifiant, null);
            }
        }

        #region IHeritable

        /// <summary>
        ///     Retourne la filtre correspondant à un identifiant
        /// </summary>
        /// <param name="id">Identifiant</param>
        /// <param name="type">Représente le type demandé</param>
        /// <returns>Retourne la filtre correspondant à un identifiant</returns>
        public FiltreBase GetByIdentifiant(string id, FiltreBase type)
        {
            // Searches the whole flattened FiltresSupp tree by identifier. The type argument is
            // not used, and null is returned when nothing matches.
            return FiltresSupp.Enumerer().FirstOrDefault(t => t.Identifiant == id);
        }

        /// <summary>
        ///     Retourne le préfixe de l'identifiant
        /// </summary>
        /// <param name="type">Représente le type demandé</param>
        /// <returns>Retourne le préfixe de l'identifiant</returns>
        public string GetPrefixeIdentifiant(FiltreBase type)
        {
            // Prefix is "j" followed by the Heritage hash, so identifiers generated for this
            // join's filters start with "j".
            return "j" + Heritage.GetHashIdForInheritable();
        }

        #endregion

        #region Autres Méthodes

        /// <summary>
        ///     Retourne le champ associé à un autre champ par rapport à la jointure
        /// </summary>
        /// <param name="champ">Représente le champ à tester</param>
        /// <returns>Retourne le champ associé à un autre champ par rapport à la jointure</returns>
        public IChampSQL GetChampAssocied(IChampSQL champ)
        {
            // Matches by NomSQL and returns the field on the other side, or null when neither side
            // matches. If both sides share the NomSQL, Champ2 is returned. Both fields must be
            // resolved, or this throws.
            if (champ.NomSQL == Champ1.NomSQL)
            {
                return Champ2;
            }

            if (champ.NomSQL == Champ2.NomSQL)
            {
                return Champ1;
            }

            return null;
        }

        /// <summary>
        ///     Test si une paire de champs correspond aux champs de cette jointure
        /// </summary>
        /// <param name="champA"> Premier champ</param>
        /// <param name="champB"> Deuxieme champ</param>
        public bool IsEquals(Champ champA, Champ champB)
        {
            // Order-insensitive comparison by Identifiant. A join (A, B) matches both (A, B) and
            // (B, A). The pair (A, A) matches it only if both of the join's fields are A.
            if (Champ1.Identifiant == champA.Identifiant || Champ1.Identifiant == champB.Identifiant)
            {
                if (Champ2.Identifiant == champA.Identifiant || Champ2.Identifiant == champB.Identifiant)
                {
                    return true;
                }
            }

            return false;
        }

        #endregion

        /// <summary>
        ///     Représente les cles des filtres
        /// </summary>
        public string Cle => "Jointure";


        /// <summary>
        /// Yields both sides in order; a side that could not be resolved during loading is yielded
        /// as null.
        /// </summary>
        public IEnumerable<IChampSQL> GetAllChamps()
        {
            yield return Champ1;
            yield return Champ2;
        }

        #region Chargement et Enregistrement

        /// <summary>
        /// A field is looked up only when it is still null. InitialiserProprietes does not clear
        /// _champ1 or _champ2, so reloading an instance that already has fields keeps them. Lookup
        /// order: stored table and field name keys first, then Table1Id with a Modele owner, then
        /// the owner's source field by IdChamp1.
        /// </summary>
        private RetourAvecListErreur PostCharger(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool isChargerDepuisGray)
        {
            this.IdChamp1 = groupe.GetProprieteAndRemove("Field1Id", null, string.Empty, null);
            this.IdChamp2 = groupe.GetProprieteAndRemove("Field2Id", null, string.Empty, null);
            if (Champ1 == null)
            {
                if (groupe.Contains("Table1") && groupe.Contains("FieldName1"))
                {
                    // A Modele creates a calculated or normal field from the table and field name.
                    // Any other owner looks up a destination field with the field name used as its
                    // identifier.
                    if (_owner is Modele ownerModele)
                    {
                        Champ1 = ownerModele.CreerChampCalculeOuNormal(
                            groupe.GetProprieteAndRemove("Table1", null),
                            groupe.GetProprieteAndRemove("FieldName1", null));
                    }
                    else
                    {
                        Champ1 =
                            ((IChampOwner)_owner).GetChampDestByIdentifiant<Champ>(groupe.GetProprieteAndRemove("FieldName1", null));
                    }
                }
                else if (!string.IsNullOrEmpty(Table1Id) && _owner is Modele modele)
                {
                    Champ1 = modele.GetChampByIdAndTable(this.IdChamp1, Table1Id);
                }
                else
                {
                    Champ1 = GestionnaireChampHelper.GetChampSourceByIdentifiant<Champ>((IChampOwner)_owner, this.IdChamp1);
                }

                // When no formula text was loaded, the default "[identifier]" is built from the
                // resolved field.
                if (Champ1 != null && string.IsNullOrEmpty(FormulePersonnalised1.TexteOrigine))
                {
                    FormulePersonnalised1.SetTexte(Champ1.Identifiant.AjouterCrochet(),
                        FormulePersonnalised1.Langue, (IChampOwner)_owner);
                }
            }

            // Loaded text is set again with the owner as context, so it is resolved against the
            // owner's fields. This runs whether or not the field was just looked up.
            if (!string.IsNullOrEmpty(FormulePersonnalised1.TexteOrigine))
            {
                FormulePersonnalised1.SetTexte(FormulePersonnalised1.TexteOrigine,
                    FormulePersonnalised1.Langue, (IChampOwner)_owner);
            }

            if (Champ2 == null)
            {
                if (groupe.Contains("Table2") && groupe.Contains("FieldName2"))
                {
                    if (_owner is Modele ownerModele)
                    {
                        Champ2 = ownerModele.CreerChampCalculeOuNormal(
                            groupe.GetProprieteAndRemove("Table2", null),
                            groupe.GetProprieteAndRemove("FieldName2", null));
                    }
                    else
                    {
                        Champ2 =
                            ((IChampOwner)_owner).GetChampDestByIdentifiant<Champ>(groupe.GetProprieteAndRemove("FieldName2", null));
                    }
                }
                else if (!string.IsNullOrEmpty(Table2Id) && _owner is Modele modele)
                {
                    Champ2 = modele.GetChampByIdAndTable(this.IdChamp2, Table2Id);
                }
                else
                {
                    Champ2 = GestionnaireChampHelper.GetChampSourceByIdentifiant<Champ>((IChampOwner)_owner, this.IdChamp2);
                }

                // Same default formula rule as side 1, using Champ2.
                if (Champ2 != null && string.IsNullOrEmpty(FormulePersonnalised2.TexteOrigine))
                {
                    FormulePersonnalised2.SetTexte(Champ2.Identifiant.AjouterCrochet(),
                        FormulePersonnalised2.Langue, (IChampOwner)_owner);
                }
            }

            // Side 2 loaded text is rebound to the owner in the same way as side 1.
            if (!string.IsNullOrEmpty(FormulePersonnalised2.TexteOrigine))
            {
                FormulePersonnalised2.SetTexte(FormulePersonnalised2.TexteOrigine,
                    FormulePersonnalised2.Langue, (IChampOwner)_owner);
            }

            // Only when loading with isChargerDepuisGray and IsTexteEnDur, the join is marked as
            // not managed by join filters. A filter named from "FiltreName" is then added to the
            // current root. Its formula calls the SQLBoolean formula on "[name]=1".
            if (isChargerDepuisGray && IsTexteEnDur)
            {
                IsFiltreJointureGeree = false;
                string nomFiltre =
                    groupe.GetProprieteAndRemove("FiltreName",
                        string.Empty);
                Filtre filtre = new Filtre
                {
                    EnteteLibelle = nomFiltre,
                    IsTexteDynamique = false,
                    Parent = FiltresSupp
                };
                filtre.TexteFormuleTelbeZa.SetTexte(
                    $"{FormuleBIHelper.GetNomFormule(EnumFormule.SQLBoolean, default(EnumLangue))}([{nomFiltre}]=1)",
                    default(EnumLangue), (IChampOwner)_owner);
                FiltresSupp.Liste.Add(filtre);
            }

            // Loaded after the formulas. If the stored list contains a Root group, it replaces
            // FiltresSupp entirely, including any filter added just above into the previous root.
            ChargerFiltres(groupe, "FiltersSupp", out FiltreGroupe racine, args, isChargerDepuisGray);
            if (racine != null)
            {
                FiltresSupp = racine;
            }

            // A fully transparent colour, alpha 0, is turned into black. The default
            // Color.FromArgb(50, 50, 50) has alpha 255 and is kept.
            if (Couleur.A == 0)
            {
                Couleur = Color.Black;
            }

            // Always returns a new, empty result.
            return new RetourAvecListErreur();
        }

        private void PreEnregistrer(GroupePersistantDico groupe)
        {
            // Filters are written before the join's own values.
            EnregistrerFiltres(FiltresSupp, groupe, "FiltersSupp");
        }

        /// <summary>
        /// Returns a blank join with no owner and default values; Copy then fills in the owner and
        /// every other value.
        /// </summary>
        public ICopyable CreerInstance()
        {
            return new Jointure();
        }

        public RetourAvecListErreur Charger(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool isChargerDepuisGray)
        {
            // Resets the defaults first, so any key missing from groupe leaves its default value.
            // Each GetProprieteAndRemove consumes its key, so later steps only see what remains.
            InitialiserProprietes();
            RetourAvecListErreur retour = new RetourAvecListErreur();

            // Table aliases are loaded before PostCharger because, while the fields are still
            // null, Table1Id and Table2Id return these stored values.
            Table1Id = groupe.GetProprieteAndRemove("Table1Id", null, string.Empty, null);
            Table2Id = groupe.GetProprieteAndRemove("Table2Id", null, string.Empty, null);

            // The second key is the alternative name read with the converter; an unknown stored
            // join type throws through ConvertirJointureGrey.
            Type = groupe.GetProprieteAndRemove<EnumJointure>("TypeJoin", "mrTypeJointure", EnumJointure.Simple,
                ConvertirJointureGrey);

            Operateur = groupe.GetProprieteAndRemove<EnumOperateur>("Operator", "mrOperateur",
                EnumOperateur.EgalA, ConvertEnumOperateurGrey);

            Couleur = groupe.GetProprieteAndRemove<Color>("Color", "Couleur", Color.FromArgb(50, 50, 50), ConvertisseurGrayHelper.ConvertColorGrey);
            this.IsTexteEnDur = groupe.GetProprieteAndRemove<bool>("IsTexteEnDur", null, false, null);
            IsFiltreJointureGeree = groupe.GetProprieteAndRemove<bool>("IsFilterJoinGered", null, true, null);

            // The formula object is filled in place under "F1"; the flag saying whether it is
            // personalised is read right after it.
            groupe.ChargerIEnregistrable(isChargerDepuisGray, args, FormulePersonnalised1, "F1", null);
            IsFormule1Perso = groupe.GetProprieteAndRemove<bool>("IsFormula1Perso", null, false, null);

            groupe.ChargerIEnregistrable(isChargerDepuisGray, args, FormulePersonnalised2, "F2", null);
            IsFormule2Perso = groupe.GetProprieteAndRemove<bool>("IsFormula2Perso", null, false, null);

            IsMasquerAvertissement = groupe.GetProprieteAndRemove<bool>("IsHideWarning", null, false, null);

            // Runs last because it needs the table ids, the formulas, their flags and IsTexteEnDur
            // loaded above. Its errors are copied only when it reports failure.
            RetourAvecListErreur retourPostCharger = PostCharger(groupe, args, isChargerDepuisGray);
            if (!retourPostCharger.IsOperationReussie)
            {
                retour.AddRange(retourPostCharger);
            }

            return retour;
        }

        public void Enregistrer(GroupePersistantDico groupe, EnumEnregistrerArgs args)
        {
            PreEnregistrer(groupe);
            // IdentifiantChamp1 and IdentifiantChamp2 read Champ1.Identifiant and
            // Champ2.Identifiant, so both fields must be resolved before saving. IsTexteEnDur is
            // read in Charger but never written here.
            groupe.AjouterValeur(this.IdentifiantChamp1, "Field1Id");
            groupe.AjouterValeur(this.IdentifiantChamp2, "Field2Id", string.Empty);
            groupe.AjouterValeur(Table1Id, "Table1Id", string.Empty);
            groupe.AjouterValeur(Table2Id, "Table2Id", string.Empty);
            groupe.AjouterValeur(Type, "TypeJoin", EnumJointure.Simple);
            groupe.AjouterValeur(Operateur, "Operator", EnumOperateur.EgalA);
            groupe.AjouterValeur(Couleur, "Color", Color.FromArgb(50, 50, 50));
            groupe.AjouterValeur(IsFiltreJointureGeree, "IsFilterJoinGered", true);

            // A formula is saved only when personalised. Otherwise PostCharger rebuilds
            // "[identifier]" from the field on the next load.
            if (IsFormule1Perso)
            {
                groupe.AjouterIEnregistrable(args, FormulePersonnalised1, false, "F1");
            }

            groupe.AjouterValeur(IsFormule1Perso, "IsFormula1Perso", false);
            if (IsFormule2Perso)
            {
                groupe.AjouterIEnregistrable(args, FormulePersonnalised2, false, "F2");
            }

            groupe.AjouterValeur(IsFormule2Perso, "IsFormula2Perso", false);
            groupe.AjouterValeur(IsMasquerAvertissement, "IsHideWarning", false);
        }
        #endregion

        #region ICopyable

        /// <summary>
        ///     Copy les propriété de l'élément passé dans paramètre à l'élément courant
        /// </summary>
        /// <param name="elementACopier">Element dont il faut copier les propriété</param>
        /// <param name="copyArgs">Ensemble de propriétés complémentaire aux copies</param>
        public void Copy(ICopyable elementACopier, CopyArgs copyArgs)
        {
            // Only another Jointure can be copied; any other ICopyable throws InterneException.
            if (!(elementACopier is Jointure itemACopier))
            {
                throw new InterneException($"Impossible de comprer un {elementACopier.GetType()} avec un {GetType()}");
            }

            // The owner, the fields and FormuleChamp1 and FormuleChamp2 are shared by reference.
            // FiltresSupp, both formula texts and Heritage are copied into this instance's own
            // objects. The Champ setters run with this instance's current flags, and the formula
            // copies that follow overwrite whatever text those setters wrote.
            _owner = itemACopier._owner;
            FiltresSupp.Copy(itemACopier.FiltresSupp, copyArgs);
            Champ1 = itemACopier.Champ1;
            IdChamp1 = itemACopier.IdChamp1;
            Champ2 = itemACopier.Champ2;
            IdChamp2 = itemACopier.IdChamp2;
            Table1Id = itemACopier.Table1Id;
            Table2Id = itemACopier.Table2Id;
            Type = itemACopier.Type;
            Operateur = itemACopier.Operateur;
            Couleur = itemACopier.Couleur;
            IsFiltreJointureGeree = itemACopier.IsFiltreJointureGeree;
            FormulePersonnalised1.Copy(itemACopier.FormulePersonnalised1, copyArgs);
            FormuleChamp1 = itemACopier.FormuleChamp1;
            IsFormule1Perso = itemACopier.IsFormule1Perso;
            FormulePersonnalised2.Copy(itemACopier.FormulePersonnalised2, copyArgs);
            this.FormuleChamp2 = itemACopier.FormuleChamp2;
            IsFormule2Perso = itemACopier.IsFormule2Perso;
            Heritage.Copy(itemACopier.Heritage, copyArgs);
            IsMasquerAvertissement = itemACopier.IsMasquerAvertissement;
        }

        #endregion

        /// <summary>
        /// Puts the defaults declared on the properties in place, with fresh filter root, formulas
        /// and Heritage. The owner, both fields, the table aliases and the FormuleChamp values are
        /// not touched.
        /// </summary>
        private void InitialiserProprietes()
        {
            FiltresSupp = new FiltreGroupe("Root", null);
            IdChamp1 = string.Empty;
            IdChamp2 = string.Empty;
            Type = EnumJointure.Simple;
            Operateur = EnumOperateur.EgalA;
            Couleur = Color.FromArgb(50, 50, 50);
            IsFiltreJointureGeree = true;
            FormulePersonnalised1 = new TexteFormule();
            IsFormule1Perso = false;
            FormulePersonnalised2 = new TexteFormule();
            IsFormule2Perso = false;
            Heritage = new Heritage();
            IsMasquerAvertissement = false;
        }
    }
}
