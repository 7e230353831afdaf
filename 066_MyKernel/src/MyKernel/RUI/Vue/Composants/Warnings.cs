/*
 * Lists warnings as an items control whose generated container for each item is a new Warning
 * control.
 */
namespace MyKernel.RUI.Vue.Composants
{
    using MyCore.FW.Classe;
    using System.Windows;

    [ComplexType]
    public sealed class Warnings : System.Windows.Controls.ItemsControl
    {
        public Warnings()
        {
            
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new Warning();
        }
    }
}
