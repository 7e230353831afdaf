/*
 * Presents the server's project sources as a name-sorted, observable list and offers commands to
 * add, edit and delete local projects, plus two validation rules for server settings. The
 * constructor wraps each source from ManagerProjetServer in a NommableValeurVM, named by the
 * source's Nom, and sorts the collection's default view by that name. Adding and editing both
 * build a LocalProjectViewModel and show it in a FormExplorateur dialog, while deleting asks for
 * confirmation and then calls the server console service. Each rule resets itself to respected
 * with an empty description on every check, then reads the current values through the delegates it
 * was given when built.
 */
using MyException.FW.Classe;
using MyException.FW.Interface;
using GalroVik.FW.Classe;
using GalroVik.FW.MyEnum;
using GalroVik.RUI.Commun;
using GalroVik.RUI.Vue;
using GalroVik.RUI.VueModele;
using GalroVik.RUI.VueModele.Interface;
using MyKernel.BI.BI.Classe;
using MyKernel.RUI.Commun;
using MyKernel.RUI.Vue;
using MyKernel.RUI.VueModele;
using MyKernel.Server;
using MyServer.RUI.VueModele.Regles;
using MyTranslation.FW;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Threading;

namespace MyServer.RUI.VueModele
{
    public sealed class ManagerProjetServerVM : VueModeleBase
    {
        #region Members

        /// <summary>
        /// Server view model handed to every LocalProjectViewModel and used to reach the console
        /// service when deleting.
        /// </summary>
        private readonly ServerVM m_serverVm;

        private readonly ManagerProjetServer m_managerProjetServer;

        private readonly BandeauTexteOscillantVM m_bandeauOscillant;

        /// <summary>
        /// AjouterProvider appends to this same collection, so the list grows in place rather than
        /// being rebuilt.
        /// </summary>
        private readonly MyObservableCollectionSimple<NommableValeurVM<SourceProjetServeur>> m_providers;
        /// <summary>
        /// Default view of Providers, so every binding to Providers sees the name-sorted order set
        /// once in the constructor.
        /// </summary>
        private readonly ICollectionView m_projectsView;

        /// <summary>
        /// Command fields are created on the first read of their property and reused after that.
        /// </summary>
        private ICommand m_ajouterProjetLocalCommand;
        private ICommand m_supprimerProjetLocalCommand;
        private ICommand m_editerProjetLocalCommand;
        #endregion

        internal ManagerProjetServerVM(ServerVM vm, ManagerProjetServer managerProjetServer)
        {
            m_serverVm = vm;
            m_managerProjetServer = managerProjetServer;
            // Only the sources present at construction are wrapped here; later sources appear only
            // through AjouterProvider.
            m_providers = new MyObservableCollectionSimple<NommableValeurVM<SourceProjetServeur>>(managerProjetServer.Sources.Select(item => CreateProvider(item)));
            // GetDefaultView returns the view shared by all bindings to the same collection, so
            // the sort added below applies to each of them.
            m_projectsView = CollectionViewSource.GetDefaultView(this.Providers);
            this.m_projectsView.SortDescriptions.Add(new SortDescription(NommableValeurBaseVM.NomName, ListSortDirection.Ascending));
            m_bandeauOscillant = new BandeauTexteOscillantVM(true);
        }

        internal ManagerProjetServer GetProjetServerManager()
        {
            return m_managerProjetServer;
        }

        #region Properties

        public BandeauTexteOscillantVM BandeauOscillant
        {
            get { return m_bandeauOscillant; }
        }

        public MyObservableCollectionSimple<NommableValeurVM<SourceProjetServeur>> Providers
        {
            get { return m_providers; }
        }

        private ICollectionView ViewProvider()
        {
            return this.m_projectsView;
        }
        #endregion

        public async Task<IRetourAvecErreur> AjouterProjet(string cheminProjet)
        {
             // Uses the same constructor arguments as AjouterProjetLocal, but sets the path
             // directly instead of opening a dialog.
             var projetSource = new LocalProjectViewModel(this, null, true, this.m_serverVm) { CheminMySystem = cheminProjet };

            // A failed validation is returned unchanged and nothing is saved; otherwise the caller
            // gets the result of the save.
            var chekErreurVM = projetSource.IsValide();
            if(chekErreurVM.IsOperationReussie is false)
            {
                return chekErreurVM;
            }


            return await projetSource.SauvegarderModifications();
        }

        #region Commands

        /// <inheritdoc cref="AjouterProjetLocal"/>
        public ICommand AjouterProjetLocalCommand
        {
            get { return m_ajouterProjetLocalCommand ?? (m_ajouterProjetLocalCommand = new DelegateCommand(AjouterProjetLocal)); }
        }

        private void AjouterProjetLocal()
        {
            LocalProjectViewModel projetSource = new LocalProjectViewModel(this, null, true, this.m_serverVm);
            // The dialog receives the view model, which is also passed to ShowWindow alongside the
            // form.
            WindowManager.ShowWindow(new Dialogs.FormExplorateur(projetSource), projetSource);
        }

        /// <inheritdoc cref="SupprimerProjetLocal"/>
        public ICommand SupprimerProjetLocalCommand
        {
            get { return m_supprimerProjetLocalCommand ?? (m_supprimerProjetLocalCommand = new DelegateCommand<NommableValeurVM<SourceProjetServeur>>(SupprimerProjetLocal)); }
        }

