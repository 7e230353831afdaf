namespace Builder.PowerPoint.AddIn
{
    partial class Ribbon : Microsoft.Office.Tools.Ribbon.RibbonBase
    {
        /// <summary>
        ///Variable nécessaire au concepteur.
        ///</summary>
        private System.ComponentModel.IContainer components = null;

        public Ribbon()
            : base(AddInGlobals.GetFactory().GetRibbonFactory())
        {
            InitializeComponent();
        }

        /// <summary> 

        /// Nettoyage des ressources utilisées.

        /// </summary>

        /// <param name="disposing">true si les ressources managées doivent être supprimées ; sinon, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Code généré par le Concepteur de composants


        /// <summary>Méthode requise pour la prise en charge du concepteur - ne modifiez pas le contenu de cette méthode avec l’éditeur de code.

        /// </summary>

        private void InitializeComponent()
        {
            this.MainTab = this.Factory.CreateRibbonTab();
            this.ReportGroup = this.Factory.CreateRibbonGroup();
            this.pasteSplit = this.Factory.CreateRibbonSplitButton();
            this.pasteButton = this.Factory.CreateRibbonButton();
            this.pasteRedimButton = this.Factory.CreateRibbonButton();
            this.updateSlideButton = this.Factory.CreateRibbonButton();
            this.updatePresentationButton = this.Factory.CreateRibbonButton();
            this.ToolsGroup = this.Factory.CreateRibbonGroup();
            this.languageSplit = this.Factory.CreateRibbonSplitButton();
            this.frenchButton = this.Factory.CreateRibbonButton();
            this.englishButton = this.Factory.CreateRibbonButton();
            this.selectedInfoButton = this.Factory.CreateRibbonButton();
            this.allInfoButton = this.Factory.CreateRibbonButton();
            this.MainTab.SuspendLayout();
            this.ReportGroup.SuspendLayout();
            this.ToolsGroup.SuspendLayout();
            this.SuspendLayout();
            // 
            // MainTab
            // 
            this.MainTab.Groups.Add(this.ReportGroup);
            this.MainTab.Groups.Add(this.ToolsGroup);
            this.MainTab.Label = "tab_Builder";
            this.MainTab.Name = "tab_Builder";
            // 
            // ReportGroup
            // 
            this.ReportGroup.Items.Add(this.pasteSplit);
            this.ReportGroup.Items.Add(this.updateSlideButton);
            this.ReportGroup.Items.Add(this.updatePresentationButton);
            this.ReportGroup.Label = "group_Refresh";
            this.ReportGroup.Name = "group_Refresh";
            // 
            // pasteSplit
            // 
            this.pasteSplit.ControlSize = Microsoft.Office.Core.RibbonControlSize.RibbonControlSizeLarge;
            this.pasteSplit.Image = ImageResources.GetPasteIcon();
            this.pasteSplit.Items.Add(this.pasteButton);
            this.pasteSplit.Items.Add(this.pasteRedimButton);
            this.pasteSplit.Label = "btn_Paste";
            this.pasteSplit.Name = "btn_Paste";
            this.pasteSplit.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.btn_PasteNoRedim_Click);
            // 
            // pasteButton
            // 
            this.pasteButton.Image = ImageResources.GetPasteIcon();
            this.pasteButton.Label = "btn_PasteNoRedim";
            this.pasteButton.Name = "btn_PasteNoRedim";
            this.pasteButton.ShowImage = true;
            this.pasteButton.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.btn_PasteNoRedim_Click);
            // 
            // pasteRedimButton
            // 
            this.pasteRedimButton.Image = ImageResources.GetPasteRedimIcon();
            this.pasteRedimButton.Label = "btn_PasteRedim";
            this.pasteRedimButton.Name = "btn_PasteRedim";
            this.pasteRedimButton.ShowImage = true;
            this.pasteRedimButton.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.btn_PasteRedim_Click);
            // 
            // updateSlideButton
            // 
            this.updateSlideButton.ControlSize = Microsoft.Office.Core.RibbonControlSize.RibbonControlSizeLarge;
            this.updateSlideButton.Image = ImageResources.GetUpdateSlideIcon();
            this.updateSlideButton.Label = "btn_UpdateSlide";
            this.updateSlideButton.Name = "btn_UpdateSlide";
            this.updateSlideButton.ShowImage = true;
            this.updateSlideButton.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.btn_UpdateSlide_Click);
            // 
            // updatePresentationButton
            // 
            this.updatePresentationButton.ControlSize = Microsoft.Office.Core.RibbonControlSize.RibbonControlSizeLarge;
            this.updatePresentationButton.Image = ImageResources.GetUpdatePresentationIcon();
            this.updatePresentationButton.Label = "btn_UpdatePresentation";
            this.updatePresentationButton.Name = "btn_UpdatePresentation";
            this.updatePresentationButton.ShowImage = true;
            this.updatePresentationButton.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.btn_UpdatePresentation_Click);
            // 
            // ToolsGroup
            // 
            this.ToolsGroup.Items.Add(this.languageSplit);
            this.ToolsGroup.Items.Add(this.selectedInfoButton);
            this.ToolsGroup.Items.Add(this.allInfoButton);
            this.ToolsGroup.Label = "grp_Outils";
            this.ToolsGroup.Name = "grp_Outils";
            // 
            // languageSplit
            // 
            this.languageSplit.Items.Add(this.frenchButton);
            this.languageSplit.Items.Add(this.englishButton);
            this.languageSplit.Label = "btn_LangueChoice";
            this.languageSplit.Name = "btn_LangueChoice";
            // 
            // frenchButton
            // 
            this.frenchButton.Image = ImageResources.GetFrenchFlag();
            this.frenchButton.Label = "btn_LangueFR";
            this.frenchButton.Name = "btn_LangueFR";
            this.frenchButton.ShowImage = true;
            this.frenchButton.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.btn_LangueFR_Click);
            // 
            // englishButton
            // 
            this.englishButton.Image = ImageResources.GetEnglishFlag();
            this.englishButton.Label = "btn_LanguEN";
            this.englishButton.Name = "btn_LanguEN";
            this.englishButton.ShowImage = true;
            this.englishButton.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.btn_LangueEN_Click);
            // 
            // selectedInfoButton
            // 
            this.selectedInfoButton.Image = ImageResources.GetInfoIcon();
            this.selectedInfoButton.Label = "btn_GetInfoElt";
            this.selectedInfoButton.Name = "btn_GetInfoElt";
            this.selectedInfoButton.ShowImage = true;
            this.selectedInfoButton.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.btn_GetInfoElt_Click);
            // 
            // allInfoButton
            // 
            this.allInfoButton.Image = ImageResources.GetInfoIcon();
            this.allInfoButton.Label = "btn_GetAllInfo";
            this.allInfoButton.Name = "btn_GetAllInfo";
            this.allInfoButton.ShowImage = true;
            this.allInfoButton.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.btn_GetAllInfo_Click);
            // 
            // Ribbon
            // 
            this.Name = "Ribbon";
            this.RibbonType = "Microsoft.PowerPoint.Presentation";
            this.Tabs.Add(this.MainTab);
            this.Load += new Microsoft.Office.Tools.Ribbon.RibbonUIEventHandler(this.ribbon_Load);
            this.MainTab.ResumeLayout(false);
            this.MainTab.PerformLayout();
            this.ReportGroup.ResumeLayout(false);
            this.ReportGroup.PerformLayout();
            this.ToolsGroup.ResumeLayout(false);
            this.ToolsGroup.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        internal Microsoft.Office.Tools.Ribbon.RibbonTab MainTab;
        internal Microsoft.Office.Tools.Ribbon.RibbonGroup ReportGroup;
        internal Microsoft.Office.Tools.Ribbon.RibbonGroup ToolsGroup;
        internal Microsoft.Office.Tools.Ribbon.RibbonSplitButton pasteSplit;
        internal Microsoft.Office.Tools.Ribbon.RibbonButton pasteButton;
        internal Microsoft.Office.Tools.Ribbon.RibbonButton pasteRedimButton;
        internal Microsoft.Office.Tools.Ribbon.RibbonButton updateSlideButton;
        internal Microsoft.Office.Tools.Ribbon.RibbonButton updatePresentationButton;
        internal Microsoft.Office.Tools.Ribbon.RibbonSplitButton languageSplit;
        internal Microsoft.Office.Tools.Ribbon.RibbonButton frenchButton;
        internal Microsoft.Office.Tools.Ribbon.RibbonButton englishButton;
        internal Microsoft.Office.Tools.Ribbon.RibbonButton selectedInfoButton;
        internal Microsoft.Office.Tools.Ribbon.RibbonButton allInfoButton;
    }
}
