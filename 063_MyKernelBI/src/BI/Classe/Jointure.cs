using MyTranslation.FW.Classe;
using MyTranslation.FW.MyEnum;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using MyKernel.BI.Attribut;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Execution.Formule;
using MyKernel.BI.Execution.Formule.Helper;
using MyCore.FW.Classe;
using MyCore.FW.Helper;
using MyException.FW.Classe;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;

namespace MyKernel.BI.BI.Classe
{
    /// <summary>
    ///     Liaison entre 2 champs. Elle contient également des filtres de jointure.
    /// </summary>
    [ClasseAutomatized(Cle = "Join", HasPreEnregistrer = true, HasPostCharger = true)]
    public sealed class Jointure : IHeritable, ICopyable, IEnregistrable, IGenerateurIdentifiant<FiltreBase>
    {
        private IGestionnaireChamp m_owner;

        private IChampSQL m_champ1;

        private IChampSQL m_champ2;

        private string m_idAlias;

        private string m_idAliasTable2;

        #region METHODES Constructeurs
        /// <summary>
        /// Constructeur par défaut.
        /// </summary>
        public Jointure()
        {
            this.Init();
        }

        /// <summary>
        /// Construit une jointure avec le propriétaire spécifié.
        /// </summary>
        /// <param name="owner">Propriètaire de la jointure.</param>
        public Jointure(IGestionnaireChamp owner)
            : this()
        {
            this.m_owner = owner;
        }

        /// <summary>
        /// Construit une jointure entre les deux champs spécifiés.
        /// </summary>
        /// <param name="champ1">Champ 1.</param>
        /// <param name="champ2">Champ 2.</param>
        public Jointure(IChampSQL champ1, IChampSQL champ2)
            : this()
        {
            this.Champ1 = champ1;
            this.Champ2 = champ2;
        }
        #endregion
        /// <summary>
        /// Permet d'inverser la jointure.
        /// </summary>
        internal void SwapSides()
        {
            // Fields, computed formulas, custom formula texts and their "custom" flags are swapped
            // together, so each flag stays with the formula it describes.
            IChampSQL c = this.m_champ2;
            this.m_champ2 = this.m_champ1;
            this.m_champ1 = c;

            string alias = this.m_idAliasTable2;
            this.m_idAliasTable2 = this.m_idAlias;
            this.m_idAlias = alias;

            FormuleBase ch = this.FormuleBase2;
            this.FormuleBase2 = this.FormuleBase1;
            this.FormuleBase1 = ch;

            TexteFormule f = this.FormulePersonnalised2;
            this.FormulePersonnalised2 = this.FormulePersonnalised1;
            this.FormulePersonnalised1 = f;

            bool i = this.IsFormule2Perso;
            this.IsFormule2Perso = this.IsFormule1Perso;
            this.IsFormule1Perso = i;

            // Reversing the sides also reverses the comparison, so a condition like "side1 <
            // side2" stays the same after the swap when it is read as "side2 > side1".
            this.Operateur = OperateurHelper.GetOperateurOpposer(this.Operateur);

            // Only left and right joins depend on which side is which, so only they are flipped.
            // Every other join type, Simple included, stays as it is.
            switch (this.Type)
            {
                case EnumJointure.Gauche:
                    this.Type = EnumJointure.Droite;
                    break;

                case EnumJointure.Droite:
                    this.Type = EnumJointure.Gauche;
                    break;
            }
        }

        #region PROPRIETES A_PERSISTER


        /// <summary>
        ///     Obtient le ou les filtres annexes à la jointure pour obtenir des jointures composées.
        /// </summary>
        [ProprieteAutomatized(Cle = "FiltersSupp", ValeurParDefaut = "$new FiltreGroupe(\"Root\", null)$", TypeDeCopie = EnumCasDeCopie.TypeDObjet, IsPersistant = false)]
        public FiltreGroupe FiltresSupp { get; set; }

