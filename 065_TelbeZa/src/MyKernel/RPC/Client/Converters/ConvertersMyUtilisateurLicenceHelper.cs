/*
 * Converts user-licence data between the gRPC message types and the DTOs used by the rest of the
 * program, in both directions, as extension methods. Results travel as a oneof of either an error
 * or a payload, and the readers switch on that case to rebuild a RetourAvecErreur. Users, groups,
 * sessions and categories are converted by item-level methods that the list methods call once per
 * element. Users and groups carry their id, name, AD flag and Sid in a nested base message. Nested
 * conversions call each other, so a user's groups and a group's users are converted recursively.
 */
#nullable disable
using System;
using System.Collections.Generic;
using Google.Protobuf.Collections;
using Google.Protobuf.WellKnownTypes;
using MyIdentity.BI.DTO;
using MyIdentity.Service.Converters;
using MyCore.FW;
using MyCore.FW.Classe;
using MyCore.FW.Helper;
using MyException.FW.Classe;
using MyException.FW.Interface;
using TelbeZa.RPC;
using MyIdentity.BI;

namespace MyKernel.RPC.Client.Converters;

/// <summary>
/// Stateless conversions. Nested message fields are read without null checks, so inputs must have
/// their sub-messages set.
/// </summary>
public static class ConvertersMyUtilisateurLicenceHelper
{
	public static int ToIdRequest(this IdRequest proto)
		=> proto.Id;

	/// <summary>
	/// Pairs the converted user with a new, default-constructed RetourAvecErreur. Unlike
	/// ToRetourUserLicenceDTO, it reads no error from the message.
	/// </summary>
	public static RetourAvecErreur<UserLicenceDTO> ToUserLicenceDTOProtoResponse(
		this UserLicenceDTOProto proto)
		=>
			new
			(
				proto.ToUserLicenceDTO(),
				new global::MyException.FW.Classe.RetourAvecErreur()
			);

	/// <summary>
	/// Fills exactly one branch of the response oneof. A failed result sends only its error and
	/// never reads Retour, so a missing payload is not touched.
	/// </summary>
	public static UserLicenceDTOProtoResponse ToUserLicenceDTOProto(
		this IRetourAvecErreur<UserLicenceDTO> objet)
	{
		if (!objet.IsOperationReussie)
		{
			return new UserLicenceDTOProtoResponse { Erreur = objet.ToProto() };
		}

		return new UserLicenceDTOProtoResponse { User = objet.Retour.ToProto() };
	}

	/// <summary>
	/// Reads back what ToUserLicenceDTOProto writes. A response with neither branch set (RetourCase
	/// None) throws InterneException rather than returning an empty result.
	/// </summary>
	public static RetourAvecErreur<UserLicenceDTO> ToRetourUserLicenceDTO(
		this UserLicenceDTOProtoResponse proto)
		=>
			proto.RetourCase switch
			{
				UserLicenceDTOProtoResponse.RetourOneofCase.Erreur => proto.Erreur.ToRetour<UserLicenceDTO>(),
				UserLicenceDTOProtoResponse.RetourOneofCase.User => new RetourAvecErreur<UserLicenceDTO>(proto.User.ToUserLicenceDTO()),
				_ => throw new InterneException("Cas non prévu !")
			};

	/// <summary>
	/// Same wrapping as ToUserLicenceDTOProtoResponse, applied to every user in the list.
	/// </summary>
	public static RetourAvecErreur<List<UserLicenceDTO>> ToListUserLicenceDTOProtoResponse(
		this ListUserLicenceDTOProto proto)
		=>
			new
			(
				proto.Users.ToListUserLicenceDTO(),
				new global::MyException.FW.Classe.RetourAvecErreur()
			);

