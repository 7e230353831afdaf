/*
 * Translates between the service's result, token, enum, version and nullable date and duration
 * objects and their protobuf counterparts, in both directions. Error results are the core: a
 * single RetourAvecErreur maps to RetourAvecErreurProto, and the list and warning variants reuse
 * that mapping for each element. Wrappers that carry a value use a protobuf oneof holding either
 * the value or an error, and the reading side switches on which case is set. Enum mappings are
 * explicit switches that throw on any value they do not list, so a new member must be added in
 * both directions.
 */
using Google.Protobuf.WellKnownTypes;

using MyCore.FW.Classe;

using MyCore.FW.Helper;

using MyException.FW.Classe;

using MyException.FW.Interface;

using MyIdentity.BI.MyEnum;

using TelbeZa.RPC;

using EnumProduit = MyIdentity.BI.MyEditeur.MyEnum.EnumProduit;
using TimeSpan = System.TimeSpan;

namespace MyIdentity.Service.Converters;

public static class ConverterIdentityHelper
{
	public static RetourAvecErreur ToRetour(this RetourAvecErreurProto proto) => new(proto.IsOperationReussie, proto.MessageErreur, proto.DetailErreur, proto.IsException, proto.PileAppel);

	/// <summary>
	/// Returns true and fills erreurProto only when the operation failed, so a caller can write the
	/// error to its response and stop; on success the out value is null.
	/// </summary>
	public static bool TryGetErreurProto<T>(this IRetourAvecErreur<T> retour, out RetourAvecErreurProto? erreurProto)
	{
		if (!retour.IsOperationReussie)
		{
			// The cast selects the non-generic ToProto overload, which copies only the error
			// fields and not the carried value.
			erreurProto = ((IRetourAvecErreur) retour.ToRetourAvecErreur()).ToProto();
			return true;
		}

		erreurProto = null;
		return false;

	}

	/// <summary>
	/// Rebuilds a typed result from an error proto; the value is default for T (null for reference
	/// types and DateTime?), since the proto carries none.
	/// </summary>
	public static RetourAvecErreur<T> ToRetour<T>(this RetourAvecErreurProto proto) => new(default!, proto.IsOperationReussie, proto.MessageErreur, proto.DetailErreur, proto.IsException, proto.PileAppel);

	public static RetourAvecErreurProto ToProto(this IRetourAvecErreur retour) => new()
	{
		IsOperationReussie = retour.IsOperationReussie,
		MessageErreur = retour.MessageErreur.ToSecureString(),
		DetailErreur = retour.DetailErreur.ToSecureString(),
		IsException = retour.IsException,
		PileAppel = retour.PileAppel.ToSecureString()
	};


	/// <summary>
	/// Each element goes through the single-error ToProto, so the field mapping for one error stays
	/// in one place.
	/// </summary>
	public static RetourAvecListErreurProto ToProto(this List<RetourAvecErreur> liste)
	{
		return new RetourAvecListErreurProto
		{
			Erreurs = { liste.Select(e => e.ToProto()) }
		};
	}

	public static RetourAvecListErreurProto ToProto(this RetourAvecListErreur objet)
	{
		return new RetourAvecListErreurProto
		{
			Erreurs = { objet.Erreurs.Select(e => e.ToProto()) }
		};
	}

	/// <summary>
	/// The exception is first wrapped in a RetourAvecErreur so it shares the ordinary error
	/// mapping.
	/// </summary>
	public static RetourAvecErreurProto ToProto(this Exception ex) => ToProto(new RetourAvecErreur(ex));

	public static RetourAvecListErreur ToRetour(this RetourAvecListErreurProto proto) => new(proto.Erreurs.Select(e => e.ToRetour()));

	public static List<RetourAvecErreur> ToList(this RetourAvecListErreurProto proto) => proto.Erreurs.Select(e => e.ToRetour()).ToList();

