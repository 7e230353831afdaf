using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using MyKernel.BI.BI.MyEnum;

namespace MyKernel.RUI.Vue.ProprietesAttacheds;

public static partial class VariablesAttached
{
    /// <summary>
    /// Opens under the button the variables of its type; the chosen one is inserted at the caret of
    /// the text box to fill.
    /// </summary>
    private static void SetBoutonClick(object sender, RoutedEventArgs e)
    {
        var bouton = (Button)sender;
        var menu = new ContextMenu { PlacementTarget = bouton, Placement = PlacementMode.Bottom };
        foreach (var variable in EnumVariablesHelper.GetVariablesSelonType(GetTypeVariable(bouton)))
        {
            var libelle = variable.GetLibelle();
            var item = new MenuItem { Header = libelle };
            item.Click += (_, _) =>
            {
                if (GetControlARemplir(bouton) is TextBox texte)
                {
                    var position = texte.CaretIndex;
                    texte.Text = (texte.Text ?? string.Empty).Insert(position, libelle);
                    texte.CaretIndex = position + libelle.Length;
                    texte.Focus();
                }
            };
            menu.Items.Add(item);
        }

        menu.IsOpen = true;
    }
}
