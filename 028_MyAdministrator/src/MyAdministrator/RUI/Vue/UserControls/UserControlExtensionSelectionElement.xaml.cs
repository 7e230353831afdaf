using System.Windows.Controls;
using System.Windows.Input;
using GalroVik.RUI.Helper;
using GalroVik.RUI.VueModele;
using MyTranslation.FW;

namespace MyAdministrator.RUI.Vue.UserControls;

/// <summary>
/// The user control extension selection element class.
/// </summary>
public partial class UserControlExtensionSelectionElement : UserControl
{
    #region Champs

    /// <summary>
    /// The is resume expanded bool.
    /// </summary>
    private bool isResumeExpanded = false;

    /// <summary>
    /// The toggle expand command command.
    /// </summary>
    private ICommand toggleExpandCommand;

    #endregion

    #region Propriétés

    /// <summary>
    /// Gets or sets the value of the is resume expanded.
    /// </summary>
    public bool IsResumeExpanded
    {
        // Starts false, so the first toggle opens the tree.
        get => isResumeExpanded;

        set
        {
            isResumeExpanded = value;
        }
    }

    #endregion

    #region Commandes

    /// <summary>
    /// Gets the value of the toggle expand command.
    /// </summary>
    public ICommand ToggleExpandCommand => toggleExpandCommand ??= new DelegateCommand(ExecuteToggleExpandCommand);

    #endregion

    #region Constructeurs

    public UserControlExtensionSelectionElement()
    {
        InitializeComponent();
    }

    #endregion

    #region Méthodes exécutées des commandes

    /// <summary>
    /// Execute the toggle expand command command.
    /// </summary>
    private void ExecuteToggleExpandCommand()
    {
        // The flag is flipped before the branch, so the branch acts on the new state: false
        // becomes true and opens the tree.
        IsResumeExpanded = !IsResumeExpanded;

        if (IsResumeExpanded)
        {
            ExecuteManipulerMultiSelTreeViewWithTopFocusable();
        }
        else
        {
            ExecuteManipulerMultiSelTreeView();
        }
    }

    /// <summary>
    /// Execute l'ouverture des éléments de la treeview via une action.
    /// </summary>
    private void ExecuteManipulerMultiSelTreeViewWithTopFocusable()
    {
        // The true argument opens every branch; the false third argument is the same in both
        // branches of the toggle, so only the second argument differs.
        TreeViewOpenerHelper.ManipulerMultiSelTreeView(SelectionTreeView, true, false);

        // The hint names the next action, so once the tree is opened it offers to close
        // everything.
        ExpandToggleButton.ToolTip = Traduction.rs_ToutFermer;
    }

    /// <summary>
    /// Execute la fermeture des éléments de la treeview via une action.
    /// </summary>
    private void ExecuteManipulerMultiSelTreeView()
    {
        TreeViewOpenerHelper.ManipulerMultiSelTreeView(SelectionTreeView, false, false);

        // With the tree closed, the hint offers to open everything again.
        ExpandToggleButton.ToolTip = Traduction.rs_ToutOuvrir;
    }
    #endregion
}
