namespace MyBuilder.Engine;

public static partial class ConstanteEngine
{
    /// <summary>
    /// Written from its caller (031's RecuperateurValeursZoneBuilderInitialisationHelper, which calls it EngineConstante):
    /// the sign that makes a podium threshold name a zone, one character, "=" as 030's Alerte and 037's
    /// MoteurAlertesCenter know zone references.
    /// </summary>
    public const string PrefixeZone = "=";
}
