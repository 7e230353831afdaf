/*
 * Lets the user pick diffusions from a project, send them to a remote expedition service as one
 * expedition, and follow its progress through the service's callbacks. The constructor builds the
 * diffusion tree and wires a multi-selector so that checked items land in SelectedDiffusions.
 * LancerAsync either resumes a paused expedition or creates the service client on first use,
 * registers the executable selected diffusions with their FTP servers and drives, subscribes, and
 * launches. The CallBack_ methods keep only notifications whose project name matches, and most
 * also need a matching expedition id. They update item states and the global counter, and at the
 * end reset the state and release the client. _etatTraitement drives IsLanced, IsPlayed and
 * command availability, _idExpedition ties callbacks to the current run, and _idPrecedentes counts
 * the other expeditions queued ahead on the server.
 */
using GalroVik.RUI.Helper;
using GalroVik.RUI.VueModele;
using GalroVik.RUI.VueModele.Interface;
using GalroVik.FW.Helper;
using GalroVik.FW.Classe;
using GalroVik.FW.MyEnum;
using GalroVik;
using MyCore.FW.Helper;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Classe;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.Interface;
using MyKernel.BI.BI.Classe.FiltreTri;
using MyKernel.BI.Helper;
using MyKernel.BI.Projet.Interface;
using MyMessenger.BI.BI.Classe;
using MyMessenger.BI.BI.Helper;
using MyMessenger.BI.Service;
using MyMessenger.RUI.VueModele.Interface;
using MyMessenger.BI.Service.Interface;
using MyException.FW.Classe;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.ServiceModel;
using System.Windows.Input;
using MyKernel.RUI.Commun;
using System.Windows;
using System.Collections.ObjectModel;
using MyKernel.BI.Securite.Enum;
using MyIdentity.BI.MyEnum;
using GalroVik.FW;
using MyKernel.BI.Moteur.MyEnum;
using MyTranslation.FW;

namespace MyMessenger.RUI.VueModele
{
    /// <summary>
    /// With UseSynchronizationContext set to false, WCF does not post service callbacks to the UI
    /// thread, so the CallBack_ handlers below run on the thread that delivers them.
    /// </summary>
    [CallbackBehaviorAttribute(UseSynchronizationContext = false)]
    public sealed class ExecutionExpeditionDC : VueModeleBaseDC, IServiceExpeditionCallBack
    {
        /// <summary>
        /// Property names are cached once in static fields and passed to OnPropertyChanged; the
        /// same pattern is used for every notifying property below.
        /// </summary>
        private static readonly string isLancedName = ReflexionHelper<ExecutionExpeditionDC>.GetNomMembreAvecAjout(x => x.IsLanced);

        private readonly ProjetMessengerDC _projet;
        private readonly SourceProjetClient _source;
        private ServiceExpeditionClient? _service;
        /// <summary>
        /// -1 means no current expedition. It is set from the InitialiserExpedition result and put
        /// back to -1 when CallBack_ExpeditionTermined receives this id.
        /// </summary>
        private int _idExpedition = -1;
        /// <summary>
        /// Ids of other expeditions that the server reported ahead of this one, with this
        /// expedition's own id removed. It stays null until LancerAsync has fetched it.
        /// </summary>
        private List<int>? _idPrecedentes;
        private EnumEtatTraitement _etatTraitement = EnumEtatTraitement.PasLanced;
        /// <summary>
        /// Full diffusion tree shown when no search text is set; _diffusionsFiltred is the flat
        /// search result, and _selectedDiffusions keeps checked items in the order they were
        /// selected.
        /// </summary>
        private readonly ObservableCollection<SelectedDiffusionBaseVM> _diffusions;
        private readonly ObservableCollectionAddRange<SelectedDiffusionBaseVM> _diffusionsFiltred;
        private readonly ObservableCollection<SelectedDiffusionVM> _selectedDiffusions;