        /// <summary>
        /// Premier champ de la jointure.
        /// </summary>
        [ProprieteAutomatized(IsPersistant = false, Cle = "", IsInitialiser = false)]
        public IChampSQL Champ1 
        {
            get 
            {
                return this.m_champ1;
            }

            set 
            {
                this.m_champ1 = value;

                // A custom formula is never overwritten. Otherwise the formula becomes the
                // bracketed field identifier, for example "[Amount]", but only when the field
                // belongs to a Table.
                if (IsFormule1Perso == false)
                {
                    if (m_champ1?.Owner is Table)
                    {
                        FormulePersonnalised1.SetTexte("[" + Champ1.Identifiant + "]", FormulePersonnalised1.Langue, m_champ1?.Owner);
                    }
                }
            }
        }

        /// <summary>
        /// Identifiant complet du champ 1.
        /// </summary>
        [ProprieteAutomatized(IsInitialiser = false, IsCopyable = false, ConditionCharger = "false", Cle = nameof(Field1Id), ValeurParDefaut = null)]
        private string Field1CompleteId => Champ1?.Identifiant ?? this.Field1Id;

        /// <summary>
        /// Identifiant CLENAME du champ 1.
        /// </summary>
        [ProprieteAutomatized(IsPersistant = false, Cle = nameof(Field1Id), ValeurParDefaut = "")]
        private string Field1Id { get; set; }

        /// <summary>
        /// Second champ de la jointure.
        /// </summary>
        [ProprieteAutomatized(IsPersistant = false, Cle = "", IsInitialiser = false)]
        public IChampSQL Champ2 
        {
            get 
            {
                return this.m_champ2;
            }

            set 
            {
                this.m_champ2 = value;

                // Same rule as for Champ1: a custom formula 2 is kept, otherwise it follows the
                // field's identifier when the field's owner is a Table.
                if (IsFormule2Perso == false)
                {
                    if (m_champ2?.Owner is Table)
                    {
                        FormulePersonnalised2.SetTexte("[" + Champ2.Identifiant + "]", FormulePersonnalised2.Langue, m_champ2?.Owner);
                    }
                }
            }    
        }

        /// <summary>
        /// Identifiant complet du champ 2.
        /// </summary>
        [ProprieteAutomatized(IsInitialiser = false, IsCopyable = false, ConditionCharger = "false", Cle = nameof(Field2Id), ValeurParDefaut = "")]
        private string Field2CompleteId => Champ2?.Identifiant ?? this.Field2Id;

        /// <summary>
        /// Identifiant CLENAME du champ 2.
        /// </summary>
        [ProprieteAutomatized(IsPersistant = false, Cle = nameof(Field2Id), ValeurParDefaut = "")]
        private string Field2Id { get; set; }

        /// <summary>
        /// Identifiant CLENAME de la table du champ 1.
        /// </summary>
        [ProprieteAutomatized(IsInitialiser = false, Cle = nameof(Table1Id), ValeurParDefaut = "")]
        public string Table1Id
        {
            get
            {
                // When the field is attached to a Table, the table's alias wins over the stored
                // value. The stored alias is only used while no field is resolved, for example
                // during loading.
                Table table = Champ1?.Owner as Table;
                return table != null ? table.Alias : this.m_idAlias;
            }

            private set
            {
                this.m_idAlias = value;
            }
        }

        /// <summary>
        /// Identifiant CLENAME de la table du champ 2.
        /// </summary>
        [ProprieteAutomatized(IsInitialiser = false, Cle = nameof(Table2Id), ValeurParDefaut = "")]
        public string Table2Id
        {
            get
            {
                Table table = Champ2?.Owner as Table;
                return table != null ? table.Alias : this.m_idAliasTable2;
            }

            private set
            {
                this.m_idAliasTable2 = value;
            }
        }
        /// <summary>
        /// Recupère le <see cref="EnumJointure"/> en fonction de sa representation en string.
        /// </summary>
        /// <param name="informationdeConvertion">Representation en string.</param>
        /// <returns>Le <see cref="EnumJointure"/>.</returns>
        /// <exception cref="InterneException">Type de jointure pas supporté</exception>
        private static EnumJointure ConvertirJointureGrey(string informationdeConvertion)
        {
            // The first two characters of the stored text are dropped before the enum name is
            // parsed. Text shorter than two characters throws from Substring, not
            // InterneException.
            if (Enum.TryParse(informationdeConvertion.Substring(2), out EnumJointure enumJointure))
            {
                return enumJointure;
            }

            throw new InterneException(string.Format("Type de jointure pas supporté {0}", informationdeConvertion));
        }


