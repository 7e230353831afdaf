/*
 * Window that edits a messenger condition: the given view model becomes its data context right
 * after the XAML loads, and the window returns a fixed identifier through NomUniquePourSizeForm.
 */
using GalroVik.RUI.Vue.Fenetres;
using MyMessenger.RUI.VueModele;

namespace App.Search;

/// <summary>
/// Logique d'interaction pour FormConditionMessenger.xaml
/// </summary>
internal sealed partial class ConditionMessengerWindow : MyWindow
{

    #region Constructeurs

    public ConditionMessengerWindow(ConditionMessengerVM condition)
    {
        InitializeComponent();
        DataContext = condition;
    }

    #endregion Constructeurs

    #region Propriétés

    public override string NomUniquePourSizeForm => "C4FEA74E-F6B7-446F-A906-E76A0B25A756";

    #endregion Propriétés

}
