namespace MyKernel.BI.BI.Classe
{
    public partial class BaseDeDonnee
    {
        // Stand-in: called signature only. The name and default value of the Snowflake private-key parameter are not in
        // the snapshot (key material); both are empty here (README).
        private static class Settings
        {
            internal const string CST_KEY_CLEPRIVEEAUTHENTIFICATIONBDDSNOWFLAKE = "";
            internal const string CST_VALEUR_CLEPRIVEEAUTHENTIFICATIONBDDSNOWFLAKE = "";
        }
    }
}
