namespace MyTranslation.FW
{
    public static partial class Traduction
    {
        /// <summary>
        /// Lus par leur nom (appelés par la fenêtre d'enregistrement freemium du Builder : les champs vides du formulaire et le
        /// contrat non accepté).
        /// </summary>
        public static string rs_LeNomDuFormulaireEstVide => GetRessource(nameof(rs_LeNomDuFormulaireEstVide), ResourceStrings.Cult());
        public static string rs_LePrenomDuFormulaireEstVide => GetRessource(nameof(rs_LePrenomDuFormulaireEstVide), ResourceStrings.Cult());
        public static string rs_LeTelephoneDuFormulaireEstVide => GetRessource(nameof(rs_LeTelephoneDuFormulaireEstVide), ResourceStrings.Cult());
        public static string rs_LeMailDuFormulaireEstVide => GetRessource(nameof(rs_LeMailDuFormulaireEstVide), ResourceStrings.Cult());
        public static string rs_LeNomSocieteDuFormulaireEstVide => GetRessource(nameof(rs_LeNomSocieteDuFormulaireEstVide), ResourceStrings.Cult());
        public static string rs_LeContratDoitEtreAccepteDuFormulaire => GetRessource(nameof(rs_LeContratDoitEtreAccepteDuFormulaire), ResourceStrings.Cult());
    }
}
