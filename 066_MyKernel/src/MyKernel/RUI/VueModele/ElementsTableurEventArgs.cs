/*
 * Carries one flag per part of the spreadsheet state checked by ElementsTableur: active zone,
 * internal zones, zones and sheets. The flags are set once in the internal constructor and exposed
 * read-only. They are all false only for the empty instance's result.
 */
using System;

namespace MyKernel.RUI.VueModele;

public sealed class ElementsTableurEventArgs : EventArgs
{
    #region Fields

    private readonly bool _isZoneActiveChanged;
    private readonly bool _isZonesInternesChanged;
    private readonly bool _isZonesChanged;
    private readonly bool _isFeuillesChanged;
    #endregion
    #region Constructeur

    internal ElementsTableurEventArgs(bool isZoneActiveChanged, bool isZonesInternesChanged, bool isZonesChanged, bool isFeuillesChanged)
    {
        _isZoneActiveChanged = isZoneActiveChanged;
        _isZonesInternesChanged = isZonesInternesChanged;
        _isZonesChanged = isZonesChanged;
        _isFeuillesChanged = isFeuillesChanged;
    }
    #endregion
    #region Propriete

    public bool IsZoneActiveChanged => _isZoneActiveChanged;

    public bool IsZonesInternesChanged => _isZonesInternesChanged;

    public bool IsZonesChanged => _isZonesChanged;

    public bool IsFeuillesChanged => _isFeuillesChanged;
    #endregion
}