	/// <summary>
	/// The base fields come from the nested UserLicenceBaseDTO message, so a proto without that
	/// sub-message fails here with a null reference.
	/// </summary>
	public static UserLicenceDTO ToUserLicenceDTO(
		this UserLicenceDTOProto proto)
	{
		var objet = new UserLicenceDTO
		{
			Id = proto.UserLicenceBaseDTO.Id,
			Nom = proto.UserLicenceBaseDTO.Nom,
			IsAD = proto.UserLicenceBaseDTO.IsAD,
			Sid = proto.UserLicenceBaseDTO.Sid,
			IdCompte = proto.IdCompte,
			Login = proto.Login,
			Prenom = proto.Prenom,
			Email = proto.Email,
			MotDePasseCrypted = proto.MotDePasseCrypted,
			IsProjectCreator = proto.IsProjectCreator,
			IsActive = proto.IsActive,
			IsLocked = proto.IsLocked,
		};

		// A null Timestamp means no evaluation end date, and the DTO field keeps its default.
		if (proto.EndEvaluationDate is not null)
		{
			// Timestamps are UTC on the wire, so the value is shifted to the receiver's local
			// zone. For example, 09:00Z read on a UTC+1 machine gives 10:00 local.
			objet.EndEvaluationDate = proto.EndEvaluationDate.ToDateTime().ToLocalTime();
		}

		// Each of these walks its repeated field element by element. Groups may contain users,
		// which convert their own groups in turn.
		objet.Groupes = proto.Groupes.ToGroupeLicenceDTO();
		objet.Sessions = proto.Sessions.ToSessionDTO();
		objet.Categories = proto.Categories.ToCategorieUserLicenceDTOList();

		return objet;
	}

	/// <summary>
	/// The protobuf string setter rejects null, so a missing Sid is sent as an empty string. On the
	/// way back it stays empty and does not become null.
	/// </summary>
	private static UserLicenceBaseDTOProto ToUserLicenceBaseDTOProto(this UserLicenceBaseDTOBase dto)
		=>
			new
			(){
				Id = dto.Id,
				Nom = dto.Nom,
				IsAD = dto.IsAD,
				Sid = dto.Sid ?? string.Empty,
			};

	/// <summary>
	/// Maps the enum fields through ToEnum. Unlike the user category, this type carries no
	/// IdLicence.
	/// </summary>
	internal static CategorieGroupeLicenceDTO ToCategorieGroupeLicenceDTO(this CategorieGroupeLicenceDTOProto proto)
		=>
			new ()
			{
				Type = proto.Type.ToEnum(),
				IsLocatif = proto.IsLocatif,
				Inside = proto.Inside.ToEnum(),
				CleEditeurInside = proto.CleEditeurInside,
				NomEditeurInside = proto.NomEditeurInside,
			};

	internal static SessionDTOProto ToSessionDTOProto(this SessionDTO dto)
		=>
			new
			(){
				Machine = dto.Machine,
				Session = dto.Session,
				IsTSE = dto.IsTSE
			};

	/// <summary>
	/// Counterpart of ToCategorieUserDTO, including IdLicence. The enums go through ToProto.
	/// </summary>
	internal static CategorieUserLicenceDTOProto ToCategorieUserLicenceDTOProto(
		this CategorieUserLicenceDTO dto)
		=>
			new
			(){
				IdLicence = dto.IdLicence,
				Type = dto.Type.ToProto(),
				IsLocatif = dto.IsLocatif,
				Inside = dto.Inside.ToProto(),
				CleEditeurInside = dto.CleEditeurInside,
				NomEditeurInside = dto.NomEditeurInside
			};