        /// <summary>
        /// Order matters here: the selector handler and _selectedDiffusions must exist before
        /// preselection, because selecting items runs SelectedDiffusion_SelectionChanged, which
        /// adds to that collection. TempsEcoule must be assigned before a simulation starts,
        /// because LancerAsync resets and starts it.
        /// </summary>
        public ExecutionExpeditionDC(ProjetMessengerDC projet,
                                     DiffusionBase selectedDiffusion,
                                     SourceProjetClient source,
                                     bool isSimulation,
                                     bool isPreselectionne,
                                     EnumEditionProduit editionProduit)
        {
            _projet = projet;
            _source = source;
            _isSimulation = isSimulation;
            SelecteurMultiple<SelectedDiffusionBaseVM> selecteur = new(string.Empty);
            selecteur.SelectionChanged += SelectedDiffusion_SelectionChanged;
            _selectedDiffusions = new ObservableCollection<SelectedDiffusionVM>();

            // The project's diffusions are wrapped and populated, then the flattened list of all
            // of them is handed to the project before the view-model tree is built from the same
            // collection.
            MyObservableDiffusionCollection diffusions = new(projet.ObjetBinded.Diffusions, editionProduit, projet, null, false);
            diffusions.PeuplerCollection();
            _projet.SetObservableCollection(DiffusionHelper.Aplatir(diffusions).ToList());

            _diffusions = DiffusionBaseEnumerators.ConvertirEn(diffusions, null, _projet, selecteur);
            _diffusionsFiltred = new ObservableCollectionAddRange<SelectedDiffusionBaseVM>();
            if (isPreselectionne)
            {
                if (selectedDiffusion != null)
                {
                    SelectionnerDiffusion(selectedDiffusion);
                }
                else
                {
                    // IsAfficherArbreDiffusions still has its initial value true here, so Select
                    // All takes the tree branch and skips child diffusions.
                    SelectionnerTousCommand.Execute(null);
                }
            }

            TempsEcoule = new ChronometreRUI();
            IsPremierExpedition = false;

            if (IsSimulation)
            {
                // A simulation starts as soon as the view model exists, as a fresh run and not a
                // resume from waiting.
                LancerAsync(false);
            }
        }

        /// <summary>
        /// Looks through Diffusions for the selectable item whose bound diffusion is the same
        /// object, compared with ==. First throws if none matches, so the argument must be one of
        /// this project's diffusions.
        /// </summary>
        public void SelectionnerDiffusion(DiffusionBase selectedDiffusion)
        {
            DiffusionBaseEnumerators.ConvertirEn(Diffusions)
                      .Where(d => d is SelectedDiffusionVM)
                      .OfType<SelectedDiffusionVM>()
                      .Where(d => d.Diffusion.ObjetBinded == selectedDiffusion)
                      .First()
                      .IsSelected = true;
        }

        private void SelectedDiffusion_SelectionChanged(object? sender, SelectionEventArgs e)
        {
            // The cast throws if the selector raises an element of another type, so only
            // SelectedDiffusionVM items may be selectable.
            SelectedDiffusionVM selectedDiffusion = (SelectedDiffusionVM)e.Element;
            if (e.IsAjoutSelection)
            {
                // When an item is added, its diffusion is given to the project, its opacity
                // binding is refreshed, and only then is it appended and its rules initialised.
                // When an item is removed, only the list entry goes.
                _projet.SetObservableCollection(selectedDiffusion.Diffusion.ObjetBinded);
                VueModeleBase.OnPropertyChanged(selectedDiffusion, SelectedDiffusionVM.isChargedOpacityName);
                SelectedDiffusions.Add(selectedDiffusion);
                selectedDiffusion.InitializeRules();
            }
            else
            {
                SelectedDiffusions.Remove(selectedDiffusion);
            }
        }

        internal EnumEtatTraitement GetEtatTraitement() => _etatTraitement;

        /// <summary>
        /// True for every state other than PasLanced, so EnPause and EnAttente also count as
        /// launched.
        /// </summary>
        public bool IsLanced => _etatTraitement != EnumEtatTraitement.PasLanced;

        /// <summary>
        /// Every state change goes through this method, so that IsLanced and IsPlayed are notified
        /// and all commands re-evaluate CanExecute. For example, Stop depends on IsLanced through
        /// IsAfficherStopCommand.
        /// </summary>
        private void SetEtatTraitement(EnumEtatTraitement value)
        {
            _etatTraitement = value;
            OnPropertyChanged(isLancedName);
            OnPropertyChanged(isPlayedName);
            CommandHelper.MettreAJourCanExecute();
        }

        public ObservableCollection<SelectedDiffusionBaseVM> Diffusions => _diffusions;

        public ObservableCollectionAddRange<SelectedDiffusionBaseVM> DiffusionsFiltred => _diffusionsFiltred;

