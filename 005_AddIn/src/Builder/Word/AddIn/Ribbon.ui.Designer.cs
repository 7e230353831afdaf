using Builder.Word.AddIn.Classe;
using Builder.Word.AddIn.MacroMessage;
using Microsoft.Office.Core;
using Microsoft.Office.Tools.Ribbon;
using MyTranslation.FW;
using MyTranslation.FW.MyEnum;
using System;
using System.ComponentModel;

namespace Builder.Word.AddIn
{
    public sealed partial class Ribbon : RibbonBase
    {
        private IContainer components;

        internal RibbonTab tab;

        internal RibbonGroup dataGroup;

        internal RibbonGroup toolsGroup;

        internal RibbonSplitButton languageButton;

        private void Ribbon_Load(object sender, RibbonUIEventArgs e)
        {
            RefreshLabels();
            if (AddInHost.GetThisAddIn().ea().GetLanguageManager()
                .LangueEnCours == EnumLangue.Francais)
            {
                dk.Enabled = false;
                languageButton.Image = ResourceImages.GetFrenchFlagImage();
                return;
            }
            dl.Enabled = false;
            languageButton.Image = ResourceImages.GetEnglishFlagImage();
        }

        private void RefreshLabels()
        {
            tab.Label = ProductPaths.GetProductLabel(EnumProduitAddIn.Builder, includePrefix: true).ToUpperInvariant();
            dataGroup.Label = Traduction.rs_Reporting;
            toolsGroup.Label = Traduction.rs_Outils;
            dl.Label = Traduction.rs_Anglais;
            dl.ScreenTip = dl.Label;
            dk.Label = Traduction.rs_Francais;
            dk.ScreenTip = dk.Label;
            languageButton.Label = Traduction.rs_Langue;
            languageButton.ScreenTip = languageButton.Label;
            df.Label = Traduction.rs_Coller;
            df.ScreenTip = df.Label;
            dh.Label = Traduction.rs_ActualiserLeDocument;
            dh.ScreenTip = dh.Label;
            dg.Label = Traduction.rs_ActualiserSelection;
            dg.ScreenTip = dg.Label;
            dm.Label = Traduction.rs_InformationEltSelected;
            dm.ScreenTip = dm.Label;
            dn.Label = Traduction.rs_InfoAllDocument;
            dn.ScreenTip = dn.Label;
        }

        private void FrenchButton_Click(object sender, RibbonControlEventArgs e)
        {
            AddInHost.GetThisAddIn().ea().GetLanguageManager().ChangerLangue(EnumLangue.Francais);
            Traduction.ChangerCulture(EnumLangue.Francais.GetCultureInfo());
            RefreshLabels();
            dk.Enabled = false;
            dl.Enabled = true;
            languageButton.Image = ResourceImages.GetFrenchFlagImage();
        }

        private void EnglishButton_Click(object sender, RibbonControlEventArgs e)
        {
            AddInHost.GetThisAddIn().ea().GetLanguageManager().ChangerLangue(EnumLangue.Anglais);
            Traduction.ChangerCulture(EnumLangue.Anglais.GetCultureInfo());
            RefreshLabels();
            dl.Enabled = false;
            dk.Enabled = true;
            languageButton.Image = ResourceImages.GetEnglishFlagImage();
        }

        private void PasteButton_Click(object sender, RibbonControlEventArgs e)
        {
            AddInHost.GetThisAddIn().ea().Past();
        }

        private void UpdateDocumentButton_Click(object sender, RibbonControlEventArgs e)
        {
            AddInHost.GetThisAddIn().ea().UpdateDocument();
        }

        private void UpdateSelectionButton_Click(object sender, RibbonControlEventArgs e)
        {
            AddInHost.GetThisAddIn().ea().UpdateSelection();
        }

        private void SelectionInfoButton_Click(object sender, RibbonControlEventArgs e)
        {
            AddInHost.GetThisAddIn().ea().ShowSelectedElementInfo();
        }

