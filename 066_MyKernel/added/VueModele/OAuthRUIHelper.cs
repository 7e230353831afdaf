using MyException.FW.Classe;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.Moteur.Classe;

namespace MyKernel.RUI.VueModele.Helper
{
    /// <summary>
    /// The OAuth 2 tokens of a web-service connection, asked for off the screen's thread.
    /// </summary>
    public static class OAuthRUIHelper
    {
        /// <summary>A new token with its refresh token, from the connection's token URL.</summary>
        public static Task<RetourAvecErreur<TokenOAuth>> GetRefreshToken(ConnexionWebService connexion)
            => Task.Run(() => RecuperationWebService.DemanderJeton(connexion));
    }
}
