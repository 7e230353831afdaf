/*
 * Hosts a ribbon dialog whose bindings resolve against the BuilderPageDC passed in. OK sets
 * DialogResult to true and Cancel or the window's close command set it to false; each path calls
 * cdr(false) on the view model before closing.
 */
using MyKernel.RUI.Vue.Composants;
using MyPage.RUI.VueModele;
using System;
using System.Windows;

namespace Dialogs
{
    internal sealed partial class BuilderPageWindow : MyRibbonWindow
    {
        private readonly BuilderPageDC vueModele;

        public BuilderPageWindow(BuilderPageDC vueModele)
        {
            InitializeComponent();

            this.vueModele = vueModele;

            // DataContext is set after InitializeComponent, so the XAML bindings take this view
            // model as their source.
            this.DataContext = this.vueModele;
        }

        public override String NomUniquePourSizeForm
        {
            get
            {
                return "a";
            }
        }

        protected override void Close_Execute()
        {
            this.DialogResult = false;

            this.vueModele.cdr(false);

            base.Close_Execute();
        }
        private void OkButton_Click(Object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;

            this.vueModele.cdr(false);

            this.Close();
        }
        private void CancelButton_Click(Object sender, RoutedEventArgs e)
        {
            this.Close_Execute();
        }
    }
}
