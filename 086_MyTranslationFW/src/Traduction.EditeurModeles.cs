namespace MyTranslation.FW
{
    /// <summary>
    /// Textes appelés par l'éditeur de modèles de données (042 MyData) et absents des parties de Traduction, lus comme les autres par leur clé
    /// </summary>
    public static partial class Traduction
    {
        public static string rs_AucunProblemeTrouve => GetRessource("rs_AucunProblemeTrouve", ResourceStrings.Cult());

        public static string rs_DecoAutomatiqueProjetQueDataEstUtiliseConnexionPerdue => GetRessource("rs_DecoAutomatiqueProjetQueDataEstUtiliseConnexionPerdue", ResourceStrings.Cult());

        public static string rs_ErreurDeChargementDuModele => GetRessource("rs_ErreurDeChargementDuModele", ResourceStrings.Cult());

        public static string rs_ErreurDeLicencePourLeModele => GetRessource("rs_ErreurDeLicencePourLeModele", ResourceStrings.Cult());

        public static string rs_FonctionNonSupporte => GetRessource("rs_FonctionNonSupporte", ResourceStrings.Cult());

        public static string rs_LeModelenEstPlusAccessibleVerifierEtSyncHostRelancerLeCalcul => GetRessource("rs_LeModelenEstPlusAccessibleVerifierEtSyncHostRelancerLeCalcul", ResourceStrings.Cult());

        public static string rs_PLeaseWaitSaveModele => GetRessource("rs_PLeaseWaitSaveModele", ResourceStrings.Cult());

        public static string rs_PleaseWaitRecherchProblemes => GetRessource("rs_PleaseWaitRecherchProblemes", ResourceStrings.Cult());

        public static string rs_ProjetEnregistreParX => GetRessource("rs_ProjetEnregistreParX", ResourceStrings.Cult());

        public static string rs_ProjetRenommeParX => GetRessource("rs_ProjetRenommeParX", ResourceStrings.Cult());

        public static string rs_RubriqueHierarchieXLocalementRCupereParY => GetRessource("rs_RubriqueHierarchieXLocalementRCupereParY", ResourceStrings.Cult());

        public static string rs_SansAccesReseauLeModeleDataRENeSeChargePas => GetRessource("rs_SansAccesReseauLeModeleDataRENeSeChargePas", ResourceStrings.Cult());

        public static string rs_Treeview4 => GetRessource("rs_Treeview4", ResourceStrings.Cult());

        public static string rs_VeuillezSaisirNomNonExistant => GetRessource("rs_VeuillezSaisirNomNonExistant", ResourceStrings.Cult());

        public static string rs_VVSupprimerETL => GetRessource("rs_VVSupprimerETL", ResourceStrings.Cult());
    }
}
