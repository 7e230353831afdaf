/*
 * Entry of an add menu: its label and icon template are read once from the EnumItemMenuAjouter
 * value through extension methods, and the command is stored as given. Nothing changes after
 * construction, so no notification is raised.
 */
using System.Windows.Input;
using System.Windows.Controls;

namespace MyKernel.RUI.VueModele
{

	public sealed class ItemMenuAjouterVM
	{
		private readonly string _libelleItem;

		private readonly ICommand _commandItem;

		private readonly ControlTemplate _pictogrammeItem;

		public string LibelleItem => _libelleItem;

		public ICommand CommandItem => _commandItem;

		public ControlTemplate PictogrammeItem => _pictogrammeItem;

		public ItemMenuAjouterVM(EnumItemMenuAjouter itemMenu, ICommand actionMethod)
		{
			_libelleItem = itemMenu.GetLibelleMenu();
			_pictogrammeItem = itemMenu.GetIcon();
			_commandItem = actionMethod;
		}
	}
}
