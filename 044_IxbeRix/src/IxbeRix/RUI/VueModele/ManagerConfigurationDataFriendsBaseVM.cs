/*
 * Base view model for manager configurations whose add-source menu hook adds one item, adding a
 * project server connection bound to the inherited ConnexionServeurProjetCommand; the constructor
 * only forwards the manager and undo/redo manager to the base.
 */
using MyKernel.BI.MyManager.Classe;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.VueModele;
using System.Collections.ObjectModel;

namespace IxbeRix.RUI.VueModele
{
    public abstract class ManagerConfigurationDataFriendsBaseVM : ManagerConfigurationBaseVM
    {
        protected ManagerConfigurationDataFriendsBaseVM(ManagerProjetClient manager, UndoRedoManager undoRedoManager)
            : base(manager, undoRedoManager)
        { }

        protected override void RemplirItemsMenuAjoutSource(ObservableCollection<ItemMenuAjouterVM> items)
        {
            items.Add(new ItemMenuAjouterVM(EnumItemMenuAjouter.AjouterConnexionServeurProjet, ConnexionServeurProjetCommand));
        }
    }
}
