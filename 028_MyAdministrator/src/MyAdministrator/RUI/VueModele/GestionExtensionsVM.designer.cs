using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Windows.Input;
using GalroVik.RUI.Helper;
using GalroVik.RUI.VueModele;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Data;
using System.Windows.Threading;
using App.Views;
using DevExpress.Xpf.Grid;
using MyAdministrator.BI.Classe;
using MyAdministrator.BI.Helpers;
using MyAdministrator.BI.Persistance;
using MyAdministrator.RUI.VueModele.MyEnum;
using MyCore.FW.Helper;
using MyException.FW;
using MyException.FW.Classe;
using MyException.FW.Interface;
using GalroVik.FW.Classe;
using GalroVik.FW.Helper;
using GalroVik.FW.MyEnum;
using GalroVik.RUI.Vue;
using MyIdentity.BI.Classe;
using MyIdentity.BI.DTO;
using MyIdentity.BI.MyEditeur;
using MyIdentity.BI.MyEnum;
using MyIdentity.BI.Service;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.Persistance.Classe;
using MyKernel.BI.Service.Authentification;
using MyKernel.RUI.Commun;
using MyKernel.RUI.VueModele;
using MyTranslation.FW;

namespace MyAdministrator.RUI.VueModele
{
    public sealed class GestionExtensionsVM : VueModeleBase
    {
        private readonly SourceProjetClient _sourceProjet;
        private readonly ProjetAdministratorDC _manager;


        private readonly SelecteurMultiple<ExtensionVM> _extensionSelector = new SelecteurMultiple<ExtensionVM>(String.Empty);


        private string _texteRechercheExtension;
        private readonly System.Windows.Data.ListCollectionView _extensionsView;

        private readonly string _projectName;

        private readonly ConfigurationServeur _serverConfig;

        private readonly ServiceAuthentificationClient _serviceAuthentification;

        private readonly EnumEditionProduit _enumEditionProduit;

        private readonly MyObservableCollectionSimple<ExtensionVM> _extension;

        private ICommand _ajouterExtensionCommand;
        private ICommand _appliquerActionCommand;
        private ICommand _trierNomCommand;
        private ICommand _trierDescriptionCommand;
        private ICommand _trierVersionCommand;
        private ICommand _trierCleProduitCommand;
        private ICommand _trierCleLicenceCommand;
        private ICommand _trierDateFinLocationCommand;
        private ICommand _trierStatutCommand;
        private ICommand _importerExtensionCommand;
        private ICommand _creerExtensionCommand;

        internal GestionExtensionsVM(SourceProjetClient sourceProjet, ProjetAdministratorDC manager)
        {
            this._sourceProjet = sourceProjet;
            this._manager = manager;
            this._extensionSelector.SelectionChanged += OnSelectionChanged;

            this._serverConfig = sourceProjet.Configuration;
            this._projectName = sourceProjet.Nom;
            this._serviceAuthentification = sourceProjet.PersistanceProjet.GetAuthentification();

            _enumEditionProduit = sourceProjet.PersistanceProjet.InfoCompte.Edition;
            this._extension = new MyObservableCollectionSimple<ExtensionVM>();

            this.ChargerExtension();

            _extensionsView = (System.Windows.Data.ListCollectionView)System.Windows.Data.CollectionViewSource.GetDefaultView(Extensions);
            _extensionsView.Filter += this.FilterExtensions;
            _extensionsView.CustomSort = new ExtensionComparer(SortColumn.Nom, true);
            this._extenComptLicence = new MyObservableNommableValeurCollection<EnumActionExtensions>(ActionExtensionsSource.ToArray(), ActionExtensionsSource.ToString, null);
            this.SelectedAction = this.Actions.First();
        }

        private void ChargerExtension()
        {
            try
            {
                WindowHelper.SetCursorWait();
                RetourAvecErreur<List<ExtensionDTO>> retourExtensions = this._serviceAuthentification.GetExtensions(this._projectName);
                if (!retourExtensions.IsOperationReussie)
                {
                    Prompt.ShowRetourAvecErreur(retourExtensions);
                    return;
                }

                if (retourExtensions.Retour != null)
                {
                    Extensions.AddRange(retourExtensions.Retour.Select(this.ConvertToVm));
                    this.AfficherAlertesLicences(false);
                }
            }
            finally
            {
                WindowHelper.SetCursorNull();
            }
        }

        private ExtensionVM ConvertToVm(ExtensionDTO extensionDto)
        {
            return new ExtensionVM(ExtensionHelper.FabriquerFromDTO(extensionDto), this._extensionSelector);
        }

        /// <summary>
        /// Vérifie les dates de fin d'extensions locatives
        /// </summary>
        /// <param name="checkExpiredExtensions">Indique s'il fait vérifier les extensions expirées</param>
        internal void AfficherAlertesLicences(bool checkExpiredExtensions)
        {
            List<ExtensionVM> extensionsNearExpiry = Extensions
                .Where(e => e.IsBientotExpiree)
                .ToList();
            if (extensionsNearExpiry.Count > 0)
            {
                string extensionDetail = String.Join(Environment.NewLine, extensionsNearExpiry.Select(e => e.Nom));
                Prompt.ShowMessage(Traduction.rs_ExtensionLocativeBientotExpiree + ":" + Environment.NewLine + extensionDetail, EnumCustomDialogIcons.Warning);
            }
            if (checkExpiredExtensions)
            {
                List<ExtensionVM> extensionExpired = Extensions.Where(e => e.IsExpiree).ToList();
                if (extensionExpired.Count > 0)
                {
                    string extensionDetail = extensionExpired.Select(e => e.GetInformations()).Concatener(Environment.NewLine);
                    Prompt.ShowMessage(Traduction.rs_ExtensionLocativeExpiree, EnumCustomDialogIcons.Warning, messageDetail: extensionDetail);
                }
            }
        }

