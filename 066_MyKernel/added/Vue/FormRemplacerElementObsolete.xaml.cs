using MyKernel.RUI.VueModele;

namespace MyKernel.RUI.Vue.Fenetres
{
    /// <summary>
    /// Shows an obsolete field or model and offers its replacement (RemplacerChampObsoleteDC).
    /// </summary>
    public sealed partial class FormRemplacerElementObsolete
    {
        public FormRemplacerElementObsolete(RemplacerChampObsoleteDC remplacerChampObsoleteDC)
        {
            InitializeComponent();
            DataContext = remplacerChampObsoleteDC;
        }

        public override string NomUniquePourSizeForm => "FormRemplacerElementObsolete";
    }
}
