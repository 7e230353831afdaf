/*
 * Abstract base shared by the Messenger configuration managers. It passes the project manager and
 * the undo/redo manager to ManagerConfigurationBaseVM and changes only what the add-source menu
 * offers.
 */
using MyException.FW.Interface;
using MyKernel.BI.MyManager.Classe;
using MyKernel.BI.Service.Launcher;
using MyKernel.BI.Service.Persistance.Interface;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.VueModele.MyEnum;
using MyMessenger.BI.BI.Classe;
using MyMessenger.BI.BI.MyEnum;
using MyMessenger.BI.Service;
using MyMessenger.RUI.VueModele.MyDiffusionVM;
using MyMessenger.RUI.VueModele.Regles;
using MyPersistance.FW;
using MyTranslation.FW;
using MyException.FW.Classe;
using MyKernel.RUI.VueModele;
using System.Collections.ObjectModel;
using MyKernel.BI.BI.Classe;
using MyIdentity.BI.DTO;
using GalroVik.FW.Helper;

namespace MyMessenger.RUI.VueModele
{
  public abstract class ManagerConfigurationMessengerFriendsBaseVM : ManagerConfigurationBaseVM
  {
    #region Constructors
    protected ManagerConfigurationMessengerFriendsBaseVM(ManagerProjetClient manager, UndoRedoManager undoRedoManager) : base(manager, undoRedoManager)
    {

    }
    #endregion Constructors

    #region Methods
    /// <summary>
    /// The menu gets a single entry, a workbook source, bound to the base class's server connection
    /// command.
    /// </summary>
    protected override void RemplirItemsMenuAjoutSource(ObservableCollection<ItemMenuAjouterVM> items)
    {
      items.Add(new ItemMenuAjouterVM(EnumItemMenuAjouter.Classeur, ConnexionServeurProjetCommand));
    }
    #endregion Methods
  }
}