        public ObservableCollection<SelectedDiffusionVM> SelectedDiffusions => _selectedDiffusions;

        private int _progressionGlobale;
        private static readonly string progressionGlobaleName = ReflexionHelper<ExecutionExpeditionDC>.GetNomMembreAvecAjout(x => x.ProgressionGlobale);
        /// <summary>
        /// Count of diffusions reported finished, incremented by CallBack_DiffusionTermined. It
        /// also notifies LibelleDiffusionEnCours because that label embeds the count.
        /// </summary>
        public int ProgressionGlobale
        {
            get => _progressionGlobale;
            set
            {
                _progressionGlobale = value;
                OnPropertyChanged(progressionGlobaleName);
                OnPropertyChanged(libelleDiffusionEnCoursName);
            }
        }

        private ChronometreRUI _mySelectedChronometreRUI;
        private static readonly string tempsEcouleName = ReflexionHelper<ExecutionExpeditionDC>.GetNomMembreAvecAjout(x => x.TempsEcoule);
        public ChronometreRUI TempsEcoule
        {
            get => _mySelectedChronometreRUI;
            private set
            {
                _mySelectedChronometreRUI = value;
                OnPropertyChanged(tempsEcouleName);
            }
        }

        private static readonly string libelleDiffusionEnCoursName = ReflexionHelper<ExecutionExpeditionDC>.GetNomMembreAvecAjout(x => x.LibelleDiffusionEnCours);
        public string LibelleDiffusionEnCours
        {
            get
            {
                // Takes the last selected diffusion whose state is not past EnCours in the enum's
                // order. With 3 selected items and ProgressionGlobale at 1, the label reads the
                // translated word, then "1/3", then that item's name. Once every item is past
                // EnCours, the label is empty.
                SelectedDiffusionVM selectedDiffusion = SelectedDiffusions.LastOrDefault(x => x.EtatProgression <= EnumEtatProgression.EnCours);
                if (selectedDiffusion is null)
                {
                    return string.Empty;
                }
                return $"{Traduction.rs_Diffusion} {ProgressionGlobale}/{SelectedDiffusions.Count}, {selectedDiffusion.Nom}";
            }
        }

        private string? _informationAutreExpedition;
        private static readonly string informationAutreExpeditionName = ReflexionHelper<ExecutionExpeditionDC>.GetNomMembreAvecAjout(x => x.InformationAutreExpedition);
        /// <summary>
        /// Status text about the server side: the sending message at launch, or the number of other
        /// expeditions still ahead of this one.
        /// </summary>
        public string? InformationAutreExpedition
        {
            get => _informationAutreExpedition;
            private set
            {
                _informationAutreExpedition = value;
                OnPropertyChanged(informationAutreExpeditionName);
            }
        }

        private static readonly string isPlayedName = ReflexionHelper<ExecutionExpeditionDC>.GetNomMembreAvecAjout(x => x.IsPlayed);
        /// <summary>
        /// Only EnCours counts as playing, so a queued (EnAttente) expedition is launched but not
        /// playing.
        /// </summary>
        public bool IsPlayed => GetEtatTraitement() == EnumEtatTraitement.EnCours;

        private bool _isPremierExpedition;
        private static readonly string isPremierExpeditionName = ReflexionHelper<ExecutionExpeditionDC>.GetNomMembreAvecAjout(x => x.IsPremierExpedition);
        /// <summary>
        /// Set to false by the constructor and to true by TerminerExpedition at the start of each
        /// run.
        /// </summary>
        public bool IsPremierExpedition
        {
            get => _isPremierExpedition;
            set
            {
                _isPremierExpedition = value;
                OnPropertyChanged(isPremierExpeditionName);
            }
        }

        private bool _isSimulation;
        private static readonly string isSimulationName = ReflexionHelper<ExecutionExpeditionDC>.GetNomMembreAvecAjout(x => x.IsSimulation);
        public bool IsSimulation
        {
            get => _isSimulation;
            set
            {
                _isSimulation = value;
                OnPropertyChanged(isSimulationName);
            }
        }