        /// <summary>
        /// Obtient ou définit type de jointure du filtre de jointure.
        /// </summary>
        [ProprieteAutomatized(Cle = "TypeJoin", CleGray = "mrTypeJointure", NomFonctionConvertionGrayPink = nameof(ConvertirJointureGrey), ValeurParDefaut = EnumJointure.Simple)]
        public EnumJointure Type { get; set; }

        /// <summary>
        /// Recupère le <see cref="EnumOperateur"/> en fonction de sa representation en string.
        /// </summary>
        /// <param name="informationdeConvertion">Representation en string</param>
        /// <returns> </returns>
        private static EnumOperateur ConvertirOperateur(string informationdeConvertion)
        {
            return OperateurHelper.ConvertirOperateurGray(informationdeConvertion);
        }

        /// <summary>
        /// Obtient ou définit l'opérateur utilisé pour la jointure.
        /// </summary>
        [ProprieteAutomatized(Cle = "Operator", CleGray = "mrOperateur", NomFonctionConvertionGrayPink = "ConvertEnumOperateurGrey", ValeurParDefaut = EnumOperateur.EgalA)]
        public EnumOperateur Operateur { get; set; }

        /// <summary>
        /// Couleur du filtre de jointure.
        /// </summary>
        [ProprieteAutomatized(Cle = "Color", CleGray = "Couleur", NomFonctionConvertionGrayPink = "ConvertisseurGrayHelper.ConvertColorGrey", ValeurParDefaut = "$Color.FromArgb(50,50,50)$")]
        public Color Couleur { get; set; }

        /// <summary>
        /// Définit ou obtient si le texte de le Rel doit être modifié ou non.
        /// </summary>
        [ProprieteAutomatized(Cle = "IsTexteEnDur", IsCopyable = false, IsInitialiser = false, ValeurParDefaut = false, ConditionEnregistrer = "false")]
        private bool IsTexteAModifier { get; set; }

        /// <summary>
        /// Définit ou obtient si de filtre de jointure est géré.
        /// </summary>
        [ProprieteAutomatized(Cle = "IsFilterJoinGered", ValeurParDefaut = true)]
        public bool IsFiltreJointureGeree { get; private set; }

        /// <summary>
        /// Formule qui peut être utilisée lorsque la formule n'est pas définie par une propriété,
        /// ce cas peut se produire dans les jointures complexes qui sont situées dans un collection (et non liées à un champ)
        /// </summary>
        [ProprieteAutomatized(Cle = nameof(FormulePersonnalised1), ValeurParDefaut = "", TypeDeCopie = EnumCasDeCopie.TypeDObjet, ConditionEnregistrer = nameof(IsFormule1Perso))]
        public TexteFormule FormulePersonnalised1 { get; private set; }

        /// <summary>
        /// Formule.
        /// </summary>
        [ProprieteAutomatized(IsPersistant = false, IsInitialiser = false)]
        internal FormuleBase FormuleBase1 { get; set; }

        /// <summary>
        /// Permet de savoir si la formule 1 est personnalisée.
        /// </summary>
        [ProprieteAutomatized(Cle = nameof(IsFormule1Perso), ValeurParDefaut = false)]
        public bool IsFormule1Perso { get; set; }

        /// <summary>
        /// Formule qui peut être utilisée lorsque la formule n'est pas définie par une propriété.
        /// ce cas peut se produire dans les jointures complexes qui sont situées dans un collection (et non liées à un champ)
        /// </summary>
        [ProprieteAutomatized(Cle = nameof(FormulePersonnalised2), ValeurParDefaut = "", TypeDeCopie = EnumCasDeCopie.TypeDObjet, ConditionEnregistrer = nameof(IsFormule2Perso))]
        public TexteFormule FormulePersonnalised2 { get; private set; }

