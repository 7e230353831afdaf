namespace MyTranslation.FW
{
    public static partial class Traduction
    {
        /// <summary>
        /// Lu par son nom dans les ressources de traduction (appelé par VelmeRex.BI : le nom d'une couleur par défaut d'un
        /// nuancier, formaté avec son numéro).
        /// </summary>
        public static string rs_Color1Num => GetRessource(nameof(rs_Color1Num), string.Empty);

        /// <summary>
        /// Lus par leur nom dans les ressources de traduction (appelés par MyAdministrator.BI : le bilan d'un import de
        /// groupes, formaté avec le nombre d'utilisateurs et la licence).
        /// </summary>
        public static string rs_XUtilisateursYSontEnAttenteActivation => GetRessource(nameof(rs_XUtilisateursYSontEnAttenteActivation), string.Empty);

        public static string rs_XUtilisateursYOntEteDesactived => GetRessource(nameof(rs_XUtilisateursYOntEteDesactived), string.Empty);
    }
}