        private string? _texteRecherche;
        private static readonly string texteRechercheName = ReflexionHelper<ExecutionExpeditionDC>.GetNomMembreAvecAjout(x => x.TexteRecherche);
        /// <summary>
        /// The field is stored before RaffraichirDiffusions because that method reads
        /// TexteRecherche. Text made only of spaces still fills the filtered list, because the
        /// refresh tests IsNullOrEmpty, while the tree stays shown because the display flag tests
        /// IsNullOrWhiteSpace.
        /// </summary>
        public string? TexteRecherche
        {
            get => _texteRecherche;
            set
            {
                _texteRecherche = value;
                RaffraichirDiffusions();
                IsAfficherArbreDiffusions = string.IsNullOrWhiteSpace(value);
                OnPropertyChanged(texteRechercheName);
            }
        }

        private bool _isAfficherArbreDiffusions = true;
        private static readonly string isAfficherArbreDiffusionsName = ReflexionHelper<ExecutionExpeditionDC>.GetNomMembreAvecAjout(x => x.IsAfficherArbreDiffusions);
        public bool IsAfficherArbreDiffusions
        {
            get => _isAfficherArbreDiffusions;
            set
            {
                _isAfficherArbreDiffusions = value;
                OnPropertyChanged(isAfficherArbreDiffusionsName);
            }
        }

        ICommand _playPauseCommand;
        /// <summary>
        /// When the state is EnCours, the command pauses. Otherwise it calls LancerAsync, which
        /// resumes only from EnPause. In any other state, including EnAttente, LancerAsync starts a
        /// new expedition, with the captured waiting flag.
        /// </summary>
        public ICommand PlayPauseCommand => _playPauseCommand ??= new DelegateCommand(() =>
        {
            bool reprendreEnAttente = GetEtatTraitement() == EnumEtatTraitement.EnAttente;
            if (GetEtatTraitement() == EnumEtatTraitement.EnCours)
            {
                PauseExpedition();
            }
            else
            {
                LancerAsync(reprendreEnAttente);
            }
        },
        () => SelectedDiffusions.Any(x => x.EtatProgression <= EnumEtatProgression.EnCours));

        ICommand _stopCommand;
        /// <summary>
        /// Pauses first so that nothing moves while the question is shown. Yes cancels the
        /// expedition. No resumes it through LancerAsync with the flag captured before the pause,
        /// so a queued expedition goes back to EnAttente and not EnCours.
        /// </summary>
        public ICommand ArreterCommand => _stopCommand ??= new DelegateCommand(async () =>
        {
            try
            {
                bool reprendreEnAttente = GetEtatTraitement() == EnumEtatTraitement.EnAttente;
                PauseExpedition();
                if (Prompt.ShowQuestion(Traduction.rs_VoulezVousAnnulerTraitement) == EnumDialogResult.Yes)
                {
                    await CancelExpeditionAsync();
                    return;
                }
                LancerAsync(reprendreEnAttente);
            }
            catch (Exception ex)
            {
                // Any failure while pausing, asking, cancelling or resuming is logged and shown to
                // the user, and not passed on.
                Journal.EcrireException(ex);
                Prompt.ShowException(ex);
            }
        }, IsAfficherStopCommand);

        /// <summary>
        /// Runs at the start of each new run in LancerAsync, not at its end: it resets the
        /// stopwatch, the global counter and each selected item's progress.
        /// </summary>
        private void TerminerExpedition()
        {
            TempsEcoule.Reset();
            IsPremierExpedition = true;
            ProgressionGlobale = 0;
            foreach (SelectedDiffusionVM item in SelectedDiffusions)
            {
                item.ResetProgression();
            }
        }

        ICommand _deselectionnerTousCommand;
        public ICommand DeSelectionnerTousCommand => _deselectionnerTousCommand ??= new DelegateCommand(() =>
        {
            // Unchecks only items that are not past EnCours, so finished or failed diffusions stay
            // selected with their results.
            DiffusionBaseEnumerators.ConvertirEn(Diffusions)
                      .Where(x => x is SelectedDiffusionVM)
                      .OfType<SelectedDiffusionVM>()
                      .Where(x => x.EtatProgression <= EnumEtatProgression.EnCours)
                      .ForEach(x => x.IsSelected = false);
        });

