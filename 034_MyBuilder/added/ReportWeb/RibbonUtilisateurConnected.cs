using System.Windows.Controls.Ribbon;

namespace MyKernel.RUI.Vue.Composants
{
    /// <summary>
    /// The ribbon's group that names the user signed in to the project; its content comes from the view that holds it.
    /// </summary>
    public sealed class RibbonUtilisateurConnected : RibbonGroup
    {
    }
}
