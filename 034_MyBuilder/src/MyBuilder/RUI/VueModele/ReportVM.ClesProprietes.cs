/*
 * Fills the ReportVM key fields once per type, before the class is first used: each assignment
 * hands ReflexionHelper<ReportVM>.GetNomMembreAvecAjout a lambda that selects one ReportVM member
 * and stores the helper's result in a static field. Because each member is referenced through a
 * lambda rather than a literal, renaming or removing a member makes the matching line fail to
 * compile instead of silently leaving an outdated key. No assignment reads another of these
 * fields. Field names and the members they are built from often differ, so the lambda, not the
 * field name, says which member a key stands for.
 */
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Controls;
using MyBuilder.RPC.Client;
using MyBuilder.RUI.VueModele.Interface;
using MyBuilder.RUI.VueModele.MyEnum;
using MyBuilder.RUI.Vue.Barre.Source.Base;
using MyBuilder.RUI.Vue.DragAndDropManager;
using MyBuilder.BI.BI.Classe;
using GalroVik.FW;
using GalroVik.FW.Interface;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.Identification;
using MyKernel.RPC.Client.Service;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.Interface;
using MyFile.Data;

using MyCore.FW.Helper;
using MyBuilder.RUI.VueModele.Interface.Factory;
using MyBuilder.BI.GestionType.Context.Factory;
using MyBuilder.RUI.VueModele.Factory;
using MyBuilder.RUI.VueModele.Command.Factory;
using GalroVik.RUI.VueModele.Interface;
using MyBuilder.BI.FactoryBase.Classe.Context;
using MyBuilder.BI.BI.Interface;
using MyBuilder.RUI.VueModele.MyGraphiquesVM;
using MyOffice.FW.dll;
using MyBuilder.RUI.Vue.Edition;
using MyTableur.FW.Export;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using MyFile.Data.Texte;
using MyBuilder.RUI.VueModele.MyGraphiquesVM.Recharts;
using MyBuilder.Engine;
using AutorisationLicence.RPC.Client.Service;
using MyTableur.FW.Interface;
using GalroVik.RUI.Vue.ObservableCollectionManager;
using MyBuilder.IGeneratorCodeSource.Interface;
using MyBuilder.RUI.Vue.Volet;
using ICSharpCode.AvalonEdit;
using MyBuilder.RUI.VueModele.FonctionUtils;

using MyBuilder.Engine.Interface;
using AutorisationLicence;
using System.Xml.Serialization;
using MyBuilder.BI.FactoryBase.Classe.Base;
using MyTranslation.FW.dll;
using GalroVik.FW.Winform;
using Store.BI.Inventaire.GestionType.Context;
using GalroVik.RPC.Client.Service.GlobalService;
using GalroVik.BI;
using GalroVik.BI.Classe;
using MyKernel.BI.BI.Classe;
using MyKernel.RUI.Vue.DragAndDropManager;
using MyKernel.RUI.VueModele.SelectedList;
using MyKernel.BI.Erreur.BI;
using MyKernel.RUI.VueModele.Command;
using static MyBuilder.RUI.VueModele.SourceProjetBuilderVM;
using MyBuilder.BI.BI.Attribut;
using MyBuilder.RUI.VueModele.Liveshare;


