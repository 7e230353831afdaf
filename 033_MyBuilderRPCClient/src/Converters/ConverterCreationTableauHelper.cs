/*
 * Converts between the spreadsheet-building domain types and their gRPC protobuf messages, in both
 * directions. Request builders pack a tableur enum, report group, value retriever, audit
 * parameters and an optional timestamp into the two request messages. Response readers rebuild a
 * RetourAvecListErreurEtWarnings from the response's status block plus its payload, and the public
 * ToProto overloads do the reverse. Enum conversions are explicit switch tables that throw
 * ArgumentOutOfRangeException on any unlisted value, so a member added to one enum must be added
 * to both directions. Progress messages travel through MessageRessource, whose parameter list is
 * optional.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Google.Protobuf.WellKnownTypes;
using MyBuilder.Engine.Service;
using MyCore.FW.Helper;
using MyException.FW.Classe;
using MyIdentity.Service.Converters;
using MyKernel.BI.BI.Classe;
using MyKernel.Engine.Moteur.Classe;
using MyKernel.RPC.Client.Converters;
using MyPersistance.FW.Persistance.Classe;
using TelbeZa.RPC;
using MyTableur.FW.FW.MyEnum;

namespace MyBuilder.RPC.Client.Converters;

public static class ConverterCreationTableauHelper
{
    /// <summary>
    /// Maps the domain engine enum one-to-one to the wire enum; a value outside the listed cases,
    /// such as an integer cast to EnumTableur, throws instead of sending a default.
    /// </summary>
    internal static EnumTableurProto ToEnumTableurProto(this EnumTableur enumTableur)
    {
        return enumTableur switch
        {
            EnumTableur.Excel => EnumTableurProto.Excel,
            EnumTableur.EPPlus => EnumTableurProto.Epplus,
            EnumTableur.Spire => EnumTableurProto.Spire,
            EnumTableur.DevExpressDocServer => EnumTableurProto.DevExpressDocServer,
            EnumTableur.Page => EnumTableurProto.Page,
            EnumTableur.Bouchon => EnumTableurProto.Bouchon,
            _ => throw new ArgumentOutOfRangeException(nameof(enumTableur), enumTableur, null)
        };
    }

    /// <summary>
    /// Inverse table of ToEnumTableurProto; any received numeric value that is not one of the
    /// listed cases throws, so the two tables must stay in step.
    /// </summary>
    public static EnumTableur ToEnumTableur(this EnumTableurProto enumTableurProto)
    {
        return enumTableurProto switch
        {
            EnumTableurProto.Excel => EnumTableur.Excel,
            EnumTableurProto.Epplus => EnumTableur.EPPlus,
            EnumTableurProto.Spire => EnumTableur.Spire,
            EnumTableurProto.DevExpressDocServer => EnumTableur.DevExpressDocServer,
            EnumTableurProto.Page => EnumTableur.Page,
            EnumTableurProto.Bouchon => EnumTableur.Bouchon,
            _ => throw new ArgumentOutOfRangeException(nameof(enumTableurProto), enumTableurProto, null)
        };
    }

    /// <summary>
    /// Convertie CreerTableauResponse en RetourAvecListErreurEtWarnings
    /// </summary>
    /// <returns>RetourTableauTableur</returns>
    internal static RetourAvecListErreurEtWarnings<RetourTableauTableur> ToCreerTableauResult(this CreerTableauResponse populationResponse)
    {
        // The status block's fields are read without a null check, so the response must carry it;
        // an unset RetourTableauTableur payload is a null message and ToRetourTableauTableur turns
        // it into a null result.
        var proto = populationResponse.RetourAvecListErreurEtWarnings;
        return RetourAvecListErreurEtWarnings<RetourTableauTableur>.CreerFromProto(
            populationResponse.RetourTableauTableur.ToRetourTableauTableur(), proto.IsException, proto.PileAppel, proto.IsAnnuled,
            proto.Erreurs.Select(x => x.ToRetour()),
            proto.Warnings.Select(x => x.ToRetour()));
    }

    /// <summary>
    /// Convertie RetourAvecListErreurEtWarnings en CreerTableauResponse 
    /// </summary>
    /// <returns>CreerTableauResponse</returns>
    public static CreerTableauResponse ToProto(this RetourAvecListErreurEtWarnings<RetourTableauTableur> retourAvecList)
    {
        (var item, _, _, _, _, _) = retourAvecList;
        // Only the payload is taken by the deconstruction above; the status block is rebuilt from
        // the whole retourAvecList by ConverterIdentityHelper.ToProto, and a null payload leaves
        // the field unset because the private ToProto returns null.
        return new CreerTableauResponse()
        {
            RetourTableauTableur = item.ToProto(),
            RetourAvecListErreurEtWarnings = ConverterIdentityHelper.ToProto(retourAvecList)
        };
    }

    /// <summary>
    /// Null-safe mirror of the private ToProto below; each repeated field is copied into a new
    /// list, each alert, format and secondary format goes through ToGroupePersistantBinaire, and
    /// empty repeated fields give empty lists, never null.
    /// </summary>
    private static RetourTableauTableur ToRetourTableauTableur(this RetourTableauTableurProto from)
    {
        return from == null
            ? null
            : new RetourTableauTableur
            {
                SerialisationTableaux = from.SerialisationTableaux.ToList(),
                Alertes = from.Alertes.Select(x => x.ToGroupePersistantBinaire()).ToList(),
                Formats = from.Formats.Select(x => x.ToGroupePersistantBinaire()).ToList(),
                FormatsSecondaires = from.FormatsSecondaires.Select(x => x.ToGroupePersistantBinaire()).ToList()
            };
    }

    /// <summary>
    /// The collection initializers append to the message's repeated fields, so all four source
    /// lists must be non-null, and SerialisationTableaux may hold no null strings, which protobuf
    /// repeated string fields reject.
    /// </summary>
    private static RetourTableauTableurProto ToProto(this RetourTableauTableur from)
    {
        return from is null
            ? null
            : new RetourTableauTableurProto
            {
                Formats = { from.Formats.Select(x => x.ToProto()) },
                Alertes = { from.Alertes.Select(x => x.ToProto()) },
                FormatsSecondaires = { from.FormatsSecondaires.Select(x => x.ToProto()) },
                SerialisationTableaux = { from.SerialisationTableaux }
            };
    }

    /// <summary>
    /// Convertie CreerEnregistrementZoomResponse en RetourAvecListErreurEtWarnings
    /// </summary>
    internal static RetourAvecListErreurEtWarnings<IEnumerable<object[]>> ToCreerEnregistrementZoomResult(this CreerEnregistrementZoomResponse response)
    {
        // Same status handling as ToCreerTableauResult; only the payload differs, rebuilt from the
        // repeated Retour field by ToEnumerableObjectArray.
        var proto = response.RetourAvecListErreurEtWarnings;
        return RetourAvecListErreurEtWarnings<IEnumerable<object[]>>.CreerFromProto(
            response.Retour.ToEnumerableObjectArray(), proto.IsException, proto.PileAppel, proto.IsAnnuled,
            proto.Erreurs.Select(x => x.ToRetour()),
            proto.Warnings.Select(x => x.ToRetour()));
    }

    /// <summary>
    /// Convertie RetourAvecListErreurEtWarnings en CreerEnregistrementZoomResponse 
    /// </summary>
    /// <returns>CreerEnregistrementZoomResponse</returns>
    public static CreerEnregistrementZoomResponse ToProto(this RetourAvecListErreurEtWarnings<IEnumerable<object[]>> retourAvecList)
    {
        (var item, _, _, _, _, _) = retourAvecList;
        // This buffer lets a null payload still produce a valid response with an empty Retour
        // field.
        var objetProto = new List<ObjectArray> { };
        // When item is null the ?. skips the whole chain, so nothing is added; the receiver then
        // sees an empty list and cannot tell it apart from an empty payload.
        item?.ToProto().ForEach(t => objetProto.Add(t));

        return new CreerEnregistrementZoomResponse()
        {
            Retour = { objetProto },
            RetourAvecListErreurEtWarnings = ConverterIdentityHelper.ToProto(retourAvecList)
        };
    }
    
    /// <summary>
    /// LibelleSousEtape must be set, because ToMessageRessource reads its enum without a null
    /// check.
    /// </summary>
    public static ProgressionExecution ToProgressionExecution(this ProgressionExecutionProto proto)
        => new (proto.LibelleSousEtape.ToMessageRessource(), proto.Progression, proto.IsRequeteEnCours);

    /// <summary>
    /// Inverse of ToProgressionExecution; the message enum goes through
    /// ToEnumMessageRessourceProto, which throws for an unlisted member.
    /// </summary>
    public static ProgressionExecutionProto ToProto(this ProgressionExecution progression)
        => new()
        {
            LibelleSousEtape = progression.LibelleSousEtape.ToProto(), 
            Progression = progression.Progression, 
            IsRequeteEnCours = progression.IsRequeteEnCours
        };

    private static MessageRessource ToMessageRessource(this MessageRessourceProto proto)
    {
        var enumMessage = proto.EnumMessageRessourceProto.ToEnumMessageRessource();
        // The ?. covers an absent Parametres wrapper and yields null; Liste is a repeated field
        // and is never null itself, so a present wrapper always gives an array.
        var texte = proto.Parametres?.Liste.ToArray();

        return new MessageRessource(enumMessage, texte);
    }

    private static MessageRessourceProto ToProto(this MessageRessource proto)
    {
        var resultat = new MessageRessourceProto
        {
            EnumMessageRessourceProto = proto.MessageRessourceType.ToEnumMessageRessourceProto()
        };
        // Null parameters leave the field unset, which the reverse conversion reads back as null.
        if (proto.Parametres is not null)
        {
            // The wrapper is created even for an empty array, so an empty array comes back as
            // empty rather than as null.
            resultat.Parametres = new();
            resultat.Parametres.Liste.AddRange(proto.Parametres);    
        }

        return resultat;
    }

    /// <summary>
    /// Recupère de CreerTableauRequest
    /// </summary>
    internal static CreerTableauResquest CreerTableauRequest(this EnumTableur enumTableur, GroupePersistantBinaire greport,
        bool isViderReport, DateTime? dateHorodate, RecuperateurValeurs recuperateur,
        AuditParametres parametresAudit)
    {
        // Each nested object is converted by its own ToProto; the date is handled separately
        // because a Timestamp field has no null value.
        var resultat = new CreerTableauResquest
        {
            Tableur = enumTableur.ToEnumTableurProto(),
            GReport = greport.ToProto(),
            IsViderReport = isViderReport,
            Recuperateur = recuperateur.ToProto(),
            ParametresAudit = parametresAudit.ToProto()
        };
        // With no date the field stays unset; Timestamp.FromDateTime accepts only UTC kind, so the
        // value is converted first, e.g. a Local 10:00 at UTC+2 is sent as 08:00Z, and an
        // Unspecified value is treated as local by ToUniversalTime.
        if (dateHorodate is not null)
        {
            resultat.DateHorodate = Timestamp.FromDateTime(dateHorodate.Value.ToUniversalTime());
        }

        return resultat;
    }

    /// <summary>
    /// Recupère de CreerEnregistrementZoomRequest
    /// </summary>
    internal static CreerEnregistrementZoomRequest CreerEnregistrementZoomRequest(this EnumTableur enumTableur, GroupePersistantBinaire greport,
        DateTime? dateHorodate, RecuperateurValeurs recuperateur, List<Tuple<int, int>> coordonneeSelection,
        List<string> ruptures, AuditParametres parametresAudit)
    {
        // coordonneeSelection and ruptures are appended to repeated fields, so both lists must be
        // non-null and ruptures may hold no null strings.
        var resultat = new CreerEnregistrementZoomRequest
        {
            Tableur = enumTableur.ToEnumTableurProto(),
            GReport = greport.ToProto(),
            Recuperateur = recuperateur.ToProto(),
            CoordonneeSelection = { coordonneeSelection.ToProto() },
            Ruptures = { ruptures },
            ParametresAudit = parametresAudit.ToProto()
        };
        // Same UTC conversion and unset-when-null rule as in CreerTableauRequest.
        if (dateHorodate is not null)
        {
            resultat.DateHorodate = Timestamp.FromDateTime(dateHorodate.Value.ToUniversalTime());
        }

        return resultat;
    }

    /// <summary>
    /// Each listed wire value maps to the domain member of the same name; a value missing here
    /// makes ToProgressionExecution throw for any incoming progress message that uses it.
    /// </summary>
    private static EnumMessageRessource ToEnumMessageRessource(this EnumMessageRessourceProto proto)
    {
        return proto switch
        {
            EnumMessageRessourceProto.LibelleIhm => EnumMessageRessource.LibelleIhm,
            EnumMessageRessourceProto.DebutChargementCorrect => EnumMessageRessource.DebutChargementCorrect,
            EnumMessageRessourceProto.FinChargementCorrect => EnumMessageRessource.FinChargementCorrect,
            EnumMessageRessourceProto.DebutChargementCorrectAvecWarning => EnumMessageRessource.DebutChargementCorrectAvecWarning,
            EnumMessageRessourceProto.FinChargementCorrectAvecWarning => EnumMessageRessource.FinChargementCorrectAvecWarning,
            EnumMessageRessourceProto.PresenceWarning => EnumMessageRessource.PresenceWarning,
            EnumMessageRessourceProto.Pagination => EnumMessageRessource.Pagination,
            EnumMessageRessourceProto.LibellePage => EnumMessageRessource.LibellePage,
            EnumMessageRessourceProto.DebutDeSousEtapeCreationAvecParametre => EnumMessageRessource.DebutDeSousEtapeCreationAvecParametre,
            EnumMessageRessourceProto.DebutDeSousEtapeCreer => EnumMessageRessource.DebutDeSousEtapeCreer,
            EnumMessageRessourceProto.FinDeSousEtapeCreer => EnumMessageRessource.FinDeSousEtapeCreer,
            EnumMessageRessourceProto.DebutJetonCreationDebut => EnumMessageRessource.DebutJetonCreationDebut,
            EnumMessageRessourceProto.DebutJetonCreationFin => EnumMessageRessource.DebutJetonCreationFin,
            EnumMessageRessourceProto.DebutJetonValeurFichierTableur => EnumMessageRessource.DebutJetonValeurFichierTableur,
            EnumMessageRessourceProto.LibelleTableau => EnumMessageRessource.LibelleTableau,
            EnumMessageRessourceProto.DebutCreationBdd => EnumMessageRessource.DebutCreationBdd,
            EnumMessageRessourceProto.DebutJetonCache => EnumMessageRessource.DebutJetonCache,
            EnumMessageRessourceProto.DebutJetonCacheVide => EnumMessageRessource.DebutJetonCacheVide,
            EnumMessageRessourceProto.Pivot => EnumMessageRessource.Pivot,
            EnumMessageRessourceProto.SousEtape => EnumMessageRessource.SousEtape,
            EnumMessageRessourceProto.JetonCreationInHouse => EnumMessageRessource.JetonCreationInHouse,
            EnumMessageRessourceProto.DebutChargementIncorrect => EnumMessageRessource.DebutChargementIncorrect,
            EnumMessageRessourceProto.FinChargementIncorrect => EnumMessageRessource.FinChargementIncorrect,
            EnumMessageRessourceProto.FinCreationBdd => EnumMessageRessource.FinCreationBdd,
            EnumMessageRessourceProto.FinJetonCache => EnumMessageRessource.FinJetonCache,
            EnumMessageRessourceProto.FinJetonCreation => EnumMessageRessource.FinJetonCreation,
            EnumMessageRessourceProto.LibelleColonne => EnumMessageRessource.LibelleColonne,
            EnumMessageRessourceProto.LibelleLigne => EnumMessageRessource.LibelleLigne,
            _ => throw new ArgumentOutOfRangeException(nameof(proto), proto, null)
        };
    }

    /// <summary>
    /// Mirror of ToEnumMessageRessource; a domain member missing here makes
    /// ProgressionExecution.ToProto throw, so both tables must list the same members.
    /// </summary>
    private static EnumMessageRessourceProto ToEnumMessageRessourceProto(this EnumMessageRessource enumMessageRessource)
    {
        return enumMessageRessource switch
        {
            EnumMessageRessource.LibelleIhm => EnumMessageRessourceProto.LibelleIhm,
            EnumMessageRessource.DebutChargementCorrect => EnumMessageRessourceProto.DebutChargementCorrect,
            EnumMessageRessource.FinChargementCorrect => EnumMessageRessourceProto.FinChargementCorrect,
            EnumMessageRessource.DebutChargementCorrectAvecWarning => EnumMessageRessourceProto.DebutChargementCorrectAvecWarning,
            EnumMessageRessource.FinChargementCorrectAvecWarning => EnumMessageRessourceProto.FinChargementCorrectAvecWarning,
            EnumMessageRessource.PresenceWarning => EnumMessageRessourceProto.PresenceWarning,
            EnumMessageRessource.Pagination => EnumMessageRessourceProto.Pagination,
            EnumMessageRessource.LibellePage => EnumMessageRessourceProto.LibellePage,
            EnumMessageRessource.DebutDeSousEtapeCreationAvecParametre => EnumMessageRessourceProto.DebutDeSousEtapeCreationAvecParametre,
            EnumMessageRessource.DebutDeSousEtapeCreer => EnumMessageRessourceProto.DebutDeSousEtapeCreer,
            EnumMessageRessource.FinDeSousEtapeCreer => EnumMessageRessourceProto.FinDeSousEtapeCreer,
            EnumMessageRessource.DebutJetonCreationDebut => EnumMessageRessourceProto.DebutJetonCreationDebut,
            EnumMessageRessource.DebutJetonCreationFin => EnumMessageRessourceProto.DebutJetonCreationFin,
            EnumMessageRessource.DebutJetonValeurFichierTableur => EnumMessageRessourceProto.DebutJetonValeurFichierTableur,
            EnumMessageRessource.LibelleTableau => EnumMessageRessourceProto.LibelleTableau,
            EnumMessageRessource.DebutCreationBdd => EnumMessageRessourceProto.DebutCreationBdd,
            EnumMessageRessource.DebutJetonCache => EnumMessageRessourceProto.DebutJetonCache,
            EnumMessageRessource.DebutJetonCacheVide => EnumMessageRessourceProto.DebutJetonCacheVide,
            EnumMessageRessource.Pivot => EnumMessageRessourceProto.Pivot,
            EnumMessageRessource.SousEtape => EnumMessageRessourceProto.SousEtape,
            EnumMessageRessource.JetonCreationInHouse => EnumMessageRessourceProto.JetonCreationInHouse,
            EnumMessageRessource.DebutChargementIncorrect => EnumMessageRessourceProto.DebutChargementIncorrect,
            EnumMessageRessource.FinChargementIncorrect => EnumMessageRessourceProto.FinChargementIncorrect,
            EnumMessageRessource.FinCreationBdd => EnumMessageRessourceProto.FinCreationBdd,
            EnumMessageRessource.FinJetonCache => EnumMessageRessourceProto.FinJetonCache,
            EnumMessageRessource.FinJetonCreation => EnumMessageRessourceProto.FinJetonCreation,
            EnumMessageRessource.LibelleColonne => EnumMessageRessourceProto.LibelleColonne,
            EnumMessageRessource.LibelleLigne => EnumMessageRessourceProto.LibelleLigne,
            _ => throw new ArgumentOutOfRangeException(nameof(enumMessageRessource), enumMessageRessource, null)
        };
    }
}
