/*
 * Window that shows a ListVM through its XAML bindings and gives the MyWindow base the constant
 * NomUniquePourSizeForm key "RtpConsigne".
 */
using GalroVik.RUI.Vue.Fenetres;
using MyTranslation.FW;
using System.Windows.Controls;

namespace App.Views
{
    /// <summary>
    /// Logique d'interaction pour ContextWindow3.xaml
    /// </summary>
    internal sealed partial class ContextWindow3 : MyWindow
    {
        internal ContextWindow3(ListVM dataContext)
        {
            this.InitializeComponent();
            this.DataContext = dataContext;
        }

        public override string NomUniquePourSizeForm
        {
            get { return "RtpConsigne"; }
        }
    }
}