        /// <summary>
        /// Formule.
        /// </summary>
        [ProprieteAutomatized(IsPersistant = false, IsInitialiser = false)]
        internal FormuleBase FormuleBase2 { get; set; }

        /// <summary>
        /// Permet de savoir si la formule 2 est personnalisée.
        /// </summary>
        [ProprieteAutomatized(Cle = nameof(IsFormule2Perso), ValeurParDefaut = false)]
        public bool IsFormule2Perso { get; set; }

        /// <summary>
        /// Définit ou obtient l'heritage.
        /// </summary>
        [ProprieteAutomatized(IsPersistant = false, ValeurParDefaut = "$new Heritage()$", TypeDeCopie = EnumCasDeCopie.TypeDObjet)]
        public Heritage Heritage { get; private set; }

        /// <summary>
        /// Permet de masquer l'avertissement sur le non partageabilité des tables
        /// </summary>
        [ProprieteAutomatized(Cle = "IsHideWarning", ValeurParDefaut = false, TypeDeCopie = EnumCasDeCopie.TypeDeBase)]
        public bool IsMasquerAvertissement { get; set; }

        #endregion



        #region Implémentation IEnregistrable
        private static void LectureObjet(FiltreGroupe filtre, GroupePersistantDico groupe, string nomPropriete)
        {
            List<FiltreBase> lstFiltre = filtre.Enumerer().ToList();
            GroupePersistantList newGroup = groupe.AjouterGroupeList(nomPropriete, lstFiltre.Count);
            foreach (FiltreBase f in lstFiltre)
            {
                f.Enregistrer(newGroup.AjouterGroupe(nomPropriete), EnumEnregistrerArgs.StandartSave);
            }

        }

        private void ChargerObjet(GroupePersistantDico groupe, string nomPropriete, out FiltreGroupe root, EnumEnregistrerArgs args, bool isChargerDepuisGray)
        {
            List<FiltreBase> filtres = groupe.GetListAndRemove(isChargerDepuisGray, args, nomPropriete, null, ChargerFiltre);
            root = null;

            foreach (FiltreBase filtre1 in filtres)
            {
                // The group whose identifier is "Root" becomes the new root and is not attached to
                // any parent. This relies on the root being listed before the filters that point
                // to it, otherwise those filters get a null parent.
                if (filtre1 is FiltreGroupe filtreGroupe && filtre1.Identifiant.IsIn("Root"))
                {
                    root = filtreGroupe;
                    continue;
                }

                // A filter whose parent group cannot be found keeps a null parent and is not added
                // to any list, so it drops out of the tree.
                filtre1.Parent = filtre1.GroupeParent.IsIn("Root") ? root : filtres.OfType<FiltreGroupe>().FirstOrDefault(f => f.Identifiant == filtre1.GroupeParent);
                filtre1.Parent?.Liste.Add(filtre1);
            }
        }

        /// <summary>
        /// Changer owner
        /// </summary>
        /// <param name="owner">IGestionnaireChamp</param>
        public void ChangerOwner(IGestionnaireChamp owner)
        {
            this.m_owner = owner;
        }

        private FiltreBase ChargerFiltre(GroupePersistantDico persistantDico)
        {
            string strFiltre = string.Empty;
            if (persistantDico.Contains("FilterType"))
            {
                strFiltre = persistantDico.GetProprieteAndRemove("FilterType");
            }

            // Only the exact marker "FilterType" produces a group. Any other value, or a missing
            // key, produces a plain filter.
            if (strFiltre.IsIn("FilterType"))
            {
                string id = GenerateurIdentifiant.GenererIdentifiant<FiltreBase>(this, false, FiltreGroupe.IdentifiantParDefaut, true, null, 6);
                return new FiltreGroupe(id, null);
            }
            else
            {
                // ReSharper disable once StringLiteralTypo
                string  id = GenerateurIdentifiant.GenererIdentifiant<FiltreBase>(this, false, Filtre.IdentifiantParDefaut, true, null, 6);
                // ReSharper disable once StringLiteralTypo
                return new Filtre(m_owner, id, null);
            }
        }

