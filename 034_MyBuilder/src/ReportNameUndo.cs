/*
 * Undo step that renames a report zone. The constructor captures the current zone name and builds
 * the new one from a translated type prefix, a space and the given name, passed through
 * FormatNomZone. Do sets the new name and UnDo sets the captured one.
 */
using System;
using MyBuilder.RUI.VueModele.MyEnum;
using MyBuilder.RUI.VueModele.Ribbon;
using MyCore.FW.Helper;
using MyKernel.RUI.UndoRedo;
using MyTranslation.FW;

internal sealed class ReportNameUndo : UndoRedoBase
{
    #region Fields

    private readonly ProprieteGeneraleVM _ProprieteGeneraleVM;
    private readonly string _FirstFullName;
    private readonly string _SecondFullName;

    #endregion

    #region Properties
    #region Calculated
    #endregion
    #endregion

    #region Constructors

    public ReportNameUndo(ProprieteGeneraleVM pProprieteGeneraleVM, string pFullName, EnumTypeReportVM pEnumTypeReport)
    {
        _ProprieteGeneraleVM = pProprieteGeneraleVM;
        _FirstFullName = _ProprieteGeneraleVM.GetNomZoneReport();

        // Only Invite uses the invite prefix; every other report type gets the list prefix.
        string type = pEnumTypeReport == EnumTypeReportVM.Invite ? Traduction.rs_Invite : Traduction.rs_Liste;
        _SecondFullName = type + " " + pFullName;
        _SecondFullName = _SecondFullName.FormatNomZone();
    }
    #endregion

    #region Methods

    #region Methods Services

    protected override void InternalDo()
    {
        _ProprieteGeneraleVM.SetNomZoneReport(_SecondFullName);
    }

    protected override void InternalUnDo()
    {
        _ProprieteGeneraleVM.SetNomZoneReport(_FirstFullName);
    }

    protected override bool InternalIsUtile()
    {
        // Always recorded, even when the new name equals the current one.
        return true;
    }

    public override string GetLibelle()
    {
        // This step has no label; asking for one throws.
        throw new NotSupportedException();
    }


    #endregion

    #region Methods Calculated
    #endregion

    #region Methods Interface
    #endregion

    #region Methods Static
    #endregion

    #endregion
}
