/*
 * Builds and drives an Excel ribbon tab whose buttons forward each click to the add-in's
 * controller, fetched on every click through AddInHost.GetThisAddIn().GetControleur(), so the
 * ribbon holds no reporting state of its own. InitializeComponent creates the controls, arranges
 * them into groups and wires their events. AppliquerTraduction later rewrites every visible label
 * and screen tip from the current Traduction culture. The two language buttons store the chosen
 * language, switch the culture and then relabel the ribbon. The workbook open and close handlers
 * turn undo and redo on or off from copy files derived from the workbook path, and release the
 * workbook COM wrapper they receive.
 */
namespace Builder.AddIn
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Runtime.InteropServices;
    using Builder.AddIn.Classe;
    using Microsoft.Office.Tools.Ribbon;
    using GalroVik.FW.Annexe;
    using MyTranslation.FW;
    using MyTranslation.FW.MyEnum;


    public sealed partial class Ribbon : RibbonBase
    {
        /// <summary>
        /// Disposed with the ribbon, but only when Dispose runs with disposing true and this
        /// container is not null.
        /// </summary>
        private IContainer components;
        /// <summary>
        /// Holds the five groups in the order reporting, sharing, sources, graphics, tools; its
        /// label is rewritten in upper case by AppliquerTraduction.
        /// </summary>
        internal RibbonTab reportTab;
        internal RibbonGroup reportingGroup;
        internal RibbonGroup sourcesGroup;
        internal RibbonGroup toolsGroup;
        internal RibbonGroup graphicsGroup;
        internal RibbonSeparator reportingSeparator;
        internal RibbonSeparator graphicsSeparator;
        internal RibbonSeparator graphicsSeparatorSecond;
        /// <summary>
        /// Holds the French and English buttons; its image is set to the image of whichever
        /// language was last chosen.
        /// </summary>
        internal RibbonSplitButton languageSplitButton;
        internal RibbonGroup sharingGroup;

        /// <summary>
        /// Reads the Traduction strings of the current culture, so it must run after
        /// Traduction.ChangerCulture for a language switch to show. Each ScreenTip is copied from
        /// its Label, so the Label has to be assigned first or the tip shows the previous text.
        /// </summary>
        private void AppliquerTraduction()
        {
            // When ProductPaths.IsEnabled is true the tab gets a fixed translated title; otherwise
            // it gets the Builder product name. ToUpperInvariant keeps the casing independent of
            // the current culture.
            if (ProductPaths.IsEnabled())
            {
                this.reportTab.Label = Traduction.rs_TelbeZaFreemium.ToUpperInvariant();
            }
            else
            {
                this.reportTab.Label = ProductPaths.GetProductName(EnumProduitAddIn.Builder, true).ToUpperInvariant();
            }

            this.reportingGroup.Label = Traduction.rs_Reporting;
            this.sharingGroup.Label = Traduction.rs_Partage;
            this.sourcesGroup.Label = Traduction.rs_Sources;
            this.graphicsGroup.Label = Traduction.rs_Graphique;
            this.toolsGroup.Label = Traduction.rs_Outils;

            this.editReportingButton.Label = Traduction.rs_CreerModifierReporting;
            this.editReportingButton.ScreenTip = this.editReportingButton.Label;
            this.refreshSourcesButton.Label = Traduction.rs_ActualiserSources;
            this.refreshSourcesButton.ScreenTip = this.refreshSourcesButton.Label;

            // Partage
            this.shareMenu.Label = string.Format(Traduction.rs_DiffuserVersX, ProductPaths.GetProductName(EnumProduitAddIn.Center, true));
            this.shareMenu.ScreenTip = this.shareMenu.Label;
            this.newShareButton.Label = string.Format(Traduction.rs_NouvelleDiffusionVersX, ProductPaths.GetProductName(EnumProduitAddIn.Center, true));
            this.newShareButton.ScreenTip = this.newShareButton.Label;
            this.editShareButton.Label = string.Format(Traduction.rs_ModifierDiffusionVersX, ProductPaths.GetProductName(EnumProduitAddIn.Center, true));
            this.editShareButton.ScreenTip = this.editShareButton.Label;
            this.openMessengerButton.Label = string.Format(Traduction.rs_OuvrirX, ProductPaths.GetProductName(EnumProduitAddIn.Messenger, true));
            this.openMessengerButton.ScreenTip = this.openMessengerButton.Label;

            this.refreshDataButton.Label = Traduction.rs_ActualiserDonnees;
            this.refreshDataButton.ScreenTip = this.refreshDataButton.Label;
            this.zoomDataButton.Label = Traduction.rs_ZoomSurLaDonnee;
            this.zoomDataButton.ScreenTip = this.zoomDataButton.Label;

            this.copyForPowerPointButton.Label = Traduction.rs_CopierPourPowerpoint;
            this.copyForPowerPointButton.ScreenTip = this.copyForPowerPointButton.Label;
            this.copyForWordButton.Label = Traduction.rs_CopierPourWord;
            this.copyForWordButton.ScreenTip = this.copyForWordButton.Label;

            this.deleteButton.Label = Traduction.rs_Supprimer;
            this.deleteButton.ScreenTip = this.deleteButton.Label;
            this.undoButton.Label = Traduction.rs_Annuler;
            this.undoButton.ScreenTip = this.undoButton.Label;
            this.redoButton.Label = Traduction.rs_Retablir;
            this.redoButton.ScreenTip = this.redoButton.Label;
            this.useExcelSourceButton.Label = Traduction.rs_UtiliserSourceExcel;
            this.useExcelSourceButton.ScreenTip = this.useExcelSourceButton.Label;
            this.consolidateButton.Label = Traduction.rs_Consolider;
            this.consolidateButton.ScreenTip = this.consolidateButton.Label;
            this.crossButton.Label = Traduction.rs_Croiser;
            this.crossButton.ScreenTip = this.crossButton.Label;
            this.batchEditButton.Label = Traduction.rs_ModifierParLot;
            this.batchEditButton.ScreenTip = this.batchEditButton.Label;
            this.chartButton.Label = Traduction.rs_Graphique;
            this.chartButton.ScreenTip = this.chartButton.Label;
            this.switchRowsColumnsButton.Label = Traduction.rs_IntervertirLignesColonnes;
            this.switchRowsColumnsButton.ScreenTip = this.switchRowsColumnsButton.Label;
            this.preferencesButton.Label = Traduction.rs_Preferences;
            this.preferencesButton.ScreenTip = this.preferencesButton.Label;
            this.aboutButton.Label = Traduction.rs_AProposEtc;
            this.aboutButton.ScreenTip = this.aboutButton.Label;

            this.englishButton.Label = Traduction.rs_Anglais;
            this.englishButton.ScreenTip = this.englishButton.Label;
            this.frenchButton.Label = Traduction.rs_Francais;
            this.frenchButton.ScreenTip = this.frenchButton.Label;
            this.languageSplitButton.Label = Traduction.rs_Langue;
            this.languageSplitButton.ScreenTip = this.languageSplitButton.Label;

            this.logoutButton.Label = Traduction.rs_Deconnexion;
            this.logoutButton.ScreenTip = this.logoutButton.Label;
        }

        /// <summary>
        /// Turns undo and redo off when Excel reports a FullName that differs from Name, which
        /// Excel does once the workbook has a file path. canclose is left untouched, so the close
        /// goes ahead.
        /// </summary>
        private void OnWorkbookBeforeClose(Microsoft.Office.Interop.Excel.Workbook wkb, ref bool canclose)
        {
          if (wkb.FullName != wkb.Name)
          {
            this.undoButton.Enabled = false;
            this.redoButton.Enabled = false;
          }
         
          // Releases this handler's COM wrapper of the workbook; wkb must not be used after this
          // line.
          Marshal.ReleaseComObject(wkb);
        }

        /// <summary>
        /// Undo is enabled only if the initial copy file for this workbook exists, and redo only if
        /// the final copy file exists. For example, with just the initial copy on disk, undo is on
        /// and redo is off. The method releases the workbook COM wrapper at the end, so callers
        /// must not touch wkb after calling it.
        /// </summary>
        internal void RefreshUndoRedoState(Microsoft.Office.Interop.Excel.Workbook wkb)
        {
            string copyInitial = UndoRedoFilePath.GetCopyInitial(wkb.FullName);
            string copyFinal = UndoRedoFilePath.GetCopyFinal(wkb.FullName);

            this.undoButton.Enabled = System.IO.File.Exists(copyInitial);
            this.redoButton.Enabled = System.IO.File.Exists(copyFinal);

            Marshal.ReleaseComObject(wkb);
        }

        /// <summary>
        /// Hands the opened workbook to RefreshUndoRedoState, which also takes over releasing its
        /// COM wrapper.
        /// </summary>
        private void OnWorkbookOpened(Microsoft.Office.Interop.Excel.Workbook wkb, bool IsOpeningOk)
        {
          this.RefreshUndoRedoState(wkb);
        }

        /// <summary>
        /// Launches the Builder product through the controller, the same call the open-messenger
        /// button makes with a different product.
        /// </summary>
        private void editReportingButton_Click(object sender, RibbonControlEventArgs e)
        {
            AddInHost.GetThisAddIn().GetControleur().LancerProduit(EnumProduitAddIn.Builder);
        }

        /// <summary>
        /// Launches the Cyritia product rather than Builder.
        /// </summary>
        private void refreshSourcesButton_Click(object sender, RibbonControlEventArgs e)
        {
            AddInHost.GetThisAddIn().GetControleur().LancerProduit(EnumProduitAddIn.Cyritia);
        }

        private void refreshDataButton_Click(object sender, RibbonControlEventArgs e)
        {
            // A new empty list is passed on each click.
            AddInHost.GetThisAddIn().GetControleur().ActualiserDonnees(new List<string>());
        }

        private void deleteButton_Click(object sender, RibbonControlEventArgs e)
        {
            // Supprimer
            AddInHost.GetThisAddIn().GetControleur().Supprimer();
        }

        private void zoomDataButton_Click(object sender, RibbonControlEventArgs e)
        {
            AddInHost.GetThisAddIn().GetControleur().ZoomerSurDonnee();
        }

        private void crossButton_Click(object sender, RibbonControlEventArgs e)
        {
            // Croiser
            AddInHost.GetThisAddIn().GetControleur().Croiser();
        }

        private void consolidateButton_Click(object sender, RibbonControlEventArgs e)
        {
            // Consolider
            AddInHost.GetThisAddIn().GetControleur().Consolider();
        }

        private void useExcelSourceButton_Click(object sender, RibbonControlEventArgs e)
        {
            // UtiliserSourceExcel
            AddInHost.GetThisAddIn().GetControleur().ChangerModeSource();
        }

        /// <summary>
        /// Undo and redo share one controller method; true selects undo here and false selects redo
        /// below.
        /// </summary>
        private void undoButton_Click(object sender, RibbonControlEventArgs e)
        {
            // Undo
            AddInHost.GetThisAddIn().GetControleur().AnnulerOuRetablir(true);
        }

        private void redoButton_Click(object sender, RibbonControlEventArgs e)
        {
            // Redo
            AddInHost.GetThisAddIn().GetControleur().AnnulerOuRetablir(false);
        }

        /// <summary>
        /// The order matters: the language is saved in the parameters, then the culture is
        /// switched, and only then are the labels rewritten. Calling AppliquerTraduction first
        /// would redraw the labels in the old language. The chosen button is then disabled so it
        /// cannot be picked again, and the split button takes the same image that
        /// InitializeComponent gives the French button.
        /// </summary>
        private void frenchButton_Click(object sender, RibbonControlEventArgs e)
        {
            // Language FR
            AddInHost.GetThisAddIn().GetControleur().GetParametres().ChangerLangue(EnumLangue.GetFrance);

            Traduction.ChangerCulture(EnumLangueHelper.GetCultureInfo(EnumLangue.GetFrance));

            this.AppliquerTraduction();

            this.frenchButton.Enabled = false;
            this.englishButton.Enabled = true;

            this.languageSplitButton.Image = ResourceImages.GetBitmap12();
        }

        /// <summary>
        /// Mirror of the French handler: save, switch culture, relabel, then swap which language
        /// button is enabled and copy the English button's image onto the split button.
        /// </summary>
        private void englishButton_Click(object sender, RibbonControlEventArgs e)
        {
            // Language EN
            AddInHost.GetThisAddIn().GetControleur().GetParametres().ChangerLangue(EnumLangue.GetEnglish);
            
            Traduction.ChangerCulture(EnumLangueHelper.GetCultureInfo(EnumLangue.GetEnglish));

            this.AppliquerTraduction();

            this.englishButton.Enabled = false;
            this.frenchButton.Enabled = true;

            this.languageSplitButton.Image = ResourceImages.GetBitmap11();
        }

        private void logoutButton_Click(object sender, RibbonControlEventArgs e)
        {
            AddInHost.GetThisAddIn().GetControleur().DeconnexionMessenger();
        }

        private void batchEditButton_Click(object sender, RibbonControlEventArgs e)
        {
            // ModifierParLot
            AddInHost.GetThisAddIn().GetControleur().ModifierPageFiltre();
        }

        private void aboutButton_Click(object sender, RibbonControlEventArgs e)
        {
            AddInHost.GetThisAddIn().GetControleur().ShowAProposClick();
        }

        private void preferencesButton_Click(object sender, RibbonControlEventArgs e)
        {
            // Preference
            AddInHost.GetThisAddIn().GetControleur().ShowPreferenceClick();
        }

        private void chartButton_Click(object sender, RibbonControlEventArgs e)
        {
            AddInHost.GetThisAddIn().GetControleur().InsererGraphique();
        }

        private void switchRowsColumnsButton_Click(object sender, RibbonControlEventArgs e)
        {
            AddInHost.GetThisAddIn().GetControleur().IntervertirLignesColonnes();
        }

        /// <summary>
        /// Wired to the graphics group's dialog launcher in InitializeComponent.
        /// </summary>
        private void graphicsGroup_DialogLauncherClick(object sender, RibbonControlEventArgs e)
        {
            AddInHost.GetThisAddIn().GetControleur().AfficherDialogueGraphique();
        }

        /// <summary>
        /// Each quick chart button passes one fixed Excel chart type: column clustered here, then
        /// stacked bar, line, pie, area and radar below.
        /// </summary>
        private void columnChartButton_Click(object sender, RibbonControlEventArgs e)
        {
            AddInHost.GetThisAddIn().GetControleur().InsererGraphiqueDepuisButton(Microsoft.Office.Interop.Excel.XlChartType.xlColumnClustered);
        }

        private void barChartButton_Click(object sender, RibbonControlEventArgs e)
        {
            AddInHost.GetThisAddIn().GetControleur().InsererGraphiqueDepuisButton(Microsoft.Office.Interop.Excel.XlChartType.xlBarStacked);
        }

        private void lineChartButton_Click(object sender, RibbonControlEventArgs e)
        {
            AddInHost.GetThisAddIn().GetControleur().InsererGraphiqueDepuisButton(Microsoft.Office.Interop.Excel.XlChartType.xlLine);
        }

        private void pieChartButton_Click(object sender, RibbonControlEventArgs e)
        {
            AddInHost.GetThisAddIn().GetControleur().InsererGraphiqueDepuisButton(Microsoft.Office.Interop.Excel.XlChartType.xlPie);
        }

        private void areaChartButton_Click(object sender, RibbonControlEventArgs e)
        {
            AddInHost.GetThisAddIn().GetControleur().InsererGraphiqueDepuisButton(Microsoft.Office.Interop.Excel.XlChartType.xlArea);
        }

        private void radarChartButton_Click(object sender, RibbonControlEventArgs e)
        {
            AddInHost.GetThisAddIn().GetControleur().InsererGraphiqueDepuisButton(Microsoft.Office.Interop.Excel.XlChartType.xlRadar);
        }

        private void copyForPowerPointButton_Click(object sender, RibbonControlEventArgs e)
        {
            // Copy for Powerpoint
            AddInHost.GetThisAddIn().GetControleur().ExporterGraphiquePourPowerpoint();
        }

        private void copyForWordButton_Click(object sender, RibbonControlEventArgs e)
        {
            // Copy for Word
            AddInHost.GetThisAddIn().GetControleur().ExporterGraphiquePourWord();
        }

        private void newShareButton_Click(object sender, RibbonControlEventArgs e)
        {
            // Nouvelle Diffusion
            AddInHost.GetThisAddIn().GetControleur().NouvelleDiffusionMessenger();
        }

        private void editShareButton_Click(object sender, RibbonControlEventArgs e)
        {
            // Modifier Diffusion
            AddInHost.GetThisAddIn().GetControleur().ModifierDiffusionMessenger();
        }

        /// <summary>
        /// Launches the Messenger product through the same controller entry point the reporting
        /// button uses.
        /// </summary>
        private void openMessengerButton_Click(object sender, RibbonControlEventArgs e)
        {
            AddInHost.GetThisAddIn().GetControleur().LancerProduit(EnumProduitAddIn.Messenger);
        }

        /// <summary>
        /// The components container is disposed only on an explicit dispose (disposing true), while
        /// base.Dispose runs in every case.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates every control through Factory and suspends layout while the groups and menus are
        /// filled. It assigns initial names and labels from StringCache, sets images and sizes, and
        /// wires each Click handler and the Load handler before layout resumes. Undo and redo start
        /// disabled until RefreshUndoRedoState enables them. The chart type buttons hide their
        /// labels and show only images. The labels set here are replaced whenever
        /// AppliquerTraduction runs.
        /// </summary>
        private void InitializeComponent()
        {
            this.reportTab = this.Factory.CreateRibbonTab();
            this.reportingGroup = this.Factory.CreateRibbonGroup();
            this.reportingSeparator = this.Factory.CreateRibbonSeparator();
            this.sharingGroup = this.Factory.CreateRibbonGroup();
            this.sourcesGroup = this.Factory.CreateRibbonGroup();
            this.graphicsGroup = this.Factory.CreateRibbonGroup();
            this.graphicsSeparator = this.Factory.CreateRibbonSeparator();
            this.graphicsSeparatorSecond = this.Factory.CreateRibbonSeparator();
            this.toolsGroup = this.Factory.CreateRibbonGroup();
            this.editReportingButton = this.Factory.CreateRibbonButton();
            this.refreshDataButton = this.Factory.CreateRibbonButton();
            this.zoomDataButton = this.Factory.CreateRibbonButton();
            this.deleteButton = this.Factory.CreateRibbonButton();
            this.undoButton = this.Factory.CreateRibbonButton();
            this.redoButton = this.Factory.CreateRibbonButton();
            this.shareMenu = this.Factory.CreateRibbonMenu();
            this.newShareButton = this.Factory.CreateRibbonButton();
            this.editShareButton = this.Factory.CreateRibbonButton();
            this.openMessengerButton = this.Factory.CreateRibbonButton();
            this.copyForPowerPointButton = this.Factory.CreateRibbonButton();
            this.copyForWordButton = this.Factory.CreateRibbonButton();
            this.refreshSourcesButton = this.Factory.CreateRibbonButton();
            this.useExcelSourceButton = this.Factory.CreateRibbonButton();
            this.crossButton = this.Factory.CreateRibbonButton();
            this.consolidateButton = this.Factory.CreateRibbonButton();
            this.batchEditButton = this.Factory.CreateRibbonButton();
            this.chartButton = this.Factory.CreateRibbonButton();
            this.switchRowsColumnsButton = this.Factory.CreateRibbonButton();
            this.columnChartButton = this.Factory.CreateRibbonButton();
            this.lineChartButton = this.Factory.CreateRibbonButton();
            this.pieChartButton = this.Factory.CreateRibbonButton();
            this.barChartButton = this.Factory.CreateRibbonButton();
            this.areaChartButton = this.Factory.CreateRibbonButton();
            this.radarChartButton = this.Factory.CreateRibbonButton();
            this.preferencesButton = this.Factory.CreateRibbonButton();
            this.aboutButton = this.Factory.CreateRibbonButton();
            this.languageSplitButton = this.Factory.CreateRibbonSplitButton();
            this.frenchButton = this.Factory.CreateRibbonButton();
            this.englishButton = this.Factory.CreateRibbonButton();
            this.logoutButton = this.Factory.CreateRibbonButton();
            this.reportTab.SuspendLayout();
            this.reportingGroup.SuspendLayout();
            this.sharingGroup.SuspendLayout();
            this.sourcesGroup.SuspendLayout();
            this.graphicsGroup.SuspendLayout();
            this.toolsGroup.SuspendLayout();
            this.SuspendLayout();
            // 
            // reportTab
            // 
            this.reportTab.Groups.Add(this.reportingGroup);
            this.reportTab.Groups.Add(this.sharingGroup);
            this.reportTab.Groups.Add(this.sourcesGroup);
            this.reportTab.Groups.Add(this.graphicsGroup);
            this.reportTab.Groups.Add(this.toolsGroup);
            this.reportTab.Label = StringCache.Get(-2053356174);
            this.reportTab.Name = StringCache.Get(-2053356174);
            // 
            // reportingGroup
            // 
            this.reportingGroup.Items.Add(this.editReportingButton);
            this.reportingGroup.Items.Add(this.refreshDataButton);
            this.reportingGroup.Items.Add(this.zoomDataButton);
            this.reportingGroup.Items.Add(this.reportingSeparator);
            this.reportingGroup.Items.Add(this.deleteButton);
            this.reportingGroup.Items.Add(this.undoButton);
            this.reportingGroup.Items.Add(this.redoButton);
            this.reportingGroup.Label = StringCache.Get(-2053356213);
            this.reportingGroup.Name = StringCache.Get(-2053356213);
            // 
            // reportingSeparator
            // 
            this.reportingSeparator.Name = StringCache.Get(-2053356252);
            // 
            // sharingGroup
            // 
            this.sharingGroup.Items.Add(this.shareMenu);
            this.sharingGroup.Items.Add(this.copyForPowerPointButton);
            this.sharingGroup.Items.Add(this.copyForWordButton);
            this.sharingGroup.Label = StringCache.Get(-2053356235);
            this.sharingGroup.Name = StringCache.Get(-2053356235);
            // 
            // sourcesGroup
            // 
            this.sourcesGroup.Items.Add(this.refreshSourcesButton);
            this.sourcesGroup.Items.Add(this.useExcelSourceButton);
            this.sourcesGroup.Items.Add(this.crossButton);
            this.sourcesGroup.Items.Add(this.consolidateButton);
            this.sourcesGroup.Items.Add(this.batchEditButton);
            this.sourcesGroup.Label = StringCache.Get(-2053356286);
            this.sourcesGroup.Name = StringCache.Get(-2053356286);
            // 
            // graphicsGroup
            // 
            this.graphicsGroup.Items.Add(this.chartButton);
            this.graphicsGroup.Items.Add(this.graphicsSeparator);
            this.graphicsGroup.Items.Add(this.switchRowsColumnsButton);
            this.graphicsGroup.Items.Add(this.graphicsSeparatorSecond);
            this.graphicsGroup.Items.Add(this.columnChartButton);
            this.graphicsGroup.Items.Add(this.lineChartButton);
            this.graphicsGroup.Items.Add(this.pieChartButton);
            this.graphicsGroup.Items.Add(this.barChartButton);
            this.graphicsGroup.Items.Add(this.areaChartButton);
            this.graphicsGroup.Items.Add(this.radarChartButton);
            this.graphicsGroup.Label = StringCache.Get(-2053356271);
            this.graphicsGroup.Name = StringCache.Get(-2053356271);
            this.graphicsGroup.DialogLauncherClick += new RibbonControlEventHandler(this.graphicsGroup_DialogLauncherClick);
            // 
            // graphicsSeparator
            // 
            this.graphicsSeparator.Name = StringCache.Get(-2053356308);
            // 
            // graphicsSeparatorSecond
            // 
            this.graphicsSeparatorSecond.Name = StringCache.Get(-2053356291);
            // 
            // toolsGroup
            // 
            this.toolsGroup.Items.Add(this.preferencesButton);
            this.toolsGroup.Items.Add(this.aboutButton);
            this.toolsGroup.Items.Add(this.languageSplitButton);
            this.toolsGroup.Items.Add(this.logoutButton);
            this.toolsGroup.Label = StringCache.Get(-2053356342);
            this.toolsGroup.Name = StringCache.Get(-2053356342);
            // 
            // editReportingButton
            // 
            this.editReportingButton.ControlSize = Microsoft.Office.Core.RibbonControlSize.RibbonControlSizeLarge;
            this.editReportingButton.Image = ResourceImages.GetBitmap05();
            this.editReportingButton.Label = StringCache.Get(-2053356326);
            this.editReportingButton.Name = StringCache.Get(-2053356326);
            this.editReportingButton.ShowImage = true;
            this.editReportingButton.Click += new RibbonControlEventHandler(this.editReportingButton_Click);
            // 
            // refreshDataButton
            // 
            this.refreshDataButton.ControlSize = Microsoft.Office.Core.RibbonControlSize.RibbonControlSizeLarge;
            this.refreshDataButton.Image = ResourceImages.GetBitmap02();
            this.refreshDataButton.Label = StringCache.Get(-2053356362);
            this.refreshDataButton.Name = StringCache.Get(-2053356362);
            this.refreshDataButton.ShowImage = true;
            this.refreshDataButton.Click += new RibbonControlEventHandler(this.refreshDataButton_Click);
            // 
            // zoomDataButton
            // 
            this.zoomDataButton.ControlSize = Microsoft.Office.Core.RibbonControlSize.RibbonControlSizeLarge;
            this.zoomDataButton.Image = ResourceImages.GetBitmap27();
            this.zoomDataButton.Label = StringCache.Get(-2053356411);
            this.zoomDataButton.Name = StringCache.Get(-2053356411);
            this.zoomDataButton.ShowImage = true;
            this.zoomDataButton.Click += new RibbonControlEventHandler(this.zoomDataButton_Click);
            // 
            // deleteButton
            // 
            this.deleteButton.Image = ResourceImages.GetBitmap25();
            this.deleteButton.Label = StringCache.Get(-2053356398);
            this.deleteButton.Name = StringCache.Get(-2053356398);
            this.deleteButton.ShowImage = true;
            this.deleteButton.Click += new RibbonControlEventHandler(this.deleteButton_Click);
            // 
            // undoButton
            // 
            this.undoButton.Enabled = false;
            this.undoButton.Image = ResourceImages.GetBitmap26();
            this.undoButton.Label = StringCache.Get(-2053356447);
            this.undoButton.Name = StringCache.Get(-2053356447);
            this.undoButton.ShowImage = true;
            this.undoButton.Click += new RibbonControlEventHandler(this.undoButton_Click);
            // 
            // redoButton
            // 
            this.redoButton.Enabled = false;
            this.redoButton.Image = ResourceImages.GetBitmap21();
            this.redoButton.Label = StringCache.Get(-2053356418);
            this.redoButton.Name = StringCache.Get(-2053356418);
            this.redoButton.ShowImage = true;
            this.redoButton.Click += new RibbonControlEventHandler(this.redoButton_Click);
            // 
            // shareMenu
            // 
            this.shareMenu.ControlSize = Microsoft.Office.Core.RibbonControlSize.RibbonControlSizeLarge;
            this.shareMenu.Image = ResourceImages.GetBitmap17();
            this.shareMenu.Items.Add(this.newShareButton);
            this.shareMenu.Items.Add(this.editShareButton);
            this.shareMenu.Items.Add(this.openMessengerButton);
            this.shareMenu.Label = StringCache.Get(-2053356465);
            this.shareMenu.Name = StringCache.Get(-2053356465);
            // 
            // newShareButton
            // 
            this.newShareButton.Label = StringCache.Get(-2053356510);
            this.newShareButton.Name = StringCache.Get(-2053356510);
            this.newShareButton.ShowImage = true;
            this.newShareButton.Click += new RibbonControlEventHandler(this.newShareButton_Click);
            // 
            // editShareButton
            // 
            this.editShareButton.Label = StringCache.Get(-2053356541);
            this.editShareButton.Name = StringCache.Get(-2053356541);
            this.editShareButton.ShowImage = true;
            this.editShareButton.Click += new RibbonControlEventHandler(this.editShareButton_Click);
            // 
            // openMessengerButton
            // 
            this.openMessengerButton.Label = StringCache.Get(-2053355537);
            this.openMessengerButton.Name = StringCache.Get(-2053355537);
            this.openMessengerButton.ShowImage = true;
            this.openMessengerButton.Click += new RibbonControlEventHandler(this.openMessengerButton_Click);
            // 
            // copyForPowerPointButton
            // 
            this.copyForPowerPointButton.ControlSize = Microsoft.Office.Core.RibbonControlSize.RibbonControlSizeLarge;
            this.copyForPowerPointButton.Image = ResourceImages.GetBitmap07();
            this.copyForPowerPointButton.Label = StringCache.Get(-2053355527);
            this.copyForPowerPointButton.Name = StringCache.Get(-2053355527);
            this.copyForPowerPointButton.ShowImage = true;
            this.copyForPowerPointButton.Click += new RibbonControlEventHandler(this.copyForPowerPointButton_Click);
            // 
            // copyForWordButton
            // 
            this.copyForWordButton.ControlSize = Microsoft.Office.Core.RibbonControlSize.RibbonControlSizeLarge;
            this.copyForWordButton.Image = ResourceImages.GetBitmap08();
            this.copyForWordButton.Label = StringCache.Get(-2053355557);
            this.copyForWordButton.Name = StringCache.Get(-2053355557);
            this.copyForWordButton.ShowImage = true;
            this.copyForWordButton.Click += new RibbonControlEventHandler(this.copyForWordButton_Click);
            // 
            // refreshSourcesButton
            // 
            this.refreshSourcesButton.ControlSize = Microsoft.Office.Core.RibbonControlSize.RibbonControlSizeLarge;
            this.refreshSourcesButton.Image = ResourceImages.GetBitmap03();
            this.refreshSourcesButton.Label = StringCache.Get(-2053355597);
            this.refreshSourcesButton.Name = StringCache.Get(-2053355597);
            this.refreshSourcesButton.ShowImage = true;
            this.refreshSourcesButton.Click += new RibbonControlEventHandler(this.refreshSourcesButton_Click);
            // 
            // useExcelSourceButton
            // 
            this.useExcelSourceButton.ControlSize = Microsoft.Office.Core.RibbonControlSize.RibbonControlSizeLarge;
            this.useExcelSourceButton.Image = ResourceImages.GetBitmap23();
            this.useExcelSourceButton.Label = StringCache.Get(-2053355633);
            this.useExcelSourceButton.Name = StringCache.Get(-2053355633);
            this.useExcelSourceButton.ShowImage = true;
            this.useExcelSourceButton.Click += new RibbonControlEventHandler(this.useExcelSourceButton_Click);
            // 
            // crossButton
            // 
            this.crossButton.ControlSize = Microsoft.Office.Core.RibbonControlSize.RibbonControlSizeLarge;
            this.crossButton.Image = ResourceImages.GetBitmap09();
            this.crossButton.Label = StringCache.Get(-2053355673);
            this.crossButton.Name = StringCache.Get(-2053355673);
            this.crossButton.ShowImage = true;
            this.crossButton.Click += new RibbonControlEventHandler(this.crossButton_Click);
            // 
            // consolidateButton
            // 
            this.consolidateButton.ControlSize = Microsoft.Office.Core.RibbonControlSize.RibbonControlSizeLarge;
            this.consolidateButton.Image = ResourceImages.GetBitmap06();
            this.consolidateButton.Label = StringCache.Get(-2053355661);
            this.consolidateButton.Name = StringCache.Get(-2053355661);
            this.consolidateButton.ShowImage = true;
            this.consolidateButton.Click += new RibbonControlEventHandler(this.consolidateButton_Click);
            // 
            // batchEditButton
            // 
            this.batchEditButton.ControlSize = Microsoft.Office.Core.RibbonControlSize.RibbonControlSizeLarge;
            this.batchEditButton.Image = ResourceImages.GetBitmap18();
            this.batchEditButton.Label = StringCache.Get(-2053355702);
            this.batchEditButton.Name = StringCache.Get(-2053355702);
            this.batchEditButton.ShowImage = true;
            this.batchEditButton.Click += new RibbonControlEventHandler(this.batchEditButton_Click);
            // 
            // chartButton
            // 
            this.chartButton.ControlSize = Microsoft.Office.Core.RibbonControlSize.RibbonControlSizeLarge;
            this.chartButton.Image = ResourceImages.GetBitmap13();
            this.chartButton.Label = StringCache.Get(-2053355743);
            this.chartButton.Name = StringCache.Get(-2053355743);
            this.chartButton.ShowImage = true;
            this.chartButton.Click += new RibbonControlEventHandler(this.chartButton_Click);
            // 
            // switchRowsColumnsButton
            // 
            this.switchRowsColumnsButton.ControlSize = Microsoft.Office.Core.RibbonControlSize.RibbonControlSizeLarge;
            this.switchRowsColumnsButton.Image = ResourceImages.GetBitmap15();
            this.switchRowsColumnsButton.Label = StringCache.Get(-2053355715);
            this.switchRowsColumnsButton.Name = StringCache.Get(-2053355715);
            this.switchRowsColumnsButton.ShowImage = true;
            this.switchRowsColumnsButton.Click += new RibbonControlEventHandler(this.switchRowsColumnsButton_Click);
            // 
            // columnChartButton
            // 
            this.columnChartButton.Image = ResourceImages.GetBitmap13();
            this.columnChartButton.Label = StringCache.Get(-2053355746);
            this.columnChartButton.Name = StringCache.Get(-2053355746);
            this.columnChartButton.ShowImage = true;
            this.columnChartButton.ShowLabel = false;
            this.columnChartButton.Click += new RibbonControlEventHandler(this.columnChartButton_Click);
            // 
            // lineChartButton
            // 
            this.lineChartButton.Image = ResourceImages.GetBitmap16();
            this.lineChartButton.Label = StringCache.Get(-2053355796);
            this.lineChartButton.Name = StringCache.Get(-2053355796);
            this.lineChartButton.ShowImage = true;
            this.lineChartButton.ShowLabel = false;
            this.lineChartButton.Click += new RibbonControlEventHandler(this.lineChartButton_Click);
            // 
            // pieChartButton
            // 
            this.pieChartButton.Image = ResourceImages.GetBitmap22();
            this.pieChartButton.Label = StringCache.Get(-2053355781);
            this.pieChartButton.Name = StringCache.Get(-2053355781);
            this.pieChartButton.ShowImage = true;
            this.pieChartButton.ShowLabel = false;
            this.pieChartButton.Click += new RibbonControlEventHandler(this.pieChartButton_Click);
            // 
            // barChartButton
            // 
            this.barChartButton.Image = ResourceImages.GetBitmap04();
            this.barChartButton.Label = StringCache.Get(-2053355819);
            this.barChartButton.Name = StringCache.Get(-2053355819);
            this.barChartButton.ShowImage = true;
            this.barChartButton.ShowLabel = false;
            this.barChartButton.Click += new RibbonControlEventHandler(this.barChartButton_Click);
            // 
            // areaChartButton
            // 
            this.areaChartButton.Image = ResourceImages.GetBitmap24();
            this.areaChartButton.Label = StringCache.Get(-2053355869);
            this.areaChartButton.Name = StringCache.Get(-2053355869);
            this.areaChartButton.ShowImage = true;
            this.areaChartButton.ShowLabel = false;
            this.areaChartButton.Click += new RibbonControlEventHandler(this.areaChartButton_Click);
            // 
            // radarChartButton
            // 
            this.radarChartButton.Image = ResourceImages.GetBitmap20();
            this.radarChartButton.Label = StringCache.Get(-2053355841);
            this.radarChartButton.Name = StringCache.Get(-2053355841);
            this.radarChartButton.ShowImage = true;
            this.radarChartButton.ShowLabel = false;
            this.radarChartButton.Click += new RibbonControlEventHandler(this.radarChartButton_Click);
            // 
            // preferencesButton
            // 
            this.preferencesButton.Image = ResourceImages.GetBitmap19();
            this.preferencesButton.Label = StringCache.Get(-2053355891);
            this.preferencesButton.Name = StringCache.Get(-2053355891);
            this.preferencesButton.ShowImage = true;
            this.preferencesButton.Click += new RibbonControlEventHandler(this.preferencesButton_Click);
            // 
            // aboutButton
            // 
            this.aboutButton.Image = ResourceImages.GetBitmap01();
            this.aboutButton.Label = StringCache.Get(-2053355932);
            this.aboutButton.Name = StringCache.Get(-2053355932);
            this.aboutButton.ShowImage = true;
            this.aboutButton.Click += new RibbonControlEventHandler(this.aboutButton_Click);
            // 
            // languageSplitButton
            // 
            this.languageSplitButton.Items.Add(this.frenchButton);
            this.languageSplitButton.Items.Add(this.englishButton);
            this.languageSplitButton.Label = StringCache.Get(-2053355920);
            this.languageSplitButton.Name = StringCache.Get(-2053355920);
            // 
            // frenchButton
            // 
            this.frenchButton.Image = ResourceImages.GetBitmap12();
            this.frenchButton.Label = StringCache.Get(-2053355953);
            this.frenchButton.Name = StringCache.Get(-2053355953);
            this.frenchButton.ShowImage = true;
            this.frenchButton.Click += new RibbonControlEventHandler(this.frenchButton_Click);
            // 
            // englishButton
            // 
            this.englishButton.Image = ResourceImages.GetBitmap11();
            this.englishButton.Label = StringCache.Get(-2053355944);
            this.englishButton.Name = StringCache.Get(-2053355944);
            this.englishButton.ShowImage = true;
            this.englishButton.Click += new RibbonControlEventHandler(this.englishButton_Click);
            // 
            // logoutButton
            // 
            this.logoutButton.ControlSize = Microsoft.Office.Core.RibbonControlSize.RibbonControlSizeLarge;
            this.logoutButton.Image = ResourceImages.GetBitmap10();
            this.logoutButton.Label = StringCache.Get(-2053355980);
            this.logoutButton.Name = StringCache.Get(-2053355980);
            this.logoutButton.ShowImage = true;
            this.logoutButton.Click += new RibbonControlEventHandler(this.logoutButton_Click);
            // 
            // Ribbon
            // 
            this.Name = StringCache.Get(-2053356020);
            this.RibbonType = StringCache.Get(-2053356015);
            this.Tabs.Add(this.reportTab);
            this.Load += new RibbonUIEventHandler(this.Ribbon_Load);
            this.reportTab.ResumeLayout(false);
            this.reportTab.PerformLayout();
            this.reportingGroup.ResumeLayout(false);
            this.reportingGroup.PerformLayout();
            this.sharingGroup.ResumeLayout(false);
            this.sharingGroup.PerformLayout();
            this.sourcesGroup.ResumeLayout(false);
            this.sourcesGroup.PerformLayout();
            this.graphicsGroup.ResumeLayout(false);
            this.graphicsGroup.PerformLayout();
            this.toolsGroup.ResumeLayout(false);
            this.toolsGroup.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