        public MyObservableCollectionSimple<ExtensionVM> Extensions => this._extension;




        public string TexteRechercheExtension
        {
            get => this._texteRechercheExtension;
            set
            {
                this._texteRechercheExtension = value;
                this.OnPropertyChanged(nameof(TexteRechercheExtension));
                this._extensionsView?.Refresh();
            }
        }

        public bool? IsAllExtensionsSelected
        {
            get
            {
                List<ExtensionVM> extensionVisibles = this._extensionsView?.OfType<ExtensionVM>().ToList();
                if (extensionVisibles == null || extensionVisibles.Count == 0)
                {
                    return false;
                }
                if (extensionVisibles.All(m => m.IsSelected))
                {
                    return true;
                }
                if (extensionVisibles.All(m => !m.IsSelected))
                {
                    return false;
                }
                return null;
            }
            set
            {
                if (value != null)
                {
                    List<ExtensionVM> extensionVisibles = this._extensionsView?.OfType<ExtensionVM>().ToList();
                    extensionVisibles?.ForEach(m => m.IsSelected = value.Value);
                    this.OnPropertyChanged(nameof(IsAllExtensionsSelected));
                }
            }
        }



        private readonly MyObservableNommableValeurCollection<EnumActionExtensions> _extenComptLicence;

        public MyObservableNommableValeurCollection<EnumActionExtensions> Actions => this._extenComptLicence;

        private NommableValeurVM<EnumActionExtensions> _selectedAction;

        public NommableValeurVM<EnumActionExtensions> SelectedAction
        {
            get => this._selectedAction;
            set
            {
                this._selectedAction = value;
                this.OnPropertyChanged(nameof(SelectedAction));
            }
        }

        public bool IsAutorisedCreerExtension => this._manager.IsAutorisedCreerExportOuExtension && !Extensions.Any() && !ExtensionOperations.IsLocked(this._manager.ObjetBinded);

        public string TexteTooltipBoutonCreer
        {
            get
            {
                if (Extensions.Any() || ExtensionOperations.IsLocked(this._manager.ObjetBinded))
                {
                    return Traduction.rs_ImpossibleDExporterProjetContenantElementsVerrouilles;
                }

                return Traduction.rs_ImpossibleCreerExtension;
            }
        }

        private bool FilterExtensions(object obj)
        {
            string texteRecherche = this.TexteRechercheExtension;
            if (String.IsNullOrEmpty(texteRecherche))
            {
                return true;
            }

            return ((ExtensionVM)obj).IsMatchRecherche(texteRecherche, false);
        }

        private void NotifierSorts()
        {
            this.OnPropertyChanged(nameof(IsSortNomAscend));
            this.OnPropertyChanged(nameof(IsSortNomDescend));
            this.OnPropertyChanged(nameof(IsSortDescriptionAscend));
            this.OnPropertyChanged(nameof(IsSortDescriptionDescend));
            this.OnPropertyChanged(nameof(IsSortVersionAscend));
            this.OnPropertyChanged(nameof(IsSortVersionDescend));
            this.OnPropertyChanged(nameof(IsSortCleProduitAscend));
            this.OnPropertyChanged(nameof(IsSortCleProduitDescend));
            this.OnPropertyChanged(nameof(IsSortCleLicenceAscend));
            this.OnPropertyChanged(nameof(IsSortCleLicenceDescend));
            this.OnPropertyChanged(nameof(IsSortDateFinLocationAscend));
            this.OnPropertyChanged(nameof(IsSortDateFinLocationDescend));
            this.OnPropertyChanged(nameof(IsSortStatutAscend));
            this.OnPropertyChanged(nameof(IsSortStatutDescend));
        }

        internal void NotifierActivation()
        {
            this.OnPropertyChanged(nameof(IsAutorisedCreerExtension));
        }

        private void OnSelectionChanged(object sender, SelectionEventArgs e)
        {
            this.OnPropertyChanged(nameof(IsAllExtensionsSelected));
        }

        private void RafraichirExtensions()
        {
            ((PersistanceMySystemClientAdministrator)this._sourceProjet.GetPersistance()).ViderCacheProjetAsync();
        }

        private void SupprimerExtensions()
        {
            if (Prompt.ShowQuestion(Traduction.rs_EtesVousSurVouloirSupprimerLesExtensionsSelectionnees) == EnumDialogResult.NO)
            {
                return;
            }
            string texteVersionanOld = this._manager.GetVersionsAntiposterieurModifies();
            if (!texteVersionanOld.IsStringNullOrEmpty() && Prompt.ShowMessage("Toutes les modifications de version antiposterieurs, si elles existent seront annulées." + Environment.NewLine + Environment.NewLine + Traduction.rs_ModificationsUtilisateursSerontPerdues, EnumCustomDialogIcons.Question, EnumBoutonsDialog.YESNO, Traduction.rs_Confirmation, texteVersionanOld, true) != EnumDialogResult.YES)
            {
                return;
            }

            this._manager.GestionConfiguration.IsChargementEnCours = true;
            this._manager.GestionConfiguration.LibelleChargementEnCours = Traduction.rs_SuppressionEnCours;

            RetourAvecErreur retour = AsyncHelper.CallAndWait(this.SupprimerExtensionsAsync);

            this._manager.GestionConfiguration.IsChargementEnCours = false;
            this._manager.GestionConfiguration.LibelleChargementEnCours = String.Empty;

            this.OnPropertyChanged(nameof(IsAllExtensionsSelected));
            if (!retour.IsOperationReussie)
            {
                Prompt.ShowRetourAvecErreur(retour);
            }
            else
            {

                Prompt.ShowInformation(Traduction.rs_LesLicencesOntBienEteSupprime);
            }
        }

