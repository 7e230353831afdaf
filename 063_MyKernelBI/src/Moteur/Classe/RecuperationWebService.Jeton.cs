using MyException.FW.Classe;
using MyKernel.BI.BI.Classe;

namespace MyKernel.BI.Moteur.Classe;

public sealed partial class RecuperationWebService
{
    /// <summary>
    /// Asks the connection's token URL for a new OAuth 2 token (by its refresh token if it has one,
    /// else by the client's identifiers), for the screens that set up a web-service source.
    /// </summary>
    public static RetourAvecErreur<TokenOAuth> DemanderJeton(ConnexionWebService connexion)
        => GetToken(connexion, string.Empty, connexion.TokenOAuth?.RefreshToken);
}
