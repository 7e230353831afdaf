/*
 * Extension method that returns the translated display label for each authentication type.
 */
namespace GalroVik.FW.Authentification
{
    public static class EnumTypeAuthentificationHelper
    {
        public static string GetLibelle(this EnumTypeAuthentification typeAuthentification)
        {
            switch (typeAuthentification)
            {
                // The two OAuth members map to different OAuth 2.0 labels: ClientCredentials gets
                // the client-credentials text and OAuth20 gets the authorization-code text.
                case EnumTypeAuthentification.ClientCredentials:
                    return MyTranslation.FW.Traduction.rs_OAuth20ClientCredentials;
                case EnumTypeAuthentification.OAuth20:
                    return MyTranslation.FW.Traduction.rs_OAuth20AuthorizationCode;
                case EnumTypeAuthentification.BasicAuth:
                    return MyTranslation.FW.Traduction.rs_BasicAuth;
                case EnumTypeAuthentification.LoginMdp:
                    return MyTranslation.FW.Traduction.rs_LoginMdp;
                case EnumTypeAuthentification.Aucun:
                    return MyTranslation.FW.Traduction.rs_Aucun;
                // Any value outside the five named members, for example an int cast to the enum,
                // throws instead of returning a label.
                default:
                    throw new System.ArgumentOutOfRangeException("L'erreur est type d'authentification est invalide.");
            }
        }
    }
}