        private Task<RetourAvecErreur> SupprimerExtensionsAsync()
        {
            List<ExtensionVM> selectedExtensions = this._extensionSelector.SelectedItems.ToList();

            List<ExtensionVM> listeExtensionLocative = selectedExtensions.Where(e => e.TypeLicence == EnumTypeLicence.Location).ToList();

            if (listeExtensionLocative.Count > 0)
            {
                // On informe que l'on va en même temps désactiver les extensions
                IRetourAvecErreur retourNotification = this.GenererNotificationDesactivation(listeExtensionLocative).Item1;
                if (!retourNotification.IsOperationReussie)
                {
                    return Task.FromResult(retourNotification.ToRetourAvecErreur());
                }
            }

            PersistanceMySystemClientAdministrator persistance = (PersistanceMySystemClientAdministrator)this._sourceProjet.PersistanceProjet.GetPersistance();
            foreach (ExtensionVM extensionVm in selectedExtensions)
            {
                ExtensionASupprimer extensionProduit = new ExtensionASupprimer()
                {
                    CleProduit = extensionVm.ObjetBinded.CleProduit,
                };

                ExtensionSupprimerHelper.RecupererElementsASupprimer(extensionProduit, this._manager.ObjetBinded, extensionVm.ObjetBinded.CleProduit);
                IRetourAvecErreur retour = persistance.SupprimerElementsPlusImported(extensionProduit, this._manager.ObjetBinded, this._sourceProjet, saveModelManagement: true);
                if (!retour.IsOperationReussie)
                {
                    return Task.FromResult(retour.ToRetourAvecErreur());
                }
            }

            // mise à jour de l'héritage
            if (this._manager.ObjetBinded.GestionUtilisateurs.Heritage.GetNiveauHeritage() == 0)
            {
                this._manager.ObjetBinded.GestionUtilisateurs.Heritage.AugmenterHeritage();
            }
            IRetourAvecErreur resultatEnregistrement = persistance.EnregistrerUtilisateurs(this._manager.ObjetBinded.GestionUtilisateurs, true, true);
            if (!resultatEnregistrement.IsOperationReussie)
            {
                return Task.FromResult(resultatEnregistrement.ToRetourAvecErreur());
            }

            resultatEnregistrement = persistance.EnregistrerProjectInf(this._manager.ObjetBinded);
            if (!resultatEnregistrement.IsOperationReussie)
            {
                return Task.FromResult(resultatEnregistrement.ToRetourAvecErreur());
            }

            resultatEnregistrement = persistance.EnregistrerModelManagement(this._manager.ObjetBinded.DossierPublies);
            if (!resultatEnregistrement.IsOperationReussie)
            {
                return Task.FromResult(resultatEnregistrement.ToRetourAvecErreur());
            }

            ServiceSerialisationClient service = new ServiceSerialisationClient(this._serverConfig, new MyIdentity.Service.Classe.ServiceSerialisationCallBackBouchon());
            try
            {
                RetourAvecErreur retourInitialiser = service.Initialiser(EditeurRUI.Produit, true);
                if (!retourInitialiser.IsOperationReussie)
                {
                    return Task.FromResult(retourInitialiser);
                }

                List<ExtensionDTO> extensionDtoSelected = selectedExtensions.Select(e => e.ObjetBinded.SaveForSerialisation()).ToList();
                RetourAvecErreur retourSupprimerExtensions = service.SupprimerExtensions(extensionDtoSelected);
                if (!retourSupprimerExtensions.IsOperationReussie)
                {
                    return Task.FromResult(retourSupprimerExtensions);
                }

                foreach (ExtensionVM extensionVM in selectedExtensions)
                {
                    extensionVM.IsSelected = false;
                    MyAppDispatcherHelper.Invoquer(
                        () => this.Extensions.Remove(extensionVM),
                        DispatcherPriority.Send);

                }
            }
            finally
            {
                service.Dispose();
            }

            this.RafraichirExtensions();
            return Task.FromResult(RetourAvecErreur.OperationReussie);
        }

        public ICommand AjouterExtensionCommand => this._ajouterExtensionCommand ?? (this._ajouterExtensionCommand = new DelegateCommand(this.AjouterExtension));

        private void AjouterExtension()
        {
            ProduitLicenceDialogVM viewModel = new ProduitLicenceDialogVM(this.CreerExtension);
            WindowManager.ShowWindow(new AjouterExtensionWindow(viewModel), viewModel);
            this.OnPropertyChanged(nameof(IsAllExtensionsSelected));
        }

        public ICommand AppliquerActionCommand => this._appliquerActionCommand ?? (this._appliquerActionCommand = new DelegateCommand(this.AppliquerAction));

