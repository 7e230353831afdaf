/*
 * Abstract base view model for a zoom screen: the user ticks fields in a tree, sees the resulting
 * records in a grid and can export them as text or CSV. Ticking runs through CocherChamp, which
 * keeps _ChampsUtilised and _TablesZoom in step and reports whether the table set changed. Bulk
 * actions combine those reports so that RafraichirValeurs runs at most once, and only when
 * IsCalculManuelZoom is false. Calculer builds the query on a background task, then the lazy
 * record sequence and the columns. Errors found while records are enumerated are kept by MyToT and
 * shown in Finaliser. Derived classes supply the model, the query, the flags and the field lists,
 * which must be set before any ticking.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using MyCore.FW.Helper;
using MyException.FW.Classe;
using MyException.FW.Interface;
using MyFile.Data.Helper;
using GalroVik.FW.Classe;
using GalroVik.FW.Helper;
using GalroVik.FW.Interface;
using GalroVik.FW.MyEnum;
using GalroVik.RUI.Helper;
using GalroVik.RUI.VueModele;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Execution.Classe;
using MyKernel.BI.Execution.Interface;
using MyKernel.BI.Moteur;
using MyKernel.BI.Moteur.Classe;
using MyKernel.BI.Moteur.Classe.Zoom;
using MyKernel.BI.Moteur.Generateur;
using MyKernel.BI.Moteur.MyEnum;
using MyKernel.BI.MyManager.Classe;
using MyKernel.Engine.Moteur;
using MyKernel.RUI.VueModele.MyEnum;
using MyKernel.RUI.VueModele.Helper;
using MyTranslation.FW;

namespace MyKernel.RUI.VueModele
{
    public abstract class ZoomBaseVM : VisualisationDonneeBaseVM
    {
        #region Variables

        /// <summary>
        /// Tree of field view models offered for selection; groups nest fields, so searches and
        /// bulk actions walk it with EnumererArbre.
        /// </summary>
        protected ObservableCollection<SelectedChampBaseVM> _ChampsDuZoom;
        /// <summary>
        /// Calculated fields of the model; null when there are none, and every use here checks for
        /// null first.
        /// </summary>
        protected ObservableCollection<SelectedChampBaseVM> _ChampsCalculedDuZoom;

        /// <summary>
        /// Fields currently ticked, plus the fields their formulas depend on; this is the input to
        /// GetTablesDesChamps when tables are added or dropped.
        /// </summary>
        protected List<Champ> _ChampsUtilised;
        /// <summary>
        /// Fields the zoom starts with; CocherUtilisedsExecute ticks exactly these again after
        /// unticking everything.
        /// </summary>
        protected List<Champ> _ChampsInitiaux;
        /// <summary>
        /// Tables loaded from the start; CocherChamp never copies one of these into _TablesZoom.
        /// </summary>
        protected List<Table> _TablesInitiales;
        /// <summary>
        /// Extra tables that the ticked fields need beyond _TablesInitiales; adding or removing one
        /// is what makes CocherChamp ask for a refresh.
        /// </summary>
        protected List<Table> _TablesZoom;

        /// <summary>
        /// Where filter, passed to record generation and to table discovery when unticking, so
        /// tables the filter needs are kept.
        /// </summary>
        protected FiltreGroupe _Where;
        /// <summary>
        /// Having filter on aggregates, used in the same places as _Where.
        /// </summary>
        protected FiltreGroupe _Having;

        /// <summary>
        /// Engine preparation; CalculColonnes reads its ChampUtilises and EnumererZoomMySystem
        /// passes it to record generation, so it must be set before Calculer runs.
        /// </summary>
        protected PreparationMoteurSQL _Preparation;

        /// <summary>
        /// First error seen by MyToT; it is reset at the start of Calculer and shown by Finaliser,
        /// and because records are read lazily it is only set once a consumer enumerates them.
        /// </summary>
        private IRetourAvecErreur _RetourAvecErreur;

        /// <summary>
        /// Property names are taken from member expressions once, so OnPropertyChanged stays in
        /// step if a property is renamed.
        /// </summary>
        protected static readonly string _ChampsDuZoomName = ReflexionHelper<ZoomBaseVM>.GetNomMembreAvecAjout(x => x.ChampsDuZoom);
        protected static readonly string _ChampsCalculedDuZoomName = ReflexionHelper<ZoomBaseVM>.GetNomMembreAvecAjout(x => x.ChampsCalculedDuZoom);
        private static readonly string _TexteRechercheChampName = ReflexionHelper<ZoomBaseVM>.GetNomMembreAvecAjout(x => x.TexteRechercheChamp);
        private static readonly string _IsRechercheChampEnCoursName = ReflexionHelper<ZoomBaseVM>.GetNomMembreAvecAjout(x => x.IsRechercheChampEnCours);
        protected static readonly string _IsCalculManuelZoomName = ReflexionHelper<ZoomBaseVM>.GetNomMembreAvecAjout(x => x.IsCalculManuelZoom);
        private static readonly string _IsActualiserPossibleName = ReflexionHelper<ZoomBaseVM>.GetNomMembreAvecAjout(x => x.IsActualiserPossible);

        /// <summary>
        /// Each command is created on its first read and reused afterwards.
        /// </summary>
        private ICommand _CocherChampCommand;
        private ICommand _ToutCocherCommand;
        private ICommand _ToutDecocherCommand;
        private ICommand _CocherUtilisedCommand;

        #endregion

        /// <summary>
        /// The two filtered lists are created here and are readonly, so the view always binds to
        /// the same instances; _ChampsDuZoom and the other lists are left for derived classes to
        /// assign.
        /// </summary>
        protected ZoomBaseVM(ManagerProjetClient manager, ExecutionZoomBase execution) : base(manager, execution)
        {
            _ChampsDuZoomFiltred = new ObservableCollection<SelectedChampBaseVM>();
            _ChampsCalculedDuZoomFiltred = new ObservableCollection<SelectedChampBaseVM>();
        }

        #region Property

        /// <summary>
        /// Passed to EncodingHelper.GetUTF8 when the export writer is opened.
        /// </summary>
        protected abstract bool IsAvecBOM { get; }
        /// <summary>
        /// When true, ticking or unticking never touches _TablesZoom, so CocherChamp then always
        /// returns false.
        /// </summary>
        protected abstract bool IsToutesTables { get; }

        public abstract bool IsRequeteAffiched { get; }
        /// <summary>
        /// When true, tick changes do not call RafraichirValeurs; adding a table sets
        /// IsActualiserPossible instead, so the user refreshes by hand.
        /// </summary>
        public abstract bool IsCalculManuelZoom { get; set; }
        public abstract bool IsRecalculerPossible { get; }

        public ObservableCollection<SelectedChampBaseVM> ChampsDuZoom => _ChampsDuZoom;

        // vide si recherche non active
        readonly ObservableCollection<SelectedChampBaseVM> _ChampsDuZoomFiltred;
        public ObservableCollection<SelectedChampBaseVM> ChampsDuZoomFiltred => _ChampsDuZoomFiltred;

        // peut être null, sinon contient les champs calculés du modèle
        public ObservableCollection<SelectedChampBaseVM> ChampsCalculedDuZoom => _ChampsCalculedDuZoom;
        // la liste vide si recherche non active ou si _IsAfficherMesChampCalculed true
        readonly ObservableCollection<SelectedChampBaseVM> _ChampsCalculedDuZoomFiltred;
        public ObservableCollection<SelectedChampBaseVM> ChampsCalculedDuZoomFiltred => _ChampsCalculedDuZoomFiltred;

        string _TexteRechercheChamp;
        /// <summary>
        /// The setter also raises IsRechercheChampEnCours, which is derived from the text, and then
        /// rebuilds the filtered lists on every assignment.
        /// </summary>
        public string TexteRechercheChamp
        {
            get => _TexteRechercheChamp;
            set
            {
                _TexteRechercheChamp = value;
                OnPropertyChanged(_TexteRechercheChampName);
                OnPropertyChanged(_IsRechercheChampEnCoursName);
                TraiterRechercheChamp();
            }
        }

        // action à faire après avoir saisi le texte de recherche
        void TraiterRechercheChamp()
        {
            // The list is cleared first, so a null or empty text leaves it empty. For example, the
            // text "cli" fills it with every node of the tree, at any depth, for which
            // IsMatchRecherche("cli", false) holds.
            ChampsDuZoomFiltred.Clear();
            if (string.IsNullOrEmpty(_TexteRechercheChamp) == false)
                ChampsDuZoomFiltred.AddRange(ChampsDuZoom.EnumererArbre().Where(x => x.IsMatchRecherche(_TexteRechercheChamp, false)));

            // The calculated list is rebuilt only when the model has calculated fields and they
            // are displayed; otherwise its contents are left as they were.
            if (ChampsCalculedDuZoom != null && IsAfficherMesChampCalculed == true)
            {
                ChampsCalculedDuZoomFiltred.Clear();
                if (string.IsNullOrEmpty(_TexteRechercheChamp) == false)
                    ChampsCalculedDuZoomFiltred.AddRange(ChampsCalculedDuZoom.EnumererArbre().Where(x => x.IsMatchRecherche(_TexteRechercheChamp, false)));
            }
        }

        // une recherche est-elle en cours ?
        public bool IsRechercheChampEnCours => string.IsNullOrEmpty(_TexteRechercheChamp) == false;

        public abstract bool IsAfficherMesChampCalculed { get; }
        public abstract bool IsAfficherCocherChampInitiaux { get; }

        bool _IsActualiserPossible;
        /// <summary>
        /// CocherChamp sets this to IsCalculManuelZoom when it adds a table, and ActualiserExecute
        /// sets it back to false.
        /// </summary>
        public bool IsActualiserPossible
        {
            get => _IsActualiserPossible;
            protected set
            {
                _IsActualiserPossible = value;
                OnPropertyChanged(_IsActualiserPossibleName);
            }
        }

        #endregion

        #region ICommand

        /// <summary>
        /// Toggles one field; a refresh follows only when the toggle changed the table set and
        /// calculation is automatic.
        /// </summary>
        public ICommand CocherChampCommand => _CocherChampCommand ?? (_CocherChampCommand = new DelegateCommand<SelectedChampVM>(CocherChampExecute));

        private void CocherChampExecute(SelectedChampVM selecteChamp)
        {
            // Passing null forces neither direction, so a field already in the listing is unticked
            // and any other field is ticked.
            if (CocherChamp(selecteChamp, null) == true && IsCalculManuelZoom == false)
                RafraichirValeurs();
        }

        // coche un champ
        // retourne vrai si on doit raffraichir
        bool CocherChamp(SelectedChampVM champ, bool? isForcerCocher)
        {
            // isForcerCocher set to true forces ticking, false forces unticking and null toggles
            // on IsDansListingZoom. A null champ returns false. The result is true when a table
            // was added to _TablesZoom, or when a table that the unticked fields no longer need
            // was passed to _TablesZoom.Remove; a tick change alone does not count.
            bool retour = false;
            if (champ != null)
            {
                bool isForceDecocher = isForcerCocher == false;
                bool isForce = isForcerCocher == true;

                // Ticking runs unless unticking is forced, and it needs either a forced tick or a
                // field not yet in the listing; running it again on a ticked field adds nothing
                // twice, because every addition checks Contains first.
                if (isForceDecocher == false
                    && (isForce
                    || !champ.IsDansListingZoom))
                {
                    // recenser les tables utiliseds
                    // les tables utilisées dans les expressions ne sont pas listées par GetTablesDesChamps,
                    // donc on les doit rajouter manuellement
                    List<Champ> champsUtilised = new List<Champ>();
                    // The field itself is appended after its dependencies, so one pass adds each
                    // of them to _ChampsUtilised once and marks its node as ticked, whether that
                    // node sits in the plain tree or the calculated one.
                    champ.ObjetBinded.RemplirChampUtilise(champsUtilised, champ.ObjetBinded.Owner, true); // avec composants externes
                    champsUtilised.Add(champ.ObjetBinded);
                    foreach (var chp in champsUtilised)
                    {
                        if (_ChampsUtilised.Contains(chp) == false)
                            _ChampsUtilised.Add(chp);

                        // cocher aussi dans zoom
                        // champ de condition dans filtre sur agrégat
                        var champZoom = _ChampsCalculedDuZoom == null ? _ChampsDuZoom : _ChampsCalculedDuZoom.Concat(_ChampsDuZoom);
                        var vmChampZoom = champZoom.EnumererArbre().OfType<SelectedChampVM>().FirstOrDefault(x => x.ObjetBinded == chp);
                        if (vmChampZoom != null)
                            vmChampZoom.IsDansListingZoom = true;
                    }

                    // recenser les tables a charger
                    if (IsToutesTables == false) // si toutes tables alors changement pas utile
                    {
                        // Only the fields count here, since an empty filter and a null having are
                        // passed. Example: ticking a field of table T that is in neither list adds
                        // T, sets IsActualiserPossible and returns true.
                        var tables = _ExecutionSource.GetTablesDesChamps(Modele, _ChampsUtilised, new FiltreGroupe(), null, GetTypeExecution());
                        foreach (var table in tables)
                        {
                            if (_TablesInitiales.Contains(table) == false && _TablesZoom.Contains(table) == false)
                            {
                                _TablesZoom.Add(table);
                                // In automatic mode this assigns false, because the caller
                                // refreshes instead.
                                IsActualiserPossible = IsCalculManuelZoom;
                                retour = true;
                            }
                        }
                    }
                }
                else
                {
                    // décocher
                    // recenser les tables utilisées
                    var ancienneListe = _ChampsUtilised.ToList();
                    // The old list was copied before this removal so that tables needed before and
                    // after can be compared; only the bound field is removed, and its dependencies
                    // stay in _ChampsUtilised.
                    if (_ChampsUtilised.Contains(champ.ObjetBinded))
                        _ChampsUtilised.Remove(champ.ObjetBinded);

                    // recenser les tables a charger
                    champ.IsDansListingZoom = false;

                    // calcul de celle a supprimer
                    if (IsToutesTables == false)
                    {
                        // la table doit être supprimée si la suppression de ce champ supprime la table :
                        // }Rechercher les tables occasionnées à partir des champ SANS ceux qu'on supprimer
                        // !Rechercher les tables occasionnées à partir des champ AVEC ceux qu'on supprimer
                        // incontournable pour gérer le cas des tables imbriquées
                        var cle = _ExecutionSource.GetTablesDesChamps(Modele, ancienneListe, _Where, _Having, GetTypeExecution());
                        // A table needed with the old list but not with the new one is removed.
                        // Example: old fields {A from T1, B from T2}; unticking B gives cle {T1,
                        // T2} and cache {T1}, so T2 is dropped and true is returned. Both calls
                        // pass _Where and _Having, so tables the filters need are kept.
                        var cache = _ExecutionSource.GetTablesDesChamps(Modele, _ChampsUtilised, _Where, _Having, GetTypeExecution()).ToList();
                        foreach (var val in cle)
                        {
                            if (cache.Contains(val) == false)
                            {
                                _TablesZoom.Remove(val);
                                retour = true;
                            }
                        }
                    }
                }
            }

            return retour;
        }

        public ICommand ToutCocherCommand => _ToutCocherCommand ?? (_ToutCocherCommand = new DelegateCommand(ToutCocherExecute));
        /// <summary>
        /// Works on a snapshot of the top-level list; groups are reached through the recursion in
        /// CocherListeChamp.
        /// </summary>
        private void ToutCocherExecute() => CocherListeChamp(_ChampsDuZoom.ToList(), false);

        public ICommand ToutDecocherCommand => _ToutDecocherCommand ?? (_ToutDecocherCommand = new DelegateCommand(ToutDecocherExecute));
        /// <summary>
        /// Unticks every field node found anywhere in the tree.
        /// </summary>
        private void ToutDecocherExecute() => DecocherListeChamp(_ChampsDuZoom.ToList(), false);

        public ICommand CocherUtilisedCommand => _CocherUtilisedCommand ?? (_CocherUtilisedCommand = new DelegateCommand(CocherUtilisedsExecute));
        /// <summary>
        /// Resets the selection to the starting fields; the untick step and the tick step can each
        /// trigger their own refresh.
        /// </summary>
        private void CocherUtilisedsExecute()
        {
            DecocherListeChamp(_ChampsDuZoom.ToList(), false);
            CocherChampsUtilised(_ChampsInitiaux);
        }

        #endregion

        protected override void ActualiserExecute()
        {
            // The manual refresh stays disabled afterwards until CocherChamp adds a new table.
            base.ActualiserExecute();
            IsActualiserPossible = false;
        }

        protected override void Calculer()
        {
            // on refait manuellement ce que fait base pour TryCalculateRequete, car, 
            // en parallèle pour l'éxécution en thread, le paramétrage de la fenêtre de zoom est aussi affiché
            // donc, on fait tout en même temps dans le thread car ça prend du temps
            _RetourAvecErreur = null;
            // The field list is read on the calling thread, and only the query generation runs
            // inside Task.Run, through ThreadingHelper.CallAndWait, whose result is used right
            // after.
            var champsRequete = GetChampRequete();
            var retourRequete = ThreadingHelper.CallAndWait(() => Task.Run(() => GenererRequeteZoom(champsRequete)));
            // On failure the method returns early, so the records and columns keep their previous
            // values; for REST models the errors go through ConnexionHelper.TraduireLesErreurs
            // before they are shown.
            if (retourRequete.IsOperationReussie == true)
                Requete = retourRequete.Retour;
            else
            {
                if (Modele is ModeleRest)
                    Prompt.ShowRetourAvecErreur(ConnexionHelper.TraduireLesErreurs(retourRequete), string.Empty);
                else
                    Prompt.ShowRetourAvecErreur(retourRequete, string.Empty);

                return;
            }

            // With the base implementation the result is a lazy sequence, so success here only
            // covers building it; errors met during enumeration go to _RetourAvecErreur through
            // MyToT.
            var retour = GenererEnregistrements(_ExecutionSource, Modele, _Where, _Having, champsRequete);
            if (retour.IsOperationReussie == true)
            {
                // recenser les champs visibles zoom
                CalculColonnes();
                // at start, c'est la même que les colonnes
                OrdreColonnesVisiblesFromGrille = new List<string>();
                // The visible order starts out equal to Colonnes; the export follows this list,
                // not Colonnes.
                OrdreColonnesVisiblesFromGrille.AddRange(Colonnes);

                // Records are numbered from 1 through EnumererAvecIndex(1); the grid view and
                // BGExport_DoWork both read _EnregistrementsMemoized.
                _EnregistrementsMemoized = new MemoizedEnumerable<EnregistrementVM>(
                    retour.Retour.EnumererAvecIndex(1)
                    .Select(x => new EnregistrementVM(x))
                );

                Enregistrements = new TemporisationSansCountCollectionView<EnregistrementVM>(_EnregistrementsMemoized);
            }
            else if (retour.IsAnnuled != true)
                Prompt.ShowRetourAvecErreur(retour, string.Empty);
        }

        protected virtual void CalculColonnes()
        {
            // For the engine's own execution, the columns are the filterable destination fields of
            // the model found in _Preparation.ChampUtilises, added by name in tree order;
            // otherwise the execution source supplies them, and a failure leaves Colonnes
            // unchanged.
            if (_ExecutionSource.IsExecutionMySystem == true)
            {
                Colonnes = new List<string>();
                foreach (var champ in ChampHelper.EnumererArbreChamp(Modele.ChampsDestinations()).OfType<Champ>().Where(t => t.IsFiltrable))
                {
                    var champExec = IdentifiableHelper.GetByIdentifiant(_Preparation.ChampUtilises, champ.Identifiant);
                    if (champExec != null)
                        Colonnes.Add(champ.Nom);
                }
            }
            else
            {
                var colonnesRetour = _ExecutionSource.ColonnesZoom(Modele);
                if (colonnesRetour.IsOperationReussie == false)
                {
                    Prompt.ShowRetourAvecErreur(colonnesRetour, string.Empty);
                    return;
                }
                Colonnes = colonnesRetour.Retour;
            }
        }

        protected virtual RetourAvecErreur<IEnumerable<Enregistrement>> GenererEnregistrements(
            ExecutionZoomBase execution,
            IModeleSource modele,
            FiltreGroupe where,
            FiltreGroupe having,
            IReadOnlyCollection<Champ> champsZoom)
        {
            // The "as" cast gives null for any other execution type, and EnumererZoomMySystem
            // reads from that object, so this version expects an ExecutionZoomMySystem.
            return RetourAvecErreurHelper.Create<IEnumerable<Enregistrement>>(
                MyToT(EnumererZoomMySystem(_Preparation, champsZoom, where, having, execution as ExecutionZoomMySystem))
                );
        }

        protected virtual IEnumerable<RetourAvecListErreur<Enregistrement>> EnumererZoomMySystem(
            PreparationMoteurSQL preparation,
            IReadOnlyCollection<Champ> champs,
            IFiltreGroupeExecution filtreWhere,
            IFiltreGroupeExecution filtreHaving,
            ExecutionZoomMySystem execution)
        {
            // Separate calculators are used for the where and having filters, each built with the
            // execution's multi-report flag and its own fixed identifier.
            Calculateur calculateurWhere = new Calculateur(execution.IsExecutionMultiReport, "22");
            Calculateur calculateurHaving = new Calculateur(execution.IsExecutionMultiReport, "23");

            var retourEnumerable = execution.EnumererEnregistrement();

            // Each field becomes an execution wrapper that carries its formula, aggregation and
            // calculation.
            var champsExec = champs.Select(c => new ChampFormuleExecutionBI<Champ>(c, c.FormuleTelbeZa, c.Agregation, c.Calcul)).ToList();

            // Gives back the per-record results, each of which may carry its own error; MyToT
            // separates these later.
            return GenerateurListeEnregistrementKernel.EnumererCalculerEtFiltrerEnregistrements(retourEnumerable, preparation, 
                filtreWhere, calculateurWhere, filtreHaving, calculateurHaving, champsExec, null, false, true, () => false).Retour;
        }

        protected RetourAvecErreur<IEnumerable<Enregistrement>>
            EnumererZoomSourceLocale(ModeleFichier modele,
            IEnumerable<Champ> champs,
            IFiltreGroupeExecution filtreWhere,
            IFiltreGroupeExecution filtreHaving,
            ExecutionZoomFichier executionSourceFichier,
            ConfigurationServeur configuration)
        {
            // Same wrapping as in EnumererZoomMySystem.
            var champsExecutionBi = champs.Select(c => new ChampFormuleExecutionBI<Champ>(c, c.FormuleTelbeZa, c.Agregation, c.Calcul)).ToList();

            IdentifiantConnexion identifiantConnexion = null;
            // The project's connection identifier is passed only for local access with an absolute
            // path; relative paths and other kinds of access pass null.
            var accesLocal = modele.Configuration.AccesFichier as AccesLocal;
            if (accesLocal != null && accesLocal.IsCheminFichierRelatif() == false)
                identifiantConnexion = modele.GetProjet()?.IdentifiantConnexion;

            var retourEnumererEnregistrements = GenerateurListeEnregistrementSourceLocale.GenererListeEnregistrementSourceLocale(
                modele,
                identifiantConnexion,
                champsExecutionBi,
                filtreWhere,
                filtreHaving,
                false,
                executionSourceFichier.Gestionnaire,
                configuration,
                true,
                () => false);

            // A failure is passed back unchanged, converted to the record result type.
            if (retourEnumererEnregistrements.IsOperationReussie == false)
                return RetourAvecErreurHelper.ToRetour<IEnumerable<Enregistrement>>(retourEnumererEnregistrements);

            // ToList runs the whole generation at once, so NombreLigneZoom gets the full row
            // count; unlike the engine path, this one is not lazy.
            var retour = retourEnumererEnregistrements.Retour.ToList();

            executionSourceFichier.NombreLigneZoom = retour.Count;

            return RetourAvecErreurHelper.Create<IEnumerable<Enregistrement>>(MyToT(retour));
        }

        /// <summary>
        /// Yields each non-null Retour, whether its item succeeded or not, and keeps only the first
        /// error. Example: ok(r1), failed("x", null), failed("y", null), ok(r2) yields r1 and r2
        /// and keeps "x". As an iterator it does nothing until it is enumerated.
        /// </summary>
        protected IEnumerable<T> MyToT<T>(IEnumerable<RetourAvecListErreur<T>> enumerable)
            where T : class
        {
            foreach (var i in enumerable)
            {
                if (_RetourAvecErreur == null && i.IsOperationReussie == false)
                    _RetourAvecErreur = new RetourAvecErreur(
                        false,
                        Traduction.rs_UneErreurProduiteLorsRecuperationEnregistrements,
                        i.MessageErreur,
                        false,
                        null);

                if (i.Retour != null)
                    yield return i.Retour;
            }
        }

        // cocher le listing de champs
        protected void CocherChampsUtilised(IReadOnlyList<Champ> champsACocher)
        {
            // Goes through the direct children of every group at any depth, then the top-level
            // fields, then the top-level calculated fields. Results are combined with |=, which
            // does not short-circuit, so every match is ticked and a single RafraichirValeurs
            // covers them all.
            bool isRefreh = false;
            // filtrer sur les groupes
            var champsGroupe = _ChampsDuZoom.EnumererArbre().OfType<SelectedChampGroupeVM>();
            foreach (var groupe in champsGroupe)
            {
                foreach (var champ in groupe.Liste)
                    if (champsACocher.Contains(champ.ObjetBinded))
                        isRefreh |= CocherChamp((SelectedChampVM)champ, true);
            }

            // filtrer sur les chamos
            foreach (SelectedChampVM champ in _ChampsDuZoom.OfType<SelectedChampVM>())
            {
                if (champsACocher.Contains(champ.ObjetBinded))
                    isRefreh |= CocherChamp(champ, true);
            }

            // filtrer sur les champs calculed du modele
            if (_ChampsCalculedDuZoom != null)
            {
                foreach (SelectedChampVM champCalculed in _ChampsCalculedDuZoom.OfType<SelectedChampVM>())
                {
                    if (champsACocher.Contains(champCalculed.ObjetBinded))
                        isRefreh |= CocherChamp(champCalculed, true);
                }
            }

            if (isRefreh == true && IsCalculManuelZoom == false)
                RafraichirValeurs();
        }

        // cocher la liste des objets données
        void CocherListeChamp(List<SelectedChampBaseVM> liste, bool isForceCocher)
        {
            // Each group is handled by a recursive call that makes its own refresh decision; this
            // level then forces a tick on its own fields and on every top-level calculated field.
            bool isRefreh = false;
            foreach (var groupe in liste.OfType<SelectedChampGroupeVM>())
            {
                CocherListeChamp(groupe.ToList(), isForceCocher);
            }

            foreach (var champ in liste.OfType<SelectedChampVM>())
            {
                isRefreh |= CocherChamp(champ, true);
            }

            if (_ChampsCalculedDuZoom != null)
            {
                foreach (SelectedChampBaseVM champ in _ChampsCalculedDuZoom)
                {
                    // The cast expects each top-level calculated node to be a SelectedChampVM.
                    isRefreh |= CocherChamp((SelectedChampVM)champ, true);
                }
            }

            if (isRefreh && IsCalculManuelZoom == false)
                RafraichirValeurs();
        }

        void DecocherListeChamp(IEnumerable<SelectedChampBaseVM> liste, bool isForceCocher)
        {
            bool isRefreh = false;

            // Unlike ticking, this walks the whole tree in one flat pass and forces an untick on
            // each field node, so a single refresh covers all of them.
            var champsEnumerable = liste.EnumererArbre().OfType<SelectedChampVM>();

            foreach (var champ in champsEnumerable)
            {
                isRefreh |= CocherChamp(champ, false);
            }

            if (isRefreh == true && IsCalculManuelZoom == false)
                RafraichirValeurs();
        }


        protected Enregistrement ReorganiserValeursEnregistrement(Enregistrement tableau, List<SelectedChampVM> champsPourExport, List<SelectedChampVM> allChampsVisibles)
        {
            // Builds a record holding only the export fields, in export order. Example: export [C,
            // A] with visible [A, B, C] takes indexes 2 and 0, giving [tableau[2], tableau[0]].
            // Positions in the visible list must match value positions in tableau.
            var retour = new Enregistrement(champsPourExport.Count);

            for (int i = 0; i < champsPourExport.Count; i++)
            {
                var index = allChampsVisibles.IndexOf(champsPourExport[i]);
                retour[i] = tableau[index];
            }
            return retour;
        }

        string EcrireLigneRecord(string caractereSeparation, List<SelectedChampVM> champsPourExport, Enregistrement tableau, List<SelectedChampVM> allChampsVisibles, OptionRegionale optionsRegionales)
        {
            // Only nodes bound to a Champ are kept for the index lookup, so positions line up with
            // record values; the return type of each export field and the regional options are
            // passed along for writing.
            return EcritureEnregistrement.EcrireEnregistrement(
               ReorganiserValeursEnregistrement(tableau, champsPourExport, allChampsVisibles.Where(x => x.ObjetBinded is Champ).ToList()),
               champsPourExport.Select(c => c.ObjetBinded.GetTypeRetourCalculateur()),
               optionsRegionales, string.Empty, caractereSeparation);
        }

        // retourne les libelles des champs avec le séparateur en paramètre
        string EcrireLigneColonne(string caractereSeparation, IReadOnlyCollection<SelectedChampVM> champs)
        {
            string retour = string.Empty;
            foreach (SelectedChampVM item in champs)
            {
                retour += item.Nom;
                if (champs.Count > 0)
                    retour += caractereSeparation;
            }
            return retour;
        }

        protected void RecenserIndexValeursDansEnregistrements(List<SelectedChampVM> listeIndex, List<SelectedChampBaseVM> champs)
        {
            // The outer loop runs over the visible column order, so listeIndex follows the grid's
            // columns, not the tree; a field that matches several columns is added once per match.
            foreach (var nomColonne in OrdreColonnesVisiblesFromGrille)
            {
                foreach (var champ in champs.EnumererArbre().OfType<SelectedChampVM>().Where(x => x.IsDansListingZoom))
                {
                    // exemple si resultat toutes tables, code a qualifier pour gérer les champs libre;
                    // si résultat champs sélectionnés, il ne faut pas qualifier pour tenir compte des alias
                    // si ordre toutes tables, avec libellé:
                    // Les champs libres de certaines tables sont placés en premier suite à un oubli de l'intégrateur
                    // puis tous les champs sont dans l'ordre où ils apparaissent dans la liste des tables puis l'ordre des champs dans cette table.
                    if (IsChampColonneZoom(champ, nomColonne))
                        listeIndex.Add(champ);
                }
            }
        }

        public virtual bool IsChampColonneZoom(SelectedChampVM champ, string nomColonne)
        {
            // Case is ignored. Example: column "CLIENT_ID" matches a field whose NomSQL is
            // "client_id" while IsComparerAlias is true; otherwise only a field named "CLIENT_ID"
            // matches.
            if (IsComparerAlias && string.Equals(champ.ObjetBinded.NomSQL, nomColonne, StringComparison.OrdinalIgnoreCase))
                return true;

            if (string.Equals(champ.ObjetBinded.Nom, nomColonne, StringComparison.OrdinalIgnoreCase))
                return true;

            return false;
        }

        /// <summary>
        /// Derived classes can override this to turn off matching on NomSQL.
        /// </summary>
        protected virtual bool IsComparerAlias => true;

        protected override void ExporterCsvOuTxt()
        {
            // The format chosen here sets the extension and the dialog filter; the completion
            // handler reads SelectedFormatExport again.
            var format = SelectedFormatExport.Valeur;

            var backgroundworker = new AbortableBackgroundWorker(WorkerManager, Traduction.rs_ExportEnCours, false, true);
            backgroundworker.RunWorkerCompleted += BGExport_RunWorkerCompleted;
            backgroundworker.DoWork += BGExport_DoWork;

            string extension = format == EnumFormatExport.Texte ? "*.txt" : "*.csv";
            string filtre = format == EnumFormatExport.Texte ? Traduction.rs_FormatExportTexte + $" (*.txt)|*.txt" : Traduction.rs_FormatExportCsv + "  (*.csv)|*.csv";
            string chemin;
            // The export starts only when the dialog returns Ok; the chosen path is kept for the
            // worker and the completion handler, and IsExporting stays true until completion.
            if (Prompt.ShowSaveFileDialog(Traduction.rs_ExporterDansFichier, _CheminOuFeuilleExport, extension, filtre, false, out chemin) == EnumDialogResult.Ok)
            {
                _CheminOuFeuilleExport = chemin;
                IsExporting = true;
                backgroundworker.RunWorkerAsync();
            }
        }

        private void BGExport_DoWork(object sender, DoWorkEventArgs args)
        {
            // Any existing file is deleted before it is opened again.
            if (FileHelper.IsFichierExiste(_CheminOuFeuilleExport))
                FileHelper.SupprimerFichier(_CheminOuFeuilleExport);

            using (var fileStream = FileHelper.OuvrirFichierOrCreate(_CheminOuFeuilleExport))
            using (StreamWriter file = new StreamWriter(fileStream, EncodingHelper.GetUTF8(IsAvecBOM)))
            {
                List<SelectedChampVM> champsPourExport = new List<SelectedChampVM>();

                // le nom des champs à exporter
                var allChamps = ChampsCalculedDuZoom == null ? ChampsDuZoom.ToList() : ChampsDuZoom.Concat(ChampsCalculedDuZoom).ToList();

                // recenser les index champs à exporter/visibles
                RecenserIndexValeursDansEnregistrements(champsPourExport, allChamps);
                string separateur = EnumSeparateurHelper.GetSeparateur(SelectedSeparateurColonnes.Valeur, null);

                // ligne des libellés des champs
                if (IsInclureLibelle == true)
                {
                    var ligneColonne = EcrireLigneColonne(separateur, champsPourExport);
                    file.WriteLine(ligneColonne);
                }

                // Regional options are built from the screen's separator and date settings, with
                // IsOptionSystem set to true.
                var optionsRegionales = new OptionRegionale() { IsOptionSystem = true, SeparateurDecimale = SeparateurDecimal, SeparateurMillier = SeparateurMillier, SeparateurDate = SeparateurDate, FormatDate = FormatDate };

                // on boucle sur les enregistrements, pas sur les lignes des champs, car il peut y avoir des colonnes cachées dans le zoom
                // et le nombre de colonne date passée en gride peut contenir les colonnes cachées
                foreach (EnregistrementVM enregistrement in _EnregistrementsMemoized)
                {
                    // The full list of field nodes is built again for each record, and export
                    // fields are found by their position in it.
                    var ligneRecord = EcrireLigneRecord(separateur, champsPourExport, enregistrement.Enregistrement, allChamps.EnumererArbre().OfType<SelectedChampVM>().ToList(), optionsRegionales);
                    file.WriteLine(ligneRecord);
                }
            }
        }

        private void BGExport_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // IsExporting is cleared first, so the screen is released even when the export failed.
            IsExporting = false;

            // On error the exception is shown and no completion message follows.
            if (e.Error != null)
            {
                Prompt.ShowException(e.Error);
                _CheminOuFeuilleExport = string.Empty;
            }
            else if (SelectedFormatExport.Valeur == EnumFormatExport.Texte || SelectedFormatExport.Valeur == EnumFormatExport.Csv)
            {
                // "ne" holds the "do not show again" check box; when it is ticked, the preference
                // is turned off and saved whatever the answer was.
                if (IsProposerOuvrirExportZoom == true)
                {
                    bool ne = false;
                    if (Prompt.ShowMessageWithCheckBox(Traduction.rs_ExportTerminedVoulezVousOuvrir, GalroVik.FW.MyEnum.EnumCustomDialogIcons.Question, ref ne, Traduction.rs_NePlusAfficherCeMessage, GalroVik.FW.MyEnum.EnumBoutonsDialog.YesNo, Traduction.rs_Question, false) == EnumDialogResult.Yes)
                        ProcessHelper.Start(_CheminOuFeuilleExport);

                    if (ne == true)
                    {
                        IsProposerOuvrirExportZoom = false;
                        _ManagerConfiguration.EnregistrerPreference();
                    }
                }
                else
                {
                    Prompt.ShowInformation(Traduction.rs_ExportTermined);
                }
            }
            // The path is cleared on every completion, successful or not.
            _CheminOuFeuilleExport = string.Empty;
        }

        protected override void Finaliser()
        {
            // Shows at most one enumeration error: the first one recorded since Calculer last ran.
            if (_RetourAvecErreur != null)
                Prompt.ShowRetourAvecErreur(_RetourAvecErreur, string.Empty);
        }

        #region Methods

        /// <summary>
        /// Builds the query text for the given fields; it is called on a pool thread from Calculer.
        /// </summary>
        protected abstract RetourAvecErreur<string> GenererRequeteZoom(IReadOnlyCollection<Champ> champsRequete);

        /// <summary>
        /// Fields used both for the query and for record generation in Calculer.
        /// </summary>
        protected abstract IReadOnlyCollection<Champ> GetChampRequete();

        protected abstract IModeleSource Modele { get; }
        /// <summary>
        /// Execution type passed to every GetTablesDesChamps call in CocherChamp.
        /// </summary>
        protected abstract EnumTypeExecution GetTypeExecution();

        protected ObservableCollection<SelectedChampBaseVM> GetChampsZoom(IEnumerable<ChampBase> champs)
        {
            // ici mettre null,  
            // on ne veut pas les champs calclés et les favoris
            return SelectedChampBaseVMHelper.ConvertirToSelectedChampBaseVMCollection(champs, null, null, null);
        }

        // modification de la liste visible des champs pour pouvoir recocher
        protected static void OuvrirGroupe(SelectedChampGroupeVM groupe)
        {
            // Opens the group and every group below it, so that ticked nodes deep in the tree
            // become visible.
            groupe.IsOuvert = true;

            foreach (var sousGroupe in groupe.EnumererArbre().OfType<SelectedChampGroupeVM>())
            {
                OuvrirGroupe(sousGroupe);
            }
        }
        #endregion
    }
}