	/// <summary>
	/// The carried value t is deconstructed but not written; only the status flags, call stack,
	/// errors and warnings reach the proto.
	/// </summary>
	public static RetourAvecListErreurEtWarningsProto ToProto<T>(this RetourAvecListErreurEtWarnings<T> retourAvecList)
	{
		var (t, isException, pileAppel, isAnnuled, erreurs, warnings) = retourAvecList;
		return new RetourAvecListErreurEtWarningsProto
		{
			IsException = isException,
			PileAppel = pileAppel.ToSecureString(),
			IsAnnuled = isAnnuled,
			Erreurs = { erreurs.Select(e => e.ToProto()) },
			Warnings = { warnings.Select(e => e.ToProto()) }
		};
	}


	public static RetourAvecErreurEtWarning ToRetour(this RetourAvecErreurEtWarningsProto proto) => new(proto.Resultat.ToEnum(), proto.Message, proto.Detail);

	/// <summary>
	/// A null message or detail becomes an empty string because generated protobuf string setters
	/// reject null.
	/// </summary>
	public static RetourAvecErreurEtWarningsProto ToProto(this RetourAvecErreurEtWarning retour) => new()
	{
		Detail = retour.Detail ?? string.Empty,
		Message = retour.Message ?? string.Empty,
		Resultat = retour.Resultat.ToProto()
	};


	/// <summary>
	/// ErreurRetour on the wire corresponds to EnumRetour.Erreur; any value not listed here throws
	/// ArgumentOutOfRangeException.
	/// </summary>
	public static EnumRetour ToEnum(this EnumRetourProto proto) => proto switch
	{
		EnumRetourProto.OperationReussie => EnumRetour.OperationReussie,
		EnumRetourProto.Warning => EnumRetour.Warning,
		EnumRetourProto.ErreurRetour => EnumRetour.Erreur,
		_ => throw new ArgumentOutOfRangeException(nameof(proto), proto, null)
	};

	public static EnumRetourProto ToProto(this EnumRetour objet) => objet switch
	{
		EnumRetour.OperationReussie => EnumRetourProto.OperationReussie,
		EnumRetour.Warning => EnumRetourProto.Warning,
		EnumRetour.Erreur => EnumRetourProto.ErreurRetour,
		_ => throw new ArgumentOutOfRangeException(nameof(objet), objet, null)
	};

	private static Version ToVersion(this VersionProto proto) => new(proto.Major, proto.Minor, proto.Build);
	public static VersionProto ToProto(this Version version) => new()
	{
		Major = version.Major,
		Minor = version.Minor,
		Build = version.Build
	};

	/// <summary>
	/// The product travels as a raw integer and is cast here, so it does not pass through the
	/// EnumProduit switches below.
	/// </summary>
	public static MyKernel.BI.Classe.Jeton ToJeton(this JetonProto proto) => MyKernel.BI.Classe.Jeton.GetJetonPourProto(
		proto.NomProjet,
		proto.NomUtilisateur,
		proto.Machine,
		proto.NetBios,
		proto.Session,
		(EnumProduit) proto.Produit,
		proto.VersionClient.ToVersion(),
		proto.VersionCompleteClient,
		proto.IsTSE);

	/// <summary>
	/// Produit is written as its integer value, matching the cast used when reading it back in
	/// ToJeton.
	/// </summary>
	public static JetonProto ToProto(this MyKernel.BI.Classe.Jeton objet) => new()
	{
		NomProjet = objet.NomProjet,
		NomUtilisateur = objet.NomUtilisateur,
		Machine = objet.Machine,
		NetBios = objet.NetBios,
		Session = objet.Session,
		Produit = (int) objet.Produit,
		VersionClient = objet.VersionClient.ToProto(),
		VersionCompleteClient = objet.VersionCompleteClient,
		IsTSE = objet.IsTSE
	};

