namespace MyTranslation.FW
{
    public static partial class Traduction
    {
        /// <summary>
        /// Lu par son nom (appelé par MyPage : le nom d'un nouveau dossier de tableaux de bord déjà pris dans son menu).
        /// </summary>
        public static string rs_NomDossierExisteDejaDansCeMenuAChoisirAutreNom => GetRessource(nameof(rs_NomDossierExisteDejaDansCeMenuAChoisirAutreNom), ResourceStrings.Cult());
    }
}