        private void SupprimerProjetLocal(NommableValeurVM<SourceProjetServeur> valeurVm)
        {
            var rep = Prompt.ShowMessage(string.Format(Traduction.rs_VoulezVousSupprimerLeProjet, EditeurRUI.GetNomProduit(false)), EnumCustomDialogIcons.Question, EnumBoutonsDialog.OuiNon, Traduction.rs_Confirmation, Traduction.rs_LeDossierContenantParametrageDuProjetConserve);
            // Only Yes continues; any other answer returns without deleting anything.
            if(rep != EnumDialogResult.Yes)
            {
                return;
            }

            // Deletes by the wrapped source's Nom. This method does not remove the item from
            // Providers itself.
            IRetourAvecErreur retour = this.m_serverVm.GetServiceConsole().SupprimerProjet(valeurVm.Valeur.Nom);

            // Only failures are shown to the user; a successful deletion shows no message.
            if (retour.IsOperationReussie is false)
            {
                Prompt.ShowRetourAvecErreur(retour);
            }
        }

        /// <inheritdoc cref="EditerProjetLocal"/>
        public ICommand EditerProjetLocalCommand
        {
            get { return m_editerProjetLocalCommand ?? (m_editerProjetLocalCommand = new DelegateCommand<NommableValeurVM<SourceProjetServeur>>(EditerProjetLocal)); }
        }

        private void EditerProjetLocal(NommableValeurVM<SourceProjetServeur> valeurVm)
        {
            // Passes the existing wrapper and false, where the add paths pass null and true.
            LocalProjectViewModel projetSource = new LocalProjectViewModel(this, valeurVm, false, this.m_serverVm);
            WindowManager.ShowWindow(new Dialogs.FormExplorateur(projetSource), projetSource);
        }
        #endregion

        #region Methods

        internal void AjouterProvider(SourceProjetServeur source)
        {
            // The new item is placed by the sorted view, not at the end of the displayed list.
            this.Providers.Add(CreateProvider(source));
        }

        internal static NommableValeurVM<SourceProjetServeur> CreateProvider(SourceProjetServeur source)
        {
            return new NommableValeurVM<SourceProjetServeur>(source, item => item.Nom);
        }

        #endregion
    }

    namespace Regles
    {
        public sealed class RegleSSL : RegleBase
        {
            private Func<System.Security.Cryptography.X509Certificates.X509Certificate2> m_getCertificatFunc;
            private Func<bool> m_isSSLFunc;

            public RegleSSL(Func<System.Security.Cryptography.X509Certificates.X509Certificate2> getCertificatFunc, Func<bool> isSSLFunc)
            {
                m_getCertificatFunc = getCertificatFunc;
                this.m_isSSLFunc = isSSLFunc;
            }

            #region Overrides

            protected override void InternalVerifier()
            {
                // The reset comes first so that an earlier failure does not persist; when SSL is
                // off, the rule holds whatever certificate is selected.
                IsRespected = true;
                Description = string.Empty;

                if (m_isSSLFunc() is false)
                {
                    return;
                }

                // Checks run in order: no certificate, then no private key, then expiry. Only the
                // first failing check sets the description.
                var certificatSelected = m_getCertificatFunc();
                if (certificatSelected == null)
                {
                    IsRespected = false;
                    Description = Traduction.rs_VeuillezSelectionnerUnCertificat;
                }
                else if (certificatSelected.HasPrivateKey is false)
                {
                    this.IsRespected = false;
                    // Names the certificate by its FriendlyName when that is non-empty, otherwise
                    // by its Subject.
                    this.Description = string.Format(Traduction.rs_CertificatSSL0EstPasUtilisableSansClePriveeAssociee, string.IsNullOrEmpty(certificatSelected.FriendlyName) ? certificatSelected.Subject : certificatSelected.FriendlyName);
                }
                else
                {
                    // NotAfter is in local time, so it is compared with DateTime.Now. A
                    // certificate whose NotAfter equals the current instant counts as expired.
                    if (certificatSelected.NotAfter <= DateTime.Now)
                    {
                        IsRespected = false;
                        Description = Traduction.rs_CertificatSSLSelectionneAExpireOuPlusValide;
                    }
                }
            }
            #endregion
        }

        public class RegleServeurSecondaire : RegleBase
        {
            #region Members

            private readonly IReadOnlyList<ServeurSecondaire> m_serveursSecondaires;
            private readonly Func<string> m_getServeur;

            #endregion

            public RegleServeurSecondaire(Func<string> getServeur, IReadOnlyList<ServeurSecondaire> serveursSecondaires)
            {
                this.m_getServeur = getServeur;
                this.m_serveursSecondaires = serveursSecondaires;
            }

            #region Overrides

            protected override void InternalVerifier()
            {
                IsRespected = true;
                Description = string.Empty;

                // A null or empty server fails, but checking continues to the duplicate test
                // below.
                if (string.IsNullOrEmpty(this.m_getServeur()))
                {
                    IsRespected = false;
                    Description = Traduction.rs_LeServeurNePeuxPasEtreVide;
                }

                // Uses default string equality, so the match is exact and case-sensitive. If the
                // server is empty and the list also holds an empty entry, this message overwrites
                // the empty-server one.
                if (this.m_serveursSecondaires.Select(item => item.Serveur).Contains(this.m_getServeur()))
                {
                    IsRespected = false;
                    Description = string.Format(Traduction.rs_ServeurXpresentListeServeurs, this.m_getServeur());
                }
            }
            #endregion
        }
    }
}