	/// <summary>
	/// Name-for-name mapping; a value absent from the list throws NotImplementedException rather
	/// than falling back to a default.
	/// </summary>
	public static EnumProduit ToEnum(this EnumProduitProto proto) => proto switch
	{
		EnumProduitProto.Administrator => EnumProduit.Administrator,
		EnumProduitProto.Builder => EnumProduit.Builder,
		EnumProduitProto.Center => EnumProduit.Center,
		EnumProduitProto.Data => EnumProduit.Data,
		EnumProduitProto.Cyritia => EnumProduit.Cyritia,
		EnumProduitProto.Erreur => EnumProduit.Erreur,
		EnumProduitProto.Messenger => EnumProduit.Messenger,
		EnumProduitProto.MessengerRun => EnumProduit.MessengerRun,
		EnumProduitProto.Page => EnumProduit.Page,
		EnumProduitProto.Server => EnumProduit.Server,
		EnumProduitProto.ServerCenter => EnumProduit.ServerCenter,
		EnumProduitProto.TelbeZa => EnumProduit.TelbeZa,

		_ => throw new NotImplementedException($"En cas d'erreur {proto.ToString()} pas implanté dans la conversion proto vers énum via ConverterIdentityHelper.EnumProduit")
	};

	public static EnumProduitProto ToProto(this EnumProduit objet) => objet switch
	{
		EnumProduit.Administrator => EnumProduitProto.Administrator,
		EnumProduit.Builder => EnumProduitProto.Builder,
		EnumProduit.Center => EnumProduitProto.Center,
		EnumProduit.Data => EnumProduitProto.Data,
		EnumProduit.Cyritia => EnumProduitProto.Cyritia,
		EnumProduit.Erreur => EnumProduitProto.Erreur,
		EnumProduit.Messenger => EnumProduitProto.Messenger,
		EnumProduit.MessengerRun => EnumProduitProto.MessengerRun,
		EnumProduit.Page => EnumProduitProto.Page,
		EnumProduit.Server => EnumProduitProto.Server,
		EnumProduit.ServerCenter => EnumProduitProto.ServerCenter,
		EnumProduit.TelbeZa => EnumProduitProto.TelbeZa,

		_ => throw new NotImplementedException($"En cas d'erreur {objet.ToString()} pas implanté dans la conversion proto vers énum via ConverterIdentityHelper.EnumProduit")
	};

	/// <summary>
	/// Same pattern for editions, but an unmapped value throws InterneException.
	/// </summary>
	public static EnumEditionProduit ToDto(this EnumEditionProduitProto proto) => proto switch
	{
		EnumEditionProduitProto.Starter => EnumEditionProduit.Starter,
		EnumEditionProduitProto.BusinessEvolution => EnumEditionProduit.BusinessEvolution,
		_ => throw new InterneException($"En cas d'erreur {proto.ToString()} pas implantée dans la conversion proto vers énum via ConverterIdentityHelper.EnumEditionProduit")
	};

	public static EnumEditionProduitProto ToProto(this EnumEditionProduit dto) => dto switch
	{
		EnumEditionProduit.Starter => EnumEditionProduitProto.Starter,
		EnumEditionProduit.BusinessEvolution => EnumEditionProduitProto.BusinessEvolution,

		_ => throw new InterneException($"En cas d'erreur {dto.ToString()} pas implanté dans la conversion Énum vers proto via ConverterIdentityHelper.EnumEditionProduit")
	};

	/// <summary>
	/// The oneof holds either the error or the version; a failed result sends only its error
	/// fields.
	/// </summary>
	public static RetourVersionProto ToRetourVersionProto(this IRetourAvecErreur<Version> dto)
	{
		if (!dto.IsOperationReussie)
		{
			return new RetourVersionProto { Erreur = dto.ToProto() };
		}

		return new RetourVersionProto { Version = dto.Retour.ToProto() };
	}