	/// <summary>
	/// Builds the base sub-message first, then the scalar fields, then the date and the three
	/// repeated fields.
	/// </summary>
	public static UserLicenceDTOProto ToProto(
		this UserLicenceDTO objet)
	{
		var userLicenceDTOProto
			=
				new UserLicenceDTOProto
				(){
					UserLicenceBaseDTO = objet.ToUserLicenceBaseDTOProto(),
					IdCompte = objet.IdCompte,
					Login = objet.Login,
					Prenom = objet.Prenom,
					Email = objet.Email,
					MotDePasseCrypted = objet.MotDePasseCrypted,
					IsProjectCreator = objet.IsProjectCreator,
					IsActive = objet.IsActive,
					IsLocked = objet.IsLocked,
				};

		if (objet.EndEvaluationDate is not null)
		{
			// Timestamp.FromDateTime only accepts values of kind Utc, so ToUniversalTime is
			// required. A local 10:00 at UTC+1 is sent as 09:00Z.
			userLicenceDTOProto.EndEvaluationDate = Timestamp.FromDateTime(objet.EndEvaluationDate.Value.ToUniversalTime());
		}

		userLicenceDTOProto.Groupes.Clear();
		// The user's groups are written without their users (avecUsers false). Otherwise each
		// group would repeat its members, and each member would repeat its groups again.
		objet.Groupes.ToProto(false).ForEach(userLicenceDTOProto.Groupes.Add);
		userLicenceDTOProto.Sessions.Clear();
		objet.Sessions.ToProto().ForEach(userLicenceDTOProto.Sessions.Add);
		userLicenceDTOProto.Categories.Clear();
		objet.Categories.ToProto().ForEach(userLicenceDTOProto.Categories.Add);

		return userLicenceDTOProto;
	}

	public static List<UserLicenceDTO> ToListUserLicenceDTO(
		this RepeatedField<UserLicenceDTOProto> proto)
	{
		var listDTO
			=
			new List<UserLicenceDTO>();

		proto.ForEach(oneProto => listDTO.Add(oneProto.ToUserLicenceDTO()));

		return listDTO;
	}

	public static List<CategorieGroupeLicenceDTO> ToListCategorieGroupeLicenceDTO(
		this RepeatedField<CategorieGroupeLicenceDTOProto> proto)
	{
		var listDTO
			=
				new List<CategorieGroupeLicenceDTO>();

		proto.ForEach(oneProto => listDTO.Add(oneProto.ToCategorieGroupeLicenceDTO()));

		return listDTO;
	}
	
	/// <summary>
	/// Output order follows the input list. A null list throws.
	/// </summary>
	public static RepeatedField<CategorieGroupeLicenceDTOProto> ToProto(
		this List<CategorieGroupeLicenceDTO> objet)
	{
		var protoRepeatedFields
			=
				new RepeatedField<CategorieGroupeLicenceDTOProto>();
		
		protoRepeatedFields.Clear();
		objet.ForEach(oneDto => protoRepeatedFields.Add(oneDto.ToCategorieGroupeLicenceDTOProto()));

		return protoRepeatedFields;
	}

	internal static CategorieGroupeLicenceDTOProto ToCategorieGroupeLicenceDTOProto(
		this CategorieGroupeLicenceDTO dto)
		=>
			new
			(){
				Type = dto.Type.ToProto(),
				IsLocatif = dto.IsLocatif,
				Inside = dto.Inside.ToProto(),
				CleEditeurInside = dto.CleEditeurInside,
				NomEditeurInside = dto.NomEditeurInside
			};

	public static List<GroupeLicenceDTO> ToGroupeLicenceDTO(
		this RepeatedField<GroupeLicenceDTOProto> proto)
	{
		var list
			=
				new List<GroupeLicenceDTO>();

		proto.ForEach(oneProto => list.Add(oneProto.ToGroupeLicenceDTOFromProto()));

		return list;
	}

	/// <summary>
	/// avecUsers defaults to true. The user-level ToProto passes false to keep group membership
	/// from nesting back into users.
	/// </summary>
	public static GroupeLicenceDTOProto ToProto(
		this GroupeLicenceDTO objet, bool avecUsers = true)
	{
		var proto
			=
				new GroupeLicenceDTOProto
				{
					UserLicenceBaseDTO = objet.ToUserLicenceBaseDTOProto()
				};

		if (avecUsers)
		{
			// Each member is converted with the full user ToProto, which includes that member's
			// groups, written without their users.
			proto.Users.AddRange(objet.Users.ToProto());
		}
		
		// Categories are always copied, whatever avecUsers says.
		proto.Categories.AddRange(objet.Categories.ToProto());

		return proto;
	}

