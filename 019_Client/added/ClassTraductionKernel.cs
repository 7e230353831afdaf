namespace MyKernel.Translation
{
    /// <summary>
    /// The kernel's persistence keys that the zoom reads from a report's cell comment (README, Hidden strings: each
    /// key takes its member's name).
    /// </summary>
    internal static class ClassTraductionKernel
    {
        /// <summary>The key of the properties shown in a zoom.</summary>
        internal const string Texte000 = nameof(Texte000);

        /// <summary>The same key in the older format.</summary>
        internal const string Texte001 = nameof(Texte001);
    }
}
