using IxbeRix.RUI.VueModele;
using MyData.BI.Classe;
using MyData.RUI.VueModele.MyEnum;
using MyException.FW.Classe;
using MyException.FW.Interface;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.MyManager.Classe;
using MyKernel.BI.Service.Persistance.Interface;
using MyKernel.RUI.UndoRedo;
using MyTranslation.FW;
using MyTranslation.FW.MyEnum;
using GalroVik.FW.Classe;

namespace MyData.RUI.VueModele
{
    /// <summary>
    /// MyData's servers and projects: selecting a project source opens it as the editor's project.
    /// </summary>
    public sealed class ManagerConfigurationDataVM : ManagerConfigurationDataFriendsBaseVM
    {
        private readonly DataDC _dataDC;

        internal ManagerConfigurationDataVM(ManagerProjetClient manager, UndoRedoManager undoRedoManager, DataDC dataDC)
            : base(manager, undoRedoManager)
        {
            _dataDC = dataDC;
        }

        /// <summary>The project manager: servers, sources, language and preferences.</summary>
        internal ManagerProjetClient GetManagerProjet() => ManagerConfigurationProjet;

        /// <summary>The preferences that the filters and the model screen save.</summary>
        internal ManagerProjetClient GetConfigurationInterface() => ManagerConfigurationProjet;

        internal ManagerProjetClient PreferenceModeleIhmConfiguration => ManagerConfigurationProjet;

        /// <summary>The language that formulas are written in.</summary>
        internal EnumLangue GetLangue() => ManagerConfigurationProjet.GetLangueEffectivePourFormule();

        /// <summary>The default language of the data viewer and of a local source's wizard.</summary>
        internal EnumLangue GetProjetUrlServeur() => ManagerConfigurationProjet.ManagerLangue.LangueEnCours;

        /// <summary>
        /// Imports a source file into the project list; a failed import is shown and nothing is added.
        /// </summary>
        internal void Importer(string fileName)
        {
            var retour = ManagerConfigurationProjet.ImporterSource(fileName);
            if (!retour.IsOperationReussie)
            {
                Prompt.ShowRetourAvecErreur(retour);
                return;
            }
            ManagerConfigurationProjet.ChargerServeurs();
            RaiseSourcesListsLibelles();
        }

        protected override IAuthentificationPersistanceMySystemCallback CreerProjetDC(SourceProjetClient source, Projet projet)
        {
            return new ProjetDataDC(_dataDC, source, (ProjetData)projet, _dataDC.UndoRedoManager);
        }

        protected override IRetourAvecErreur FinaliserSelectionner(IAuthentificationPersistanceMySystemCallback projetDC, SourceProjetClient sourceProjet)
        {
            LibelleChargementEnCours = Traduction.rs_ChargementProjetEnCours;
            _dataDC.SelectedProjetData = (ProjetDataDC)projetDC;
            _dataDC.EtatVisualisation = EnumEtatVisualisationData.VueProjet;
            return RetourAvecErreur.OperationReussie;
        }

        protected override void OnGoingBackToSelectionProjet()
        {
            _dataDC.EtatVisualisation = EnumEtatVisualisationData.VueInitiale;
        }
    }
}
