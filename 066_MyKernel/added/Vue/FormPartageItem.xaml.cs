using MyKernel.RUI.VueModele;

namespace MyKernel.RUI.Vue.Fenetres
{
    /// <summary>
    /// The window in which an item of the project is shared: the users' and groups' rights on it (PartageItemDC),
    /// applied on OK.
    /// </summary>
    public sealed partial class FormPartageItem
    {
        public FormPartageItem(PartageItemDC partageItemDC)
        {
            InitializeComponent();
            DataContext = partageItemDC;
        }

        public override string NomUniquePourSizeForm => nameof(FormPartageItem);
    }
}
