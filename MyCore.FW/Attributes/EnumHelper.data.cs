namespace MyCore.FW.Attributes
{
    /// <summary>
    /// Valeurs d'une énumération, dans l'ordre de leurs valeurs numériques.
    /// </summary>
    public static class EnumHelper<T> where T : struct, Enum
    {
        public static IReadOnlyList<T> Values { get; } = Enum.GetValues<T>();
    }
}
