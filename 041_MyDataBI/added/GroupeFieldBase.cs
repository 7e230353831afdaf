namespace MyData.BI.Persistance.Classe
{
    /// <summary>
    /// Keys of the persisted groups: SerHeritageSave marks a model level sent with its name alone, which
    /// a load reads without full hydration.
    /// </summary>
    internal static class GroupeFieldBase
    {
        internal static class Message
        {
            internal const string SerHeritageSave = nameof(SerHeritageSave);
        }
    }
}
