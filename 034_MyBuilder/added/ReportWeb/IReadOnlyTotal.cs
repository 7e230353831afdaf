using MyBuilder.Engine.Interface;

namespace MyBuilder.RUI.VueModele
{
    /// <summary>
    /// What the report's field moves read on a total.
    /// </summary>
    internal static class TotalPresentationHelper
    {
        extension(IReadOnlyTotal total)
        {
            /// <summary>
            /// A sub-total grouped on another field, whose place in the table depends on that field.
            /// </summary>
            internal bool PosePresentationLibre => total.RegroupementSur != null;
        }
    }
}