namespace MyBuilder.RUI.VueModele
{
    public partial class ReportVM : SelectedBaseVM<ReportExecutableBase>,  INom, IIdentifiable, IFiltreGestionOwnerLight, IConteneurDraggable<IChampBaseComplementVM>, IConteneurDraggable, IConteneurDraggable<ChampReportVM>, IConteneurDroppable<IChampBaseComplementVM>, IConteneurDroppable, ISelectionAnnulable
    {
        /// <summary>
        /// A static constructor runs at most once per application domain, before the first instance
        /// is created or the first static member is accessed. No ReportVM instance exists while it
        /// runs, so the vm parameter in each lambda is only a typed handle for naming a member. If
        /// any call here throws, the runtime raises a TypeInitializationException, and ReportVM
        /// cannot be used for the rest of the application domain's life.
        /// </summary>
        static ReportVM()
        {
            // Worked trace: the lambda selects EtatVisualisationBuilder, so cleTitreFormule holds
            // the helper's result for that member, not for TitreFormule. The key built from
            // TitreFormule goes into cleFormuleNom further down.
            cleTitreFormule = ReflexionHelper<ReportVM>.GetNomMembreAvecAjout((ReportVM vm) => vm.EtatVisualisationBuilder);
            cleNomReport = ReflexionHelper<ReportVM>.GetNomMembreAvecAjout((ReportVM vm) => vm.SelectedSourceBaseVM);
            // cleSourceLibelle is built from the boolean IsSourceFichier, and cleSourceCode from
            // SelectedSourceBaseUndoRedo. Anyone looking up which member a key stands for should
            // read the lambda.
            cleSourceLibelle = ReflexionHelper<ReportVM>.GetNomMembreAvecAjout((ReportVM vm) => vm.IsSourceFichier);
            cleSourceCode = ReflexionHelper<ReportVM>.GetNomMembreAvecAjout((ReportVM vm) => vm.SelectedSourceBaseUndoRedo);
            cleSourceDescription = ReflexionHelper<ReportVM>.GetNomMembreAvecAjout((ReportVM vm) => vm.SelectedSourceProjetBuilder);
            cleDossierLibelle = ReflexionHelper<ReportVM>.GetNomMembreAvecAjout((ReportVM vm) => vm.IsComboDossiersOpen);
            cleDossierCode = ReflexionHelper<ReportVM>.GetNomMembreAvecAjout((ReportVM vm) => vm.SelectedDossierPublied);
            cleModeleLibelle = ReflexionHelper<ReportVM>.GetNomMembreAvecAjout((ReportVM vm) => vm.SelectedDossierPubliedUndoRedo);
            cleModeleCode = ReflexionHelper<ReportVM>.GetNomMembreAvecAjout((ReportVM vm) => vm.IsComboModelesOpen);
            cleModeleDescription = ReflexionHelper<ReportVM>.GetNomMembreAvecAjout((ReportVM vm) => vm.SelectedModelePubliedVM);
            cleRegleNom = ReflexionHelper<ReportVM>.GetNomMembreAvecAjout((ReportVM vm) => vm.SelectedModelePubliedUndoRedo);
            // From here to cleCroiseValeur, the keys are built from HasTotauxModelesInMulti, the
            // graph option flags and the family of LibelleExpanderChamps labels. A key's prefix
            // does not tell which of these groups its member belongs to.
            cleRegleInformation = ReflexionHelper<ReportVM>.GetNomMembreAvecAjout((ReportVM vm) => vm.HasTotauxModelesInMulti);
            cleChampNecessaire = ReflexionHelper<ReportVM>.GetNomMembreAvecAjout((ReportVM vm) => vm.IsAfficherOptionsGraphique);
            cleChampObsolete = ReflexionHelper<ReportVM>.GetNomMembreAvecAjout((ReportVM vm) => vm.IsTableauCroised);
            cleTableauTitre = ReflexionHelper<ReportVM>.GetNomMembreAvecAjout((ReportVM vm) => vm.LibelleExpanderChampsLignes);
            cleListingTitre = ReflexionHelper<ReportVM>.GetNomMembreAvecAjout((ReportVM vm) => vm.LibelleExpanderChampsColonnes);
            cleGraphiqueTitre = ReflexionHelper<ReportVM>.GetNomMembreAvecAjout((ReportVM vm) => vm.LibelleExpanderChampsIndicateurs);
            cleJaugeTitre = ReflexionHelper<ReportVM>.GetNomMembreAvecAjout((ReportVM vm) => vm.LibelleExpanderChampsIndicateursGraphiques);
            cleCelluleTitre = ReflexionHelper<ReportVM>.GetNomMembreAvecAjout((ReportVM vm) => vm.LibelleExpanderChampsIndicateursGraphiquesSecondaires);
            cleCroiseTitre = ReflexionHelper<ReportVM>.GetNomMembreAvecAjout((ReportVM vm) => vm.LibelleExpanderChampsIndicateursGraphiquesTertiaires);
            cleCroiseSousTitre = ReflexionHelper<ReportVM>.GetNomMembreAvecAjout((ReportVM vm) => vm.LibelleExpanderChampsLignesCarte);
            cleCroiseLigne = ReflexionHelper<ReportVM>.GetNomMembreAvecAjout((ReportVM vm) => vm.LibelleExpanderChampsIndicateursChoroplethe);
            cleCroiseColonne = ReflexionHelper<ReportVM>.GetNomMembreAvecAjout((ReportVM vm) => vm.LibelleExpanderChampsIndicateursMarqueur);
            cleCroiseValeur = ReflexionHelper<ReportVM>.GetNomMembreAvecAjout((ReportVM vm) => vm.LibelleExpanderChampsIndicateursInfobulle);
            // The eight cleMesure keys map in order to IsSegmentsVisible, IsListing, IsRadar,
            // IsGraphiqueCombined, IsHistogramme, IsHistobarre, IsAireCourbes and IsListingTCD.
            // Reordering these lambdas would change what each key stands for, even though the
            // field names would stay the same.
            cleMesureUn = ReflexionHelper<ReportVM>.GetNomMembreAvecAjout((ReportVM vm) => vm.IsSegmentsVisible);
            cleMesureDeux = ReflexionHelper<ReportVM>.GetNomMembreAvecAjout((ReportVM vm) => vm.IsListing);
            cleMesureTrois = ReflexionHelper<ReportVM>.GetNomMembreAvecAjout((ReportVM vm) => vm.IsRadar);
            cleMesureQuatre = ReflexionHelper<ReportVM>.GetNomMembreAvecAjout((ReportVM vm) => vm.IsGraphiqueCombined);
            cleMesureCinq = ReflexionHelper<ReportVM>.GetNomMembreAvecAjout((ReportVM vm) => vm.IsHistogramme);
            cleMesureSix = ReflexionHelper<ReportVM>.GetNomMembreAvecAjout((ReportVM vm) => vm.IsHistobarre);
            cleMesureSept = ReflexionHelper<ReportVM>.GetNomMembreAvecAjout((ReportVM vm) => vm.IsAireCourbes);
            cleMesureHuit = ReflexionHelper<ReportVM>.GetNomMembreAvecAjout((ReportVM vm) => vm.IsListingTCD);
            cleListingDetail = ReflexionHelper<ReportVM>.GetNomMembreAvecAjout((ReportVM vm) => vm.LibelleExpanderChampsListing);
            cleCelluleDetail = ReflexionHelper<ReportVM>.GetNomMembreAvecAjout((ReportVM vm) => vm.IsCellule);
            cleCelluleValeur = ReflexionHelper<ReportVM>.GetNomMembreAvecAjout((ReportVM vm) => vm.LibelleExpanderChampsCellules);
            // The threshold keys come in two matching sets. The low threshold uses SeuilBas,
            // IsSeuilBas, IsSeuilBasValeur and LibelleExpanderSeuilBas, and the high threshold
            // uses SeuilHaut, IsSeuilHaut, IsSeuilHautValeur and LibelleExpanderSeuilHaut. A new
            // threshold member would need its own line in the same style.
            cleCelluleFormat = ReflexionHelper<ReportVM>.GetNomMembreAvecAjout((ReportVM vm) => vm.SeuilBas);
            cleCelluleAlignement = ReflexionHelper<ReportVM>.GetNomMembreAvecAjout((ReportVM vm) => vm.IsSeuilBas);
            cleCelluleBordure = ReflexionHelper<ReportVM>.GetNomMembreAvecAjout((ReportVM vm) => vm.IsSeuilBasValeur);
            cleCelluleFond = ReflexionHelper<ReportVM>.GetNomMembreAvecAjout((ReportVM vm) => vm.LibelleExpanderSeuilBas);
            cleFiltreTitre = ReflexionHelper<ReportVM>.GetNomMembreAvecAjout((ReportVM vm) => vm.SeuilHaut);
            cleFiltreSousTitre = ReflexionHelper<ReportVM>.GetNomMembreAvecAjout((ReportVM vm) => vm.IsSeuilHaut);
            cleFiltreValeur = ReflexionHelper<ReportVM>.GetNomMembreAvecAjout((ReportVM vm) => vm.IsSeuilHautValeur);
            cleFiltreOperateur = ReflexionHelper<ReportVM>.GetNomMembreAvecAjout((ReportVM vm) => vm.LibelleExpanderSeuilHaut);
            cleFiltreGroupe = ReflexionHelper<ReportVM>.GetNomMembreAvecAjout((ReportVM vm) => vm.LibelleExpanderChampsListeDeroulante);
            // The dropdown-list keys are built from IsInvite, LibelleExpanderChampsInvite,
            // IsWaterfall, IsTableauCroisedOuWaterfall and IsRuptureEnabled.
            cleListeDeroulanteTitre = ReflexionHelper<ReportVM>.GetNomMembreAvecAjout((ReportVM vm) => vm.IsInvite);
            cleListeDeroulanteValeur = ReflexionHelper<ReportVM>.GetNomMembreAvecAjout((ReportVM vm) => vm.LibelleExpanderChampsInvite);
            cleListeDeroulanteTri = ReflexionHelper<ReportVM>.GetNomMembreAvecAjout((ReportVM vm) => vm.IsWaterfall);
            cleListeDeroulanteFiltre = ReflexionHelper<ReportVM>.GetNomMembreAvecAjout((ReportVM vm) => vm.IsTableauCroisedOuWaterfall);
            cleListeDeroulanteSeparateur = ReflexionHelper<ReportVM>.GetNomMembreAvecAjout((ReportVM vm) => vm.IsRuptureEnabled);
            // SelectedTypeReportVM and NomSelectedTypeReportVM are separate members, so each gets
            // its own key. Whatever the helper returns for one does not stand in for the other.
            cleTypeReportTitre = ReflexionHelper<ReportVM>.GetNomMembreAvecAjout((ReportVM vm) => vm.SelectedTypeReportVM);
            cleTypeReportDescription = ReflexionHelper<ReportVM>.GetNomMembreAvecAjout((ReportVM vm) => vm.NomSelectedTypeReportVM);
            cleTypeReportIcone = ReflexionHelper<ReportVM>.GetNomMembreAvecAjout((ReportVM vm) => vm.IsFiltreWhereSelected);
            cleSuperTypeTitre = ReflexionHelper<ReportVM>.GetNomMembreAvecAjout((ReportVM vm) => vm.IsFiltreHavingSelected);
            // Nom appears here as a member of ReportVM that can be selected, and its key is stored
            // in cleChampReportTitre.
            cleChampReportTitre = ReflexionHelper<ReportVM>.GetNomMembreAvecAjout((ReportVM vm) => vm.Nom);
            cleFormuleNom = ReflexionHelper<ReportVM>.GetNomMembreAvecAjout((ReportVM vm) => vm.TitreFormule);
            cleFormuleValeur = ReflexionHelper<ReportVM>.GetNomMembreAvecAjout((ReportVM vm) => vm.IsTitreActived);
            cleFormuleAide = ReflexionHelper<ReportVM>.GetNomMembreAvecAjout((ReportVM vm) => vm.IsValeurToutEnabled);
            // Two fields named PropertyName are built from the UndoRedo versions of the
            // display-all and display-empty flags. They hold the helper's result for those wrapper
            // members, not for the plain boolean members.
            AfficherValeurToutPropertyName = ReflexionHelper<ReportVM>.GetNomMembreAvecAjout((ReportVM vm) => vm.IsAfficherValeurToutUndoRedo);
            AfficherValeurVidePropertyName = ReflexionHelper<ReportVM>.GetNomMembreAvecAjout((ReportVM vm) => vm.IsAfficherValeurVideUndoRedo);
            cleFormuleFonction = ReflexionHelper<ReportVM>.GetNomMembreAvecAjout((ReportVM vm) => vm.IsButtonVoirSQLVisible);
            // champsCalculedPropertyName takes its value from ToolTipRequeteSQL, and
            // cleFormuleFonction, just above, comes from IsButtonVoirSQLVisible.
            champsCalculedPropertyName = ReflexionHelper<ReportVM>.GetNomMembreAvecAjout((ReportVM vm) => vm.ToolTipRequeteSQL);
            // These four keys come from the default-value and selection-count members. Three of
            // the four are UndoRedo versions, and HasValeurParDefaut is the only plain one.
            cleCommandeTitre = ReflexionHelper<ReportVM>.GetNomMembreAvecAjout((ReportVM vm) => vm.HasValeurParDefaut);
            cleCommandeLibelle = ReflexionHelper<ReportVM>.GetNomMembreAvecAjout((ReportVM vm) => vm.ValeurParDefautUndoRedo);
            cleCommandeAide = ReflexionHelper<ReportVM>.GetNomMembreAvecAjout((ReportVM vm) => vm.NbValeursSelectionnableUndoRedo);
            cleCommandeIcone = ReflexionHelper<ReportVM>.GetNomMembreAvecAjout((ReportVM vm) => vm.IsRafraichirAutoInviteUndoRedo);
            // The complement keys start from SelectedComplementModeleVM and go on through the home
            // button flag, HasSourceMySystem, NomUtilisateurLogged and CanHasTCD. The logged user
            // name is captured here as a member name only, not as its current value.
            cleComplementTitre = ReflexionHelper<ReportVM>.GetNomMembreAvecAjout((ReportVM vm) => vm.SelectedComplementModeleVM);
            cleComplementLibelle = ReflexionHelper<ReportVM>.GetNomMembreAvecAjout((ReportVM vm) => vm.IsBoutonRetourAccueilVisible);
            cleComplementAide = ReflexionHelper<ReportVM>.GetNomMembreAvecAjout((ReportVM vm) => vm.HasSourceMySystem);
            cleComplementValeur = ReflexionHelper<ReportVM>.GetNomMembreAvecAjout((ReportVM vm) => vm.NomUtilisateurLogged);
            cleComplementOperateur = ReflexionHelper<ReportVM>.GetNomMembreAvecAjout((ReportVM vm) => vm.CanHasTCD);
            // From this point on, most field names match the member in their lambda. The exception
            // is cleBuilderLibelle, which is built from MultiReportDC.
            canHasGraphiquePropertyName = ReflexionHelper<ReportVM>.GetNomMembreAvecAjout((ReportVM vm) => vm.CanHasGraphique);
            canHasGaugePropertyName = ReflexionHelper<ReportVM>.GetNomMembreAvecAjout((ReportVM vm) => vm.CanHasGauge);
            cleBuilderLibelle = ReflexionHelper<ReportVM>.GetNomMembreAvecAjout((ReportVM vm) => vm.MultiReportDC);
            // IsInEdition and NomEnCoursRenommage come last. Adding a member key means adding a
            // static field and a line in this constructor, using a lambda that compiles against
            // ReportVM.
            IsInEditionPropertyName = ReflexionHelper<ReportVM>.GetNomMembreAvecAjout((ReportVM vm) => vm.IsInEdition);
            NomEnCoursRenommagePropertyName = ReflexionHelper<ReportVM>.GetNomMembreAvecAjout((ReportVM vm) => vm.NomEnCoursRenommage);
        }
    }
}
