/*
 * Presents a complement model for editing as four field trees: destination fields, favourite
 * fields, calculated fields and report calculated fields, each wrapped in an observable collection
 * built with this view model and the shared selector. The constructor builds the collections,
 * flags favourites, sets the report tree's visibility, then checks field names and refreshes the
 * calculated fields. Setting the search text filters the three main trees and drives their expand
 * and visibility flags. Favourite toggles and renames are wrapped in ComplementUndoRedo entries
 * and handed to the undo/redo manager. Saving and row/column moves are delegated to the
 * IComplementModeleArbre object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using MyBuilder.BI.BI.Classe;
using MyBuilder.RUI.Commun;
using MyBuilder.RUI.Commun.LockingManager;
using MyBuilder.RUI.Commun.Regle;
using MyCore.FW.Helper;
using MyException.FW.Classe;
using MyException.FW.Interface;
using GalroVik.FW.Classe;
using GalroVik.RUI.Composant.Interface;
using GalroVik.RUI.Helper;
using GalroVik.RUI.VueModele;
using GalroVik.RUI.VueModele.Interface;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Interface;
using MyKernel.RUI.Commun.Regle;
using MyKernel.RUI.Constant;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.Interface;
using MyTranslation.FW;

namespace MyBuilder.RUI.VueModele
{
    public sealed partial class ComplementModeleVM : VueModeleBase<ComplementModele>
    {
        #region Fields

        /// <summary>
        /// Owning report view model; SetFavori tells it about every favourite change and skips the
        /// call when it is null.
        /// </summary>
        private readonly ReportVM reportVm;
        /// <summary>
        /// Serves both for saving the bound model and for moving a field to a row or a column.
        /// </summary>
        private readonly IComplementModeleArbre complementModeleSaver;
        /// <summary>
        /// Every favourite toggle and rename goes through this manager as an undoable entry.
        /// </summary>
        private readonly UndoRedoManager undoRedoManager;
        /// <summary>
        /// Shared selector, passed to every child collection and used to clear the selection after
        /// a removal.
        /// </summary>
        private readonly ISelecteur selecteur;
        private readonly SourceReportBase sourceReport;
        private readonly ManagerProjetBuilderBase projetManager;

        #endregion

        #region Variables privées

        /// <summary>
        /// Property names are resolved once per type from member expressions, so each
        /// OnPropertyChanged call gets a name that follows renames of the property.
        /// </summary>
        private static readonly string liaisonsLibelleName = ReflexionHelper<ComplementModeleVM>.GetNomMembreAvecAjout(p => p.LiaisonsLibelle);
        private string liaisonsLibelle;
        /// <summary>
        /// These three collections are created once in the constructor and never replaced;
        /// favoriChamps is different, since ReinitialiserFavoris swaps it.
        /// </summary>
        private readonly MyObservableChampComplementCollection destinationChamps;
        private readonly MyObservableChampCalculedCollection calculedChamps;
        private readonly MyObservableChampCalculedReportComplementCollection calculedReportChamps;
        private MyObservableChampComplementCollection favoriChamps;
        private static readonly string champsFavorisName = ReflexionHelper<ComplementModeleVM>.GetNomMembreAvecAjout(p => p.ChampsFavoris);
        /// <summary>
        /// Not set by the constructor, only through the internal setter, so it stays null until
        /// then.
        /// </summary>
        private MyObservableLiaisonCollection liaisons;
        private bool areChampsCalculedExpanded;
        private static readonly string areChampsCalculedExpandedName = ReflexionHelper<ComplementModeleVM>.GetNomMembreAvecAjout(p => p.AreChampsCalculedExpanded);
        /// <summary>
        /// Visibility flags start true so every tree shows before any search runs.
        /// </summary>
        private bool isTreeViewChampVisible = true;
        private static readonly string isTreeViewChampVisibleName = ReflexionHelper<ComplementModeleVM>.GetNomMembreAvecAjout(p => p.IsTreeViewChampVisible);
        private bool isTreeViewChampCalculedReportVisible = true;
        private static readonly string isTreeViewChampCalculedReportVisibleName = ReflexionHelper<ComplementModeleVM>.GetNomMembreAvecAjout(p => p.IsTreeViewChampCalculedReportVisible);
        private bool isTreeViewChampCalculedVisible = true;
        private static readonly string isTreeViewChampCalculedVisibleName = ReflexionHelper<ComplementModeleVM>.GetNomMembreAvecAjout(p => p.IsTreeViewChampCalculedVisible);
        private bool isTreeViewChampExpanded = true;
        private static readonly string isTreeViewChampExpandedName = ReflexionHelper<ComplementModeleVM>.GetNomMembreAvecAjout(p => p.IsTreeViewChampExpanded);
        private string texteRecherche;
        private static readonly string texteRechercheName = ReflexionHelper<ComplementModeleVM>.GetNomMembreAvecAjout(p => p.TexteRecherche);
        private static readonly string isRechercheEnCoursName = ReflexionHelper<ComplementModeleVM>.GetNomMembreAvecAjout(p => p.IsRechercheEnCours);
        /// <summary>
        /// Its setter raises no notification; TexteRecherche raises it by name after updating.
        /// </summary>
        private bool isRechercheEnCours;
        private static readonly string hasChampsFavorisName = ReflexionHelper<ComplementModeleVM>.GetNomMembreAvecAjout(p => p.HasChampsFavoris);
        private bool areChampsCalculedReportExpanded;
        private static readonly string areChampsCalculedReportExpandedName = ReflexionHelper<ComplementModeleVM>.GetNomMembreAvecAjout(p => p.AreChampsCalculedReportExpanded);
        private static readonly string hasChampsCalculedReportName = ReflexionHelper<ComplementModeleVM>.GetNomMembreAvecAjout(p => p.HasChampsCalculedReport);
        private IElementBringIntoView elementIntoView;
        private static readonly string elementIntoViewName = ReflexionHelper<ComplementModeleVM>.GetNomMembreAvecAjout(p => p.ElementIntoView);

        #endregion

        #region Constructeur

        /// <summary>
        /// Dependencies are stored first because the collections built below call GetSelecteur. The
        /// report collection must exist before MettreAJourVisibiliteReport reads it.
        /// </summary>
        internal ComplementModeleVM(ReportVM pr, ComplementModele pc, ISelecteur ps, IComplementModeleArbre pc2, UndoRedoManager pu, SourceReportBase ps2, ManagerProjetBuilderBase pm) : base(pc)
        {
            reportVm = pr;
            complementModeleSaver = pc2;
            selecteur = ps;
            undoRedoManager = pu;
            sourceReport = ps2;
            projetManager = pm;

            texteRecherche = string.Empty;
            // The destination fields are copied into a list before the tree collection is built.
            destinationChamps = new MyObservableChampComplementCollection(ObjetBinded.Modele.ChampsDestinations().ToList(), this, null, GetSelecteur());
            ChampsFavoris = new MyObservableChampComplementCollection(ObjetBinded.ChampsFavoris, this, null, GetSelecteur());
            // Every node of the favourites tree is flagged, nested ones included, not only the top
            // level.
            foreach (ChampComplementVM cv in ChampVMHelper.EnumererArbreChamp(ChampsFavoris).OfType<ChampComplementVM>())
            {
                cv.IsFavori = true;
            }

            calculedChamps = new MyObservableChampCalculedCollection(ObjetBinded.MesChampsCalculed.ChampsCalculed, this, GetSelecteur());
            calculedReportChamps = new MyObservableChampCalculedReportComplementCollection(ObjetBinded.MesChampsCalculed.ChampsCalculedReport, true, this, GetSelecteur());
            MettreAJourVisibiliteReport();

            // Calculated fields are flagged by whether their bound object appears in the model's
            // favourites list, not by walking ChampsFavoris.
            foreach (ChampCalculedVM cv in ChampsCalculed)
            {
                if (ObjetBinded.ChampsFavoris.Contains(cv.ObjetBinded))
                {
                    cv.IsFavori = true;
                }
            }

            // Names are checked only once all collections exist; calculated fields are then
            // refreshed after their favourite flags are set.
            VerifierNomsChamps();
            InitialiserCalculedChamps();
        }

        #endregion

        #region Internal

        internal ReportVM GetReportVm()
        {
            return reportVm;
        }

        internal UndoRedoManager GetUndoRedoManager()
        {
            return undoRedoManager;
        }

        internal ISelecteur GetSelecteur()
        {
            return selecteur;
        }

        internal SourceReportBase GetSourceReport()
        {
            return sourceReport;
        }

        internal ManagerProjetBuilderBase GetProjetManager()
        {
            return projetManager;
        }

        #endregion

        #region Propriétés publiques

        /// <summary>
        /// Notifies on every assignment, even when the value does not change.
        /// </summary>
        public string LiaisonsLibelle
        {
            get => liaisonsLibelle;
            set
            {
                liaisonsLibelle = value;
                OnPropertyChanged(liaisonsLibelleName);
            }
        }

        public MyObservableChampComplementCollection ChampsDestinations => destinationChamps;

        public MyObservableChampCalculedCollection ChampsCalculed => calculedChamps;

        public MyObservableChampCalculedReportComplementCollection ChampsCalculedReport => calculedReportChamps;

        public MyObservableChampComplementCollection ChampsFavoris
        {
            get => favoriChamps;
            private set => favoriChamps = value;
        }

        public MyObservableLiaisonCollection Liaisons
        {
            get => liaisons;
            internal set => liaisons = value;
        }

        /// <summary>
        /// This setter and the next three return early on an equal value, so bindings get no
        /// repeated notification.
        /// </summary>
        public bool AreChampsCalculedExpanded
        {
            get => areChampsCalculedExpanded;
            set
            {
                if (areChampsCalculedExpanded == value)
                {
                    return;
                }

                areChampsCalculedExpanded = value;
                OnPropertyChanged(areChampsCalculedExpandedName);
            }
        }

        public bool IsTreeViewChampVisible
        {
            get => isTreeViewChampVisible;
            set
            {
                if (isTreeViewChampVisible == value)
                {
                    return;
                }

                isTreeViewChampVisible = value;
                OnPropertyChanged(isTreeViewChampVisibleName);
            }
        }

        public bool IsTreeViewChampCalculedReportVisible
        {
            get => isTreeViewChampCalculedReportVisible;
            set
            {
                if (isTreeViewChampCalculedReportVisible == value)
                {
                    return;
                }

                isTreeViewChampCalculedReportVisible = value;
                OnPropertyChanged(isTreeViewChampCalculedReportVisibleName);
            }
        }

        public bool IsTreeViewChampCalculedVisible
        {
            get => isTreeViewChampCalculedVisible;
            set
            {
                if (isTreeViewChampCalculedVisible == value)
                {
                    return;
                }

                isTreeViewChampCalculedVisible = value;
                OnPropertyChanged(isTreeViewChampCalculedVisibleName);
            }
        }

        public bool IsTreeViewChampExpanded
        {
            get => isTreeViewChampExpanded;
            set
            {
                if (isTreeViewChampExpanded == value)
                {
                    return;
                }

                isTreeViewChampExpanded = value;
                OnPropertyChanged(isTreeViewChampExpandedName);
            }
        }

        /// <summary>
        /// Example: typing "abc" marks matches in all three trees, turns the search on, expands the
        /// destination tree and expands each calculated group only when it has items. Each tree
        /// then shows only if ExistsTrouved finds a match in it. Clearing the text shows the trees
        /// again but leaves the expand flags as they are.
        /// </summary>
        public string TexteRecherche
        {
            get => texteRecherche;
            set
            {
                texteRecherche = value;

                TreeViewHelper.Rechercher(ChampsDestinations, texteRecherche, false);
                TreeViewHelper.Rechercher(ChampsCalculed, texteRecherche, false);
                TreeViewHelper.Rechercher(ChampsCalculedReport, texteRecherche, false);

                // Whitespace-only text counts as no search.
                IsRechercheEnCours = !string.IsNullOrWhiteSpace(texteRecherche);

                if (IsRechercheEnCours)
                {
                    IsTreeViewChampExpanded = true;
                    // A group already expanded by the user is not touched; an empty group stays
                    // collapsed.
                    if (!AreChampsCalculedExpanded)
                        AreChampsCalculedExpanded = ChampsCalculed.Count > 0;
                    if (!AreChampsCalculedReportExpanded)
                        AreChampsCalculedReportExpanded = ChampsCalculedReport.Count > 0;
                }

                IsTreeViewChampVisible = !IsRechercheEnCours || TreeViewHelper.ExistsTrouved(ChampsDestinations);
                IsTreeViewChampCalculedVisible = !IsRechercheEnCours || TreeViewHelper.ExistsTrouved(ChampsCalculed);
                // The report tree has its own rule because it also hides when empty.
                MettreAJourVisibiliteReport();

                OnPropertyChanged(texteRechercheName);
                OnPropertyChanged(isRechercheEnCoursName);
                // HasChampsFavoris depends on IsRechercheEnCours, so it is raised here too.
                OnPropertyChanged(hasChampsFavorisName);
            }
        }

        /// <summary>
        /// Example: with no report calculated fields the tree is hidden even without a search; with
        /// items and an active search it shows only if one matches.
        /// </summary>
        private void MettreAJourVisibiliteReport()
        {
            IsTreeViewChampCalculedReportVisible = ChampsCalculedReport != null && ChampsCalculedReport.Any() && (!IsRechercheEnCours || TreeViewHelper.ExistsTrouved(ChampsCalculedReport));
        }

        public bool IsRechercheEnCours
        {
            get => isRechercheEnCours;
            set => isRechercheEnCours = value;
        }

        /// <summary>
        /// Computed on each read, so any code that changes the favourites or the search state must
        /// raise hasChampsFavorisName itself.
        /// </summary>
        public bool HasChampsFavoris => ChampsFavoris.Any() && !IsRechercheEnCours;

        /// <summary>
        /// Unlike the other expand flags, this one notifies even when the value is unchanged.
        /// </summary>
        public bool AreChampsCalculedReportExpanded
        {
            get => areChampsCalculedReportExpanded;
            set
            {
                areChampsCalculedReportExpanded = value;
                OnPropertyChanged(areChampsCalculedReportExpandedName);
            }
        }

        public bool HasChampsCalculedReport => ChampsCalculedReport != null && ChampsCalculedReport.Any();

        /// <summary>
        /// The cast is explicit, so a Modele that does not implement IChampOwner throws
        /// InvalidCastException.
        /// </summary>
        internal bool HasMultiRequeteSource()
        {
            return ((IChampOwner)ObjetBinded.Modele).IsSourceMultiRequete;
        }

        /// <summary>
        /// Notifies on every assignment, even when the same element is set again.
        /// </summary>
        public IElementBringIntoView ElementIntoView
        {
            get => elementIntoView;
            set
            {
                elementIntoView = value;
                OnPropertyChanged(elementIntoViewName);
            }
        }
        #endregion

        #region Commandes publiques

        /// <summary>
        /// Each command is created on its first read and cached in its backing field.
        /// </summary>
        public ICommand ChampFavoriCommand { get => champFavoriCommand ?? (champFavoriCommand = new DelegateCommand<ChampComplementVM>(c => ToggleFavori(c))); }

        private ICommand champFavoriCommand;

        private void ToggleFavori(ChampComplementVM pc)
        {
            ToggleFavoriAvecAnnulation(pc);
        }

        /// <summary>
        /// The command parameter is passed straight to RenommerChamp, which ignores anything that
        /// is not an IChampBaseComplementVM.
        /// </summary>
        public ICommand RenommerCommand { get => renommerCommand ?? (renommerCommand = new DelegateCommand<IChampBaseComplementVM>(c => RenommerChampDepuisCommande(c))); }

        private ICommand renommerCommand;

        private void RenommerChampDepuisCommande(IChampBaseComplementVM pc)
        {
            RenommerChamp(pc);
        }

        #endregion

        #region Méthodes privées

        /// <summary>
        /// Walks only the destination tree and copies it into a list before calling Verifier on
        /// each unique-name holder.
        /// </summary>
        internal void VerifierNomsChamps()
        {
            foreach (INomChampUniqueVM champ in EnumererChamps(false).OfType<INomChampUniqueVM>().ToList())
            {
                champ.NomChampUnique.Verifier();
            }
        }

        /// <summary>
        /// Calls SourceChanged on each calculated field view model; the constructor runs it last,
        /// after favourite flags are set.
        /// </summary>
        internal void InitialiserCalculedChamps()
        {
            ChampsCalculed.ForEach(p => p.SourceChanged());
        }

        #region ChampCalculed

        /// <summary>
        /// Builds a view model around the model object and shares the add path with undo/redo
        /// callers.
        /// </summary>
        internal void AjouterChampCalcule(ChampCalculed pc)
        {
            AjouterChampCalculeVm(new ChampCalculedVM(pc, this, GetSelecteur()));
        }

        /// <summary>
        /// The view model is matched by reference to its bound model object.
        /// </summary>
        internal void RetirerChampCalcule(ChampCalculed pc)
        {
            ChampCalculedVM ccvm = ChampsCalculed.FirstOrDefault(p => p.ObjetBinded == pc);
            RetirerChampCalculeVm(ccvm);
        }

        /// <summary>
        /// The group is expanded before the add so the new node is visible when it is selected.
        /// </summary>
        internal void AjouterChampCalculeVm(ChampCalculedVM pc)
        {
            AreChampsCalculedExpanded = true;
            ChampsCalculed.Add(pc);
            pc.IsSelected = true;
        }

        /// <summary>
        /// After the removal the selection is cleared through the shared selector.
        /// </summary>
        internal void RetirerChampCalculeVm(ChampCalculedVM pc)
        {
            AreChampsCalculedExpanded = true;
            ChampsCalculed.Remove(pc);
            GetSelecteur().Deselectionner(true);
        }

        #endregion

        #region ChampCalculedReport

        internal void AjouterChampCalculeReport(ChampCalculedReport pc)
        {
            AjouterChampCalculeReportVm(new ChampCalculedReportComplementVM(pc, this, GetSelecteur()));
        }

        internal void RetirerChampCalculeReport(ChampCalculedReport pc)
        {
            ChampCalculedReportComplementVM ccrecvm = ChampsCalculedReport.FirstOrDefault(p => p.ObjetBinded == pc);
            RetirerChampCalculeReportVm(ccrecvm);
        }

        /// <summary>
        /// Unlike calculated fields, the new report node is not selected. Visibility is recomputed
        /// so the report tree appears once its first item is added.
        /// </summary>
        internal void AjouterChampCalculeReportVm(ChampCalculedReportComplementVM pc)
        {
            AreChampsCalculedReportExpanded = true;
            ChampsCalculedReport.Add(pc);
            MettreAJourVisibiliteReport();
            OnPropertyChanged(hasChampsCalculedReportName);
        }

        /// <summary>
        /// Raises HasChampsCalculedReport so bindings see the count change, then clears the
        /// selection.
        /// </summary>
        internal void RetirerChampCalculeReportVm(ChampCalculedReportComplementVM pc)
        {
            ChampsCalculedReport.Remove(pc);
            OnPropertyChanged(hasChampsCalculedReportName);
            GetSelecteur().Deselectionner(true);
        }

        #endregion

        /// <summary>
        /// Saving is delegated entirely to the tree service with the bound model.
        /// </summary>
        internal void EnregistrerModele()
        {
            complementModeleSaver.EnregistrerComplementModele(ObjetBinded);
        }

        /// <summary>
        /// Loops over a copy because SetFavori removes entries from ChampsFavoris. A favourite is
        /// dropped when the model owner no longer resolves its Identifiant to a Champ. Entries in
        /// the list carry IsFavori true, so SetFavori's flip sends them down the removal branch.
        /// </summary>
        internal void RetirerFavorisObsoletes()
        {
            foreach (ChampComplementVM c in ChampsFavoris.OfType<ChampComplementVM>().ToList())
            {
                if (((IChampOwner)ObjetBinded.Modele).GetChampDestByIdentifiant<Champ>(c.Identifiant) == null)
                    SetFavori(c, false);
            }
            OnPropertyChanged(hasChampsFavorisName);
        }

        /// <summary>
        /// The flag is forwarded unchanged to EnumererArbreChamps over the destination tree only.
        /// </summary>
        internal IEnumerable<IChampBaseComplementVM> EnumererChamps(bool pb)
        {
            return EnumererArbreChamps(ChampsDestinations, pb);
        }

        /// <summary>
        /// The label is chosen from the current state: removal text if the field is already a
        /// favourite, update text if not. The property change records old and negated values, and
        /// AjouterEtDo records the entry and runs it at once.
        /// </summary>
        private void ToggleFavoriAvecAnnulation(ChampComplementVM pc)
        {
            String s = pc.IsFavori ? String.Format(Traduction.rs_RetraitDuChamp0DesFavori, pc.Nom) : String.Format(Traduction.rs_MiseAJourFavori, pc.Nom);
            ComplementUndoRedo cmur = new ComplementUndoRedo(new ChangerPropriete<ChampComplementVM, Boolean>(pc, SetFavori, pc.IsFavori, !pc.IsFavori, s), this, GetProjetManager(), GetSourceReport().GetSource());
            undoRedoManager.AjouterEtDo(cmur);
        }

        /// <summary>
        /// The branch depends only on flipping pc.IsFavori; pb does not choose it and is only
        /// passed on to the report. On add, a separate view model is created for the favourites
        /// list, so the tree node and the favourite node are distinct objects matched by
        /// ObjetBinded reference. On remove, the favourite entry is looked up by bound object; if
        /// none is found, only pc's flag changes.
        /// </summary>
        private void SetFavori(ChampComplementVM pc, Boolean pb)
        {
            pc.IsFavori = !pc.IsFavori;

            if (pc.IsFavori)
            {
                ChampComplementVM ccvm = new ChampComplementVM(pc.ObjetBinded, this, GetSelecteur()) { IsFavori = true };

                ChampsFavoris.Add(ccvm);

                // Calculated entries whose ChampSource is this field, and that are also
                // ChampComplementVM instances, get SourceChanged.
                foreach (ChampComplementVM champVm in ChampsCalculed.Where(p => p.ObjetBinded.ChampSource == pc.ObjetBinded).OfType<ChampComplementVM>())
                {
                    champVm.SourceChanged();
                }

                // The matching destination node is flagged too, so the star shows in both trees.
                ChampComplementVM champComplementVm2 = ChampVMHelper.EnumererArbreChamp(ChampsDestinations).OfType<ChampComplementVM>().FirstOrDefault(p => p.ObjetBinded == pc.ObjetBinded);
                if (champComplementVm2 != null)
                {
                    champComplementVm2.IsFavori = true;
                }
            }
            else
            {
                ChampComplementVM vm = ChampsFavoris.FirstOrDefault(p => p.ObjetBinded == pc.ObjetBinded) as ChampComplementVM;
                if (vm != null)
                {
                    ChampsFavoris.Remove(vm);
                    // Clears the flag on a calculated field bound to the same model object, if one
                    // exists.
                    ChampCalculedVM ccvm = ChampsCalculed.FirstOrDefault(p => p.ObjetBinded == pc.ObjetBinded);
                    if (ccvm != null)
                    {
                        ccvm.IsFavori = false;
                    }

                    ChampComplementVM champComplementVm2 = ChampVMHelper.EnumererArbreChamp(ChampsDestinations).OfType<ChampComplementVM>().FirstOrDefault(p => p.ObjetBinded == pc.ObjetBinded);
                    if (champComplementVm2 != null)
                    {
                        champComplementVm2.IsFavori = false;
                    }
                }
            }

            // The report is told in both branches; then HasChampsFavoris is raised because the
            // list count may have crossed zero.
            GetReportVm()?.OnMiseAJourChampFavori(pc.ObjetBinded, pb);
            OnPropertyChanged(hasChampsFavorisName);
        }

        #endregion

        #region Méthodes publiques

        /// <summary>
        /// Replaces the collection and raises change notifications for ChampsFavoris and
        /// HasChampsFavoris. Tree nodes keep their own IsFavori values.
        /// </summary>
        public void ReinitialiserFavoris()
        {
            ChampsFavoris = new MyObservableChampComplementCollection(ObjetBinded.ChampsFavoris, this, null, GetSelecteur());
            foreach (ChampComplementVM cv in ChampVMHelper.EnumererArbreChamp(ChampsFavoris).OfType<ChampComplementVM>())
            {
                cv.IsFavori = true;
            }
            OnPropertyChanged(champsFavorisName);
            OnPropertyChanged(hasChampsFavorisName);
        }

        /// <summary>
        /// Example: Nom "Total" with NomEnCoursRenommage "Total" or empty returns at once. A name
        /// rejected by RegleNomChampValide shows an error and changes nothing. Otherwise the old
        /// and new names go into an undoable rename.
        /// </summary>
        public void RenommerChamp(Object sender)
        {
            IChampBaseComplementVM g = sender as IChampBaseComplementVM;
            if (g != null)
            {
                if (String.IsNullOrEmpty(g.NomEnCoursRenommage) || g.NomEnCoursRenommage == g.Nom)
                    return;

                RegleBase r = new RegleNomChampValide(() => g.NomEnCoursRenommage);
                r.Verifier();

                if (!r.IsRespected)
                {
                    Prompt.ShowRetourAvecErreur(new RetourAvecErreur(false, Traduction.rs_NomChampInvalide), String.Empty);
                    return;
                }

                // The rename entry keeps the old and new names and runs immediately through
                // AjouterEtDo.
                ComplementUndoRedo t = new ComplementUndoRedo(new ChampRenameUndoRedo(g, g.Nom, g.NomEnCoursRenommage), this, GetProjetManager(), GetSourceReport().GetSource());
                undoRedoManager.AjouterEtDo(t);
            }
        }

        #endregion

        #region Commandes publiques

        /// <summary>
        /// The row and column commands both call ArbreMove; true means row and false means column.
        /// </summary>
        public ICommand AjouterChampEnLigneCommand { get => ajouterChampEnLigneCommand ?? (ajouterChampEnLigneCommand = new DelegateCommand<IChampBaseComplementVM>(c => DeplacerVersLigne(c))); }

        private ICommand ajouterChampEnLigneCommand;

        private void DeplacerVersLigne(IChampBaseComplementVM pc)
        {
            // Null-conditional: with no tree service the row move does nothing.
            complementModeleSaver?.ArbreMove(pc, true);
        }

        public ICommand AjouterChampEnColonneCommand { get => ajouterChampEnColonneCommand ?? (ajouterChampEnColonneCommand = new DelegateCommand<IChampBaseComplementVM>(c => DeplacerVersColonne(c))); }

        private ICommand ajouterChampEnColonneCommand;

        private void DeplacerVersColonne(IChampBaseComplementVM pc)
        {
            complementModeleSaver.ArbreMove(pc, false);
        }

        #endregion
    }
}
