/*
 * Extension methods that convert between the protobuf types used by the console RPC and the domain
 * types, in both directions. Language and connection-state enums are mapped member by member, and
 * any value without a case throws NotImplementedException. Activable-log records are converted one
 * by one, and lists are built from those single-item conversions. On the wire, a record's journal
 * type travels as its enum member name and its end date as a UTC Timestamp, which is turned back
 * into local time when read.
 */
using MyCore.FW.Helper;
using GalroVik.FW.Helper;
using TelbeZa.RPC;
using Google.Protobuf.WellKnownTypes;
using Enum = System.Enum;
using MyTranslation.FW.MyEnum;
using System;
using System.Collections.Generic;
using MyKernel.BI.BI.MyEnum;

namespace MyServer.RPC.Converters;

public static class ConverterConsoleHelper
{
    public static EnumLangue ToEnum(this EnumLangueProto proto)
    {
        switch (proto)
        {
            case EnumLangueProto.Gray:
                return EnumLangue.Gray;
            case EnumLangueProto.Anglais:
                return EnumLangue.Anglais;
            case EnumLangueProto.Francais:
                return EnumLangue.Francais;
            // Any value outside the three listed members, such as a proto value added later,
            // throws instead of falling back to a default language.
            default:
                throw new NotImplementedException("L'enumeration " + proto + @" n'est pas gérer");
        }
    }

    public static EnumLangueProto ToProto(this EnumLangue objet)
    {
        switch (objet)
        {
            case EnumLangue.Gray:
                return EnumLangueProto.Gray;
            case EnumLangue.Anglais:
                return EnumLangueProto.Anglais;
            case EnumLangue.Francais:
                return EnumLangueProto.Francais;
            default:
                throw new NotImplementedException("L'enumeration " + objet + @" n'est pas gérer");
        }
    }

    /// <summary>
    /// Only the two connection states are mapped, with the same throw-on-unknown rule as the
    /// language conversions.
    /// </summary>
    public static EnumEtatConnexion ToEnum(this EnumEtatConnexionProto proto)
    {
        switch (proto)
        {
            case EnumEtatConnexionProto.NonConnected:
                return EnumEtatConnexion.NonConnected;
            case EnumEtatConnexionProto.Connected:
                return EnumEtatConnexion.Connected;
            default:
                throw new NotImplementedException("L'enumeration " + proto + @" n'est pas gérer");
        }
    }

    public static EnumEtatConnexionProto ToProto(this EnumEtatConnexion objet)
    {
        switch (objet)
        {
            case EnumEtatConnexion.NonConnected:
                return EnumEtatConnexionProto.NonConnected;
            case EnumEtatConnexion.Connected:
                return EnumEtatConnexionProto.Connected;
            default:
                throw new NotImplementedException("L'enumeration " + objet + @" n'est pas gérer");
        }
    }

    /// <summary>
    /// Each element goes through ToRetour in order, and an empty repeated field gives an empty
    /// list.
    /// </summary>
    public static List<LogActivable> ToValeur(this Google.Protobuf.Collections.RepeatedField<LogActivableProto> proto)
    {
        var retour = new List<LogActivable>();
        proto.ForEach(p => retour.Add(p.ToRetour()));

        return retour;
    }

    /// <summary>
    /// The converted items are appended to the new container's ListeDeLogActivableProtoValue,
    /// keeping their order.
    /// </summary>
    public static ListeDeLogActivableProto ToProto(this List<LogActivable> objet)
    {
        var retour = new ListeDeLogActivableProto();
        objet.ForEach(elt => retour.ListeDeLogActivableProtoValue.Add(elt.ToProto()));
        return retour;
    }

    public static LogActivable ToRetour(this LogActivableProto proto)
    {
        // Enum.Parse is case-sensitive and throws if NomEnumLog names no EnumJournalDiagnostic
        // member. The UTC timestamp is converted to local time, which reverses the ToUniversalTime
        // done in ToProto.
        return new LogActivable((EnumJournalDiagnostic)Enum.Parse(typeof(EnumJournalDiagnostic), proto.NomEnumLog), proto.IsActived, proto.TailleJournal, proto.DateDeFin.ToDateTime().ToLocalTime());
    }
    public static LogActivableProto ToProto(this LogActivable objet)
    {
        // ToUniversalTime treats a DateTime of Unspecified kind as local, and ToTimestamp needs
        // the UTC kind that this produces.
        return new LogActivableProto()
        {
            NomEnumLog = Enum.GetName(typeof(EnumJournalDiagnostic), objet.TypeJournal),
            IsActived = objet.IsActived,
            TailleJournal = objet.TailleJournal,
            DateDeFin = objet.DateDeFin.ToUniversalTime().ToTimestamp(),
        };
    }

}
