namespace VelmeRex.BI.Resources
{
    /// <summary>The error texts of 035, which the theme files alias as `e`; they read none of them.</summary>
    internal static class Erreurs
    {
    }
}
