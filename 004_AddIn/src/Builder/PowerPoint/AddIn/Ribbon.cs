/*
 * Ribbon handlers that translate the labels, switch between French and English, and pass each
 * action button on to MacroMessages. Each handler reaches MacroMessages through
 * AddInGlobals.GetAddIn(), so SetAddIn must already have run before the ribbon loads or any button
 * is clicked. Labels are read from Traduction when the handlers run, which is why relabelling
 * after a culture change shows the new language.
 */
using Builder.PowerPoint.AddIn.Classe;

namespace Builder.PowerPoint.AddIn
{
    public sealed partial class Ribbon : Microsoft.Office.Tools.Ribbon.RibbonBase
    {
        #region Some utils function to manage language

        /// <summary>
        /// After setting the labels, this disables the button of the active language so that only
        /// the other language can be chosen. It also puts that language's flag on the split button.
        /// Any value other than Francais is shown as English.
        /// </summary>
        private void ribbon_Load(object sender, Microsoft.Office.Tools.Ribbon.RibbonUIEventArgs e)
        {
            ribbon_Load();

            if (AddInGlobals.GetAddIn().GetMacroMessages().GetLanguageManager().LangueEnCours == MyTranslation.FW.MyEnum.EnumLangue.Francais)
            {
                frenchButton.Enabled = false;
                languageSplit.Image = ImageResources.GetFrenchFlag();
            }
            else
            {
                languageSplit.Image = ImageResources.GetEnglishFlag();
                englishButton.Enabled = false;
            }
        }

        private void ribbon_Load()
        {
            // The tab shows the rooted product name (root name, a space, then "Builder") in upper
            // case.
            MainTab.Label = ProductCatalog.GetProductPath(EnumProduitAddIn.Builder, true).ToUpperInvariant();
            ReportGroup.Label = MyTranslation.FW.Traduction.rs_Reporting;
            ToolsGroup.Label = MyTranslation.FW.Traduction.rs_Outils;

            englishButton.Label = MyTranslation.FW.Traduction.rs_Anglais;
            // Every screen tip copies the label that was just set, so tips and labels change
            // language together.
            englishButton.ScreenTip = englishButton.Label;
            frenchButton.Label = MyTranslation.FW.Traduction.rs_Francais;
            frenchButton.ScreenTip = frenchButton.Label;
            languageSplit.Label = MyTranslation.FW.Traduction.rs_Langue;
            languageSplit.ScreenTip = languageSplit.Label;

            updateSlideButton.Label = MyTranslation.FW.Traduction.rs_ActualiserLaDiapositive;
            updateSlideButton.ScreenTip = updateSlideButton.Label;
            updatePresentationButton.Label = MyTranslation.FW.Traduction.rs_ActualiserLaPresentation;
            updatePresentationButton.ScreenTip = updatePresentationButton.Label;
            selectedInfoButton.Label = MyTranslation.FW.Traduction.rs_InformationEltSelected;
            selectedInfoButton.ScreenTip = selectedInfoButton.Label;
            allInfoButton.Label = MyTranslation.FW.Traduction.rs_InfoAllPRez;
            allInfoButton.ScreenTip = allInfoButton.Label;
            pasteSplit.Label = MyTranslation.FW.Traduction.rs_Coller;
            pasteSplit.ScreenTip = pasteSplit.Label;
            pasteButton.Label = MyTranslation.FW.Traduction.rs_Coller;
            pasteButton.ScreenTip = pasteButton.Label;
            pasteRedimButton.Label = MyTranslation.FW.Traduction.rs_CollerAvecRedim;
            pasteRedimButton.ScreenTip = pasteRedimButton.Label;
        }

        private void btn_LangueFR_Click(object sender, Microsoft.Office.Tools.Ribbon.RibbonControlEventArgs e)
        {
            // Order matters here: the choice is stored in the language manager, the culture is
            // switched, and only then is ribbon_Load called. Relabelling before the culture switch
            // would keep the old text.
            AddInGlobals.GetAddIn().GetMacroMessages().GetLanguageManager().ChangerLangue(MyTranslation.FW.MyEnum.EnumLangue.Francais);
            MyTranslation.FW.Traduction.ChangerCulture(MyTranslation.FW.MyEnum.EnumLangueHelper.GetCultureInfo(MyTranslation.FW.MyEnum.EnumLangue.Francais));
            ribbon_Load();

            // Swapping the enabled state keeps the disabled button matched to the active language,
            // as at load time.
            frenchButton.Enabled = false;
            englishButton.Enabled = true;
            languageSplit.Image = ImageResources.GetFrenchFlag();
        }

        private void btn_LangueEN_Click(object sender, Microsoft.Office.Tools.Ribbon.RibbonControlEventArgs e)
        {
            // Same sequence as the French handler, this time for Anglais.
            AddInGlobals.GetAddIn().GetMacroMessages().GetLanguageManager().ChangerLangue(MyTranslation.FW.MyEnum.EnumLangue.Anglais);
            MyTranslation.FW.Traduction.ChangerCulture(MyTranslation.FW.MyEnum.EnumLangueHelper.GetCultureInfo(MyTranslation.FW.MyEnum.EnumLangue.Anglais));
            ribbon_Load();

            englishButton.Enabled = false;
            frenchButton.Enabled = true;
            languageSplit.Image = ImageResources.GetEnglishFlag();
        }

        #endregion

        #region Events from Ribbons

        /// <summary>
        /// The action handlers only forward to MacroMessages. The Designer file wires both
        /// pasteSplit and pasteButton to the no-resize paste.
        /// </summary>
        private void btn_UpdateSlide_Click(object sender, Microsoft.Office.Tools.Ribbon.RibbonControlEventArgs e)
        {
            AddInGlobals.GetAddIn().GetMacroMessages().UpdateSlide();
        }

        private void btn_UpdatePresentation_Click(object sender, Microsoft.Office.Tools.Ribbon.RibbonControlEventArgs e)
        {
            AddInGlobals.GetAddIn().GetMacroMessages().UpdatePresentation();
        }

        private void btn_GetInfoElt_Click(object sender, Microsoft.Office.Tools.Ribbon.RibbonControlEventArgs e)
        {
            AddInGlobals.GetAddIn().GetMacroMessages().ShowSelectedInfo();
        }

        private void btn_GetAllInfo_Click(object sender, Microsoft.Office.Tools.Ribbon.RibbonControlEventArgs e)
        {
            AddInGlobals.GetAddIn().GetMacroMessages().ShowAllInfo();
        }

        private void btn_PasteNoRedim_Click(object sender, Microsoft.Office.Tools.Ribbon.RibbonControlEventArgs e)
        {
            AddInGlobals.GetAddIn().GetMacroMessages().Past(false);
        }

        private void btn_PasteRedim_Click(object sender, Microsoft.Office.Tools.Ribbon.RibbonControlEventArgs e)
        {
            // Only pasteRedimButton asks for the paste with resizing.
            AddInGlobals.GetAddIn().GetMacroMessages().Past(true);
        }
        #endregion
    }
}