        private void AppliquerAction()
        {
            switch (_selectedAction.Valeur)
            {
                case EnumActionExtensions.Activer:
                    List<ExtensionVM> extensionsSelected = this._extensionSelector.SelectedItems.Where(e => e.TypeLicence != EnumTypeLicence.LicenceL2).ToList();
                    if (extensionsSelected.Count == 0)
                    {
                        Prompt.ShowWarning(Traduction.rs_VeuillezSelectionnerExtensionAActiver);
                        return;
                    }
                    this.ActiverExtensions(extensionsSelected, false);
                    break;
                case EnumActionExtensions.Desactiver:
                    this.DesactiverExtensions();
                    break;
                case EnumActionExtensions.Supprimer:
                    this.SupprimerExtensions();
                    this._manager.NotifierRevision();
                    break;
                case EnumActionExtensions.ObtenirCleEnregistrement:
                    this.ObtenirCleEnregistrement();
                    break;
                case EnumActionExtensions.UtiliserCleActivation:
                    this.SaisirCleActivation(false);
                    break;
                case EnumActionExtensions.DesactiverManuellement:
                    this.DesactiverApresMailExtension(false);
                    break;
                case EnumActionExtensions.ObtenirCleDesactivation:
                    this.ObtenirCleDesactivation();
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        internal ExtensionVM CreerExtension(string codeActivation, string customerName, string customerFirstName, string customerMail)
        {
            WindowHelper.SetCursorWait();
            RetourAvecErreur<Extension> retour = ExtensionOperations.GetExtensionFromCleProduit(this._serverConfig, this._projectName, codeActivation, customerName, customerFirstName, customerMail);
            if (!retour.IsOperationReussie)
            {
                WindowHelper.SetCursorNull();
                Prompt.ShowRetourAvecErreur(retour);
                return null;
            }

            this.RafraichirExtensions();

            ExtensionVM extensionVM = new ExtensionVM(retour.Retour, this._extensionSelector);
            this.Extensions.Add(extensionVM);
            WindowHelper.SetCursorNull();
            return extensionVM;
        }

        internal void EnregistrerCleExtensions(IReadOnlyCollection<ExtensionVM> extensionsVm)
        {
            RetourAvecErreur retourVerif = ExtensionOperations.GetTypeLicenceExtensions(this._serverConfig, extensionsVm.Select(e => e.ObjetBinded).ToList());
            if (!retourVerif.IsOperationReussie)
            {
                Prompt.ShowRetourAvecErreur(new RetourAvecErreur(false, retourVerif.MessageErreur, null, false, null));
            }
            this.RafraichirExtensions();
        }

        private void ObtenirCleEnregistrement()
        {
            List<ExtensionVM> extensionVms = this._extensionSelector.SelectedItems.Where(e => e.TypeLicence != EnumTypeLicence.LicenceL2).ToList();
            if (extensionVms.Count == 0)
            {
                Prompt.ShowWarning(Traduction.rs_VeuillezSelectionnerExtensionAActiver);
                return;
            }
            ServiceSerialisationClient service = new ServiceSerialisationClient(this._serverConfig, new MyIdentity.Service.Classe.ServiceSerialisationCallBackBouchon());
            try
            {
                RetourAvecErreur retourInitialiser = service.Initialiser(EditeurRUI.Produit, true);
                if (!retourInitialiser.IsOperationReussie)
                {
                    Prompt.ShowRetourAvecErreur(retourInitialiser);
                    return;
                }

                List<ExtensionDTO> extensionDTO = extensionVms.Select(e => e.ObjetBinded.SaveForSerialisation()).ToList();
                RetourAvecErreur<string> retourValidation = service.ObtenirCleEnregistrementExtensions(this._projectName, extensionDTO);
                if (!retourValidation.IsOperationReussie)
                {
                    Prompt.ShowRetourAvecErreur(retourValidation);
                    return;
                }
                string key = retourValidation.Retour;
                CleDialogueVM viewModel = new CleDialogueVM(Traduction.rs_ObtenirLaCleDEnregistrement, true, key, true, false, true, null);
                WindowManager.ShowWindow(new InfoWindow(viewModel), viewModel);
            }
            finally
            {
                service.Dispose();
            }
        }

        private void SaisirCleActivation(bool afterMailExtension)
        {
            string key = String.Empty;
            if (afterMailExtension)
            {
                List<ExtensionVM> extensionVms = this._extensionSelector.SelectedItems.Where(e => e.TypeLicence != EnumTypeLicence.LicenceL2).ToList();
                if (extensionVms.Count != 0)
                {
                    ServiceSerialisationClient service = new ServiceSerialisationClient(this._serverConfig, new MyIdentity.Service.Classe.ServiceSerialisationCallBackBouchon());
                    try
                    {
                        RetourAvecErreur retourInitialiser = service.Initialiser(EditeurRUI.Produit, true);
                        if (!retourInitialiser.IsOperationReussie)
                        {
                            Prompt.ShowRetourAvecErreur(retourInitialiser);
                            return;
                        }

                        List<ExtensionDTO> extensionDTO = extensionVms.Select(e => e.ObjetBinded.SaveForSerialisation()).ToList();
                        RetourAvecErreur<string> retourCleEnregistrement = service.ObtenirCleEnregistrementExtensions(this._projectName, extensionDTO);
                        if (!retourCleEnregistrement.IsOperationReussie)
                        {
                            Prompt.ShowRetourAvecErreur(retourCleEnregistrement);
                            return;
                        }

                        key = retourCleEnregistrement.Retour;
                    }
                    finally
                    {
                        service.Dispose();
                    }
                }
            }

            CleDialogueVM viewModel = new CleDialogueVM(Traduction.rs_UtiliserCleActivation, true, key, false, true, afterMailExtension, this.OnValiderSaisirCleActivation);
            if (afterMailExtension)
            {
                viewModel.HasErreur = true;
                viewModel.MessageErreur = Traduction.rs_VotreDemandeActivationAPasAboutit;
                viewModel.DetailErreur = String.Format(Traduction.rs_AfinDeValiderCetteEtapeRenseignerCleActivation, Editeur.Solution);
            }

            WindowManager.ShowWindow(new InfoWindow(viewModel), viewModel);
        }

        private bool OnValiderSaisirCleActivation(CleDialogueVM viewModel, bool afterMailExtension)
        {
            try
            {
                if (string.IsNullOrEmpty(viewModel.CleActivation))
                {
                    Prompt.ShowWarning(String.Format(Traduction.rs_AfinDeValiderCetteEtapeRenseignerCleActivation, Editeur.Solution));
                    return false;
                }

                WindowHelper.SetCursorWait();
                ServiceSerialisationClient service = new ServiceSerialisationClient(this._serverConfig, new MyIdentity.Service.Classe.ServiceSerialisationCallBackBouchon());
                try
                {
                    RetourAvecErreur retourInitialiser = service.Initialiser(EditeurRUI.Produit, true);
                    if (!retourInitialiser.IsOperationReussie)
                    {
                        Prompt.ShowRetourAvecErreur(retourInitialiser);
                        return false;
                    }

                    // Obtention du code d'activation distant
                    List<Extension> extensions = Extensions.Select(m => m.ObjetBinded).ToList();
                    var retour = service.ActiverExtensionsManuel(extensions, viewModel.CleActivation);
                    EnumRetour resultat = retour.Resultat;
                    if (resultat == EnumRetour.ErrorAndDoSomething)
                    {
                        Prompt.ShowRetourAvecErreurEtWarning(retour);
                        return false;
                    }
                    if (resultat == EnumRetour.OperationReussieAvecMessageImportant)
                    {
                        Prompt.ShowRetourAvecErreurEtWarning(retour);
                    }

                    this.RafraichirExtensions();
                    foreach (ExtensionVM extensionVM in Extensions)
                    {
                        extensionVM.RaisePropertiesChanged();
                    }

                    if (!afterMailExtension)
                    {
                        ResultatDialogueWindow window = new ResultatDialogueWindow(true, true);
                        WindowManager.ShowWindow(window);
                    }

                    this.AfficherAlertesLicences(true);
                }
                finally
                {
                    service.Dispose();
                }
            }
            finally
            {
                WindowHelper.SetCursorNull();
            }

            return true;
        }

        internal void ActiverExtensions(IReadOnlyCollection<ExtensionVM> extensionVms, bool openWindowExtension)
        {
            string clesInvalidesText = String.Join('\n', extensionVms.Select(e => e.ObjetBinded.CleActivation).Where(this.ClefInvalidePourPersonnalisation).Select(m => m));
            if (!String.IsNullOrWhiteSpace(clesInvalidesText))
            {
                Prompt.ShowMessage(String.Format(Traduction.rs_ClefsProduitsSuivantesInvalides, clesInvalidesText), EnumCustomDialogIcons.Warning);
                return;
            }
            RetourAvecErreurEtWarning<SortieActivateExtensions> retour = ExtensionOperations.Activer(this._serverConfig, this._projectName, extensionVms.Select(e => e.ObjetBinded).ToList());
            if (retour.Retour != null && retour.Retour.Erreur != 0)
            {
                Prompt.ShowRetourAvecErreurEtWarning(retour);
                return;
            }

            if (retour.Resultat == EnumRetour.ErrorAndDoSomething)
            {
                this.SaisirCleActivation(true);
                return;
            }

            this.RafraichirExtensions();
            if (retour.Resultat == EnumRetour.OperationReussieAvecMessageImportant)
            {
                Prompt.ShowRetourAvecErreurEtWarning(retour);
            }

            foreach (ExtensionVM extensionVM in Extensions)
            {
                extensionVM.RaisePropertiesChanged();
            }

            IEnumerable<string> programmationNames = Extensions.Select(e => e.CodeMachine);

            if (this._manager.GestionProgrammation.Programmations != null)
            {
                foreach (ItemExtensionVM programmation in this._manager.GestionProgrammation.Programmations
                                                                         .Select(p => p.ItemExtensionVm)
                                                                         .Where(m => programmationNames.Contains(m.CleProjet)))
                {
                    programmation.NotifierTesExtensionPresent();
                }
            }

            if (!openWindowExtension)
            {
                ResultatDialogueWindow window = new ResultatDialogueWindow(true, true);
                WindowManager.ShowWindow(window);
            }

            this.AfficherAlertesLicences(true);
        }

        private (IRetourAvecErreur, bool) GenererNotificationDesactivation(List<ExtensionVM> extensionVms)
        {
            ServiceSerialisationClient service = new ServiceSerialisationClient(this._serverConfig, new MyIdentity.Service.Classe.ServiceSerialisationCallBackBouchon());
            try
            {
                RetourAvecErreur retourInitialiser = service.Initialiser(EditeurRUI.Produit, true);
                if (!retourInitialiser.IsOperationReussie)
                {
                    return (retourInitialiser, true);
                }

                // Avant de disparaître on en garde le code Machine pour notifier les managers
                List<Extension> extensions = extensionVms.Select(e => e.ObjetBinded).ToList();
                IRetourAvecErreur retourNotify = service.DesactiverExtensions(this._projectName, extensions);
                IEnumerable<string> programmationNames = Extensions.Select(e => e.CodeMachine);

                if (this._manager.GestionProgrammation.Programmations != null)
                {
                    foreach (ItemExtensionVM programmation in this._manager.GestionProgrammation.Programmations
                                                                             .Select(p => p.ItemExtensionVm)
                                                                             .Where(m => programmationNames.Contains(m.CleProjet)))
                    {
                        programmation.NotifierTesExtensionPresent();
                    }
                }

                return (retourNotify, false);
            }
            finally
            {
                service.Dispose();
            }
        }

        private void DesactiverExtensions()
        {
            List<ExtensionVM> extensionsSelected = this._extensionSelector.SelectedItems.Where(e => e.TypeLicence != EnumTypeLicence.LicenceL2).ToList();
            if (extensionsSelected.Count == 0)
            {
                Prompt.ShowWarning(Traduction.rs_VeuillezSelectionnerExtensionADesactiver);
                return;
            }

            (IRetourAvecErreur, bool) retourNotifier = this.GenererNotificationDesactivation(extensionsSelected);

            IRetourAvecErreur retour = retourNotifier.Item1;
            bool isErrorNotif = retourNotifier.Item2;

            if (!retour.IsOperationReussie && isErrorNotif)
            {
                Prompt.ShowRetourAvecErreur(retour);
                return;
            }

            if (!retour.IsOperationReussie)
            {
                this.DesactiverApresMailExtension(true);
                return;
            }


            this.RafraichirExtensions();
            foreach (ExtensionVM extensionVM in extensionsSelected)
            {
                extensionVM.RaisePropertiesChanged();
            }

            ResultatDialogueWindow window = new ResultatDialogueWindow(false, true);
            WindowManager.ShowWindow(window);
        }

        private void DesactiverApresMailExtension(bool afterMailExtension)
        {
            string key = String.Empty;
            List<ExtensionVM> extensionVms = this._extensionSelector.SelectedItems.Where(e => e.TypeLicence != EnumTypeLicence.LicenceL2).ToList();
            if (extensionVms.Count == 0)
            {
                Prompt.ShowWarning(Traduction.rs_VeuillezSelectionnerExtensionADesactiver);
                return;
            }

            ServiceSerialisationClient service = new ServiceSerialisationClient(this._serverConfig, new MyIdentity.Service.Classe.ServiceSerialisationCallBackBouchon());
            try
            {
                RetourAvecErreur retourInitialiser = service.Initialiser(EditeurRUI.Produit, true);
                if (!retourInitialiser.IsOperationReussie)
                {
                    Prompt.ShowRetourAvecErreur(retourInitialiser);
                    return;
                }

                List<ExtensionDTO> extensionDTO = extensionVms.Select(e => e.ObjetBinded.SaveForSerialisation()).ToList();

                RetourAvecErreur<string> retourKey = service.GetCleDemandeDesactivationExtensions(this._projectName, extensionDTO);
                if (!retourKey.IsOperationReussie)
                {
                    Prompt.ShowRetourAvecErreur(retourKey);
                    return;
                }

                key = retourKey.Retour;
            }
            finally
            {
                service.Dispose();
            }
            CleDialogueVM viewModel = new CleDialogueVM(Traduction.rs_DesactiverManuellement, false, key, true, false, true, this.OnValiderSaisirCleDesactivation);
            if (afterMailExtension)
            {
                viewModel.HasErreur = true;
                viewModel.MessageErreur = Traduction.rs_VotreDemandeDesactivationAPasAboutit;
                viewModel.DetailErreur = String.Format(Traduction.rs_AfinDeValiderCetteEtapeRenseignerCleDesactivation, Editeur.Solution);
            }

            WindowManager.ShowWindow(new InfoWindow(viewModel), viewModel);
        }

        private bool OnValiderSaisirCleDesactivation(CleDialogueVM viewModel, bool afterMailExtension)
        {
            try
            {
                WindowHelper.SetCursorWait();

                List<Extension> extensions = this._extensionSelector.SelectedItems.Where(e => e.TypeLicence != EnumTypeLicence.LicenceL2).Select(e => e.ObjetBinded).ToList();
                ServiceSerialisationClient service = new ServiceSerialisationClient(this._serverConfig, new MyIdentity.Service.Classe.ServiceSerialisationCallBackBouchon());
                try
                {
                    RetourAvecErreur retourInitialiser = service.Initialiser(EditeurRUI.Produit, true);
                    if (!retourInitialiser.IsOperationReussie)
                    {
                        Prompt.ShowRetourAvecErreur(retourInitialiser);
                        return false;
                    }

                    RetourAvecErreur retour = service.DesactiverExtensionsManuel(extensions);
                    if (!retour.IsOperationReussie)
                    {
                        Prompt.ShowRetourAvecErreur(retour);
                        return false;
                    }

                    this.RafraichirExtensions();
                    foreach (ExtensionVM extensionVM in Extensions)
                    {
                        extensionVM.RaisePropertiesChanged();
                    }

                    if (!afterMailExtension)
                    {
                        ResultatDialogueWindow window = new ResultatDialogueWindow(false, true);
                        WindowManager.ShowWindow(window);
                    }
                }
                finally
                {
                    service.Dispose();
                }
            }
            finally
            {
                WindowHelper.SetCursorNull();
            }

            return true;
        }

        private bool ClefInvalidePourPersonnalisation(string clefActivation)
        {
            return !this._serviceAuthentification.VerifierCleProduit(clefActivation).IsOperationReussie;
        }

        private void ObtenirCleDesactivation()
        {
            List<ExtensionVM> extensionVms = this._extensionSelector.SelectedItems.Where(e => e.TypeLicence != EnumTypeLicence.LicenceL2).ToList();
            if (extensionVms.Count == 0)
            {
                Prompt.ShowWarning(Traduction.rs_VeuillezSelectionnerExtensionDesactived);
                return;
            }
            ServiceSerialisationClient service = new ServiceSerialisationClient(this._serverConfig, new MyIdentity.Service.Classe.ServiceSerialisationCallBackBouchon());
            try
            {
                RetourAvecErreur retourInitialiser = service.Initialiser(EditeurRUI.Produit, true);
                if (!retourInitialiser.IsOperationReussie)
                {
                    Prompt.ShowRetourAvecErreur(retourInitialiser);
                    return;
                }

                List<ExtensionDTO> extensionDTO = extensionVms.Select(e => e.ObjetBinded.SaveForSerialisation()).ToList();

                RetourAvecErreur<string> retourKey = service.GetCleDemandeDesactivationExtensions(this._projectName, extensionDTO);
                if (!retourKey.IsOperationReussie)
                {
                    Prompt.ShowRetourAvecErreur(retourKey);
                    return;
                }

                string key = retourKey.Retour;
                CleDialogueVM viewModel = new CleDialogueVM(Traduction.rs_ObtenirCleDesactivation, false, key, true, false, false, null);
                WindowManager.ShowWindow(new InfoWindow(viewModel), viewModel);
            }
            finally
            {
                service.Dispose();
            }
        }

        public ICommand TrierNomCommand => this._trierNomCommand ?? (this._trierNomCommand = new DelegateCommand(this.TrierNom));

        private void TrierNom()
        {
            if (this._extensionsView == null)
            {
                return;
            }
            if (!this.IsSortNomAscend && !this.IsSortNomDescend)
            {
                this._extensionsView.CustomSort = new ExtensionComparer(SortColumn.Nom, true);
            }
            else if (this.IsSortNomAscend)
            {
                this._extensionsView.CustomSort = new ExtensionComparer(SortColumn.Nom, false);
            }
            else if (this.IsSortNomDescend)
            {
                this._extensionsView.CustomSort = null;
            }

            this.NotifierSorts();
        }



        public bool IsSortNomAscend
        {
            get
            {
                if (this._extensionsView?.CustomSort == null)
                {
                    return false;
                }

                ExtensionComparer comparer = ((ExtensionComparer)this._extensionsView.CustomSort);
                return comparer.Colonne == SortColumn.Nom && comparer.StartAscend;
            }
        }

        public bool IsSortNomDescend
        {
            get
            {
                if (this._extensionsView?.CustomSort == null)
                {
                    return false;
                }

                ExtensionComparer comparer = ((ExtensionComparer)this._extensionsView.CustomSort);
                return comparer.Colonne == SortColumn.Nom && !comparer.StartAscend;
            }
        }

        public ICommand TrierDescriptionCommand => this._trierDescriptionCommand ?? (this._trierDescriptionCommand = new DelegateCommand(this.TrierDescription));

        private void TrierDescription()
        {
            if (this._extensionsView == null)
            {
                return;
            }
            if (!this.IsSortDescriptionAscend && !this.IsSortDescriptionDescend)
            {
                this._extensionsView.CustomSort = new ExtensionComparer(SortColumn.Description, true);
            }
            else if (this.IsSortDescriptionAscend)
            {
                this._extensionsView.CustomSort = new ExtensionComparer(SortColumn.Description, false);
            }
            else if (this.IsSortDescriptionDescend)
            {
                this._extensionsView.CustomSort = null;
            }

            this.NotifierSorts();
        }

        public bool IsSortDescriptionAscend
        {
            get
            {
                if (this._extensionsView?.CustomSort == null)
                {
                    return false;
                }

                ExtensionComparer comparer = ((ExtensionComparer)this._extensionsView.CustomSort);
                return comparer.Colonne == SortColumn.Description && comparer.StartAscend;
            }
        }

        public bool IsSortDescriptionDescend
        {
            get
            {
                if (this._extensionsView?.CustomSort == null)
                {
                    return false;
                }

                ExtensionComparer comparer = ((ExtensionComparer)this._extensionsView.CustomSort);
                return comparer.Colonne == SortColumn.Description && !comparer.StartAscend;
            }
        }

        public ICommand TrierVersionCommand => this._trierVersionCommand ?? (this._trierVersionCommand = new DelegateCommand(this.TrierVersion));

        private void TrierVersion()
        {
            if (this._extensionsView == null)
            {
                return;
            }
            if (!this.IsSortVersionAscend && !this.IsSortVersionDescend)
            {
                this._extensionsView.CustomSort = new ExtensionComparer(SortColumn.VersionMachine, true);
            }
            else if (this.IsSortVersionAscend)
            {
                this._extensionsView.CustomSort = new ExtensionComparer(SortColumn.VersionMachine, false);
            }
            else if (this.IsSortVersionDescend)
            {
                this._extensionsView.CustomSort = null;
            }

            this.NotifierSorts();
        }

        public bool IsSortVersionAscend
        {
            get
            {
                if (this._extensionsView?.CustomSort == null)
                {
                    return false;
                }

                ExtensionComparer comparer = ((ExtensionComparer)this._extensionsView.CustomSort);
                return comparer.Colonne == SortColumn.VersionMachine && comparer.StartAscend;
            }
        }

        public bool IsSortVersionDescend
        {
            get
            {
                if (this._extensionsView?.CustomSort == null)
                {
                    return false;
                }

                ExtensionComparer comparer = ((ExtensionComparer)this._extensionsView.CustomSort);
                return comparer.Colonne == SortColumn.VersionMachine && !comparer.StartAscend;
            }
        }

        public ICommand TrierCleProduitCommand => this._trierCleProduitCommand ?? (this._trierCleProduitCommand = new DelegateCommand(this.TrierCleProduit));

        private void TrierCleProduit()
        {
            if (this._extensionsView == null)
            {
                return;
            }
            if (!this.IsSortCleProduitAscend && !this.IsSortCleProduitDescend)
            {
                this._extensionsView.CustomSort = new ExtensionComparer(SortColumn.CleProduit, true);
            }
            else if (this.IsSortCleProduitAscend)
            {
                this._extensionsView.CustomSort = new ExtensionComparer(SortColumn.CleProduit, false);
            }
            else if (this.IsSortCleProduitDescend)
            {
                this._extensionsView.CustomSort = null;
            }

            this.NotifierSorts();
        }

        public bool IsSortCleProduitAscend
        {
            get
            {
                if (this._extensionsView?.CustomSort == null)
                {
                    return false;
                }

                ExtensionComparer comparer = ((ExtensionComparer)this._extensionsView.CustomSort);
                return comparer.Colonne == SortColumn.CleProduit && comparer.StartAscend;
            }
        }

        public bool IsSortCleProduitDescend
        {
            get
            {
                if (this._extensionsView?.CustomSort == null)
                {
                    return false;
                }

                ExtensionComparer comparer = ((ExtensionComparer)this._extensionsView.CustomSort);
                return comparer.Colonne == SortColumn.CleProduit && !comparer.StartAscend;
            }
        }

        public ICommand TrierCleLicenceCommand => this._trierCleLicenceCommand ?? (this._trierCleLicenceCommand = new DelegateCommand(this.TrierCleLicence));

        private void TrierCleLicence()
        {
            if (this._extensionsView == null)
            {
                return;
            }
            if (!this.IsSortCleLicenceAscend && !this.IsSortCleLicenceDescend)
            {
                this._extensionsView.CustomSort = new ExtensionComparer(SortColumn.CleActivation, true);
            }
            else if (this.IsSortCleLicenceAscend)
            {
                this._extensionsView.CustomSort = new ExtensionComparer(SortColumn.CleActivation, false);
            }
            else if (this.IsSortCleLicenceDescend)
            {
                this._extensionsView.CustomSort = null;
            }

            this.NotifierSorts();
        }

        public bool IsSortCleLicenceAscend
        {
            get
            {
                if (this._extensionsView?.CustomSort == null)
                {
                    return false;
                }

                ExtensionComparer comparer = ((ExtensionComparer)this._extensionsView.CustomSort);
                return comparer.Colonne == SortColumn.CleActivation && comparer.StartAscend;
            }
        }

        public bool IsSortCleLicenceDescend
        {
            get
            {
                if (this._extensionsView?.CustomSort == null)
                {
                    return false;
                }

                ExtensionComparer comparer = ((ExtensionComparer)this._extensionsView.CustomSort);
                return comparer.Colonne == SortColumn.CleActivation && !comparer.StartAscend;
            }
        }
        public ICommand TrierDateFinLocationCommand => this._trierDateFinLocationCommand ?? (this._trierDateFinLocationCommand = new DelegateCommand(this.TrierDateFinLocation));

        private void TrierDateFinLocation()
        {
            if (this._extensionsView == null)
            {
                return;
            }
            if (!this.IsSortDateFinLocationAscend && !this.IsSortDateFinLocationDescend)
            {
                this._extensionsView.CustomSort = new ExtensionComparer(SortColumn.DateFinLocation, true);
            }
            else if (this.IsSortDateFinLocationAscend)
            {
                this._extensionsView.CustomSort = new ExtensionComparer(SortColumn.DateFinLocation, false);
            }
            else if (this.IsSortDateFinLocationDescend)
            {
                this._extensionsView.CustomSort = null;
            }

            this.NotifierSorts();
        }

        public bool IsSortDateFinLocationAscend
        {
            get
            {
                if (this._extensionsView?.CustomSort == null)
                {
                    return false;
                }

                ExtensionComparer comparer = ((ExtensionComparer)this._extensionsView.CustomSort);
                return comparer.Colonne == SortColumn.DateFinLocation && comparer.StartAscend;
            }
        }

        public bool IsSortDateFinLocationDescend
        {
            get
            {
                if (this._extensionsView?.CustomSort == null)
                {
                    return false;
                }

                ExtensionComparer comparer = ((ExtensionComparer)this._extensionsView.CustomSort);
                return comparer.Colonne == SortColumn.DateFinLocation && !comparer.StartAscend;
            }
        }

        public ICommand TrierStatutCommand => this._trierStatutCommand ?? (this._trierStatutCommand = new DelegateCommand(this.TrierStatut));

        private void TrierStatut()
        {
            if (this._extensionsView == null)
            {
                return;
            }
            if (!this.IsSortStatutAscend && !this.IsSortStatutDescend)
            {
                this._extensionsView.CustomSort = new ExtensionComparer(SortColumn.Statut, true);
            }
            else if (this.IsSortStatutAscend)
            {
                this._extensionsView.CustomSort = new ExtensionComparer(SortColumn.Statut, false);
            }
            else if (this.IsSortStatutDescend)
            {
                this._extensionsView.CustomSort = null;
            }

            this.NotifierSorts();
        }

        public bool IsSortStatutAscend
        {
            get
            {
                if (this._extensionsView?.CustomSort == null)
                {
                    return false;
                }

                ExtensionComparer comparer = ((ExtensionComparer)this._extensionsView.CustomSort);
                return comparer.Colonne == SortColumn.Statut && comparer.StartAscend;
            }
        }

        public bool IsSortStatutDescend
        {
            get
            {
                if (this._extensionsView?.CustomSort == null)
                {
                    return false;
                }

                ExtensionComparer comparer = ((ExtensionComparer)this._extensionsView.CustomSort);
                return comparer.Colonne == SortColumn.Statut && !comparer.StartAscend;
            }
        }

        public ICommand ImporterExtensionCommand => this._importerExtensionCommand ?? (this._importerExtensionCommand = new DelegateCommand(this.ImporterExtension));

        private void ImporterExtension()
        {
            this._manager.ImporterExtension();
        }

        public ICommand CreerExtensionCommand => this._creerExtensionCommand ?? (this._creerExtensionCommand = new DelegateCommand(this.CreerExtension, () => this.IsAutorisedCreerExtension));

        private async void CreerExtension()
        {
            await this._manager.SaveAsync(true);
        }
    }
}
