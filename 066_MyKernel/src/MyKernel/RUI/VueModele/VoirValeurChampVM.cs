/*
 * Loads the values of one field with a count for each, shows them in a sorted, searchable list and
 * keeps them in a shared memory cache keyed by the field's identifier. The constructor wires a
 * background worker: InternalLaunch, its DoWork step, builds filters on a cloned model, resolves
 * attributes, variables and correspondence tables, then runs the value query. The completion
 * handler restores the field's aggregation, reports errors, and passes the records through
 * InternalRemplirListe to RemplirListe, which fills the observable list and rewrites the cache.
 * LancerRecherche tries the cache first and starts the worker only on a miss, or when the view
 * command forces a new query. The search text drives a filter on the collection view over the same
 * list.
 */
using MyCore.FW.Classe;
using MyCore.FW.Helper;
using MyException.FW.Classe;
using MyException.FW.Interface;
using GalroVik.FW.Classe;
using GalroVik.FW.Helper;
using GalroVik.RUI.Vue;
using GalroVik.RUI.VueModele;
using MyIdentity.BI.MyEditeur.MyEnum;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Execution.Classe;
using MyKernel.BI.Execution.Helper;
using MyKernel.BI.Execution.Interface;
using MyKernel.BI.Moteur.Classe;
using MyKernel.BI.Moteur.Interface;
using MyKernel.BI.Moteur.MyEnum;
using MyKernel.BI.MyPreference;
using MyKernel.BI.Securite.Classe;
using MyKernel.Engine.Moteur;
using MyKernel.Engine.Moteur.Classe;
using MyKernel.Engine.Moteur.Helper;
using MyKernel.Engine.Moteur.Interface;
using MyKernel.RUI.Commun;
using MyKernel.RUI.Helper;
using MyKernel.RUI.Vue.Fenetres;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Data;
using System.Windows.Input;

