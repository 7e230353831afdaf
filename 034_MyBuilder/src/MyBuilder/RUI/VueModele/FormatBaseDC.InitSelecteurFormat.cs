/*
 * Fills the format selector with entries that pair a translated label with a FormatHelper format
 * code. The list covers the date and time formats plus the "other" and "custom date" choices.
 */
using System.Collections.ObjectModel;
using MyBuilder.BI.BI.Classe;
using GalroVik.RUI.VueModele.Interface;
using MyKernel.RUI.VueModele;
using MyTranslation.FW;

namespace MyBuilder.RUI.VueModele;

/// <inheritdoc/>
public abstract partial class FormatBaseDC : ProprieteVueModeleIsValideBase, ISelectionAnnulable
{
    #region Methodes

    #region Normale
    /// <summary>
    /// Each item gets the collection it belongs to; the new collection is assigned to
    /// _SelecteurFormats before the items are built.
    /// </summary>
    private void InitSelecteurFormat()
    {
        // A new collection is created on each call, so running this again replaces the list rather
        // than appending duplicates.
        _SelecteurFormats = new ObservableCollection<NommableValeurVM<string>>();
        // The order of the Add calls is the order of entries in the collection. AUTRE and
        // DATE_PERSONNALISEE come before the fixed date and time formats.
        _SelecteurFormats.Add(new(Traduction.mw_AutreFormat, FormatHelper.AUTRE, _SelecteurFormats));
        _SelecteurFormats.Add(new(Traduction.mw_DatePersonnalisee, FormatHelper.DATE_PERSONNALISEE, _SelecteurFormats));
        _SelecteurFormats.Add(new(Traduction.mw_DateCourte, FormatHelper.DATE_CURT, _SelecteurFormats));
        _SelecteurFormats.Add(new(Traduction.mw_DateComplete, FormatHelper.DATE_COMPLETE, _SelecteurFormats));
        _SelecteurFormats.Add(new(Traduction.mw_DateEtHeureComplete, FormatHelper.DATE_ET_HEURE_COMPLETE, _SelecteurFormats));
        _SelecteurFormats.Add(new(Traduction.mw_DateEtHeureCourte, FormatHelper.DATE_ET_HEURE_CURT, _SelecteurFormats));
        _SelecteurFormats.Add(new(Traduction.mw_CourtDateetLongHeure, FormatHelper.COURT_DATE_ET_LONG_HEURE, _SelecteurFormats));
        _SelecteurFormats.Add(new(Traduction.mw_LongDateetCourtHeure, FormatHelper.LONG_DATE_ET_COURT_HEURE, _SelecteurFormats));
        _SelecteurFormats.Add(new(Traduction.mw_DateMoisEtHeureEA, FormatHelper.DATE_MOIS_ET_HEURE_EA, _SelecteurFormats));
        _SelecteurFormats.Add(new(Traduction.mw_HeureCourte, FormatHelper.HEURE_CURT, _SelecteurFormats));
        _SelecteurFormats.Add(new(Traduction.mw_HeureEA, FormatHelper.HEURE_EA, _SelecteurFormats));
        _SelecteurFormats.Add(new(Traduction.mw_HeureCompleteAMPM, FormatHelper.HEURE_COMPLETE_AMPM, _SelecteurFormats));
        // Thirteen entries in all. Adding a format means adding both a translated label and a
        // FormatHelper code here.
        _SelecteurFormats.Add(new(Traduction.mw_HeureAMPM, FormatHelper.HEURE_AMPM, _SelecteurFormats));
    }
    #endregion

    #endregion
}
