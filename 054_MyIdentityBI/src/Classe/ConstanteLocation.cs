namespace MyIdentity.BI.Classe;
/// <summary>
/// Constantes locatif
/// </summary>
public static class ConstanteLocation
{
    /// <summary>
    /// Nombre de jours avant expiration ou autres.
    /// </summary>
    public const int NB_JOURS_NOTIFICATION_LOCATIF = 7;
}
