/*
 * Lets one command open or close all six expanders of the panel at once. ToggleExpandCommand is
 * created on first read and runs ToggleExpand. ToggleExpand flips IsResumeExpanded, applies the
 * new state to every expander, and swaps the toggle button's tooltip to the other resource string.
 * The flag starts true, so the first toggle collapses everything.
 */
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using MyCore.FW.Helper;
using GalroVik.RUI.VueModele;

namespace App.Views;

/// <summary>
/// Logique d'interaction pour ExpandablePanel.xaml
/// </summary>
internal sealed partial class ExpandablePanel : System.Windows.Controls.UserControl
{
    #region Ctor
    public ExpandablePanel()
    {
        this.InitializeComponent();
    }
    #endregion

    #region Propriétés indicateurs/unregister
    /// <summary>
    /// Starts true, so the first toggle collapses. Setting the property directly only stores the
    /// flag: the expanders change only through ToggleExpand.
    /// </summary>
    private bool isResumeExpanded = true;
    public bool IsResumeExpanded
    {
        get { return this.isResumeExpanded; }
        set { this.isResumeExpanded = value; }
    }
    #endregion

    #region Propriétés/unregister
    private System.Windows.Input.ICommand? toggleExpandCommand;
    /// <summary>
    /// Built on first access and cached, so every binding gets the same command instance.
    /// </summary>
    public System.Windows.Input.ICommand ToggleExpandCommand => this.toggleExpandCommand ?? (this.toggleExpandCommand = new DelegateCommand(this.ToggleExpand));
    #endregion

    #region Fonction/unregister
    private void ToggleExpand()
    {
        this.IsResumeExpanded = !this.IsResumeExpanded;
        if (this.IsResumeExpanded)
        {
            this.ExpandAll();
        }
        else
        {
            this.CollapseAll();
        }
    }

    private void ExpandAll()
    {
        this.ProjectExpander.IsExpanded = true;
        this.ModeleExpander.IsExpanded = true;
        this.ChampExpander.IsExpanded = true;
        this.ParamExpander.IsExpanded = true;
        this.ListExpander.IsExpanded = true;
        this.FooterExpander.IsExpanded = true;

        this.ExpandAllToggle.ToolTip = MyTranslation.FW.Traduction.rs_ToutFermer;
    }

    private void CollapseAll()
    {
        this.ProjectExpander.IsExpanded = false;
        this.ModeleExpander.IsExpanded = false;
        this.ChampExpander.IsExpanded = false;
        this.ParamExpander.IsExpanded = false;
        this.ListExpander.IsExpanded = false;
        this.FooterExpander.IsExpanded = false;

        this.ExpandAllToggle.ToolTip = MyTranslation.FW.Traduction.rs_ToutOuvrir;
    }
    #endregion
}
