namespace VelmeRex.BI
{
    /// <summary>
    /// A user's role on a Center project: reading its dashboards, or writing them.
    /// </summary>
    public enum EnumRole
    {
        LectureProjet,
        EcritureProjet
    }
}
