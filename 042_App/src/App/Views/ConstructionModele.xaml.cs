using MyData.RUI.VueModele;
using System.Windows.Controls;
using System.Windows.Input;

namespace App.Views
{
    /// <summary>
    /// Logique d'interaction pour ConstructionModele.xaml
    /// </summary>
    internal sealed partial class ConstructionView : UserControl
    {
        public ConstructionView()
        {
            InitializeComponent();
        }
        private void ModeleAnalyseData_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (this.DataContext is ConstructionModeleVM constructionModele)
            {
                // Any mouse press in the list is previewed here before the list handles it and
                // ends the source fields' highlighting.
                constructionModele.IsSurlignerChampsSourceActif = false;
            }
        }
    }
}