namespace MyKernel.RUI.VueModele
{
    /// <summary>
    /// Records handled here are read with index 0 as the value and index 1 as its count; each list
    /// item is a value/count pair built from them.
    /// </summary>
    public class VoirValeurChampVM : VueModeleBaseDC
    {
        /// <summary>
        /// Backing store for ValeurList; every fill path clears it before adding, so it holds only
        /// the latest load.
        /// </summary>
        readonly System.Collections.ObjectModel.ObservableCollection<KeyValuePair<string, int>> _ValueList = new System.Collections.ObjectModel.ObservableCollection<KeyValuePair<string, int>>();
        readonly EnumAgregation EnumAgregationInit;
        readonly AbortableBackgroundWorker _Worker;
        protected readonly SourceProjetClient _Source;
        readonly Modele _Modele;
        readonly BaseDeDonnee _BaseDeDonnee;
        protected readonly PreferenceBase _Preference;
        readonly GestionnaireFichierSource _GestionnaireFichierSource;
        readonly EnumTypeExecution _TypeExecution;
        /// <summary>
        /// A positive value caps how many results InternalLaunch keeps; the default -1, or 0, keeps
        /// them all.
        /// </summary>
        readonly int _NbValeurs;
        string _ValeurRecherche;
        readonly Champ _Champ;
        public VoirValeurChampVM(SourceProjetClient source, Modele modele, BaseDeDonnee baseDeDonnee, Champ champ, WorkerManager workerManager, PreferenceBase preference, GestionnaireFichierSource gestionnaire, EnumTypeExecution typeExecution, int nbValeurs = -1, bool isLancerRecherche = true)
        {
            // Both handlers are attached before the constructor can call LancerRecherche, so a
            // load started there reaches InternalLaunch and the completion handler.
            _Worker = new AbortableBackgroundWorker(workerManager, string.Format(MyTranslation.FW.Traduction.rs_MiseAJourValeursDuChampX, champ.Nom), false, true);
            _Worker.RunWorkerCompleted += _Worker_RunWorkerCompleted;
            _Worker.DoWork += InternalLaunch;
            _Source = source;
            _Modele = modele;
            _BaseDeDonnee = baseDeDonnee;
            _Preference = preference;
            _Champ = champ;
            _GestionnaireFichierSource = gestionnaire;
            _TypeExecution = typeExecution;
            _NbValeurs = nbValeurs;

            // Agregation is saved here and cleared by LancerRecherche only when a query starts, so
            // values load unaggregated; it is restored in _Worker_RunWorkerCompleted, so a worker
            // that never completes leaves the field with Agregation 0.
            EnumAgregationInit = Champ.Agregation;

            _ValeurRecherche = null;
            // ValeurList exposes this default view; sorting and filtering act on the view, never
            // on _ValueList itself.
            _ValueListView = System.Windows.Data.CollectionViewSource.GetDefaultView(_ValueList) as ListCollectionView;

            // Sorting uses a ValueComparer built from the field type, ascending; setting
            // CustomSort on a ListCollectionView replaces any SortDescriptions.
            var comparer = new ValueComparer(Champ.Type, ListSortDirection.Ascending, false);
            ValeurList.CustomSort = comparer;

            // With false the list stays empty until VoirValeurCommand runs; with true it may be
            // filled at once from the cache, without any query.
            if (isLancerRecherche)
            {
                LancerRecherche(true);
            }
        }
        public Champ Champ
        {
            get { return _Champ; }
        }
        /// <summary>
        /// Reads the result InternalLaunch placed in e.Result; Agregation is restored on both the
        /// success and the error branch, and IsLoading is reset at the end.
        /// </summary>
        void _Worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Error == null)
            {
                var retour = e.Result as RetourAvecErreur<List<Enregistrement>>;
                // Restoring before the type check gives the field its aggregation back even when
                // the result is of the wrong type.
                Champ.Agregation = EnumAgregationInit;
                // IsRequeteVisible has no setter, so it is raised here after each query to make
                // the view re-read the field's SQL text.
                OnPropertyChanged(() => IsRequeteVisible);
                if (retour == null)
                {
                    throw new InterneException(@"Le retour n'est pas du bon type : RetourAvecErreur<List<Enregistrement>>");
                }
                if (!retour.IsOperationReussie)
                {
                    // Errors from a CData connection are shown as a failed sign-in to the database,
                    // the driver's message as detail; errors from other databases are shown as returned.
                    if (_BaseDeDonnee is BaseDeDonneeCDataBase)
                    {
                        Prompt.ShowRetourAvecErreur(new RetourAvecErreur(MyTranslation.FW.Traduction.rs_EchecAuthentificationBddVeuillezVerifierProprietesConnexion, retour.MessageErreur));
                    }
                    else
                    {
                        Prompt.ShowRetourAvecErreur(retour);
                    }
                }
                else
                {
                    // Only a successful result reaches the list; after a failure the previously
                    // shown values stay in place.
                    InternalRemplirListe(retour.Retour);
                }
            }
            else
            {
                Champ.Agregation = EnumAgregationInit;
                // A thrown exception is both shown and written to the journal, whereas a failed
                // result above is only shown.
                Prompt.ShowException(e.Error);
                GalroVik.FW.Helper.Journal.EcrireException(e.Error);
            }