        private void DocumentInfoButton_Click(object sender, RibbonControlEventArgs e)
        {
            AddInHost.GetThisAddIn().ea().ShowAllDocumentInfo();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            tab = Factory.CreateRibbonTab();
            dataGroup = Factory.CreateRibbonGroup();
            df = Factory.CreateRibbonButton();
            dg = Factory.CreateRibbonButton();
            dh = Factory.CreateRibbonButton();
            toolsGroup = Factory.CreateRibbonGroup();
            languageButton = Factory.CreateRibbonSplitButton();
            dk = Factory.CreateRibbonButton();
            dl = Factory.CreateRibbonButton();
            dm = Factory.CreateRibbonButton();
            dn = Factory.CreateRibbonButton();
            tab.SuspendLayout();
            dataGroup.SuspendLayout();
            toolsGroup.SuspendLayout();
            SuspendLayout();
            tab.Groups.Add(dataGroup);
            tab.Groups.Add(toolsGroup);
            tab.Label = "Builder";
            tab.Name = "Builder";
            dataGroup.Items.Add(df);
            dataGroup.Items.Add(dg);
            dataGroup.Items.Add(dh);
            dataGroup.Label = "Reporting";
            dataGroup.Name = "cyriTiaReportingGroup";
            df.ControlSize = RibbonControlSize.RibbonControlSizeLarge;
            df.Image = ResourceImages.GetPasteImage();
            df.Label = "Coller la page dans le document";
            df.Name = "collerPageDansDocumentButton";
            df.ShowImage = true;
            df.Click += new RibbonControlEventHandler(PasteButton_Click);
            dg.ControlSize = RibbonControlSize.RibbonControlSizeLarge;
            dg.Image = ResourceImages.GetSelectionImage();
            dg.Label = "Actualiser la sélection";
            dg.Name = "actualiserSelectionButton";
            dg.ShowImage = true;
            dg.Click += new RibbonControlEventHandler(UpdateSelectionButton_Click);
            dh.ControlSize = RibbonControlSize.RibbonControlSizeLarge;
            dh.Image = ResourceImages.GetRefreshImage();
            dh.Label = "Actualiser le document";
            dh.Name = "actualiserDocumentButton";
            dh.ShowImage = true;
            dh.Click += new RibbonControlEventHandler(UpdateDocumentButton_Click);
            toolsGroup.Items.Add(languageButton);
            toolsGroup.Items.Add(dm);
            toolsGroup.Items.Add(dn);
            toolsGroup.Label = "Outils";
            toolsGroup.Name = "cyriTiaToolsGroup";
            languageButton.Items.Add(dk);
            languageButton.Items.Add(dl);
            languageButton.Label = "Langue";
            languageButton.Name = "langueSplitButton";
            dk.Image = ResourceImages.GetFrenchFlagImage();
            dk.Label = "Français";
            dk.Name = "frenchButton";
            dk.ShowImage = true;
            dk.Click += new RibbonControlEventHandler(FrenchButton_Click);
            dl.Image = ResourceImages.GetEnglishFlagImage();
            dl.Label = "Anglais";
            dl.Name = "anglaisButton";
            dl.ShowImage = true;
            dl.Click += new RibbonControlEventHandler(EnglishButton_Click);
            dm.Image = ResourceImages.GetInfoImage();
            dm.Label = "Info Sélection";
            dm.Name = "obteDexSelectionHelperButton";
            dm.ShowImage = true;
            dm.Click += new RibbonControlEventHandler(SelectionInfoButton_Click);
            dn.Image = ResourceImages.GetInfoImage();
            dn.Label = "Info Document";
            dn.Name = "obteDexDocumentHelperButton";
            dn.ShowImage = true;
            dn.Click += new RibbonControlEventHandler(DocumentInfoButton_Click);
            base.Name = "Ribbon";
            base.RibbonType = "Microsoft.Word.Document";
            base.Tabs.Add(tab);
            base.Load += new RibbonUIEventHandler(Ribbon_Load);
            tab.ResumeLayout(false);
            tab.PerformLayout();
            dataGroup.ResumeLayout(false);
            dataGroup.PerformLayout();
            toolsGroup.ResumeLayout(false);
            toolsGroup.PerformLayout();
            ResumeLayout(false);
        }
    }
}