	/// <summary>
	/// Rebuilds members through ToDto, so a group sent without users arrives with an empty Users
	/// list, not null.
	/// </summary>
	internal static GroupeLicenceDTO ToGroupeLicenceDTOFromProto(
		this GroupeLicenceDTOProto proto)
		=>
			new
			()
			{
				Id = proto.UserLicenceBaseDTO.Id,
				IsAD = proto.UserLicenceBaseDTO.IsAD,
				Nom = proto.UserLicenceBaseDTO.Nom,
				Sid = proto.UserLicenceBaseDTO.Sid,

				Users = proto.Users.ToDto(),
				Categories = proto.Categories.ToListCategorieGroupeLicenceDTO()
			};

	/// <summary>
	/// Item conversion is ToSessionDTO on a single message, which is an overload of this list
	/// method.
	/// </summary>
	internal static List<SessionDTO> ToSessionDTO(
		this RepeatedField<SessionDTOProto> proto)
	{
		var listDTO
			=
				new List<SessionDTO>();

		proto.ForEach(oneProto => listDTO.Add(oneProto.ToSessionDTO()));

		return listDTO;
	}

	internal static List<CategorieUserLicenceDTO> ToCategorieUserLicenceDTOList(
		this RepeatedField<CategorieUserLicenceDTOProto> proto)
	{
		var list
			=
			new List<CategorieUserLicenceDTO>();

		proto.ForEach(oneProto => list.Add(oneProto.ToCategorieUserDTO()));

		return list;
	}

	public static RepeatedField<SessionDTOProto> ToProto(
		this List<SessionDTO> objet)
	{
		var protoRepeatedFields
			=
				new RepeatedField<SessionDTOProto>();

		protoRepeatedFields.Clear();
		objet.ForEach(oneObjet => protoRepeatedFields.Add(oneObjet.ToSessionDTOProto()));

		return protoRepeatedFields;
	}

	public static RepeatedField<CategorieUserLicenceDTOProto> ToProto(
		this List<CategorieUserLicenceDTO> objet)
	{
		var protoRepeatedFields
			=
				new RepeatedField<CategorieUserLicenceDTOProto>();

		protoRepeatedFields.Clear();
		objet.ForEach(oneObjet => protoRepeatedFields.Add(oneObjet.ToCategorieUserLicenceDTOProto()));

		return protoRepeatedFields;
	}

	/// <summary>
	/// Converts each user message with ToUserLicenceDTO, in order.
	/// </summary>
	public static List<UserLicenceDTO> ToDto(
		this RepeatedField<UserLicenceDTOProto> protos)
	{
		var objets
			=
				new List<UserLicenceDTO>();

		protos.ForEach(proto => objets.Add(proto.ToUserLicenceDTO()));

		return objets;
	}

	public static RepeatedField<UserLicenceDTOProto> ToProto(
		this List<UserLicenceDTO> dtos)
	{
		var protos
			=
				new RepeatedField<UserLicenceDTOProto>();

		dtos.ForEach(dto => protos.Add(dto.ToProto()));

		return protos;
	}
	
	public static List<GroupeLicenceDTO> ToDto(
		this RepeatedField<GroupeLicenceDTOProto> protos)
	{
		var objets
			=
				new List<GroupeLicenceDTO>();

		protos.ForEach(proto => objets.Add(proto.ToGroupeLicenceDTOFromProto()));

		return objets;
	}

	/// <summary>
	/// Passes avecUsers to every group, so one flag controls membership for the whole list.
	/// </summary>
	public static RepeatedField<GroupeLicenceDTOProto> ToProto(
		this List<GroupeLicenceDTO> dtos, bool avecUsers = true)
	{
		var protos
			=
				new RepeatedField<GroupeLicenceDTOProto>();

		dtos.ForEach(dto => protos.Add(dto.ToProto(avecUsers)));

		return protos;
	}

	/// <summary>
	/// The group is optional: a message without Groupe gives a DTO whose Groupe is null.
	/// </summary>
	public static EmbeddedLicenceDTO ToDto(
		this EmbeddedLicenceDTOProto proto)
		=>
			new
			(
				proto.Id
				,proto.AccountId
				,proto.IsEmbedded
				,proto.IsEmbeddedRent
				,proto.IdLicenceEmbedded
				,proto.IdLicenceEmbeddedRent
				, proto.Groupe?.ToGroupeLicenceDTOFromProto()
			);

