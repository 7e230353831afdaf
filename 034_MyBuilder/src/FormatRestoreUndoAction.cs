/*
 * Records a change to a cross-tab's formatting as an undoable step covering three settings: the
 * format model name, the format affectation and the header disposition. The constructor reads the
 * old values from the owner and the new ones from the format view model, so it must be built
 * before the owner is modified. Do and Undo each copy one of these two sets of values onto the
 * owner.
 */
using System.Linq.Expressions;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.Interface;
using MyKernel.RUI.Chart.Tableau;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.Interface;
using MyKernel.RUI.VueModele.MyEnum;
using MyKernel.RUI.VueModele.Tableur;
using MyKernel.RUI.VueModele.Tableur.TableauCroise;
using MyBuilder.BI.BI.Classe;
using MyBuilder.BI.BI.Interface;
using MyBuilder.BI.BI.MyEnum;
using MyBuilder.Engine.MyEnum;
using MyTranslation.FW;
using MyCore.FW.Helper;
using MyException.FW.Classe;
using MyException.FW.Exceptions;
using GalroVik.RUI.VueModele.Interface;
using GalroVik.RUI.VueModele;
using MyKernel.BI.BI.Module;
using MyKernel.RUI.Module;
using MyBuilder.RUI.VueModele.MyEnum;
using MyKernel.RUI.VueModele.NonSerialized;
using MyFile.Data;

internal sealed class FormatRestoreUndoAction : UndoRedoBase
{
    private readonly IFormatTableauCroiseOwner _owner;
    private readonly string _nomModeleFormat;
    private readonly string _nomModeleFormatNouveau;
    private readonly EnumAffectationFormat _affectationFormat;
    private readonly EnumAffectationFormat _affectationNouveau;

    private readonly EnumDispositionEnteteTableau _dispositionEnteteTableau;
    private readonly EnumDispositionEnteteTableau _dispositionEnteteTableauNouveau;

    public FormatRestoreUndoAction(CrossTabFormatVM crossTabFormatVM, IFormatTableauCroiseOwner owner)
    {
        _owner = owner;
        _nomModeleFormat = owner.FormatTableauCroise.NomModeleFormat;
        // The new name comes from the view model's selected report format, not from the owner.
        _nomModeleFormatNouveau = crossTabFormatVM.GetSelectedNomFormatReport();
        _affectationFormat = owner.AffectationFormat;
        _affectationNouveau = crossTabFormatVM.AffectationFormat.Valeur;
        _dispositionEnteteTableau = owner.DispositionEntete;
        _dispositionEnteteTableauNouveau = crossTabFormatVM.Entete.Valeur;
    }

    /// <summary>
    /// Each property is written only when it differs from its target, so a value that is already
    /// current never reaches the owner's setter.
    /// </summary>
    protected override void InternalDo()
    {
        if (this._owner.FormatTableauCroise.NomModeleFormat != this._nomModeleFormatNouveau)
            this._owner.FormatTableauCroise.NomModeleFormat = this._nomModeleFormatNouveau;
        if (this._owner.AffectationFormat != this._affectationNouveau)
            this._owner.AffectationFormat = this._affectationNouveau;
        if (this._owner.DispositionEntete != this._dispositionEnteteTableauNouveau)
            this._owner.DispositionEntete = this._dispositionEnteteTableauNouveau;
    }

    /// <summary>
    /// Mirrors InternalDo with the values captured at construction, so undoing a second time, or
    /// when nothing changed, writes nothing.
    /// </summary>
    protected override void InternalUnDo()
    {
        if (this._owner.FormatTableauCroise.NomModeleFormat != this._nomModeleFormat)
            this._owner.FormatTableauCroise.NomModeleFormat = this._nomModeleFormat;
        if (this._owner.AffectationFormat != this._affectationFormat)
            this._owner.AffectationFormat = this._affectationFormat;
        if (this._owner.DispositionEntete != this._dispositionEnteteTableau)
            this._owner.DispositionEntete = this._dispositionEnteteTableau;
    }

    /// <summary>
    /// Compares the owner's live state with the targets, so the result depends on timing: before
    /// the change is applied it says whether any of the three settings would move, and once they
    /// have been applied it returns false.
    /// </summary>
    protected override bool InternalIsUtile()
    {
        if (this._owner.FormatTableauCroise.NomModeleFormat != this._nomModeleFormatNouveau)
            return true;
        if (this._owner.AffectationFormat != this._affectationNouveau)
            return true;
        if (this._owner.DispositionEntete != this._dispositionEnteteTableauNouveau)
            return true;
        return false;
    }

    public override string GetLibelle()
    {
        return string.Empty;
    }
}
