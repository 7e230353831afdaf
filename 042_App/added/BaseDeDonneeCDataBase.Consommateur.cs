using MyKernel.BI.BI.Classe;

namespace MyData.RUI.VueModele;

/// <summary>
/// A CData database's OAuth 2 consumer: its token, which must be obtained before the connection's tables are read.
/// </summary>
internal static class BaseDeDonneeCDataConsommateur
{
    extension(BaseDeDonneeCDataBase baseDeDonnee)
    {
        /// <summary>The token through which the OAuth 2 consumer signs in; none without OAuth 2.</summary>
        public TokenCData GetConsumer() => baseDeDonnee.IsOAuth2 ? baseDeDonnee.TokenOAuth : null;
    }

    extension(TokenCData token)
    {
        /// <summary>The user must sign in while the consumer holds no token.</summary>
        public bool IsAuthenticationNecessaire() => token.IsVide();
    }
}
