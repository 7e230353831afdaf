namespace Builder.AddIn
{
    using Builder.AddIn.Classe;
    using Microsoft.Office.Tools.Ribbon;
    using MyTranslation.FW.MyEnum;

    public sealed partial class Ribbon
    {
        internal RibbonButton editReportingButton;
        internal RibbonButton refreshDataButton;
        internal RibbonButton zoomDataButton;
        internal RibbonButton deleteButton;
        internal RibbonButton undoButton;
        internal RibbonButton redoButton;
        internal RibbonMenu shareMenu;
        internal RibbonButton newShareButton;
        internal RibbonButton editShareButton;
        internal RibbonButton openMessengerButton;
        internal RibbonButton copyForPowerPointButton;
        internal RibbonButton copyForWordButton;
        internal RibbonButton refreshSourcesButton;
        internal RibbonButton useExcelSourceButton;
        internal RibbonButton crossButton;
        internal RibbonButton consolidateButton;
        internal RibbonButton batchEditButton;
        internal RibbonButton chartButton;
        internal RibbonButton switchRowsColumnsButton;
        internal RibbonButton columnChartButton;
        internal RibbonButton lineChartButton;
        internal RibbonButton pieChartButton;
        internal RibbonButton barChartButton;
        internal RibbonButton areaChartButton;
        internal RibbonButton radarChartButton;
        internal RibbonButton preferencesButton;
        internal RibbonButton aboutButton;
        internal RibbonButton frenchButton;
        internal RibbonButton englishButton;
        internal RibbonButton logoutButton;

        public Ribbon()
            : base(AddInHost.GetApplicationFactory().GetRibbonFactory())
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Sets the captions in the saved language, disables the button of the active language and
        /// follows the workbooks that open and close, for the undo and redo buttons.
        /// </summary>
        private void Ribbon_Load(object sender, RibbonUIEventArgs e)
        {
            this.AppliquerTraduction();

            bool isFrancais = AddInHost.GetThisAddIn().GetMacroMessages().GetLanguageManager().LangueEnCours == EnumLangue.Francais;
            this.frenchButton.Enabled = !isFrancais;
            this.englishButton.Enabled = isFrancais;
            this.languageSplitButton.Image = isFrancais ? ResourceImages.GetBitmap12() : ResourceImages.GetBitmap11();

            AddInHost.GetThisAddIn().Application.WorkbookBeforeClose += this.OnWorkbookBeforeClose;
            AddInHost.GetThisAddIn().WorkbookOpened += this.OnWorkbookOpened;
        }
    }
}
