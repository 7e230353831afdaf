namespace MyTranslation.FW
{
    public static partial class Traduction
    {
        /// <summary>
        /// Lus par leur nom (appelés par MyPage : le nom d'un nouveau dossier de tableaux de bord déjà pris dans son menu, la
        /// question posée avant d'écraser un ou plusieurs rapports d'un tableau de bord, les libellés de l'identifiant client et du
        /// Guid d'un tableau de bord intégré).
        /// </summary>
        public static string rs_NomDossierExisteDejaDansCeMenuAChoisirAutreNom => GetRessource(nameof(rs_NomDossierExisteDejaDansCeMenuAChoisirAutreNom), ResourceStrings.Cult());
        public static string rs_ClientId => GetRessource(nameof(rs_ClientId), ResourceStrings.Cult());
        public static string rs_DashboardGuid => GetRessource(nameof(rs_DashboardGuid), ResourceStrings.Cult());
        public static string rs_VVAppretezAEcraserXVVContinuer => GetRessource(nameof(rs_VVAppretezAEcraserXVVContinuer), ResourceStrings.Cult());
    }
}
