namespace MyTranslation.FW
{
    /// <summary>
    /// Textes appelés par l'Administrator (028) et le gestionnaire du serveur (084), absents des parties de Traduction, lus comme les autres par leur clé
    /// </summary>
    public static partial class Traduction
    {
        public static string rs_SystemError => GetRessource("rs_SystemError", ResourceStrings.Cult());

        public static string rs_PosteActuel => GetRessource("rs_PosteActuel", ResourceStrings.Cult());

        public static string rs_VVArreterProgrammationX => GetRessource("rs_VVArreterProgrammationX", ResourceStrings.Cult());

        public static string rs_VVArreterReportX => GetRessource("rs_VVArreterReportX", ResourceStrings.Cult());

        public static string rs_MyEveryone => GetRessource("rs_MyEveryone", ResourceStrings.Cult());

        public static string rs_ServiceServerAlnenexHoteGerantTCPIP => GetRessource("rs_ServiceServerAlnenexHoteGerantTCPIP", ResourceStrings.Cult());

        public static string rs_VVArreterDiffusionX => GetRessource("rs_VVArreterDiffusionX", ResourceStrings.Cult());

        public static string rs_VVArreterETLX => GetRessource("rs_VVArreterETLX", ResourceStrings.Cult());

        public static string rs_WizWiz => GetRessource("rs_WizWiz", ResourceStrings.Cult());

        public static string rs_PathMySystem => GetRessource("rs_PathMySystem", ResourceStrings.Cult());

        public static string rs_NomMySystemUnique => GetRessource("rs_NomMySystemUnique", ResourceStrings.Cult());

        public static string rs_AucunService => GetRessource("rs_AucunService", ResourceStrings.Cult());

        public static string rs_TranstioninstallationService => GetRessource("rs_TranstioninstallationService", ResourceStrings.Cult());

        public static string rs_TransitionDesinstallationService => GetRessource("rs_TransitionDesinstallationService", ResourceStrings.Cult());

        public static string rs_TransitioningDemarrageService => GetRessource("rs_TransitioningDemarrageService", ResourceStrings.Cult());

        public static string rs_TransitionArretService => GetRessource("rs_TransitionArretService", ResourceStrings.Cult());

        public static string rs_XTermine => GetRessource("rs_XTermine", ResourceStrings.Cult());

        public static string rs_ActuallySMTPServerNotManageOauth => GetRessource("rs_ActuallySMTPServerNotManageOauth", ResourceStrings.Cult());
    }
}
