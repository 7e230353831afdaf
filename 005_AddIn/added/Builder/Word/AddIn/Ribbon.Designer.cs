namespace Builder.Word.AddIn
{
    using Microsoft.Office.Tools.Ribbon;

    public sealed partial class Ribbon
    {
        internal RibbonButton df;
        internal RibbonButton dg;
        internal RibbonButton dh;
        internal RibbonButton dk;
        internal RibbonButton dl;
        internal RibbonButton dm;
        internal RibbonButton dn;

        public Ribbon()
            : base(AddInHost.GetFactory().GetRibbonFactory())
        {
            InitializeComponent();
        }
    }
}
