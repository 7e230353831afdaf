namespace MyKernel.BI.Moteur
{
    /// <summary>
    /// Words that a stored header may hold in place of a value.
    /// </summary>
    public sealed class EnumExpressionFormuleValide
    {
        /// <summary>
        /// The word of the empty value, which a filter writes between angle brackets (Filtre's "&lt;empty&gt;").
        /// </summary>
        public static readonly EnumExpressionFormuleValide AxeBase = new EnumExpressionFormuleValide("empty");

        private EnumExpressionFormuleValide(string value)
        {
            Value = value;
        }

        public string Value { get; }
    }
}
