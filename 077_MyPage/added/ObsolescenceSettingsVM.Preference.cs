using MyKernel.BI.MyPreference;

internal sealed partial class ObsolescenceSettingsVM
{
    /// <summary>Reads the obsolescence pop-up setting from the project's preferences.</summary>
    private void chargerProprietes(PreferenceBase preference)
    {
        m_isAfficherPopupObsolescence = preference.IsAfficherPopupObsolescence;
    }
}