	public static List<EmbeddedLicenceDTO> ToDto(
		this RepeatedField<EmbeddedLicenceDTOProto> protos)
	{
		var objets
			=
				new List<EmbeddedLicenceDTO>();

		protos.ForEach(proto => objets.Add(proto.ToDto()));

		return objets;
	}

	/// <summary>
	/// Assigning null to a protobuf message field clears it, so a DTO without a group sends no
	/// Groupe. A group that is present is sent with its users, because avecUsers defaults to true.
	/// </summary>
	public static EmbeddedLicenceDTOProto ToProto(
		this EmbeddedLicenceDTO dto)
		=>
			new ()
			{
				Id = dto.Id,
				AccountId = dto.AccountId,
				Groupe = dto.Groupe?.ToProto(),
				IdLicenceEmbedded = dto.IdLicenceEmbedded,
				IdLicenceEmbeddedRent = dto.IdLicenceEmbeddedRent,
				IsEmbedded = dto.IsEmbedded,
				IsEmbeddedRent = dto.IsEmbeddedRent,
			};

	public static RepeatedField<EmbeddedLicenceDTOProto> ToProto(
		this List<EmbeddedLicenceDTO> dtos)
	{
		var protos
			=
				new RepeatedField<EmbeddedLicenceDTOProto>();

		dtos.ForEach(dto => protos.Add(dto.ToProto()));

		return protos;
	}
	
	/// <summary>
	/// Only the count is carried. The message field Nombre maps to NombreLicence.
	/// </summary>
	public static NombreLicenceEmbedded ToDto(
		this NombreLicenceEmbeddedProto proto)
		=>
			new
			(
				proto.Nombre
			);

	/// <summary>
	/// Not an extension method, so it must be called with the value as an argument. The result is
	/// the same as ToProto.
	/// </summary>
	public static NombreLicenceEmbeddedProto ToNombreLicenceEmbeddedProto(
		NombreLicenceEmbedded value)
		=>
			new(){Nombre = value.NombreLicence};

	public static NombreLicenceEmbeddedProto ToProto(
		this NombreLicenceEmbedded dto)
		=>
			new(){Nombre = dto.NombreLicence};

	public static RepeatedField<NombreLicenceEmbeddedProto> ToProto(
		this List<NombreLicenceEmbedded> dtos)
	{
		var protos
			=
				new RepeatedField<NombreLicenceEmbeddedProto>();

		dtos.ForEach(dto => protos.Add(dto.ToProto()));

		return protos;
	}

	/// <summary>
	/// On success the list is added to Users through the RepeatedField collection initializer. An
	/// empty list still sets the ListeUsers branch, so the receiver sees a success with no users.
	/// </summary>
	public static RetourListUserLicenceDTOProto ToRetourUserLicenceDTOProto(
		this IRetourAvecErreur<List<UserLicenceDTO>> dto)
	{
		if (!dto.IsOperationReussie)
		{
			return new RetourListUserLicenceDTOProto { Erreur = dto.ToProto() };
		}

		return new RetourListUserLicenceDTOProto
		{
			ListeUsers =
				new ListUserLicenceDTOProto{Users ={dto.Retour.ToProto()}}
		};
	}

	/// <summary>
	/// The ListeUsers arm returns a List, which the switch converts to RetourAvecErreur through
	/// that type's conversion from a list. An unset oneof throws InterneException.
	/// </summary>
	public static RetourAvecErreur<List<UserLicenceDTO>> ToRetourUserLicenceDTO(
		this RetourListUserLicenceDTOProto proto)
		=>
			proto.RetourCase switch
			{
				RetourListUserLicenceDTOProto.RetourOneofCase.Erreur => proto.Erreur.ToRetour<List<UserLicenceDTO>>(),
				RetourListUserLicenceDTOProto.RetourOneofCase.ListeUsers => proto.ListeUsers.Users.ToListUserLicenceDTO(),
				_ => throw new InterneException("Cas non prévu !")
			};
}
