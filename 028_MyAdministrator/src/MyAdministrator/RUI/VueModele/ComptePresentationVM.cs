/*
 * Shows one account under its server entry in a tree of selectable items. The account and the
 * shared selector go to the base class, and the parent server view model is stored.
 */
using MyAdministrator.BI.Classe;
using GalroVik.RUI.VueModele.Interface;
using MyKernel.RUI.Commun;
using MyKernel.RUI.VueModele;

namespace MyAdministrator.RUI.VueModele
{
	public sealed class ComptePresentationVM : MyKernel.RUI.VueModele.SelectedBaseVM<MyAdministrator.BI.Classe.ComptePresentation>, IDelivery, ICompteSelectable, ISelectable, IOuvrable
	{
		private ServeurCompteVM _parent;

		internal ComptePresentationVM(ServeurCompteVM parent, ComptePresentation compte, SelecteurUnique<ICompteSelectable> selecteurAdministrationItemVM) : base(compte, selecteurAdministrationItemVM)
		{
			Parent = parent;
		}

		public ServeurCompteVM Parent
		{
			get => _parent;
			internal set
			{
				_parent = value;
			}
		}

		public string NomCompte => ObjetBinded.NomCompte;

        /// <summary>
        /// Returns the account name, so the IDelivery name always equals NomCompte.
        /// </summary>
        public string NomDelivery => NomCompte;

    }
}
