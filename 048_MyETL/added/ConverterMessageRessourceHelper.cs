using MyKernel.BI.BI.Classe;
using TelbeZa.RPC;

namespace MyETL.Service.RPC.Client.Converters;

/// <summary>
/// Le message d'avancement d'un ETL tel que le lit ServiceETLGRPC : le membre de l'énumération est repris par son
/// nom (les deux côtés ne diffèrent que par la casse des sigles, DW/Dw, BDD/Bdd). La version de ConverterETLHelper
/// (sous TACHES_ET_MESSAGES_ETL, voir README) nomme des membres que 063 n'a pas.
/// </summary>
public static class ConverterMessageRessourceHelper
{
    public static MessageRessource ToMessageRessource(this MessageRessourceProto proto)
    {
        if (!Enum.TryParse(proto.EnumMessageRessourceProto.ToString(), true, out EnumMessageRessource type))
        {
            throw new ArgumentOutOfRangeException(nameof(proto), proto.EnumMessageRessourceProto, null);
        }

        // Sans Parametres le tableau est null, comme à l'envoi d'un message sans paramètre.
        return new MessageRessource(type, proto.Parametres?.Liste.ToArray());
    }

    /// <summary>Le message tel que le serveur l'envoie à ServiceETLGRPC, son membre repris par son nom.</summary>
    public static MessageRessourceProto ToProto(this MessageRessource objet)
    {
        if (!Enum.TryParse(objet.MessageRessourceType.ToString(), true, out EnumMessageRessourceProto type))
        {
            throw new ArgumentOutOfRangeException(nameof(objet), objet.MessageRessourceType, null);
        }

        var proto = new MessageRessourceProto { EnumMessageRessourceProto = type, Parametres = new ListeStringProto() };
        if (objet.Parametres != null)
        {
            proto.Parametres.Liste.Add(objet.Parametres);
        }
        return proto;
    }
}