	/// <summary>
	/// Reading back depends on which oneof case is set; an unset oneof throws InterneException.
	/// </summary>
	public static RetourAvecErreur<Version> ToRetourVersion(this RetourVersionProto proto) => proto.RetourCase switch
	{
		RetourVersionProto.RetourOneofCase.Erreur => proto.Erreur.ToRetour<Version>(),
		RetourVersionProto.RetourOneofCase.Version => proto.Version.ToVersion(),
		_ => throw new InterneException("Cas impossible d'une instance sans version d'assigné")
	};

	//RetourDateTimeNullableProto

	public static RetourDateTimeNullableProto ToRetourDateTimeNullableProto(this IRetourAvecErreur<DateTime?> dto)
	{
		if (!dto.IsOperationReussie)
		{
			return new RetourDateTimeNullableProto { Erreur = dto.ToProto() };
		}

		return new RetourDateTimeNullableProto { DateTime = dto.Retour.ToProto() };
	}

	/// <summary>
	/// A DateTime case yields a successful result with no message, detail or call stack.
	/// </summary>
	public static RetourAvecErreur<DateTime?> ToRetourDateTimeNullable(this RetourDateTimeNullableProto proto) => proto.RetourCase switch
	{
		RetourDateTimeNullableProto.RetourOneofCase.DateTime => new RetourAvecErreur<DateTime?>(proto.DateTime.ToDto(), true, null, null, false, null),
		RetourDateTimeNullableProto.RetourOneofCase.Erreur => proto.Erreur.ToRetour<DateTime?>(),
		_ => throw new InterneException("Cas impossible d'une instance sans version d'assigné")
	};

	//DateTimeNullableProto

	public static DateTimeNullableProto ToProto(this DateTime? value)
	{
		// A null date is signalled by setting IsNull, which selects that oneof case instead of
		// leaving the oneof empty.
		if (value == null)
		{
			return new DateTimeNullableProto
			{
				IsNull = true
			};
		}

		// Timestamp needs a UTC DateTime, so the value is converted first; a local 10:00 at UTC+1
		// is sent as 09:00Z.
		return new DateTimeNullableProto
		{
			DateTime = value.Value.ToUniversalTime().ToTimestamp()
		};
	}

	/// <summary>
	/// Timestamps are restored as local time, so the 09:00Z example comes back as 10:00 with Kind
	/// Local, whatever Kind the sender used.
	/// </summary>
	public static DateTime? ToDto(this DateTimeNullableProto proto) => proto.RetourCase switch
	{
		DateTimeNullableProto.RetourOneofCase.IsNull => null,
		DateTimeNullableProto.RetourOneofCase.DateTime => proto.DateTime.ToDateTime().ToLocalTime(),
		_ => throw new NotImplementedException($"Il y a un problème sur la conversion de {proto} en DateTimeNullable")
	};

	//TimeSpanNullableProto

	public static TimeSpanNullableProto ToProto(this TimeSpan? value)
	{
		// As for dates, null travels as the IsNull case.
		if (value == null)
		{
			return new TimeSpanNullableProto
			{
				IsNull = true
			};
		}

		// Duration keeps seconds and nanoseconds, so the TimeSpan's 100-nanosecond ticks survive
		// the round trip.
		return new TimeSpanNullableProto
		{
			TimeSpan = Duration.FromTimeSpan(value.Value)
		};
	}

	/// <summary>
	/// Mirrors the date ToDto; an unset oneof throws NotImplementedException.
	/// </summary>
	public static TimeSpan? ToDto(this TimeSpanNullableProto proto) => proto.RetourCase switch
	{
		TimeSpanNullableProto.RetourOneofCase.IsNull => null,
		TimeSpanNullableProto.RetourOneofCase.TimeSpan => proto.TimeSpan.ToTimeSpan(),
		_ => throw new NotImplementedException($"Il y a un problème sur la conversion de {proto} en TimeSpanNullable")
	};

}
