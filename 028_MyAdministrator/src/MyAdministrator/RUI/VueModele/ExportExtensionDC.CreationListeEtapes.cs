/*
 * Builds the step view models for the export assistant, one per export step, in the same order as
 * ExportEtapeIterators.
 */
namespace MyAdministrator.RUI.VueModele
{
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;
    using MyAdministrator.RUI.VueModele.MyEnum;
    using MyAdministrator.RUI.VueModele.MyEnumHelper;
    using GalroVik.RUI;
    using GalroVik.RUI.VueModele.Interface;
    using MyKernel.RUI.Commun;
    using MyKernel.RUI.VueModele;

    public sealed class ExportExtensionDC : AssistantBaseDC<EnumEtapeExportExtension>, ISpinner
    {
        #region Members and Properties
        /// <summary>
        /// The sequence is lazy, so each enumeration constructs seven new EtapeAssistantVM
        /// instances. Every step gets the same display-name method and this instance as its owner.
        /// </summary>
        protected override IEnumerable<EtapeAssistantVM<EnumEtapeExportExtension>> CreationListeEtapes()
        {
            yield return new EtapeAssistantVM<EnumEtapeExportExtension>(1, EnumEtapeExportExtension.Configuration, EnumEtapeExportExtensionHelper.GetDisplayName, this);
            yield return new EtapeAssistantVM<EnumEtapeExportExtension>(2, EnumEtapeExportExtension.Dashboards, EnumEtapeExportExtensionHelper.GetDisplayName, this);
            yield return new EtapeAssistantVM<EnumEtapeExportExtension>(3, EnumEtapeExportExtension.Diffusions, EnumEtapeExportExtensionHelper.GetDisplayName, this);
            yield return new EtapeAssistantVM<EnumEtapeExportExtension>(4, EnumEtapeExportExtension.Modeles, EnumEtapeExportExtensionHelper.GetDisplayName, this);
            // The leading integer is not unique: ETL reuses 4 after Modeles, and further down
            // Programmations reuses 5 after Groupes. The seven steps therefore carry only five
            // distinct values, 1 to 5.
            yield return new EtapeAssistantVM<EnumEtapeExportExtension>(4, EnumEtapeExportExtension.ETL, EnumEtapeExportExtensionHelper.GetDisplayName, this);
            yield return new EtapeAssistantVM<EnumEtapeExportExtension>(5, EnumEtapeExportExtension.Groupes, EnumEtapeExportExtensionHelper.GetDisplayName, this);
            yield return new EtapeAssistantVM<EnumEtapeExportExtension>(5, EnumEtapeExportExtension.Programmations, EnumEtapeExportExtensionHelper.GetDisplayName, this);
        }
        #endregion
    }
}