        ICommand _selectionnerTousCommand;
        public ICommand SelectionnerTousCommand => _selectionnerTousCommand ??= new DelegateCommand(() =>
        {
            // In tree mode, child diffusions (IsFille) are skipped. In the flat search list,
            // matching children are selected too. Both cases need an executable item that is not
            // past EnCours.
            if (IsAfficherArbreDiffusions)
            {
                DiffusionBaseEnumerators.ConvertirEn(Diffusions)
                          .Where(x => x is SelectedDiffusionVM)
                          .OfType<SelectedDiffusionVM>()
                          .Where(x => x.EtatProgression <= EnumEtatProgression.EnCours && x.IsExecutable && !x.IsFille)
                          .ForEach(x => x.IsSelected = true);
            }
            else
            {
                DiffusionBaseEnumerators.ConvertirEn(DiffusionsFiltred)
                          .Where(x => x is SelectedDiffusionVM)
                          .OfType<SelectedDiffusionVM>()
                          .Where(x => x.EtatProgression <= EnumEtatProgression.EnCours && x.IsExecutable)
                          .ForEach(x => x.IsSelected = true);
            }
        });

        /// <summary>
        /// async void, so callers cannot await it. It polls every 100 ms until no diffusion in the
        /// tree is EnCours, then disposes the client; _service is left assigned.
        /// </summary>
        internal async void WaitUntilNoneRunning()
        {
            while (DiffusionBaseEnumerators.ConvertirEn(Diffusions)
                                           .OfType<SelectedDiffusionVM>()
                                           .Any(x => x.EtatProgression == EnumEtatProgression.EnCours))
            {
                await Task.Delay(100);
            }
            _service?.Dispose();
        }

