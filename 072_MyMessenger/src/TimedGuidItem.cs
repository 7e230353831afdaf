/*
 * Read-only list item that pairs a Guid with a date; the date is formatted once at construction,
 * with hours, by DateTimeHelper, and exposed as fixed text.
 */
using GalroVik.FW.Helper;
using GalroVik.RUI.VueModele;
using System;

internal sealed class TimedGuidItem : VueModeleBase
{
    #region private

    private readonly Guid _guid;
    private readonly string _date;

    #endregion private

    #region constructeur

    public TimedGuidItem(Guid guid, DateTime date)
    {
        _guid = guid;
        _date = DateTimeHelper.ToDateAvecHeures(date);
    }

    #endregion constructeur

    #region propriete

    public Guid Guid
    {
        get { return _guid; }
    }

    public string Date
    {
        get { return _date; }
    }

    #endregion propriete
}
