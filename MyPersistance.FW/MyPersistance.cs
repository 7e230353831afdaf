namespace MyPersistance.FW
{
    /// <summary>
    /// Noms de clés persistantes partagés : chaque rs_X vaut "X".
    /// </summary>
    public static partial class MyPersistance
    {
        public const string rs_CleProgrammation = "CleProgrammation";
        public const string rs_DateLastSending = "DateLastSending";
        public const string rs_Enumerateur = "Enumerateur";
        public const string rs_ErrorEmail = "ErrorEmail";
        public const string rs_Frequence = "Frequence";
        public const string rs_ID = "ID";
        public const string rs_InfoExtension = "InfoExtension";
        public const string rs_IsPublic = "IsPublic";
        public const string rs_Name = "Name";
        public const string rs_Nom = "Nom";
        public const string rs_PersistantPoint = "PersistantPoint";
        public const string rs_Programmes = "Programmes";
        public const string rs_StopIfError = "StopIfError";
        public const string rs_TypeProgramme = "TypeProgramme";
        public const string rs_X = "X";
        public const string rs_Y = "Y";
    }
}
