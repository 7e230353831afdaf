/*
 * Records an undoable change to a report's listing properties. Four flags are saved before and
 * after the change: the field-name zone, the listing label display, distinct and auto filter. The
 * totals' own change step is added as a sub-action. Do writes the after values and UnDo writes the
 * before values, each touching only a flag whose current value differs.
 */
using MyBuilder.RUI.VueModele;
using MyKernel.RUI.UndoRedo;

internal sealed class ListingPropertiesUndoRedo : UndoRedoBase
{
    private readonly ReportVM reportVM;
    private readonly bool _boolAvant;
    private readonly bool _boolApres;
    private readonly bool hasDescriptionChampAvant;
    private readonly bool hasDescriptionChampApres;
    private readonly bool hasUnitesChampAvant;
    private readonly bool hasUnitesChampApres;
    private readonly bool hasSourceChampAvant;
    private readonly bool hasSourceChampApres;

    /// <summary>
    /// Before values are read from the report's stored listing properties and after values from the
    /// edited view model. If the edits were already applied, both would match and InternalIsUtile
    /// would return false.
    /// </summary>
    public ListingPropertiesUndoRedo(ListingPropertyVM proprietesApres, ReportVM reportVM)
    {
        this.reportVM = reportVM;
        _boolAvant = reportVM.ObjetBinded.ProprieteListing.HasZoneNomChamp;
        _boolApres = proprietesApres.HasZoneNomChamp;
        hasDescriptionChampAvant = reportVM.ObjetBinded.ProprieteListing.IsAfficheLibelleListing;
        hasDescriptionChampApres = proprietesApres.IsAfficheLibelleListing;
        hasUnitesChampAvant = reportVM.ObjetBinded.ProprieteListing.IsDistinct;
        hasUnitesChampApres = proprietesApres.IsDistinct;
        hasSourceChampAvant = reportVM.ObjetBinded.ProprieteListing.IsFiltreAuto;
        hasSourceChampApres = proprietesApres.IsFiltreAuto;
        // Totals changes are handled by their own undo step rather than saved here.
        AddSousAction(proprietesApres.Totaux.CreerUndoRedoPourChangementPropriete());
    }

    protected override void InternalDo()
    {
        // Each flag is compared before it is written, so redoing an already applied state changes
        // nothing.
        if (reportVM.ProprieteListing.ObjetBinded.HasZoneNomChamp != _boolApres)
        {
            reportVM.ProprieteListing.ObjetBinded.HasZoneNomChamp = _boolApres;
        }

        // The label and distinct flags use the view model's get/set methods, HasZoneNomChamp is
        // set on the bound object, and IsFiltreAuto is set through the view model property.
        if (reportVM.ProprieteListing.GetIsAfficheLibelleListing() != hasDescriptionChampApres)
        {
            reportVM.ProprieteListing.SetIsAfficheLibelleListing(hasDescriptionChampApres);
        }

        if (reportVM.ProprieteListing.GetIsDistinct() != hasUnitesChampApres)
        {
            reportVM.ProprieteListing.SetIsDistinct(hasUnitesChampApres);
        }

        if (reportVM.ProprieteListing.IsFiltreAuto != hasSourceChampApres)
        {
            reportVM.ProprieteListing.IsFiltreAuto = hasSourceChampApres;
        }
    }

    /// <summary>
    /// Mirrors InternalDo, restoring the before values in the same flag order.
    /// </summary>
    protected override void InternalUnDo()
    {
        if (reportVM.ProprieteListing.ObjetBinded.HasZoneNomChamp != _boolAvant)
        {
            reportVM.ProprieteListing.ObjetBinded.HasZoneNomChamp = _boolAvant;
        }

        if (reportVM.ProprieteListing.GetIsAfficheLibelleListing() != hasDescriptionChampAvant)
        {
            reportVM.ProprieteListing.SetIsAfficheLibelleListing(hasDescriptionChampAvant);
        }

        if (reportVM.ProprieteListing.GetIsDistinct() != hasUnitesChampAvant)
        {
            reportVM.ProprieteListing.SetIsDistinct(hasUnitesChampAvant);
        }

        if (reportVM.ProprieteListing.IsFiltreAuto != hasSourceChampAvant)
        {
            reportVM.ProprieteListing.IsFiltreAuto = hasSourceChampAvant;
        }
    }

    /// <summary>
    /// Returns true as soon as any of the four flags changed; the totals sub-action is not checked
    /// here.
    /// </summary>
    protected override bool InternalIsUtile()
    {
        if (_boolAvant != _boolApres)
        {
            return true;
        }

        if (hasDescriptionChampAvant != hasDescriptionChampApres)
        {
            return true;
        }

        if (hasUnitesChampAvant != hasUnitesChampApres)
        {
            return true;
        }

        if (hasSourceChampAvant != hasSourceChampApres)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Empty label: this step gives no description text of its own.
    /// </summary>
    public override string GetLibelle()
    {
        return string.Empty;
    }
}