        /// <summary>
        /// Runs synchronously despite its name. The state on entry is remembered so that an
        /// exception can put it back.
        /// </summary>
        public void LancerAsync(bool isReprendreEnAttente)
        {
            EnumEtatTraitement memorisationEtatTraitement = GetEtatTraitement();
            try
            {
                WindowHelper.SetCursorWait();
                if (_service is null)
                {
                    // The client is created once and reused across runs. It gets this instance as
                    // its callback target and a token made from the source name, the user's
                    // displayed name and the product.
                    Jeton jeton = new(_source.Nom, GestionUtilisateursHelper.GetNomAffiched(_source.UtilisateurLogged), EditeurRUI.Produit);
                    _service = new ServiceExpeditionClient(this, _source.Configuration, jeton, true);
                }
                // Resuming from a pause reuses the current expedition id and returns before
                // anything is re-sent. The state becomes EnAttente or EnCours according to the
                // caller's flag.
                if (GetEtatTraitement() == EnumEtatTraitement.EnPause)
                {
                    SetEtatTraitement(isReprendreEnAttente ? EnumEtatTraitement.EnAttente : EnumEtatTraitement.EnCours);
                    _service.Reprendre(_idExpedition);
                    return;
                }

                TerminerExpedition();
                TempsEcoule.Start();
                InformationAutreExpedition = Traduction.rs_EnvoiDesInformationsAuServeur;
                // Only the first selected item shows the sending step until the server reports
                // per-diffusion progress.
                SelectedDiffusionVM firstDiffusion = SelectedDiffusions.FirstOrDefault();
                if (firstDiffusion is not null)
                {
                    firstDiffusion.EtatProgression = EnumEtatProgression.EnCours;
                    firstDiffusion.EtapeProgression = Traduction.rs_EnvoiDesInformationsAuServeur;
                }

                RetourAvecErreur<int> result = _service.InitialiserExpedition(EnumParallelisation.Task,
                                                                              _projet.ObjetBinded.Projet.ServeurSMTP,
                                                                              _projet.ObjetBinded.Projet.IdentifiantConnexion,
                                                                              _projet.ObjetBinded.CheminCenter,
                                                                              _source.UtilisateurLogged.Identifiant,
                                                                              string.Empty,
                                                                              Traduction.rs_ExpeditionSurOrdre,
                                                                              _source.PersistanceProjet.Projet.IsCSVBOM);

                // A failed initialisation is shown and the method returns without changing the
                // processing state.
                if (!result.IsOperationReussie)
                {
                    Prompt.ShowRetourAvecErreur(result);
                    return;
                }

                _idExpedition = result.Retour;
                // Only executable selected items are sent. Local diffusions are registered with
                // their parent names and the simulation flag.
                List<SelectedDiffusionVM> selectedDiffusions = SelectedDiffusions.Where(x => x.IsExecutable).ToList();
                foreach (DiffusionLocal diffusionLocal in selectedDiffusions.Select(x => x.Diffusion.ObjetBinded).OfType<DiffusionLocal>())
                {
                    List<string> parents = diffusionLocal.GetParents().ToList();
                    _service.AjouterDiffusion(diffusionLocal.Nom, diffusionLocal, parents, IsSimulation);
                }

                // The HashSet makes sure that each FTP server is registered once, even when
                // several selected diffusions use it; drives below follow the same rule.
                HashSet<ServeurFTP> serveurFTPs = [];
                foreach (DiffusionFTP diffusionFTP in selectedDiffusions.Select(x => x.Diffusion.ObjetBinded).OfType<DiffusionFTP>())
                {
                    ServeurFTP serveurFTP = IdentifiableHelper.GetByIdentifiant(_projet.ObjetBinded.ServeursFTP, diffusionFTP.IdentifiantFTP);
                    _ = serveurFTPs.Add(serveurFTP);
                }
                serveurFTPs.ForEach(AjouterServeurFTP);

                HashSet<Drive> drives = [];
                foreach (DiffusionDrive diffusionDrive in selectedDiffusions.Select(x => x.Diffusion.ObjetBinded).OfType<DiffusionDrive>())
                {
                    Drive drive = _projet.ObjetBinded.Projet.Drives.FirstOrDefault(x => x.Identifiant.OrdinalEquals(diffusionDrive.IdentifiantDrive));
                    _ = drives.Add(drive);
                }

                drives.ForEach(x => AjouterOneDrive(x));

                // Asks the server which expeditions it knows about and removes this one, so the
                // count left is the number queued ahead. For example, [12, 15] with own id 15
                // leaves [12], a count of 1.
                RetourAvecErreur<List<int>> resultIdPrecedentes = _service.ExpeditionIdPrecedentes();
                if (!resultIdPrecedentes.IsOperationReussie)
                {
                    Prompt.ShowRetourAvecErreur(resultIdPrecedentes);
                    return;
                }

                _idPrecedentes = resultIdPrecedentes.Retour;
                _ = _idPrecedentes.Remove(_idExpedition);
                // The listener is subscribed before Lancer, so that notifications for this launch
                // can reach this instance.
                _service.AbonnerEcouteur();
                _service.Lancer(_idExpedition);
                // When others are ahead, every sent item and the overall state become EnAttente.
                // Otherwise the state is left as it is, and CallBack_LancerExpedition later sets
                // EnCours.
                if (_idPrecedentes.Any())
                {
                    InformationAutreExpedition = string.Format(Traduction.rs_XDiffusionExecuterSurServeur, _idPrecedentes.Count);
                    foreach (SelectedDiffusionVM item in selectedDiffusions)
                    {
                        item.EtatProgression = EnumEtatProgression.EnAttente;
                    }

                    SetEtatTraitement(EnumEtatTraitement.EnAttente);
                }
            }
            catch (Exception ex)
            {
                // On any exception, the first selected item is marked as failed, the state on
                // entry is restored, and the client reference is dropped, so that the next launch
                // builds a new client.
                SelectedDiffusionVM firstDiffusion = SelectedDiffusions.FirstOrDefault();
                if (firstDiffusion is not null)
                {
                    firstDiffusion.EtatProgression = EnumEtatProgression.Erreur;
                    firstDiffusion.EtapeProgression = null;
                }

                SetEtatTraitement(memorisationEtatTraitement);
                Journal.EcrireException(ex);
                Prompt.ShowException(ex);
                _service = null;
            }
            finally
            {
                // The wait cursor is cleared on every path, including the early returns.
                WindowHelper.SetCursorNull();
            }
        }

        /// <summary>
        /// The state is set to PasLanced before the service call, so Stop disables and IsLanced
        /// turns false at once. The result of the cancel call is discarded.
        /// </summary>
        internal async Task CancelExpeditionAsync()
        {
            SetEtatTraitement(EnumEtatTraitement.PasLanced);
            _ = await _service.Annuler(_idExpedition);
        }

        /// <summary>
        /// The state is set to EnPause before the service call. If the call throws, the state stays
        /// EnPause and the error is logged and shown.
        /// </summary>
        internal void PauseExpedition()
        {
            try
            {
                SetEtatTraitement(EnumEtatTraitement.EnPause);
                _service.Pause(_idExpedition);
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                Prompt.ShowException(ex);
            }
        }

