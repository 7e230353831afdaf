/*
 * Window whose view is bound to the connection editor view model passed in, with a fixed key for
 * saved size.
 */
using System.Windows;
using GalroVik.RUI.Vue.Fenetres;

namespace App.Views
{
    internal sealed partial class ConnexionBaseDeDonneeWindow : MyWindow
    {
        public ConnexionBaseDeDonneeWindow(ConnexionEditorVM factory)
        {
            this.InitializeComponent();

            this.DataContext = factory;
        }

        public override string NomUniquePourSizeForm => StringDecoder.GetText(-1034652734);

    }
}
