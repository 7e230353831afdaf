using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using GalroVik.RUI.Vue;
using GalroVik.RUI.VueModele;
using MyException.FW.Classe;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.MyManager.Classe;
using MyKernel.BI.Helper;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.Vue.Fenetres;
using MyKernel.RUI.VueModele;

namespace IxbeRix.RUI.VueModele
{
    /// <summary>
    /// Main view model of Cyritia: the project servers' sources, the selected project with its ETL programs and the
    /// logged user. Started from a workbook's report, it opens the project that the report's comment names.
    /// </summary>
    public sealed class CyritiaDC : DataFriendsDCBase
    {
        private readonly ManagerProjetClient _manager;
        private ProjetCyritiaDC _selectedProjet;
        private string _nomUtilisateurLogged;
        private ICommand _selectProjetCommand;

        public CyritiaDC(ManagerProjetClient manager, bool isCyritia,
            Func<CancellationTokenSource, Task<RetourAvecErreur<string>>> recupererCommentaire,
            Func<string, IManagerSource, IEnumerable<RetourAvecErreur<SourceBase>>> recupererProjetDuReport)
            : base(manager)
        {
            _manager = manager;
            IsCyritia = isCyritia;
            _ManagerConfigurationDataFriendsVM = new ProjectSelectionManager(manager, this, new UndoRedoManager(null));
            _ = OuvrirProjetDuReportAsync(recupererCommentaire, recupererProjetDuReport);
        }

        public bool IsCyritia { get; }

        public ProjetCyritiaDC SelectedProjet
        {
            get => _selectedProjet;
            set
            {
                _selectedProjet = value;
                OnPropertyChanged(nameof(SelectedProjet));
            }
        }

        public string NomUtilisateurLogged
        {
            get => _nomUtilisateurLogged;
            private set
            {
                _nomUtilisateurLogged = value;
                OnPropertyChanged(nameof(NomUtilisateurLogged));
            }
        }

        /// <summary>
        /// The projects of every project server.
        /// </summary>
        public IEnumerable<SourceProjetClientVM> Projets => ManagerConfigurationDataFriendsVM.AllSources.OfType<SourceProjetClientVM>();

        public ICommand SelectProjetCommand => _selectProjetCommand ??= new DelegateCommand<SourceProjetClientVM>(
            source => ManagerConfigurationDataFriendsVM.SelectionnerSourceProjet(source, false), source => source != null);

        internal void MettreAJourInfosUserLogged(SourceProjetClient sourceProjet)
        {
            var utilisateur = sourceProjet?.UtilisateurLogged;
            NomUtilisateurLogged = utilisateur != null ? GestionUtilisateursHelper.GetNomAffichedModulable(utilisateur, false, true) : null;
        }

        protected override void PreviewRetourAccueil()
        {
            SelectedProjet?.FermerGestionETL();
            SelectedProjet = null;
        }

        protected override void AProposExecute()
        {
            var aPropos = new AProposDC(null, _manager.ManagerLangue, null, true);
            WindowManager.ShowWindow(new FormAPropos(aPropos), aPropos, true, true);
        }

        /// <summary>
        /// Reads the report comment of the open workbook and selects the first project it names that the servers hold.
        /// </summary>
        private async Task OuvrirProjetDuReportAsync(Func<CancellationTokenSource, Task<RetourAvecErreur<string>>> recupererCommentaire,
            Func<string, IManagerSource, IEnumerable<RetourAvecErreur<SourceBase>>> recupererProjetDuReport)
        {
            var commentaire = await recupererCommentaire(new CancellationTokenSource());
            if (!commentaire.IsOperationReussie || string.IsNullOrEmpty(commentaire.Retour))
            {
                return;
            }
            var sources = recupererProjetDuReport(commentaire.Retour, _manager).Where(x => x.IsOperationReussie).Select(x => x.Retour);
            var projet = Projets.FirstOrDefault(vm => sources.Contains(vm.ObjetBinded));
            if (projet != null)
            {
                SelectProjetCommand.Execute(projet);
            }
        }
    }
}