        /// <summary>
        /// Clears the flat list, then fills it with selectable items that match the search text.
        /// When the text is null or empty, the list stays empty.
        /// </summary>
        private void RaffraichirDiffusions()
        {
            _diffusionsFiltred.Clear();
            if (!string.IsNullOrEmpty(TexteRecherche))
            {
                _diffusionsFiltred.AddRange(DiffusionBaseEnumerators.ConvertirEn(_diffusions).Where(d => d is SelectedDiffusionVM).OfType<SelectedDiffusionVM>().Where(TryFilterFilter));
            }
        }

        /// <summary>
        /// Raised with a state and a message when this project's expedition is launched and when it
        /// ends; handlers run on the callback thread.
        /// </summary>
        public event EventHandler<Tuple<EnumEtatProgression, string>>? Progression;

        private void LeveProgression(Tuple<EnumEtatProgression, string> tuple) => Progression?.Invoke(this, tuple);

        /// <summary>
        /// Ignores notifications for another project or for another expedition. The diffusion is
        /// then found by an ordinal match on its identifier, and unknown identifiers are dropped.
        /// </summary>
        public void CallBack_EtatExpedition(int idExpedition,
                                            string idDiffusion,
                                            EnumEtatProgression etat,
                                            int nbDiffusionTotal,
                                            int nbDiffusionFini,
                                            int nbDiffusionEnCours,
                                            string? destinataires,
                                            string? erreur,
                                            int? progression,
                                            string idProgrammation,
                                            Jeton jeton)
        {
            if (!_projet.ObjetBinded.Projet.Nom.Equals(jeton.NomProjet, StringComparison.OrdinalIgnoreCase) || _idExpedition != idExpedition)
            {
                return;
            }
            SelectedDiffusionVM? selectedDiffusion = SelectedDiffusions.FirstOrDefault(x => x.Diffusion.ObjetBinded.Identifiant.OrdinalEquals(idDiffusion));
            if (selectedDiffusion is null)
            {
                return;
            }
            selectedDiffusion.EtatProgression = etat;
            // For error states, recipients and error text are appended to DetailErreur, each
            // followed by a blank line, so repeated reports pile up. Erreur is set to the generic
            // send-error message only when error text is present.
            if (etat.IsIn(EnumEtatProgression.TermineAvecErreur, EnumEtatProgression.Erreur))
            {
                if (!string.IsNullOrEmpty(destinataires))
                {
                    selectedDiffusion.DetailErreur += destinataires + Environment.NewLine + Environment.NewLine;
                }

                if (!string.IsNullOrEmpty(erreur))
                {
                    selectedDiffusion.Erreur = $"{Traduction.rs_ErreurEnvoiEmail}{Environment.NewLine}";
                    selectedDiffusion.DetailErreur += erreur + Environment.NewLine + Environment.NewLine;
                }
            }
            else if (etat == EnumEtatProgression.Probleme)
            {
                if (!string.IsNullOrEmpty(destinataires))
                {
                    selectedDiffusion.Erreur = destinataires + Environment.NewLine;

                    if (!string.IsNullOrEmpty(erreur))
                    {
                        selectedDiffusion.Erreur += erreur;
                    }
                }
                else if (!string.IsNullOrEmpty(erreur))
                {
                    selectedDiffusion.Erreur = erreur;
                }

                CallBack_DiffusionTermined(idExpedition, idDiffusion, etat, idProgrammation, jeton);
            }
            else
            {
                // For other states, the erreur argument carries the current step text, and the
                // percentage is updated only when one is sent.
                selectedDiffusion.EtapeProgression = erreur;
                if (progression.HasValue)
                {
                    selectedDiffusion.Progression = progression.Value;
                }
            }
        }
        /// <summary>
        /// Filters on the project only. The progress event is raised with the first selected item's
        /// name for any expedition of this project, and First throws when nothing is selected.
        /// </summary>
        public void CallBack_LancerExpedition(int idExpedition, string idProgrammation, Jeton jeton, DateTime lancement, string nomExpedition)
        {
            if (!_projet.ObjetBinded.Projet.Nom.Equals(jeton.NomProjet, StringComparison.OrdinalIgnoreCase))
            {
                return;
            }

            LeveProgression(Tuple.Create(EnumEtatProgression.EnCours, string.Format(Traduction.rs_Diffusion0EnCours, SelectedDiffusions.First().Nom)));
            // When another expedition starts, the queued count is redisplayed, but the list itself
            // is not changed here. The state becomes EnCours only for this expedition's own
            // launch.
            if (_idExpedition != idExpedition)
            {
                InformationAutreExpedition = string.Format(Traduction.rs_XDiffusionExecuterSurServeur, _idPrecedentes.Count);
                return;
            }
            SetEtatTraitement(EnumEtatTraitement.EnCours);
        }