        /// <summary>
        /// Recupère <see cref="FiltreBase"/> en fonction de son id.
        /// </summary>
        /// <param name="id">Id du filtre à recherché.</param>
        /// <param name="type">Type de filtre recherché.</param>
        /// <returns>Le filtre correspondant.</returns>
        public FiltreBase GetByIdentifiant(string id, FiltreBase type)
        {
            return FiltresSupp.Enumerer().FirstOrDefault(f => f.Identifiant == id);
        }


        /// <summary>
        /// Recupère le préfixe de l'id de <paramref name="type"/> <see cref="FiltreBase"/>.
        /// </summary>
        /// <param name="type"><paramref name="type"/></param>
        /// <returns>Le préfixe de l'id.</returns>
        public string GetPrefixeIdentifiant(FiltreBase type)
        {
            // ReSharper disable once StringLiteralTypo
            return "Jft" + this.Heritage.LevelText();
        }

        /// <summary>
        /// Recupère le champ associé à l'autre de la jointure
        /// </summary>
        /// <param name="champ">Champ dont on veut recupérer le champ associé</param>
        public IChampSQL GetChampAssocied(IChampSQL champ)
        {
            // Matching is done on the SQL name. When both fields share the same SQL name, Champ2
            // is always returned.
            if (champ.NomSQL == Champ1.NomSQL)
            {
                return Champ2;
            }
            else
            {
                if (champ.NomSQL == Champ2.NomSQL)
                {
                    return Champ1;
                }
                else
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Permet de savoir si deux pair de champs son liée par cette jointure.
        /// </summary>
        /// <param name="champA">Champ du côté de la table principale.</param>
        /// <param name="champB">Champ du côté de la table secondaire.</param>
        /// <returns>True si les paires ont le même identifiant, sinon false.</returns>
        public bool IsEquals(Champ champA, Champ champB)
        {
            // The order of the pair does not matter: (A, B) and (B, A) give the same result. If
            // both join fields have the same identifier, a single matching field is enough to
            // return true.
            if (Champ1.Identifiant == champA.Identifiant || Champ1.Identifiant == champB.Identifiant)
            {
                if (Champ2.Identifiant == champA.Identifiant || Champ2.Identifiant == champB.Identifiant)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Recupère tout les champs composant la jointure.
        /// </summary>
        /// <returns>Enumerable de champ.</returns>
        public IEnumerable<IChampSQL> GetAllChamps()
        {
            yield return this.Champ1;
            yield return this.Champ2;
        }

        private RetourAvecListErreur ChargerJointure(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool isChargerDepuisGray)
        {
            // These identifiers have to be read before the field lookups below, since every lookup
            // path depends on them.
            this.Field1Id = groupe.GetProprieteAndRemove(nameof(this.Field1Id), string.Empty);
            this.Field2Id = groupe.GetProprieteAndRemove(nameof(this.Field2Id), string.Empty);

            // A field that is already set, for example one assigned through a constructor, is not
            // looked up again.
            if (Champ1 == null)
            {
                // When both matrix keys are present, they take priority over the table and field
                // identifiers.
                if (groupe.Contains("IntModel1Id") && groupe.Contains("MtxModel1Id"))
                {
                    if (m_owner is Modele model)
                    {
                        this.Champ1 = model.GetChampMatriceByMatriceIdAndIntModelId(groupe.GetProprieteAndRemove("IntModel1Id"), groupe.GetProprieteAndRemove("MtxModel1Id"));
                    }
                    else
                    {
                        this.Champ1 = m_owner.GetChampDestByIdentifiant<Champ>(groupe.GetProprieteAndRemove("MtxModel1Id"));
                    }
                }
                else if (!string.IsNullOrEmpty(Table1Id) && m_owner is Modele)
                {
                    Champ1 = (m_owner as Modele).GetChampByIdAndTable(this.Field1Id, this.Table1Id);
                }
                else
                {
                    Champ1 = GestionnaireChampHelper.GetChampSourceByIdentifiant<Champ>(m_owner, this.Field1Id);
                }

                // A freshly resolved field seeds the formula text only when nothing was loaded for
                // it, so a loaded custom text is never replaced.
                if (Champ1 != null && string.IsNullOrEmpty(FormulePersonnalised1.TexteOrigine))
                {
                    FormulePersonnalised1.SetTexte(Champ1.Identifiant.AjouterCrochet(), FormulePersonnalised1.Langue, m_owner);
                }
            }

            // The loaded text is applied again with m_owner as context so that it resolves against
            // this join's owner.
            if (!string.IsNullOrEmpty(FormulePersonnalised1.TexteOrigine))
            {
                FormulePersonnalised1.SetTexte(FormulePersonnalised1.TexteOrigine, FormulePersonnalised1.Langue, m_owner);
            }

            if (Champ2 == null)
            {
                if (groupe.Contains("IntModel2Id") && groupe.Contains("MtxModel2Id"))
                {
                    if (m_owner is Modele model)
                    {
                        this.Champ2 = model.GetChampMatriceByMatriceIdAndIntModelId(groupe.GetProprieteAndRemove("IntModel2Id"), groupe.GetProprieteAndRemove("MtxModel2Id"));
                    }
                    else
                    {
                        this.Champ2 = m_owner.GetChampDestByIdentifiant<Champ>(groupe.GetProprieteAndRemove("MtxModel2Id"));
                    }
                }
                else if (!string.IsNullOrEmpty(Table2Id) && m_owner is Modele)
                {
                    Champ2 = (m_owner as Modele).GetChampByIdAndTable(this.Field2Id, this.Table2Id);
                }
                else
                {
                    Champ2 = GestionnaireChampHelper.GetChampSourceByIdentifiant<Champ>(m_owner, this.Field2Id);
                }

                if (Champ2 != null && string.IsNullOrEmpty(FormulePersonnalised2.TexteOrigine))
                {
                    FormulePersonnalised2.SetTexte(Champ2.Identifiant.AjouterCrochet(), FormulePersonnalised2.Langue, m_owner);
                }
            }

            if (!string.IsNullOrEmpty(FormulePersonnalised2.TexteOrigine))
            {
                FormulePersonnalised2.SetTexte(FormulePersonnalised2.TexteOrigine, FormulePersonnalised2.Langue, m_owner);
            }

            // Old text-based joins from the gray format are turned into a boolean SQL filter on
            // the text, and the join filter is then marked as not managed.
            if (isChargerDepuisGray && IsTexteAModifier)
            {
                this.IsFiltreJointureGeree = false;

                string text = groupe.GetProprieteAndRemove("Text", string.Empty);
                Filtre filtre = new Filtre
                {
                    EnteteLibelle = text,
                    IsTexteDynamique = false,
                    Parent = this.FiltresSupp
                };

                filtre.TexteFormuleTelbeZa.SetTexte(FormuleBIHelper.GetNomFormule(EnumFormule.SQLBoolean, EnumLangue.AnglaisOuLangueParDefaut) + " [" + text + "] <> 0", EnumLangue.AnglaisOuLangueParDefaut, m_owner);

                FiltresSupp.Liste.Add(filtre);
            }

            // This runs after the gray text filter was added to FiltresSupp. If a persisted root
            // is found, it replaces FiltresSupp, and the filter added above is dropped.
            this.ChargerObjet(groupe, nameof(FiltresSupp), out FiltreGroupe filtreGroupe, args, isChargerDepuisGray);
            if (filtreGroupe != null)
            {
                this.FiltresSupp = filtreGroupe;
            }

            // A fully transparent colour, such as one left unset by a conversion, would hide the
            // link, so it is forced to black.
            if (this.Couleur.A == 0)
            {
                this.Couleur = Color.Black;
            }

            return new RetourAvecListErreur();
        }

        private void EnregistrerJointure(GroupePersistantDico groupe)
        {
            LectureObjet(this.FiltresSupp, groupe, nameof(this.FiltresSupp));
        }
        #endregion

        #region Implémentation ICopyable

        /// <summary>
        /// Créer une instance de la jointure.
        /// </summary>
        public ICopyable CreerInstance()
        {
            return new Jointure();
        }

        /// <summary>
        /// Charge le filtre.
        /// </summary>
        /// <param name="groupe">Groupe qui contiens des propriétés persistantes devant être securisés.</param>
        /// <param name="args">Argument d'enregistrement.</param>
        /// <param name="isChargerDepuisGray">Indique si le chargement est faite depuis une gray.</param>
        /// <returns>Retour.</returns>
        public RetourAvecListErreur Charger(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool isChargerDepuisGray)
        {
            // Init resets every property first, so keys missing from the group fall back to the
            // defaults and do not keep values left over from an earlier load.
            this.Init();

            RetourAvecListErreur retour = new RetourAvecListErreur();

            // Table aliases are loaded before ChargerJointure, because Table1Id and Table2Id pick
            // which lookup is used to resolve the fields.
            this.Table1Id = groupe.GetProprieteAndRemove(nameof(this.Table1Id), string.Empty);
            this.Table2Id = groupe.GetProprieteAndRemove(nameof(this.Table2Id), string.Empty);

            this.Type = groupe.GetProprieteAndRemove("TypeJoin", "mrTypeJointure", EnumJointure.Simple, Jointure.ConvertirJointureGrey);
            this.Operateur = groupe.GetProprieteAndRemove("Operator", "mrOperateur", EnumOperateur.EgalA, Jointure.ConvertirOperateur);
            this.Couleur = groupe.GetProprieteAndRemove("Color", "Couleur", Color.FromArgb(50, 50, 50), ConvertisseurGrayHelper.ConvertColorGrey);
            this.IsTexteAModifier = groupe.GetProprieteAndRemove("IsTexteEnDur", false);
            this.IsFiltreJointureGeree = groupe.GetProprieteAndRemove("IsFilterJoinGered", true);
            groupe.ChargerIEnregistrable(isChargerDepuisGray, args, FormulePersonnalised1, "FormulePersonnalised1");
            this.IsFormule1Perso = groupe.GetProprieteAndRemove("IsFormule1Perso", false);
            groupe.ChargerIEnregistrable(isChargerDepuisGray, args, FormulePersonnalised2, "FormulePersonnalised2");
            this.IsFormule2Perso = groupe.GetProprieteAndRemove("IsFormule2Perso", false);
            this.IsMasquerAvertissement = groupe.GetProprieteAndRemove("IsHideWarning", false);

            // The field resolution comes last, since it depends on the custom formula flags and
            // texts loaded just above.
            RetourAvecListErreur retour2 = this.ChargerJointure(groupe, args, isChargerDepuisGray);
            if (!retour2.IsOperationReussie)
            {
                retour.AddRange(retour2);
            }

            return retour;
        }

        /// <summary>
        /// Enregistrer le filtre.
        /// </summary>
        /// <param name="groupe">Groupe qui contiens des propriétés persistantes devant être securisés.</param>
        /// <param name="args">Argument d'enregistrement.</param>
        public void Enregistrer(GroupePersistantDico groupe, EnumEnregistrerArgs args)
        {
            this.EnregistrerJointure(groupe);

            // Field1Id is written with a null default, while Field2Id uses an empty default. Both
            // keys are read back by ChargerJointure.
            groupe.AjouterValeur(this.Field1CompleteId, "Field1Id", null);
            groupe.AjouterValeur(this.Field2CompleteId, "Field2Id", string.Empty);
            groupe.AjouterValeur(this.Table1Id, nameof(this.Table1Id), string.Empty);
            groupe.AjouterValeur(this.Table2Id, nameof(this.Table2Id), string.Empty);

            groupe.AjouterValeur(this.Type, "TypeJoin", EnumJointure.Simple);
            groupe.AjouterValeur(this.Operateur, "Operator", EnumOperateur.EgalA);
            groupe.AjouterValeur(this.Couleur, "Color", Color.FromArgb(50, 50, 50));
            groupe.AjouterValeur(this.IsFiltreJointureGeree, "IsFilterJoinGered", true);
            // Formula texts are saved only when they are custom. The rest are rebuilt from the
            // field identifier when loading.
            if (this.IsFormule1Perso)
            {
                groupe.AjouterIEnregistrable(args, FormulePersonnalised1, false, "FormulePersonnalised1");
            }

            groupe.AjouterValeur(this.IsFormule1Perso, "IsFormule1Perso", false);
            if (this.IsFormule2Perso)
            {
                groupe.AjouterIEnregistrable(args, FormulePersonnalised2, false, "FormulePersonnalised2");
            }

            groupe.AjouterValeur(this.IsFormule2Perso, "IsFormule2Perso", false);
            groupe.AjouterValeur(this.IsMasquerAvertissement, "IsHideWarning", false);
        }

        /// <summary>
        /// Copie l'élement à copier
        /// </summary>
        /// <param name="elementACopier">Element a copier</param>
        /// <param name="copyArgs">Argument de copie</param>
        public void Copy(ICopyable elementACopier, CopyArgs copyArgs)
        {
            if (!(elementACopier is Jointure a))
            {
                throw new InterneException("La copie est faite d'un type d'objet [" + elementACopier.GetType() + "] vers un type [" + this.GetType() + "]");
            }

            // The owner has to be copied before the fields. The Champ setters and the later
            // formula copies use the current custom flags, so they may rewrite the formula texts
            // before those texts are copied over.
            m_owner = a.m_owner;
            FiltresSupp.Copy(a.FiltresSupp, copyArgs);
            // Fields, computed formulas and the owner are shared by reference with the source,
            // while the filter group, formula texts and heritage are copied into this instance's
            // own objects.
            this.Champ1 = a.Champ1;
            this.Field1Id = a.Field1Id;
            this.Champ2 = a.Champ2;
            this.Field2Id = a.Field2Id;           
            this.Table1Id = a.Table1Id;
            this.Table2Id = a.Table2Id;
            this.Type = a.Type;
            this.Operateur = a.Operateur;
            this.Couleur = a.Couleur;
            this.IsFiltreJointureGeree = a.IsFiltreJointureGeree;
            FormulePersonnalised1.Copy(a.FormulePersonnalised1, copyArgs);
            this.FormuleBase1 = a.FormuleBase1;
            this.IsFormule1Perso = a.IsFormule1Perso;
            FormulePersonnalised2.Copy(a.FormulePersonnalised2, copyArgs);
            this.FormuleBase2 = a.FormuleBase2;
            this.IsFormule2Perso = a.IsFormule2Perso;
            this.Heritage.Copy(a.Heritage, copyArgs);
            this.IsMasquerAvertissement = a.IsMasquerAvertissement;
        }

        private void Init()
        {
            // The "Root" identifier must match what ChargerObjet looks for, or a loaded root would
            // be treated as an ordinary filter.
            this.FiltresSupp = new FiltreGroupe("Root", null);
            this.Field1Id = string.Empty;
            this.Field2Id = string.Empty;
            this.Type = EnumJointure.Simple;
            this.Operateur = EnumOperateur.EgalA;
            // This default (50,50,50) is the same one used in Charger and Enregistrer. A colour
            // equal to it is not written when saving.
            this.Couleur = Color.FromArgb(50, 50, 50);
            this.IsFiltreJointureGeree = true;
            this.FormulePersonnalised1 = new TexteFormule();
            this.IsFormule1Perso = false;
            this.FormulePersonnalised2 = new TexteFormule();
            this.IsFormule2Perso = false;
            // Heritage level 0 is what GetPrefixeIdentifiant uses through LevelText to build
            // filter identifier prefixes.
            this.Heritage = new Heritage(0);
            this.IsMasquerAvertissement = false;
        }
        #endregion

        /// <summary>
        /// Clé de sauvegarde.
        /// </summary>
        public string Cle => "FilterJoin";
    }
}