            IsLoading = false;
        }
        /// <summary>
        /// Rewrites column 0 of each record in place before the list is filled: the value is turned
        /// into text with the localized empty label as fallback, and for date or time fields a
        /// value that parses in the current culture is reformatted with the field type's display
        /// mask; text that does not parse stays as it is. A null list leaves the current values and
        /// the cache untouched.
        /// </summary>
        protected virtual void InternalRemplirListe(List<Enregistrement> list)
        {
            if (list != null)
            {
                foreach (var enr in list)
                {
                    var valeur = enr[0].ToSecureString(MyTranslation.FW.Traduction.rs_Vide);
                    if (EnumChampHelper.IsDateOuHeure(Champ.Type))
                    {
                        DateTime date;
                        if (DateTime.TryParse(valeur, System.Globalization.CultureInfo.CurrentCulture, System.Globalization.DateTimeStyles.None, out date))
                        {
                            valeur = date.ToString(MasqueAffichageVMHelper.GetMasqueAffichage(Champ.Type));
                        }
                    }
                    enr[0] = valeur;
                }

                RemplirListe(list);
            }
        }
        /// <summary>
        /// Rebuilds the pairs from the records, sets the count label, then overwrites the cache
        /// entry, so the cache mirrors the last list built here.
        /// </summary>
        void RemplirListe(List<Enregistrement> e)
        {
            _ValueList.Clear();

            // For Excel models, records with equal values are merged into one entry whose count is
            // the sum of theirs: ("A",3) and ("A",2) give a single pair ("A",5).
            if (_Modele != null && _Modele.GetTypeModele() == EnumTypeModele.Excel)
            {
                // #4997 Regroupement des valeurs "doublons" par nom de feuille

                var groupesDeValeurs = e.GroupBy(valeur => valeur[0] as string)
                                        .ToList();

                foreach (var groupe in groupesDeValeurs)
                {
                    var enregistrementsDansLeGroupe = groupe.ToList();

                    _ValueList.Add(new KeyValuePair<string, int>(groupe.Key, enregistrementsDansLeGroupe.Sum(enr => Convert.ToInt32(enr[1]))));
                }
                // The label counts groups, not records; a count of 0 or 1 uses the singular
                // resource.
                Libelle = string.Format(groupesDeValeurs.Count <= 1 ? MyTranslation.FW.Traduction.rs_XValeur : MyTranslation.FW.Traduction.rs_XValeurs, groupesDeValeurs.Count);
            }
            else
            {
                // Other models keep one entry per record, so equal values stay as separate rows;
                // the value is converted with an empty-string fallback.
                foreach (var enr in e)
                {
                    var valeur = enr[0].ToSecureString(string.Empty);
                    _ValueList.Add(new KeyValuePair<string, int>(valeur, Convert.ToInt32(enr[1])));
                }
                Libelle = string.Format(e.Count <= 1 ? MyTranslation.FW.Traduction.rs_XValeur : MyTranslation.FW.Traduction.rs_XValeurs, e.Count);
            }

            SauvegarderDansLeMemoryCache();
        }
        /// <summary>
        /// lireMemoryCache is true on the first open and false from VoirValeurCommand. On a cache
        /// hit no worker runs, IsLoading stays false and Agregation is left unchanged.
        /// </summary>
        void LancerRecherche(bool lireMemoryCache)
        {
            // Tentative de lecture dans le cache mémoire
            if (lireMemoryCache && ChargerDepuisLeMemoryCache())
            {
                return;
            }

            // Fields of a sub-report keep their aggregation during the query; only other fields
            // have it cleared.
            if (!Champ.IsChampDeSousReport)
            {
                Champ.Agregation = 0;
            }

            // IsLoading is raised before the worker starts and is only lowered by the completion
            // handler.
            IsLoading = true;

            _Worker.RunWorkerAsync();
        }
        void SauvegarderDansLeMemoryCache()
        {
            // Remove-then-add replaces any entry already held for this field; ToList stores a
            // separate list, so later clears of _ValueList do not empty the cached entry.
            var cle = new CleMemoryCacheValeurChamp(Champ.Identifiant);
            if (MemoryCacheValeurChampHelper.Singleton.TryGetValue(cle, out _))
            {
                MemoryCacheValeurChampHelper.Singleton.Supprimer(cle);
            }
            MemoryCacheValeurChampHelper.Singleton.Ajouter(cle, _ValueList.ToList());
        }
        /// <summary>
        /// Charge les valeurs de champs demandées dans cette vue, depuis le <see cref="MemoryCacheValeurChampHelper"/>.<br/>
        /// </summary>
        /// <returns><see langword="true"/> si les valeurs de ce <see cref="Champ"/> sont dans le <see cref="MemoryCacheValeurChampHelper"/> ; sinon <see langword="false"/>.</returns>
        bool ChargerDepuisLeMemoryCache()
        {
            var cle = new CleMemoryCacheValeurChamp(Champ.Identifiant);
            if (MemoryCacheValeurChampHelper.Singleton.TryGetValue(cle, out var valeurs))
            {
                // The cached pairs are copied into the observable list and the label is recomputed
                // from their count, exactly as after a queried load.
                _ValueList.Clear();
                _ValueList.AddRange(valeurs);
                Libelle = string.Format(_ValueList.Count <= 1 ? MyTranslation.FW.Traduction.rs_XValeur : MyTranslation.FW.Traduction.rs_XValeurs, _ValueList.Count);
                return true;
            }
            return false;
        }
        /// <summary>
        /// Runs as the worker's DoWork step. Each early return stores an unsuccessful
        /// RetourAvecErreur in doWorkEventArgs.Result, so the completion handler shows that error
        /// instead of filling the list.
        /// </summary>
        protected virtual void InternalLaunch(object sender, DoWorkEventArgs doWorkEventArgs)
        {
            var projet = _Modele.GetProjet();

            bool isBuilderAndCo = EnumProduitHelper.GetIsBuilderAndCo(EditeurRUI.Produit);

            GestionUtilisateurs gestionUtilisateurs = null;
            Utilisateur utilisateur = null;
            // The user list and logged user are only set when GetIsBuilderAndCo is true and both a
            // source and a project exist; otherwise both stay null.
            if (_Source != null && isBuilderAndCo && projet != null)
            {
                gestionUtilisateurs = _Source.PersistanceProjet.Projet.GestionUtilisateurs;
                utilisateur = _Source.UtilisateurLogged;
            }

            FiltreGroupe filtre = new FiltreGroupe(string.Empty, null);
            // A clone is used so the filters taken from it do not change the model the user is editing.
            var modele = _Modele.Cloner();
            modele.RemplirFiltreWherePourSelect(filtre, gestionUtilisateurs, utilisateur, isAvecFiltreETL: false, isAvecFiltreUtilisateur: isBuilderAndCo);
            // The filter is cloned again so the attribute, variable, database-name and
            // correspondence steps below write into filtreClone, and filtre keeps what the model
            // filled in.
            var filtreClone = filtre.Cloner();

            var recuperateurValeurs = new RecuperateurValeurs();
            ConfigurationServeur configuration = null;
            // Formula generation and value resolution run only when a source with persistence
            // exists; without one, configuration stays null and the query runs with the filter as
            // the model built it.
            if (_Source?.PersistanceProjet != null)
            {
                var isTraductionSQLPossible = _Modele.IsTraductionSQLPossible(_TypeExecution);
                var retourGenererFormule = ExecutionHelper.GenererFormuleFiltreGroupe(filtreClone, new ContainerGenerateurIdentifiantChamp(_Modele), _Modele, projet, true, isTraductionSQLPossible, _TypeExecution);
                if (!retourGenererFormule.IsOperationReussie)
                {
                    doWorkEventArgs.Result = new RetourAvecErreur<List<Enregistrement>>(retourGenererFormule);
                    return;
                }

                ExecutionHelper.GenererFormulesChampsCalculed(_Champ, false, true, _Modele, false, projet, isTraductionSQLPossible, _TypeExecution);

                configuration = _Source.Configuration;

                // formules holds what RemplirChampUtilise adds for the field's owner, followed by
                // the field itself; every resolution step below works over that list.
                var formules = new List<Champ>();
                _Champ.RemplirChampUtilise(formules, _Champ.Owner);
                formules.Add(_Champ);

                recuperateurValeurs.RemplirRecuperateurValeursAttributs(utilisateur, formules, filtreClone, null);
                recuperateurValeurs.AffecterValeursAttributs(filtreClone, null, formules);

                recuperateurValeurs.RemplirRecuperateurValeursVariables(formules, _BaseDeDonnee, filtreClone, null);
                recuperateurValeurs.AffecterValeursVariables(filtreClone, null, formules);

                RecuperateurValeursNomBaseDeDonneeUtilisationHelper.RecupererValeursNomBaseDeDonnee(_BaseDeDonnee?.Nom, filtreClone, null, formules);

                var retourTableCorrespondance = PersistanceProjetHelper.ChargerTableDeCorrespondance(formules, filtreClone, null, _Source.PersistanceProjet.GetPersistance());
                if (!retourTableCorrespondance.IsOperationReussie)
                {
                    doWorkEventArgs.Result = new RetourAvecErreur<List<Enregistrement>>(retourTableCorrespondance);
                    return;
                }
                recuperateurValeurs.RemplirTableDeCorrespondances(formules, filtreClone, null);
            }

            RetourAvecErreur<IEnumerable<RetourAvecListErreur<Enregistrement>>> retour;

            // The query runs on _Modele itself, not on the clone, and follows the model's
            // IsDistinct setting.
            retour = GenerateurRafraichirValeurChampKernel.RafraichirValeurChamp(_Modele, _BaseDeDonnee, _Champ, filtreClone, _Modele.IsDistinct, true, false, _GestionnaireFichierSource, configuration, _TypeExecution);

            if (!retour.IsOperationReussie)
            {
                doWorkEventArgs.Result = new RetourAvecErreur<List<Enregistrement>>(retour);
                return;
            }

            List<RetourAvecListErreur<Enregistrement>> enregistrements;
            // Example: with _NbValeurs at 100 and 250 results, only the first 100 are kept and
            // checked below.
            if (_NbValeurs > 0)
            {
                enregistrements = retour.Retour.Take(_NbValeurs).ToList();
            }
            else
            {
                enregistrements = retour.Retour.ToList();
            }

            // The first failed result decides the whole load and its error is reported; otherwise
            // each result's Retour is unwrapped into the returned list.
            if (enregistrements.Any(enr => enr.IsOperationReussie == false))
            {
                doWorkEventArgs.Result = new RetourAvecErreur<List<Enregistrement>>(enregistrements.First(enr => enr.IsOperationReussie == false));
            }
            else
            {
                var result = enregistrements.Select(enr => enr.Retour).ToList();
                doWorkEventArgs.Result = RetourAvecErreurHelper.Create(result);
            }
        }
        bool _IsLoading;
        public bool IsLoading
        {
            get { return _IsLoading; }
            set
            {
                _IsLoading = value;
                OnPropertyChanged(() => IsLoading);
            }
        }
        /// <summary>
        /// Assigning the current text again does nothing. Null or empty text, or a view that cannot
        /// filter, removes the filter; otherwise Filter is installed. The view is refreshed in both
        /// cases.
        /// </summary>
        public string ValeurRecherche
        {
            get { return _ValeurRecherche; }
            set
            {
                if (value != _ValeurRecherche)
                {
                    _ValeurRecherche = value;
                    OnPropertyChanged(() => ValeurRecherche);
                    if (ValeurList.CanFilter == false || string.IsNullOrEmpty(_ValeurRecherche))
                    {

                        ValeurList.Filter = null;
                    }
                    else
                    {
                        ValeurList.Filter = Filter;
                    }
                    ValeurList.Refresh();
                }
            }
        }
        /// <summary>
        /// Keeps items whose value contains the search text, ignoring case: searching "par" keeps
        /// "Paris" and "Comparer".
        /// </summary>
        bool Filter(object obj)
        {
            var item = (KeyValuePair<string, int>)obj;
            return item.Key.Contains(ValeurRecherche, StringComparison.OrdinalIgnoreCase);
        }

        string _Libelle;
        /// <summary>
        /// Only set by RemplirListe and ChargerDepuisLeMemoryCache, from the number of entries they
        /// produced.
        /// </summary>
        public string Libelle
        {
            get { return _Libelle; }
            private set
            {
                _Libelle = value;
                OnPropertyChanged(() => Libelle);
            }
        }

        /// <summary>
        /// True when the field holds non-empty SQL text for this view, read live from Champ on
        /// every access.
        /// </summary>
        public bool IsRequeteVisible
        {
            get { return !string.IsNullOrEmpty(Champ.RequeteSQLVoirValeurChamp); }
        }

        public ListCollectionView ValeurList
        {
            get
            {
                return _ValueListView;
            }
        }
        readonly ListCollectionView _ValueListView;

        ICommand _AfficherRequeteSQL;
        public ICommand AfficherRequeteSQL
        {
            get
            {
                // The command is created on first read and the same instance is returned
                // afterwards.
                return _AfficherRequeteSQL ?? (_AfficherRequeteSQL = new DelegateCommand(InternalAfficherRequeteSQL));
            }
        }
        void InternalAfficherRequeteSQL()
        {
            // Opens the field's SQL text in a viewer window, with the external-query and
            // request-check options both turned off.
            var requeteSql = new FormVoirRequeteSQL(Champ.RequeteSQLVoirValeurChamp, requeteSQLExterne: false, verifySQLRequest: false);
            WindowManager.ShowWindow(requeteSql, requeteSql);
        }
        ICommand _VoirValeurCommand;
        public ICommand VoirValeurCommand
        {
            get
            {
                return _VoirValeurCommand ?? (_VoirValeurCommand = new DelegateCommand(InternalVoirValeur));
            }
        }
        /// <summary>
        /// Forces a new query that skips the cache; when it succeeds, its result replaces the cache
        /// entry for this field.
        /// </summary>
        void InternalVoirValeur()
        {
            LancerRecherche(false);
        }
    }
}
