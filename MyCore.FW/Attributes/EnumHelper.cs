namespace MyCore.FW.Attributes
{
    /// <summary>
    ///     Valeurs d'une énumération, lues une fois.
    /// </summary>
    public static partial class EnumHelper<T> where T : struct, Enum
    {
        public static IReadOnlyList<T> Values { get; } = Enum.GetValues<T>();
    }
}
