using MyException.FW.Classe;
using MyIdentity.Service.Converters;
using MyKernel.BI.BI.Classe;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;
using TelbeZa.RPC;

namespace MyKernel.RPC.Client.Converters.Requeteurs;

/// <summary>
/// Les deux réponses propres au requêteur de web service (ServiceRequeteurWebServiceGRPC) : les jetons OAuth2,
/// qui passent enregistrés dans un groupe comme les autres objets enregistrables, et le texte de retour avec son drapeau.
/// </summary>
public static class ConverterRequeteurWebServiceHelper
{
    public static RetourAvecErreur<TokenOAuth> ToRetour(this GetTokensOAuth2Response proto)
    {
        switch (proto.RetourCase)
        {
            case GetTokensOAuth2Response.RetourOneofCase.Erreur:
                return proto.Erreur.ToRetour<TokenOAuth>();
            case GetTokensOAuth2Response.RetourOneofCase.Token:
                var token = new TokenOAuth();
                token.Charger(proto.Token.ToGroupePersistantBinaire().ToGroupePersistantDico(), EnumEnregistrerArgs.Service, false);
                return new RetourAvecErreur<TokenOAuth>(token, true);
            default:
                throw new MyCore.FW.Classe.InterneException($"{nameof(proto.RetourCase)}:{proto.RetourCase}");
        }
    }

    public static RetourAvecErreur<Tuple<string, bool>> ToRetour(this GetTexteRetourResponse proto)
    {
        switch (proto.RetourCase)
        {
            case GetTexteRetourResponse.RetourOneofCase.Erreur:
                return proto.Erreur.ToRetour<Tuple<string, bool>>();
            case GetTexteRetourResponse.RetourOneofCase.Valeur:
                return new RetourAvecErreur<Tuple<string, bool>>(new Tuple<string, bool>(proto.Valeur.Item1, proto.Valeur.Item2), true);
            default:
                throw new MyCore.FW.Classe.InterneException($"{nameof(proto.RetourCase)}:{proto.RetourCase}");
        }
    }

    /// <summary>
    /// Le côté serveur des deux réponses (ServiceRequeteurWebServiceServeur), dans la forme que ToRetour lit.
    /// </summary>
    public static GetTokensOAuth2Response ToProto(this RetourAvecErreur<TokenOAuth> retour)
    {
        if (!retour.IsOperationReussie)
            return new GetTokensOAuth2Response { Erreur = ((RetourAvecErreur)retour).ToProto() };
        var groupe = new GroupePersistantDico(string.Empty);
        retour.Retour.Enregistrer(groupe, EnumEnregistrerArgs.Service);
        return new GetTokensOAuth2Response { Token = groupe.ToGroupePersistantBinaire().ToProto() };
    }

    public static GetTexteRetourResponse ToProto(this RetourAvecErreur<Tuple<string, bool>> retour)
        => retour.IsOperationReussie
            ? new GetTexteRetourResponse { Valeur = new TupleStringBoolProto { Item1 = retour.Retour.Item1 ?? string.Empty, Item2 = retour.Retour.Item2 } }
            : new GetTexteRetourResponse { Erreur = ((RetourAvecErreur)retour).ToProto() };
}
