/*
 * Source view model for a client project: it takes its server name from the project's
 * configuration and offers a command that opens the project configuration window.
 * IsOptionProjetVisible is true only for the MyProjet and MyDocsClients products.
 */
using System.Windows.Input;
using App.Views;
using MyCore.FW.Helper; 
using GalroVik.RUI.Vue;
using GalroVik.RUI.VueModele;
using MyKernel.BI.BI.Classe;
using MyKernel.RUI.Commun;
using MyKernel.RUI.VueModele.Interface;
using static MyIdentity.BI.MyEditeur.MyEnum.EnumProduit;

namespace MyKernel.RUI.VueModele
{
    public class SourceProjetClientVM : SourceBaseVM<SourceProjetClient>
    {
        private ICommand _OptionsProjetCommand;
        public SourceProjetClientVM(SourceProjetClient objet, ManagerConfigurationBaseVM managerConfigurationBaseVM, SelecteurUnique<ISelectableProjetSourceVM> selecteur) : base(objet, managerConfigurationBaseVM, selecteur)
        {
        }
        public override string NomServeur => ObjetBinded.Configuration.Serveur;
        public bool IsOptionProjetVisible => EditeurRUI.Produit.IsIn(MyProjet, MyDocsClients);
        /// <summary>
        /// Created on first read and then reused, so every binding gets the same command instance.
        /// </summary>
        public ICommand OptionsProjetCommand => _OptionsProjetCommand ?? (_OptionsProjetCommand = new DelegateCommand(ExecOptionsProjet));
        private void ExecOptionsProjet()
        {
            // The dialog's view model gets this source and the manager's project configuration.
            LanguageSelectionVM vueModele = new LanguageSelectionVM(this, ManagerConfigurationVM.ManagerConfigurationProjet);
            WindowManager.ShowWindow(new ProjetConfigurationWindow(vueModele), vueModele, true, true);
        }
        /// <summary>
        /// Overridable hook that does nothing in this class.
        /// </summary>
        public virtual void RechargerSource()
        {
        }
    }
}
