/*
 * Carries event data for a change in connection state: a service name, a ServeurSecondaire and an
 * EnumEtatConnexion, all set once at construction. Only the server and the state are exposed,
 * through read-only properties.
 */
using System;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.MyEnum;

internal sealed class ConnectionStateChangedEventArgs : EventArgs
{
    #region
    private readonly string m_sNomService;
    private readonly ServeurSecondaire m_oServiceWin32;
    private readonly EnumEtatConnexion m_eEnumEtatConnexion;
    #endregion
    #region Constructeur
    /// <summary>
    /// Stores the arguments as given, without checks, so a null server or name reaches subscribers
    /// unchanged.
    /// </summary>
    public ConnectionStateChangedEventArgs(string psNomService, ServeurSecondaire poServiceWin32, EnumEtatConnexion psEnumEtatConnexion)
    {
        m_sNomService = psNomService;
        m_oServiceWin32 = poServiceWin32;
        m_eEnumEtatConnexion = psEnumEtatConnexion;
    }
    #endregion
    public ServeurSecondaire Serveur => m_oServiceWin32;
    public EnumEtatConnexion EtatConnexion => m_eEnumEtatConnexion;
}
