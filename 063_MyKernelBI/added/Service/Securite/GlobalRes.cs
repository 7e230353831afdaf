namespace MyKernel.BI.Securite.Classe
{
    /// <summary>
    /// Clés de persistance des utilisateurs, groupes et autorisations.
    /// </summary>
    internal static class GlobalRes
    {
        internal const string Element_Key = "Key";
        internal const string ProprieteUtilisateurSid = "Sid";
        internal const string ProprieteFiltreCondition_Conditions = "Conditions";
        internal const string ProprieteAttributMetier = "BusinessAttributes";
        internal const string ProprieteAttributNom = "Name";
        internal const string ProprieteAttributListeValeurs = "Values";
        internal const string ProprieteAttributValeur = "Value";
        internal const string ProprieteAttributVisible = "Visible";
        internal const string ProprieteAttributModeVerrou = "LockMode";
        internal const string ProprieteAutorisationModele = "ModelAuthorizations";
        internal const string ProprieteAutorisationModeleRoot = "ModelAuthorization";
        internal const string ProprieteAutorisationModeleChamp = "FieldAuthorizations";
        internal const string ProprieteAutorisationModeleChampRoot = "FieldAuthorization";
        internal const string ProprieteAutorisationActionEtl = "EtlAuthorizations";
        internal const string ProprieteAutorisationActionDistribution = "DistributionAuthorizations";
        internal const string ProprieteAutorisationActionRoot = "ActionAuthorization";
    }
}
