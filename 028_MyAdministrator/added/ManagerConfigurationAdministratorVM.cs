using System;
using IxbeRix.RUI.VueModele;
using MyAdministrator.BI.Classe;
using MyAdministrator.RUI.VueModele.MyEnum;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.Service.Persistance.Interface;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.MyEnum;
using GalroVik.RUI.VueModele;
using GalroVik.FW.Classe;
using MyException.FW.Classe;
using MyKernel.RUI.Commun;

namespace MyAdministrator.RUI.VueModele
{
    /// <summary>
    /// The Administrator's servers and projects: a project administrator opens a project of a server,
    /// a system administrator opens the server itself (connected users, running jobs, proxy).
    /// </summary>
    public sealed class ManagerConfigurationAdministratorVM : ManagerConfigurationDataFriendsBaseVM
    {
        private readonly AdministratorDC _administratorDC;

        public ManagerConfigurationAdministratorVM(ManagerProjetAdministrator manager, AdministratorDC administratorDC, UndoRedoManager undoRedoManager)
            : base(manager, undoRedoManager)
        {
            _administratorDC = administratorDC;
        }

        /// <summary>The selected role changes what the lists offer: servers or projects.</summary>
        internal void OnRoleSelectionneChanged()
        {
            RaiseSourcesListsLibelles();
            OnTitreChanged();
        }

        public bool SelectionnerSourceProjet(SourceProjetClientVM sourceProjet) => SelectionnerSourceProjet(sourceProjet, false);

        protected override IAuthentificationPersistanceMySystemCallback CreerProjetDC(SourceProjetClient source, Projet projet)
        {
            return new ProjetAdministratorDC(_administratorDC, source, (ProjetAdministrator)projet);
        }

        protected override void OnSelectedSourceChanged()
        {
            _administratorDC.SelectedProjet = (ProjetAdministratorDC)SelectedSourceProjet.ObjetBinded.AuthentificationCallback;
            _administratorDC.SelectedProjet.ChargerUtilisateurs();
            _administratorDC.EtatVisualisation = EnumEtatVisualisationGeneral.VuePrincipale;
        }

        /// <summary>
        /// A system administrator who picks a server opens its administration once the server has accepted the
        /// connection (version check), with the server's licences and accounts on a connection of their own; a project is opened as
        /// the base class does.
        /// </summary>
        protected override void SelecteurSourceOnSelectionChanged(object sender, SelectionEventArgs e)
        {
            if (e.IsAjoutSelection && e.Element is ServeurProjetVM serveur && _administratorDC.IsAdministrateurSysteme)
            {
                ConfigurationServeur configuration = serveur.ObjetBinded.ConfigurationServeur;
                AdministrateurServeurDC administrateurServeur = new AdministrateurServeurDC(configuration, () => _administratorDC.InnerRetourAccueilExecute(false, false, false));
                ServiceSerialisationClient service = new ServiceSerialisationClient(configuration, administrateurServeur);
                RetourAvecErreur retour = service.Initialiser(EditeurRUI.Produit, true);
                if (!retour.IsOperationReussie)
                {
                    Prompt.ShowRetourAvecErreur(retour);
                    service.Dispose();
                    return;
                }

                administrateurServeur.InitializeServices(service);
                _administratorDC.AdministrationServeur = administrateurServeur;
                ServiceSerialisationClient licences = new ServiceSerialisationClient(configuration, administrateurServeur);
                if (licences.Initialiser(EditeurRUI.Produit, false).IsOperationReussie)
                {
                    _administratorDC.Licences = new SerialisationDC(licences);
                }
                _administratorDC.EtatVisualisation = EnumEtatVisualisationGeneral.VueServeurs;
                return;
            }

            base.SelecteurSourceOnSelectionChanged(sender, e);
        }
    }
}
