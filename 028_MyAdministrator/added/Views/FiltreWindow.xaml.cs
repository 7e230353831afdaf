using GalroVik.RUI.Vue.Fenetres;

namespace App.Views
{
    /// <summary>A user's filter on a field of the published models: the field, the operator and the values.</summary>
    internal sealed partial class FiltreWindow : MyWindow
    {
        internal FiltreWindow(ChampFiltreVM vueModele)
        {
            InitializeComponent();
            DataContext = vueModele;
        }

        public override string NomUniquePourSizeForm => nameof(FiltreWindow);
    }
}
