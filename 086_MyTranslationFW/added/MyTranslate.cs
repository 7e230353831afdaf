namespace MyTranslation.FW
{
    /// <summary>
    /// Hider of the texts that the controls read by numeric key: called signature only, see README "Hidden strings left unreadable".
    /// </summary>
    public static class MyTranslate
    {
        public static string GetMyTexte(int cle) => "";
    }
}
