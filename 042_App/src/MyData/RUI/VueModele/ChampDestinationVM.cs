using MyCore.FW.Helper;
using MyData.BI.Execution.Metier;
using MyData.Data.Interface;
using MyData.RUI.VueModele.Helper;
using MyData.RUI.VueModele.Interface;
using MyData.RUI.VueModele.Regles;
using MyException.FW.Classe;
using MyException.FW.Helper;
using MyException.FW.Interface;
using GalroVik.FW.Interface;
using GalroVik.RUI.Commun.Controle;
using GalroVik.RUI.Vue;
using GalroVik.RUI.VueModele;
using GalroVik.RUI.VueModele.Interface;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Execution.Helper;
using MyKernel.BI.Moteur;
using MyKernel.BI.Moteur.MyEnum;
using MyKernel.BI.Parseur;
using MyKernel.RUI.Commun.Regle;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.Helper;
using MyKernel.RUI.VueModele.Interface;
using MyKernel.RUI.VueModele.MyEnum;
using MyKernel.RUI.VueModele.Regle;
using MyKernel.RUI.VueModele.Restauration;
using MyKernel.RUI.Vue.Fenetres;
using MyTranslation.FW;
using MyTranslation.FW.MyEnum;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace MyData.RUI.VueModele
{
    /// <summary>
    /// ViewModel pour un Champ destination
    /// </summary>
    [System.Diagnostics.DebuggerDisplay("ChampDestinationVM : Nom ({Nom})")]
    public sealed partial class ChampDestinationVM : ChampBaseDestinationBaseVM, IChampAvecRegleNomSQLVM, IProprieteChampCalculedVM<Champ>, IElementObsoleteRemplacable
    {
        #region Constructeur
        /// <summary>
        /// Initialise une instance de la classe<see cref="ChampDestinationVM"/>.
        /// </summary>
        /// <param name="champASource">Le champ associé.</param>
        internal ChampDestinationVM(Champ champASource, ConstructionModeleVM constructionModele, ISelecteur selecteur, IChampOwner champOwner, Projet projetData)
            : base(champASource, selecteur)
        {
            projet = projetData;
            this.constructionModele = constructionModele;
            // Every rule and warning is built only when a construction model is given. Without one
            // all rule fields stay null, so callers use ?. on RegleFormuleValide, the
            // multi-request rule and the obsolete-formula rule, and IsIndex, NomIndex and NomSQL
            // setters would fail on their unguarded Verifier calls.
            if (constructionModele != null)
            {
                // The lambda reads the warehouse's longest SQL name each time the rule is checked.
                regleNomSqlValide = new RegleNomSQLValide(this, () => constructionModele.ProjetDataDC.ObjetBinded.GetDatawarehouse().GetTailleNomSQL(), constructionModele);
                this.Regles.Add(RegleNomSQL);
                regleIndex = new MyKernel.RUI.VueModele.RegleLambda(() =>
                //erreur si IsIndex est vrai et NomIndex est nul ou vide
                IsIndex && string.IsNullOrEmpty(NomIndex) ? new RetourAvecErreur(false, Traduction.rs_IndexSansNomIndex, null) : RetourAvecErreur.OperationReussie, EnumRegleIcone.Erreur);
                this.Regles.Add(regleIndex);
                RegleBase regleTailleVarcharValide = new RegleLambda(ValiderTailleTexte, EnumRegleIcone.Erreur);
                this.Regles.Add(regleTailleVarcharValide);
                regleLambdaSecondaire = new RegleLambda(ValiderIdentifiantUnique, EnumRegleIcone.Erreur);
                this.Regles.Add(GetRegleLambdaSecondaire());
                regleNomChampUnique = new RegleNomChampUnique(this, () => constructionModele.ChampsDestinations.EnumererArbreChamp().OfType<IChampAvecRegleNomVM>(), () => constructionModele.regleChampsByName);
                this.Regles.Add(RegleNom);
                regleMultiRequete = new MyKernel.RUI.VueModele.Regle.RegleChampCalculedMultiRequete(ObjetBinded, champOwner as Modele);
                this.Regles.Add(GetRegleMultiRequete());
                regleInformationEtl = new RegleInformation(() => MyTranslation.FW.Traduction.rs_ChampVerrouillePourETL);
                regleQualite = new RegleQualite(this, constructionModele.ProjetDataDC, projetData, constructionModele.ObjetBinded, constructionModele.PersistanceMySystemClientLecture);
                this.Regles.Add(GetRegleQualite());
                // May return null, hence the guard before adding it and the ?. on every later
                // Verifier call.
                regleFormuleValide = CreerRegleFormuleValide();
                if (RegleFormuleValide != null) { this.Regles.Add(RegleFormuleValide); }
                regleLambdaTertiaire = new MyKernel.RUI.VueModele.RegleLambda(() => ValiderChampConso(), EnumRegleIcone.Erreur);
                this.Regles.Add(GetRegleLambdaTertiaire());
                regleChampObsolete = new RegleChampObsolete(ObjetBinded, this, constructionModele.GetGestionnaireUndoRedo());
                // Checked right away so the obsolescence warning shows as soon as the field is
                // loaded, before any edit triggers a check.
                GetRegleChampObsolete().Verifier();
                this.Avertissements.Add(GetRegleChampObsolete());
                regleElementObsoleteInvisible = new RegleElementObsoleteInvisible(ObjetBinded);
                this.Avertissements.Add(GetRegleElementObsoleteInvisible());
                // Same list source as the rule above; the last argument true differs from the
                // false passed when the replacement dialog is opened.
                regleUtiliseChampObsolete = new RegleUtiliseChampObsolete(ObjetBinded, this, constructionModele.GetGestionnaireUndoRedo(), true);
                GetRegleUtiliseChampObsolete().Verifier();
                this.Avertissements.Add(GetRegleUtiliseChampObsolete());
                regleNomChampValide = new RegleNomChampValide(() => this.Nom);
                regleNomChampEnCoursRenommage = new RegleNomChampValide(() => this.NomEnCoursRenommage);
                regleFormuleChampValide = new RegleFormuleChampValide(() => this.ObjetBinded, ConstructionModeleDataVM.ObjetBinded);
            }
        }
        #endregion Constructeur

        #region Methodes privées
        private RetourAvecErreur ValiderTailleTexte()
        {
            // Verif que la taille du champ est valide
            if (ObjetBinded.Type == EnumChamp.Texte && ObjetBinded.Taille.Valeur <= 0)
                return new RetourAvecErreur(false, MyTranslation.FW.Traduction.rs_TailleDuChampTexteInvalide, null);

            return RetourAvecErreur.OperationReussie;
        }
        private RetourAvecErreur ValiderIdentifiantUnique()
        {
            // Verif que le champ a un identifiant
            if (string.IsNullOrEmpty(ObjetBinded.Identifiant))
                return new RetourAvecErreur(false, string.Format(MyTranslation.FW.Traduction.rs_Champ0NaPasIdentifiant, Nom), null);

            // Verif qu'il n'existe pas déjà un autre champ avec le meme identifiant
            ChampBaseDestinationBaseVM autre = ConstructionModeleDataVM?.destinationChampsByName != null ?
                ConstructionModeleDataVM.destinationChampsByName[ObjetBinded.Identifiant].Sauf(this).FirstOrDefault() : // en theorie il ne peut pas en avoir plus, mais generalisation au cas ou
                ConstructionModeleDataVM?.ChampsDestinations.EnumererArbreChamp().Sauf(this).GetByIdentifiant(ObjetBinded.Identifiant); // optimisation performance si la table on-the-fly n'est pas contruite
            // Reaches here with autre null also when there is no construction model at all, so a
            // field without a model passes this check.
            if (autre != null)
                return new RetourAvecErreur(false, string.Format(MyTranslation.FW.Traduction.rs_Champ0AMemeIdentifiantChamp1, Nom, autre.Nom), null);

            return RetourAvecErreur.OperationReussie;
        }
        private RetourAvecErreur ValiderChampConso()
        {
            // Vérif qu'un champ consolidé non calculé reste cohérent avec ses champs sources
            if (!IsChampCalcule())
            {
                ChampConso champConso = ObjetBinded as ChampConso;
                if (champConso != null)
                {
                    // Must run before the type check below, which reads First() and would throw on
                    // an empty source list.
                    if (!champConso.ChampSources.Any())
                        return new RetourAvecErreur(false, MyTranslation.FW.Traduction.rs_ChampDoitAvoirAuMoinsUnChampSource, null);
                    if (EnumAgregationHelper.IsAgreged(champConso.Agregation))
                        return new RetourAvecErreur(false, MyTranslation.FW.Traduction.rs_ChampDoitPasAvoirAggregation, null);
                    // Only the first source field's type is compared; other sources are not
                    // checked here.
                    if (champConso.Type != champConso.ChampSources.First().Type)
                        return new RetourAvecErreur(false, MyTranslation.FW.Traduction.rs_ChampDoitPasChangerType, null);
                }
            }
            return RetourAvecErreur.OperationReussie;
        }
        /// <summary>
        /// Gère la construction de la règle de la formule
        /// </summary>
        /// <returns>La règle de la formule</returns>
        private FormuleValide<Champ> CreerRegleFormuleValide()
        {
            // Formula translation to SQL is only reported as possible when a construction model
            // exists and says so for ETL; with no model this is false, not an error.
            bool isTraductionSQLPossible = ConstructionModeleDataVM?.ObjetBinded.IsTraductionSQLPossible(EnumTypeExecution.ETL) == true;
            return new ChampFormuleValidator(this, new ContainerGenerateurIdentifiantChamp(ObjetBinded.Owner), projet, isTraductionSQLPossible);
        }

        #endregion  Methodes privées

        #region Methodes publiques

        /// <summary>
        /// Remplace un champ par un autre
        /// </summary>
        /// <param name="champOrigine">Le champ orignal</param>
        /// <param name="champDeSubstitution">Le champ de substitution</param>
        public void SetChampSubstitution(Champ champOrigine, Champ champDeSubstitution)
        {
            // For a non-calculated field the name and the source follow the substitute field. The
            // formula is rewritten in both cases.
            if (!IsChampCalcule())
            {
                Nom = champDeSubstitution.Nom;
                ObjetBinded.ChampSource = champDeSubstitution;
            }
            ObjetBinded.TexteFormule.RemplacerChamp(champOrigine, champDeSubstitution);

            // Type, qualification, key and index can all depend on the new source, so all are
            // notified before the formula text is refreshed.
            NotifierChangementTypes();
            MettreAJourTexteFormuleAvecNomChamp();
        }

        #endregion Methodes publiques

        #region Proprietes Champ exposées en Y

        /// <summary>
        /// Le champ encapsulé par le VM
        /// </summary>
        public override Champ ObjetBinded { get { return (Champ)base.ObjetBinded; } }

        /// <summary>
        /// Obtient le vM du modèle ETL détenteur
        /// </summary>
        public ConstructionModeleVM ConstructionModeleDataVM { get { return constructionModele; } }

        /// <summary>
        /// Obtient ou définit la Description du champ
        /// </summary>
        public string Description
        {
            get { return ObjetBinded.Description; }
            set
            {
                if (ObjetBinded.Description != value)
                {
                    ObjetBinded.Description = value;
                    OnPropertyChanged(DescriptionProperty);
                }
            }
        }

        /// <summary>
        /// Le type du champ
        /// </summary>
        public EnumTypeComposeChampVM Type
        {
            get { return TypeComposeChampVMHelper.ConvertTypeToVM(ObjetBinded.Type, ObjetBinded.ReferentielLocalisation); }
            set
            {
                // Changing the type can make the formula invalid, so it is checked again before
                // the edit is marked and the UI is notified.
                ObjetBinded.Type = TypeComposeChampVMHelper.ConvertTypeToBI(value);
                RegleFormuleValide?.Verifier();
                ConstructionModeleDataVM?.ItemModeleDataVM.IsModified = true;
                OnPropertyChanged(TypeProperty);
                OnPropertyChanged(TypeAvecAgregationProperty);
            }
        }

        internal void NotifierChangementTypes()
        {
            OnPropertyChanged(TypeProperty);
            OnPropertyChanged(TypeAvecAgregationProperty);
            OnPropertyChanged(QualificationProperty);
            OnPropertyChanged(IsClePrimaireProperty);
            OnPropertyChanged(IsIndexProperty);
        }

        /// <summary>
        /// Le type du champ avec son agregation
        /// </summary>
        public EnumTypeComposeChampVM TypeAvecAgregation
        {
            get { return TypeComposeChampVMHelper.ConvertTypeToVM(ObjetBinded.TypeAvecAgregation, ObjetBinded.ReferentielLocalisation); }
        }

        /// <summary>
        /// Otient ou définit la qualification du champ
        /// </summary>
        public EnumQualification Qualification
        {
            get { return ObjetBinded.Qualification; }
            set
            {
                if (value != ObjetBinded.Qualification)
                {
                    ObjetBinded.Qualification = value;
                    OnPropertyChanged(QualificationProperty);
                    OnPropertyChanged(IsClePrimaireProperty);
                    OnPropertyChanged(IsIndexProperty);
                }
            }
        }

        /// <summary>
        /// Détermine si c'est un champ calculé
        /// </summary>
        internal bool IsChampCalcule()
        {
            return GestionnaireElementSourceChampHelper.IsChampCalculed(ObjetBinded, EnumTypeExecution.ETL);
        }

        /// <summary>
        /// Détérminer si le champ est une clé primaire
        /// </summary>
        public bool IsClePrimaire
        {
            get { return ObjetBinded.IsClePrimaire; }
            set { ObjetBinded.IsClePrimaire = value; OnPropertyChanged(IsClePrimaireProperty); }
        }

        /// <summary>
        /// Détérminer si le champ est une clé d'index en base de données
        /// </summary>
        public bool IsIndex
        {
            get { return ObjetBinded.IsIndex; }
            // The index rule fails when IsIndex is true and NomIndex is empty, so both setters
            // check it again.
            set { ObjetBinded.IsIndex = value; regleIndex.Verifier(); OnPropertyChanged(IsIndexProperty); }
        }

        /// <summary>
        /// Le nom de la clé d'index en base de données du champ
        /// </summary>
        public string NomIndex
        {
            get { return ObjetBinded.NomIndex; }
            set { ObjetBinded.NomIndex = value; regleIndex.Verifier(); OnPropertyChanged(NomIndexProperty); }
        }

        /// <summary>
        /// La taille du champ
        /// </summary>
        public string TailleFormatted
        {
            get
            {
                return ObjetBinded.Type == EnumChamp.Texte
                    ? string.Format(MyTranslation.FW.Traduction.rs_TailleX, ObjetBinded.Taille.Valeur)
                    : null;
            }
        }

        /// <summary>
        /// Le nom SQL du champ en base de données
        /// </summary>
        public string NomSQL
        {
            get { return ObjetBinded.NomSQL; }
            set
            {
                ObjetBinded.NomSQL = value;
                RegleNomSQL.Verifier();
                ConstructionModeleDataVM?.ItemModeleDataVM.IsModified = true;
                OnPropertyChanged(NomSqlProperty);
            }
        }

        /// <summary>
        /// Détermine si le nom du champ se répercute en nom dans le mpodèle data de base de donnée
        /// </summary>
        public bool IsDataBaseName
        {
            get { return ObjetBinded.IsDataBaseName; }
            set { ObjetBinded.IsDataBaseName = value; OnPropertyChanged(IsDataBaseNameProperty); }
        }

        /// <summary>
        /// Détermine si c'est un champ qui contient une qualité de donnée
        /// </summary>
        public bool IsQualiteDonnee
        {
            get { return ObjetBinded.HasElementQualite(); }
        }

        internal void NotifierQualiteDonnee()
        {
            OnPropertyChanged(IsQualiteDonneeProperty);
        }

        /// <summary>
        /// L'agrégation des valeurs du champ
        /// </summary>
        public EnumAgregation Agregation
        {
            get { return ObjetBinded.Agregation; }
            set
            {
                // Must be read before Agregation changes: TypeAvecAgregation depends on it. The
                // mask is replaced only if the user still had the default mask for the old type; a
                // custom mask is kept.
                bool avaitMasqueParDefaut = Equals(ObjetBinded.Masque, FabriqueMasqueAffichage.ParDefaut(ObjetBinded.TypeAvecAgregation));

                ObjetBinded.Agregation = value;
                OnPropertyChanged(AgregationProperty);
                OnPropertyChanged(TypeAvecAgregationProperty);
                OnPropertyChanged(ToolTipAgregationProperty);

                if (avaitMasqueParDefaut)
                {
                    // The new type is computed from the new value directly so the default mask
                    // matches the type after aggregation.
                    EnumChamp typeBi = Champ.StaticTypeAvecAgregation(value, TypeComposeChampVMHelper.ConvertTypeToBI(Type));
                    Masque = FabriqueMasqueAffichage.ParDefaut(typeBi);
                }
            }
        }

        /// <summary>
        /// Détermine si le champ est invisible
        /// </summary>
        public bool IsInvisible
        {
            get { return !ObjetBinded.IsVisible; }
        }

        internal void NotifierInvisibilite()
        {
            OnPropertyChanged(IsInvisibleProperty);
        }

        /// <summary>
        /// Le référentiel de géolocalisation du champ
        /// </summary>
        public EnumGeolocalisation Geolocalisation
        {
            get { return ObjetBinded.ReferentielLocalisation; }
            set
            {
                ObjetBinded.ReferentielLocalisation = value;
                OnPropertyChanged(GeolocalisationProperty);
            }
        }

        /// <summary>
        /// Le pays de référence de la localisation du champ
        /// </summary>
        public EnumPays LocalisationPays
        {
            get { return ObjetBinded.PaysReferenceLocalisation; }
            set
            {
                ObjetBinded.PaysReferenceLocalisation = value;
                OnPropertyChanged(LocalisationPaysProperty);
            }
        }

        /// <summary>
        /// L'info-bulle décrivant l'agrégation du champ
        /// </summary>
        public string ToolTipAgregation
        {
            get
            {
                if (!EnumAgregationHelper.IsAgreged(Agregation))
                    return null;
                return string.Format(MyTranslation.FW.Traduction.rs_ChampAgregedX, EnumAgregationHelper.GetLibelle(Agregation));
            }
        }

        /// <summary>
        /// Le masque de mise en forme de la valeur du champ
        /// </summary>
        public MasqueAffichage Masque
        {
            get { return ObjetBinded.Masque; }
            set
            {
                ObjetBinded.Masque = value;
                OnPropertyChanged(MasqueName);
            }
        }

        /// <summary>
        /// Obtient si le modèle est verouillé
        /// </summary>
        public bool IsVerouilled { get { return ConstructionModeleDataVM.IsVerrouilled; } }

        #endregion Proprietes Champ exposées en Y
        #region Construction onthefly

        #region Formule , construit a la volée

        /// <summary>
        /// La formule avec les identifiants
        /// </summary>
        public string TexteFormuleAvecIdentifiant { get { return ObjetBinded.TexteFormule.TexteOrigine; } }

        /// <summary>
        /// La formule traduite avec les noms des champs
        /// </summary>
        public string TexteFormuleAvecNomChamp
        {
            get
            {
                ConstructionModeleVM vmModele = ConstructionModeleDataVM;
                EnumLangue langue = vmModele != null ? vmModele.SelecteurProprieteLangue.ObjetBinded : ObjetBinded.TexteFormule.Langue;
                // Reading the property can translate the stored formula into the model's formula
                // language and raise change notifications. The notification runs only if the
                // translation succeeds.
                if (ObjetBinded.TexteFormule.Langue != langue && ObjetBinded.TexteFormule.SetLangueEtTraduire(langue).IsOperationReussie)
                {
                    MettreAJourTexteFormuleAvecNomChamp();
                }
                // The stored formula holds identifiers; this gives the display form with field
                // names, built again on every read.
                return MoteurTraductionChampFormule.TraduireIdentifiantEtNom(ObjetBinded.TexteFormule, new ContainerGenerateurIdentifiantChamp(ObjetBinded.Owner), EnumSensTraductionChamp.IdentifiantVersNom, projet);
            }
        }

        /// <summary>
        /// Met à jour le texte de la formule avec le nom du champ
        /// </summary>
        public void MettreAJourTexteFormuleAvecNomChamp()
        {
            OnPropertyChanged(TexteFormuleAvecNomChampProperty);
            GetRegleMultiRequete()?.Verifier();
        }

        /// <summary>
        /// Définit la formule à traduire en utilisant les noms des champs
        /// </summary>
        /// <param name="formule">La formule à traduire</param>
        /// <param name="langue">La langue source pour la traduction</param>
        public void SetFormuleAvecNomChamp(string formule, EnumLangue langue)
        {
            //traduction
            string texte = MoteurTraductionChampFormule.TraduireIdentifiantEtNom(new TexteFormule(formule, langue), new ContainerGenerateurIdentifiantChamp(ObjetBinded.Owner), EnumSensTraductionChamp.NomVersIdentifiant, projet);
            ObjetBinded.TexteFormule.SetTexte(texte, langue, ObjetBinded.Owner);
            RegleFormuleValide?.Verifier();
            GetRegleMultiRequete()?.Verifier();
            ConstructionModeleDataVM?.ItemModeleDataVM.IsModified = true;
            GetRegleUtiliseChampObsolete()?.Verifier();
            OnPropertyChanged(TexteFormuleAvecNomChampProperty);
            OnPropertyChanged(LangueProperty);
        }
        /// <summary>
        /// Definit la formule à utiliser en utilisant l'identifiant du champ
        /// </summary>
        /// <param name="formule">La formule à utiliser</param>
        /// <param name="langue">La langue de la formule</param>
        public void SetFormuleAvecIdentifiant(string formule, EnumLangue langue)
        {
            // Takes identifiers as they are, with no translation, unlike SetFormuleAvecNomChamp.
            // The same rules are then checked again.
            ObjetBinded.TexteFormule.SetTexte(formule, langue, ObjetBinded.Owner);
            RegleFormuleValide?.Verifier();
            GetRegleMultiRequete()?.Verifier();
            ConstructionModeleDataVM?.ItemModeleDataVM.IsModified = true;
            GetRegleUtiliseChampObsolete()?.Verifier();
            OnPropertyChanged(TexteFormuleAvecNomChampProperty);
            OnPropertyChanged(LangueProperty);
        }
        #region Langue
        /// <summary> Obtient ou définit la langue de la formule.</summary>
        /// <value> La langue de la formule.</value>
        public EnumLangue Langue
        {
            get { return ObjetBinded.TexteFormule.Langue; }
            set
            {
                // The result of the translation is not checked here, unlike in
                // TexteFormuleAvecNomChamp; the rules are checked again whatever it returns.
                ObjetBinded.TexteFormule.SetLangueEtTraduire(value);
                RegleFormuleValide?.Verifier();
                GetRegleMultiRequete()?.Verifier();
                ConstructionModeleDataVM?.ItemModeleDataVM.IsModified = true;

                OnPropertyChanged(TexteFormuleAvecNomChampProperty);
                OnPropertyChanged(LangueProperty);
            }
        }
        #endregion
        #endregion

        #region Regle
        /// <summary>
        /// Regle de validation du champ calculé sur plusieurs requêtes
        /// </summary>
        internal RegleBase GetRegleMultiRequete()
        {
            return regleMultiRequete;
        }
        /// <summary>
        /// Regle de validation de l'identifiant du champ
        /// </summary>
        internal RegleBase GetRegleLambdaSecondaire()
        {
            return regleLambdaSecondaire;
        }

        /// <summary>
        /// Regle de validation du champ Formule
        /// </summary>
        public RegleBase RegleFormuleValide { get { return regleFormuleValide; } }
        /// <summary>
        /// Regle de validation du champ Nom
        /// </summary>
        public RegleNomChampUnique RegleNom { get { return regleNomChampUnique; } }
        /// <summary>
        /// Regle de validation du champ Nom en BDD
        /// </summary>
        public RegleNomSQLValide RegleNomSQL { get { return regleNomSqlValide; } }
        /// <summary>
        /// Regle de validation du champ IsClé en BDD afin de detecter si c'est un champ de qualité de donnée
        /// </summary>
        internal RegleQualite GetRegleQualite()
        {
            return regleQualite;
        }

        /// <summary>
        /// Regle de validation du champ consolidé
        /// </summary>
        internal MyKernel.RUI.VueModele.RegleBase GetRegleLambdaTertiaire()
        {
            return regleLambdaTertiaire;
        }

        #region Obsolescence
        /// <summary>
        /// Regle de validation Obsolescence du champ
        /// </summary>
        internal RegleChampObsolete GetRegleChampObsolete()
        {
            return regleChampObsolete;
        }
        /// <summary>
        /// Regle de validation Obsolescence invisible du champ
        /// </summary>
        internal RegleElementObsoleteInvisible GetRegleElementObsoleteInvisible()
        {
            return regleElementObsoleteInvisible;
        }
        /// <summary>
        /// Regle de validation obsolescence de la formule du champ
        /// </summary>
        internal RegleUtiliseChampObsolete GetRegleUtiliseChampObsolete()
        {
            return regleUtiliseChampObsolete;
        }
        #endregion
        #region Information
        /// <summary>
        /// Regle d'information lié au fait que le champ est verrouillé par la construction ETL
        /// </summary>
        public RegleInformation InformationChampVerrouillePourETL { get { return regleInformationEtl; } }

        #endregion Information

        #endregion Regle

        #region Condition de saisie

        /// <summary>
        ///Gets the regle nom champ ETL.
        /// </summary>
        /// <value> The regle nom champ.</value>
        public MyKernel.RUI.Commun.Regle.RegleNomChampValide RegleNomChampValide { get { return regleNomChampValide; } }

        /// <summary>
        ///Gets the regle nom champ en cours renommage valide.
        /// </summary>
        /// <value> The regle nom champ en cours renommage valide.</value>
        public MyKernel.RUI.Commun.Regle.RegleNomChampValide RegleNomChampEnCoursRenommageValide { get { return regleNomChampEnCoursRenommage; } }

        /// <summary> Obtient le condition de saisie formule champ.</summary>
        /// <value> The regle formule champ valide.</value>
        public MyKernel.RUI.Commun.Regle.RegleFormuleChampValide RegleFormuleChampValide { get { return regleFormuleChampValide; } }

        #endregion Condition de saisie

        #region Verrouillage

        /// <summary>
        /// Obtient si on peut modifier les propriétés de ce champ
        /// </summary>
        public bool IsCanVoirProprietes { get { return !((Modele)ObjetBinded.Owner).InfoExtension.IsLicenceCommerciale || ObjetBinded.Heritage.IsItemModifiable; } }

        /// <summary>
        /// Obtient le complément du message indiquant pourquoi l'élément est grisé (non modifiable)
        /// </summary>
        public string MessagePropInvisible
        {
            get
            {
                // Owner is cast to Modele, so this throws if the field's owner is of any other
                // type.
                Modele modele = (Modele)ObjetBinded.Owner;
                // Gives the same result as IsCanVoirProprietes: empty when the properties can be
                // seen, otherwise the field name and the extension that protects it.
                if (modele.InfoExtension.IsLicenceCommerciale == false)
                    return string.Empty;
                if (ObjetBinded.Heritage.IsItemModifiable)
                    return string.Empty;
                return string.Format(MyTranslation.FW.Traduction.rs_Champ0ProtegedParExtension1, ObjetBinded.Nom, modele.InfoExtension.NomExtension);
            }
        }
        #endregion Verrouillage
        #endregion Construction onthefly
        #region Obsolescence
        #region Regle : remplacement des éléments obsolètes
        /// <summary>
        /// Obtient les règles pour les obsolescences
        /// </summary>
        public IEnumerable<RegleBase> ReglesPourObsolescences()
        {
            // Il faut obligatoirement mettre la regle du champ obsolète en première car on utilise l'ordre croissant des règles quand on va changer la source qui est obsolète
            yield return GetRegleChampObsolete();
            yield return GetRegleElementObsoleteInvisible();
            yield return GetRegleUtiliseChampObsolete();
        }
        private ICommand localiserRemplacerCommand;

        /// <summary> Obtient la localiser remplacer champ obsolescence command.</summary>
        /// <value> The localiser remplacer champ obsolescence command.</value>
        public ICommand LocaliserRemplacerObsolescenceCommand { get { return localiserRemplacerCommand ?? (localiserRemplacerCommand = new DelegateCommand(LocaliserRemplacerObsolescence)); } }

        /// <summary> Localiser remplacer champ obsolescence.</summary>
        private void LocaliserRemplacerObsolescence()
        {
            // The false argument is the one difference from the rule built in the constructor,
            // which passes true.
            RemplacerChampObsoleteDC dataObsoleteContext = new RemplacerChampObsoleteDC(ObjetBinded, this, ConstructionModeleDataVM.GetGestionnaireUndoRedo(), false);
            // Uses ConstructionModeleDataVM without a null check, so the command needs a
            // construction model.
            WindowManager.ShowWindow(new FormRemplacerElementObsolete(dataObsoleteContext), dataObsoleteContext, true, true);
        }
        #endregion Regle : remplacement des éléments obsolètes
        #endregion Obsolescence
        #region Propriétés sauvegardées dans la propriété superviseur


        /// <summary>
        /// Nom de la propriété Masque
        /// </summary>
        public static readonly string MasqueName = MyCore.FW.Helper.ReflexionHelper<ChampDestinationVM>.GetNomMembreAvecAjout(c => c.Masque);
        #endregion
        #region Nom SQL
        private readonly RegleBase regleIndex;
        private readonly RegleBase regleMultiRequete;
        private readonly RegleBase regleLambdaSecondaire;
        private readonly RegleBase regleFormuleValide;
        private readonly RegleNomChampUnique regleNomChampUnique;
        private readonly RegleNomSQLValide regleNomSqlValide;
        private readonly RegleQualite regleQualite;
        private readonly RegleBase regleLambdaTertiaire;
        private readonly RegleChampObsolete regleChampObsolete;
        private readonly RegleElementObsoleteInvisible regleElementObsoleteInvisible;
        private readonly RegleUtiliseChampObsolete regleUtiliseChampObsolete;
        private readonly RegleInformation regleInformationEtl;
        private readonly RegleNomChampValide regleNomChampValide;
        private readonly RegleNomChampValide regleNomChampEnCoursRenommage;
        private readonly RegleFormuleChampValide regleFormuleChampValide;

        #region Name des properties pour optimiser les performances

        /// <summary>
        /// Property names are computed once per type so that change notifications do not rebuild
        /// them on each call.
        /// </summary>
        private static readonly string DescriptionProperty = MyCore.FW.Helper.ReflexionHelper<ChampDestinationVM>.GetNomMembreAvecAjout(c => c.Description);
        /// <summary>
        /// Le type de considération du champ
        /// </summary>
        internal static readonly string TypeProperty = MyCore.FW.Helper.ReflexionHelper<ChampDestinationVM>.GetNomMembreAvecAjout(c => c.Type);

        private static readonly string TypeAvecAgregationProperty = MyCore.FW.Helper.ReflexionHelper<ChampDestinationVM>.GetNomMembreAvecAjout(c => c.TypeAvecAgregation);

        internal static readonly string QualificationProperty = MyCore.FW.Helper.ReflexionHelper<ChampDestinationVM>.GetNomMembreAvecAjout(c => c.Qualification);

        private static readonly string IsClePrimaireProperty = MyCore.FW.Helper.ReflexionHelper<ChampDestinationVM>.GetNomMembreAvecAjout(c => c.IsClePrimaire);

        private static readonly string IsIndexProperty = MyCore.FW.Helper.ReflexionHelper<ChampDestinationVM>.GetNomMembreAvecAjout(c => c.IsIndex);
        /// <summary>
        /// Le nom de l'index
        /// </summary>
        private static readonly string NomIndexProperty = MyCore.FW.Helper.ReflexionHelper<ChampDestinationVM>.GetNomMembreAvecAjout(c => c.NomIndex);

        private static readonly string IsDataBaseNameProperty = MyCore.FW.Helper.ReflexionHelper<ChampDestinationVM>.GetNomMembreAvecAjout(c => c.IsDataBaseName);

        internal static readonly string NomSqlProperty = MyCore.FW.Helper.ReflexionHelper<ChampDestinationVM>.GetNomMembreAvecAjout(c => c.NomSQL);

        private static readonly string IsQualiteDonneeProperty = MyCore.FW.Helper.ReflexionHelper<ChampDestinationVM>.GetNomMembreAvecAjout(c => c.IsQualiteDonnee);

        internal static readonly string AgregationProperty = MyCore.FW.Helper.ReflexionHelper<ChampDestinationVM>.GetNomMembreAvecAjout(c => c.Agregation);

        private static readonly string IsInvisibleProperty = MyCore.FW.Helper.ReflexionHelper<ChampDestinationVM>.GetNomMembreAvecAjout(c => c.IsInvisible);

        internal static readonly string GeolocalisationProperty = MyCore.FW.Helper.ReflexionHelper<ChampDestinationVM>.GetNomMembreAvecAjout(c => c.Geolocalisation);

        internal static readonly string LocalisationPaysProperty = MyCore.FW.Helper.ReflexionHelper<ChampDestinationVM>.GetNomMembreAvecAjout(c => c.LocalisationPays);

        private static readonly string ToolTipAgregationProperty = MyCore.FW.Helper.ReflexionHelper<ChampDestinationVM>.GetNomMembreAvecAjout(c => c.ToolTipAgregation);
        private readonly Projet projet;
        private readonly ConstructionModeleVM constructionModele;

        internal static readonly string TexteFormuleAvecNomChampProperty = MyCore.FW.Helper.ReflexionHelper<ChampDestinationVM>.GetNomMembreAvecAjout(c => c.TexteFormuleAvecNomChamp);

        internal static readonly string LangueProperty = MyCore.FW.Helper.ReflexionHelper<ChampDestinationVM>.GetNomMembreAvecAjout(c => c.Langue);

        #endregion Name des properties pour optimiser les performances

        #endregion
    }
}