        public void CallBack_ExpeditionTermined(int idExpedition, string idProgrammation, Jeton jeton)
        {
            try
            {
                if (!_projet.ObjetBinded.Projet.Nom.Equals(jeton.NomProjet, StringComparison.OrdinalIgnoreCase))
                {
                    return;
                }

                // For this expedition, the stopwatch stops, the state returns to PasLanced, the
                // status is cleared, the end event is raised and the listener unsubscribes.
                if (_idExpedition == idExpedition)
                {
                    TempsEcoule.Stop();
                    SetEtatTraitement(EnumEtatTraitement.PasLanced);
                    InformationAutreExpedition = string.Empty;
                    LeveProgression(Tuple.Create(EnumEtatProgression.Termine, string.Format(Traduction.rs_Diffusion0Termined,
                                                                                            SelectedDiffusions.First().Nom)));
                    _service?.Desabonner();
                    return;
                }
                // For another expedition, its id leaves the queue and the status shows the
                // remaining count, or is cleared once none remain.
                _ = _idPrecedentes.Remove(idExpedition);
                if (_idPrecedentes.Count > 0)
                {
                    InformationAutreExpedition = string.Format(Traduction.rs_XDiffusionExecuterSurServeur, _idPrecedentes.Count);
                    return;
                }
                InformationAutreExpedition = string.Empty;
            }
            finally
            {
                // This block runs after every return above, including the project-name one, so any
                // notification carrying the current id disposes the client and resets the id to
                // -1.
                if (_idExpedition == idExpedition)
                {
                    _service?.Dispose();
                    _service = null;
                    _idExpedition = -1;
                }
            }
        }

        /// <summary>
        /// Starts the matching item's progress display; unknown identifiers are ignored through the
        /// null-conditional call.
        /// </summary>
        public void CallBack_LancerDiffusion(int idExpedition, string idDiffusion, DateTime lancement, string idProgrammation, Jeton jeton, string nomDiffusion)
        {
            if (!_projet.ObjetBinded.Projet.Nom.Equals(jeton.NomProjet, StringComparison.OrdinalIgnoreCase) || _idExpedition != idExpedition)
            {
                return;
            }
            SelectedDiffusions.FirstOrDefault(x => x.Diffusion.ObjetBinded.Identifiant.OrdinalEquals(idDiffusion))?.StartProgression();
        }

        public void CallBack_DiffusionTermined(int idExpedition,
                                               string idDiffusion,
                                               EnumEtatProgression etat,
                                               string idProgrammation,
                                               Jeton jeton)
        {
            if (!_projet.ObjetBinded.Projet.Nom.Equals(jeton.NomProjet, StringComparison.OrdinalIgnoreCase) || _idExpedition != idExpedition)
            {
                return;
            }

            // The global counter goes up even when the identifier matches no selected item. A
            // matching item gets its final state and the local current time as its last diffusion
            // date.
            ProgressionGlobale++;
            SelectedDiffusionVM diffusion = SelectedDiffusions.FirstOrDefault(x => x.Diffusion.ObjetBinded.Identifiant.OrdinalEquals(idDiffusion));
            if (diffusion is not null)
            {
                diffusion.CompleteProgression(etat);
                diffusion.DateDerniereDiffusion = DateTime.Now;
            }
        }

        /// <summary>
        /// CanExecute for ArreterCommand: Stop is available whenever the expedition is launched,
        /// paused or queued.
        /// </summary>
        private bool IsAfficherStopCommand() => IsLanced;

        /// <summary>
        /// Both helpers rely on LancerAsync having assigned _service before they are called.
        /// </summary>
        private void AjouterServeurFTP(ServeurFTP p) => _service.AjouterServeurFTP(p);

        private void AjouterOneDrive(Drive p) => _service.AjouterOneDrive(p);

        /// <summary>
        /// Search predicate for the flat list; it passes the current search text to the item's own
        /// matching.
        /// </summary>
        private bool TryFilterFilter(SelectedDiffusionVM vm) => vm.IsMatchRecherche(TexteRecherche, false);
    }
}
