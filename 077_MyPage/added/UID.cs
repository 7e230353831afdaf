namespace MyPage.RUI.VueModele
{
    /// <summary>A new unique name, such as a selector's.</summary>
    internal static class UID
    {
        internal static string GetNewUID() => System.Guid.NewGuid().ToString();
    }
}
