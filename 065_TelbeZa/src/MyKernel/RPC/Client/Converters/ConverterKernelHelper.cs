/*
 * Converts between kernel-side types and their generated protobuf messages in both directions, as
 * stateless extension methods. Most types have a pair: ToProto for the outgoing side, and ToX,
 * ToRetour or ToObjet for the incoming side. Results wrapped in RetourAvecErreur travel as a oneof
 * holding either the value or an error built by ConverterIdentityHelper.ToProto. They are decoded
 * by switching on the oneof case, and unexpected cases throw InterneException. Loosely typed
 * values, such as zone values, record cells and object lists, go through the ToObjectProto and
 * ObjectProtoToValue pair. That pair maps a fixed set of CLR types to typed oneof fields and back,
 * and splits decimals into units and nanos.
 */
using Google.Protobuf;
using Google.Protobuf.Collections;
using Google.Protobuf.WellKnownTypes;
using MyCore.FW.Classe;
using MyCore.FW.Helper;
using MyException.FW.Classe;
using MyException.FW.Interface;
using GalroVik.FW.MyEnum;
using MyIdentity.BI.DTO;
using MyIdentity.Service.Converters;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Execution.Classe;
using MyKernel.Engine.Moteur.Classe;
using MyPersistance.FW.Persistance.Classe;
using TelbeZa.RPC;

namespace MyKernel.RPC.Client.Converters;
public static partial class ConverterKernelHelper
{
	#region GroupePersistantBinaire

	/// <summary>
	/// Rebuilds the group from the single Message string carried by the proto. All parsing is left
	/// to GroupePersistantBinaire.GetGroupePersistantBinairePourProto, and the list converter and
	/// ToItemPersistantBinaire reuse this method for each group.
	/// </summary>
	public static GroupePersistantBinaire ToGroupePersistantBinaire(this GroupePersistantBinaireProto proto)
	{
		GroupePersistantBinaire groupe = GroupePersistantBinaire.GetGroupePersistantBinairePourProto(proto.Message);
		return groupe;
	}

	public static GroupePersistantBinaireProto ToProto(this GroupePersistantBinaire objet)
	{
		// A null message from GetMessagePourProto is replaced with an empty string because the
		// generated protobuf string setter throws on null, so the receiver always gets a string to
		// parse.
		return new GroupePersistantBinaireProto { Message = objet.GetMessagePourProto() ?? string.Empty };
	}

	/// <summary>
	/// The nullable form carries either the message or an IsValeurNull flag in a oneof. An unset
	/// oneof is treated as a protocol error and throws InterneException instead of being read as
	/// null.
	/// </summary>
	public static GroupePersistantBinaire? ToGroupePersistantBinaireNullable(this GroupePersistantBinaireNullableProto proto)
	{
		switch (proto.RetourCase)
		{
			case GroupePersistantBinaireNullableProto.RetourOneofCase.Message:
				return GroupePersistantBinaire.GetGroupePersistantBinairePourProto(proto.Message);
			case GroupePersistantBinaireNullableProto.RetourOneofCase.IsValeurNull:
				return null;
			default: throw new InterneException(nameof(proto));
		}
	}

	public static GroupePersistantBinaireNullableProto ToProto(this GroupePersistantBinaire? objet)
	{
		// Null is encoded explicitly with IsValeurNull = true so the receiver can tell it apart
		// from an unset oneof, which ToGroupePersistantBinaireNullable rejects.
		if (objet is null)
			return new GroupePersistantBinaireNullableProto { IsValeurNull = true };
		// As in the non-nullable overload, a missing message is sent as an empty string, since the
		// protobuf setter rejects null.
		return new GroupePersistantBinaireNullableProto { Message = objet.Value.GetMessagePourProto() ?? string.Empty };
	}

	/// <summary>
	/// Groups are decoded in proto order, and an empty repeated field yields an empty list rather
	/// than null.
	/// </summary>
	public static List<GroupePersistantBinaire> ToListeGroupePersistantBinaire(this ListeGroupePersistantBinaireProto proto)
	{
		return proto.Liste
			.Select(ToGroupePersistantBinaire)
			.ToList();
	}

	public static ListeGroupePersistantBinaireProto ToProto(this List<GroupePersistantBinaire> objet)
	{
		// The collection initializer adds every converted item to the repeated field in list
		// order, and a null list makes Select throw before anything is sent.
		return new ListeGroupePersistantBinaireProto { Liste = { objet.Select(item => item.ToProto()) } };
	}
	#endregion


	#region ItemPersistantBinaire

	public static ItemPersistantBinaire ToItemPersistantBinaire(this ItemPersistantBinaireProto proto)
	{
		// The constructor takes identifier, item name, folder name, parent id and group in that
		// order, and the group goes through the same Message parsing as ToGroupePersistantBinaire.
		return new ItemPersistantBinaire(proto.IdentifiantItem, proto.NomItem, proto.NomDossier, proto.IdParent, ToGroupePersistantBinaire(proto.Groupe));
	}

	public static ItemPersistantBinaireProto ToProto(this ItemPersistantBinaire objet)
	{
		// IdParent is sent through ToSecureString, while ToItemPersistantBinaire hands the
		// received IdParent string to the constructor unchanged.
		return new ItemPersistantBinaireProto
		{
			IdentifiantItem = objet.IdentifiantItem,
			NomItem = objet.NomItem,
			NomDossier = objet.NomDossier,
			IdParent = objet.IdParent.ToSecureString(),
			Groupe = objet.Groupe.ToProto()
		};
	}

	#endregion ItemPersistantBinaire


	#region RetourGroupePersistantBinaire

	/// <summary>
	/// A decoded value becomes a successful result with the true flag. An error branch is turned
	/// into a failed result of the same type by the error's own ToRetour, and an unset oneof
	/// throws.
	/// </summary>
	public static RetourAvecErreur<GroupePersistantBinaire> ToRetour(this RetourGroupePersistantBinaireProto proto)
	{
		switch (proto.RetourCase)
		{
			case RetourGroupePersistantBinaireProto.RetourOneofCase.Valeur:
				return new RetourAvecErreur<GroupePersistantBinaire>(ToGroupePersistantBinaire(proto.Valeur), true);
			case RetourGroupePersistantBinaireProto.RetourOneofCase.Erreur:
				return proto.Erreur.ToRetour<GroupePersistantBinaire>();
			default:
				throw new InterneException(nameof(proto));
		}
	}

	public static RetourGroupePersistantBinaireProto ToProto(this RetourAvecErreur<GroupePersistantBinaire> objet)
	{
		// Failure is tested first so Retour is never read on a failed result. The error payload is
		// built by ConverterIdentityHelper.ToProto from the whole result object.
		if (objet.IsOperationReussie is false)
			return new RetourGroupePersistantBinaireProto { Erreur = ConverterIdentityHelper.ToProto(objet) };
		return new RetourGroupePersistantBinaireProto { Valeur = objet.Retour.ToProto() };
	}

	/// <summary>
	/// Uses the same oneof decoding as the single-group ToRetour, with the value going through
	/// ToListeGroupePersistantBinaire, so an empty list is still a success with zero items.
	/// </summary>
	public static RetourAvecErreur<List<GroupePersistantBinaire>> ToRetour(this RetourListeGroupePersistantBinaireProto proto)
	{
		switch (proto.RetourCase)
		{
			case RetourListeGroupePersistantBinaireProto.RetourOneofCase.Valeur:
				return new RetourAvecErreur<List<GroupePersistantBinaire>>(ToListeGroupePersistantBinaire(proto.Valeur), true);
			case RetourListeGroupePersistantBinaireProto.RetourOneofCase.Erreur:
				return proto.Erreur.ToRetour<List<GroupePersistantBinaire>>();
			default:
				throw new InterneException(nameof(proto));
		}
	}

	public static RetourListeGroupePersistantBinaireProto ToProto(this RetourAvecErreur<List<GroupePersistantBinaire>> objet)
	{
		if (objet.IsOperationReussie is false)
			return new RetourListeGroupePersistantBinaireProto { Erreur = ConverterIdentityHelper.ToProto(objet) };
		return new RetourListeGroupePersistantBinaireProto { Valeur = objet.Retour.ToProto() };
	}
	#endregion

	/// <summary>
	/// Unlike the int and bool variants, an unset oneof is accepted here and read as a successful
	/// null string. For example, a success whose Retour is null is sent as an empty
	/// RetourStringProto, arrives with case None, and comes back as success with null.
	/// </summary>
	public static RetourAvecErreur<string> ToRetour(this RetourStringProto proto)
	{
		switch (proto.RetourCase)
		{
			case RetourStringProto.RetourOneofCase.Valeur:
				return new RetourAvecErreur<string>(proto.Valeur, true);
			case RetourStringProto.RetourOneofCase.Erreur:
				return proto.Erreur.ToRetour<string>();
			case RetourStringProto.RetourOneofCase.None:
				return new RetourAvecErreur<string>((string)null,true);
			default:
				throw new InterneException(nameof(proto));
		}
	}

	public static RetourStringProto ToProto(this RetourAvecErreur<string> objet)
	{
		if (objet.IsOperationReussie is false)
			return new RetourStringProto { Erreur = ConverterIdentityHelper.ToProto(objet) };
		// The protobuf string setter rejects null, so a null result is sent by leaving the oneof
		// unset.
		if (objet.Retour is null)
			return new RetourStringProto();
		return new RetourStringProto { Valeur = objet.Retour };
	}
	/// <summary>
	/// Valeur sits in a oneof, so a successful 0 still sets the Valeur case and stays distinct from
	/// an empty message, which throws InterneException here.
	/// </summary>
	public static RetourAvecErreur<int> ToRetour(this RetourIntProto proto)
	{
		switch (proto.RetourCase)
		{
			case RetourIntProto.RetourOneofCase.Valeur:
				return new RetourAvecErreur<int>(proto.Valeur, true);
			case RetourIntProto.RetourOneofCase.Erreur:
				return proto.Erreur.ToRetour<int>();
			default:
				throw new InterneException(nameof(proto));
		}
	}

	public static RetourIntProto ToProto(this RetourAvecErreur<int> objet)
	{
		if (objet.IsOperationReussie is false)
			return new RetourIntProto { Erreur = ConverterIdentityHelper.ToProto(objet) };
		return new RetourIntProto { Valeur = objet.Retour };
	}
	/// <summary>
	/// Has the same shape as the int variant: false travels as the Valeur case, and only an unset
	/// oneof throws.
	/// </summary>
	public static RetourAvecErreur<bool> ToRetour(this RetourBoolProto proto)
	{
		switch (proto.RetourCase)
		{
			case RetourBoolProto.RetourOneofCase.Valeur:
				return new RetourAvecErreur<bool>(proto.Valeur, true);
			case RetourBoolProto.RetourOneofCase.Erreur:
				return proto.Erreur.ToRetour<bool>();
			default:
				throw new InterneException(nameof(proto));
		}
	}

	public static RetourBoolProto ToProto(this RetourAvecErreur<bool> objet)
	{
		if (objet.IsOperationReussie is false)
			return new RetourBoolProto { Erreur = ConverterIdentityHelper.ToProto(objet) };
		return new RetourBoolProto { Valeur = objet.Retour };
	}

	/// <summary>
	/// A null proto yields an empty list. Otherwise the strings are copied into a new List, so
	/// later changes to the repeated field do not reach the result.
	/// </summary>
	public static List<string> ToListString(this ListeStringProto? proto)
	{
		if (proto is null) return new List<string>();
						
		return new List<string>(proto.Liste);
	}

	public static ListeStringProto ToProto(this List<string> objet)
	{		
		// The repeated field throws on a null element, so every string in objet must be non-null.
		return new ListeStringProto { Liste = { objet } };
	}

	/// <summary>
	/// Mirrors ToListString: null becomes an empty list and non-null input is copied.
	/// </summary>
	public static List<int> ToListInt(this ListeIntProto? proto)
	{
		if (proto is null) return new List<int>();

		return new List<int>(proto.Liste);
	}

	/// <summary>
	/// Takes any IEnumerable&lt;int&gt;, which is why the List&lt;int&gt; held by a
	/// RetourAvecErreur&lt;List&lt;int&gt;&gt; is sent through this overload.
	/// </summary>
	public static ListeIntProto ToProto(this IEnumerable<int> objet)
	{
		return new ListeIntProto { Liste = { objet } };
	}

	/// <summary>
	/// Valeur is decoded through ToListInt, so a present but empty list message gives a successful
	/// empty list.
	/// </summary>
	public static RetourAvecErreur<List<int>> ToRetourListInt(this RetourListIntProto proto)
	{
		switch (proto.RetourCase)
		{
			case RetourListIntProto.RetourOneofCase.Valeur:
				return new RetourAvecErreur<List<int>>(proto.Valeur.ToListInt(), true);
			case RetourListIntProto.RetourOneofCase.Erreur:
				return proto.Erreur.ToRetour<List<int>>();
			default:
				throw new InterneException(nameof(proto));
		}
	}

	public static RetourListIntProto ToProto(this RetourAvecErreur<List<int>> objet)
	{
		if (objet.IsOperationReussie is false)
			return new RetourListIntProto { Erreur = ConverterIdentityHelper.ToProto(objet) };
		return new RetourListIntProto { Valeur = objet.Retour.ToProto() };
	}
	/// <summary>
	/// Decodes like ToRetourListInt, but with strings through ToListString.
	/// </summary>
	public static RetourAvecErreur<List<string>> ToRetourListeString(this RetourListStringProto proto)
	{
		switch (proto.RetourCase)
		{
			case RetourListStringProto.RetourOneofCase.Valeur:
				return new RetourAvecErreur<List<string>>(proto.Valeur.ToListString(), true);
			case RetourListStringProto.RetourOneofCase.Erreur:
				return proto.Erreur.ToRetour<List<string>>();
			default:
				throw new InterneException(nameof(proto));
		}
	}

	public static RetourListStringProto ToProto(this RetourAvecErreur<List<string>> objet)
	{
		if (objet.IsOperationReussie is false)
			return new RetourListStringProto { Erreur = ConverterIdentityHelper.ToProto(objet) };
		return new RetourListStringProto { Valeur = objet.Retour.ToProto() };
	}
	
	#region decimal
	/// <summary>
	/// One unit equals 1,000,000,000 nanos, so a DecimalValue carries whole units plus at most nine
	/// fractional digits.
	/// </summary>
	private const decimal NanosScale = 1000000000;
	/// <summary>
	/// Returns units plus nanos divided by the scale, with nanos cast to decimal before the
	/// division so no binary rounding enters. For example, Units 12 and Nanos 345000000 give
	/// 12.345.
	/// </summary>
	private static decimal DecimalValueToDecimal(this DecimalValue value)
	{
		return value.Units + (decimal)value.Nanos / NanosScale; // Convertir en décimal avec précision
	}

	/// <summary>
	/// Both decimal.ToInt64 and decimal.ToInt32 truncate toward zero, so the two parts share the
	/// sign of the input: -1.5 gives units -1 and nanos -500000000, which DecimalValueToDecimal
	/// turns back into -1.5. Digits beyond the ninth decimal place are dropped, and a value outside
	/// the long range makes ToInt64 throw OverflowException.
	/// </summary>
	private static DecimalValue DecimalToDecimalValue(this decimal value)
	{
		long units = decimal.ToInt64(value);
		// After the units are removed the remainder lies strictly between -1 and 1, so multiplied
		// by the scale it always fits in an int.
		int nanos = decimal.ToInt32((value - units) * NanosScale);
		return new DecimalValue { Units = units, Nanos = nanos };
	}

	#endregion

	#region Object


	// Méthode d'extension pour convertir un object en ObjectProto
	public static ObjectProto ToObjectProto (this object obj)
	{
		// Null, including a boxed empty nullable, becomes an explicit IsValeurNull, which
		// ObjectProtoToValue turns back into null.
		if (obj is null)	return new ObjectProto { IsValeurNull = true };
		// Each case matches one exact boxed type. A boxed short, byte, char, enum or any other
		// unlisted type reaches default and throws, so supporting a new type needs both a oneof
		// field here and an arm in ObjectProtoToValue.
		switch (obj)
		{
			case int intValue:
				return 	new ObjectProto { ValeurInt = intValue };
			case long longValue:
				return new ObjectProto { ValeurLong = longValue };
			case double doubleValue:
				return new ObjectProto { ValeurDouble = doubleValue };
			case decimal decimalValue:
				return new ObjectProto { ValeurDecimal = decimalValue.DecimalToDecimalValue() };
			case string stringValue:
				return new ObjectProto { ValeurString = stringValue };
			case bool boolValue:
				return new ObjectProto { ValeurBool = boolValue };
			case DateTime dateTimeValue:
				// Only the ticks travel, so the DateTimeKind is not carried and the value rebuilt
				// by ObjectProtoToValue has Unspecified kind.
				return new ObjectProto { ValeurDateTimeTicks = dateTimeValue.Ticks };
			case TimeSpan timeSpanValue:
				return new ObjectProto { ValeurTimeSpan = timeSpanValue.ToDuration() };
			case Guid guidValue:
				// Sent as text and parsed back with new Guid(string), which throws FormatException
				// on a malformed value.
				return new ObjectProto { ValeurGuid = guidValue.ToString() };
			case uint uintValue:
				return new ObjectProto { ValeurUInt32 = uintValue };
			case ulong ulongVAlue:
				return new ObjectProto { ValeurUInt64 = ulongVAlue };
			case float floatValue:
				return new ObjectProto { ValeurFloat = floatValue };
			case byte[] bytesValue:
				// CopyFrom copies the array, so later changes to bytesValue do not alter the
				// message, and ToByteArray on the way back returns a fresh array.
				return new ObjectProto { ValeurBytes = ByteString.CopyFrom(bytesValue) };
			default:
				throw new ArgumentOutOfRangeException(nameof(obj),obj, $"{obj.GetType()} n'est pas géré dans {typeof(ObjectProto)}");
		}
	}

	// Méthode d'extension pour convertir un ObjectProto en object
	private static object? ObjectProtoToValue(this ObjectProto proto)
	{
		// Reverses ToObjectProto, boxing each field as its original CLR type, so a uint stays uint
		// and a float stays float. Both an unset oneof and IsValeurNull give null, and an unknown
		// case throws.
		return proto.ValeurTypedCase switch
		{
			ObjectProto.ValeurTypedOneofCase.None => null,
			ObjectProto.ValeurTypedOneofCase.ValeurString => proto.ValeurString,
			ObjectProto.ValeurTypedOneofCase.ValeurInt => proto.ValeurInt,
			ObjectProto.ValeurTypedOneofCase.ValeurLong => proto.ValeurLong,
			ObjectProto.ValeurTypedOneofCase.ValeurDouble => proto.ValeurDouble,
			ObjectProto.ValeurTypedOneofCase.ValeurDecimal => proto.ValeurDecimal.DecimalValueToDecimal(),
			ObjectProto.ValeurTypedOneofCase.ValeurBool => proto.ValeurBool,
			ObjectProto.ValeurTypedOneofCase.ValeurDateTimeTicks => new DateTime(proto.ValeurDateTimeTicks),
			ObjectProto.ValeurTypedOneofCase.ValeurTimeSpan => proto.ValeurTimeSpan.ToTimeSpan(),
			ObjectProto.ValeurTypedOneofCase.IsValeurNull => null,
			ObjectProto.ValeurTypedOneofCase.ValeurGuid => new Guid(proto.ValeurGuid),
			ObjectProto.ValeurTypedOneofCase.ValeurUInt32 => proto.ValeurUInt32,
			ObjectProto.ValeurTypedOneofCase.ValeurUInt64 => proto.ValeurUInt64,
			ObjectProto.ValeurTypedOneofCase.ValeurFloat => proto.ValeurFloat,
			ObjectProto.ValeurTypedOneofCase.ValeurBytes => proto.ValeurBytes.ToByteArray(),
			_ => throw new ArgumentOutOfRangeException()
		};
	}


	/// <summary>
	/// Elements are converted in order, and null results are kept as entries so positions match the
	/// proto list.
	/// </summary>
	public static List<object?> ToObjet(this ListObjectProto listeProto)
	{
		List<object?> liste = [];
		listeProto.Liste?.ForEach(
			proto=>
			{
				liste.Add(proto.ObjectProtoToValue());
			});

		return liste;
	}

	public static ListObjectProto ToProto(this List<object> liste)
	{
		List<ObjectProto> listeProto = [];
		// Null elements are sent as IsValeurNull. Any element of an unsupported type makes
		// ToObjectProto throw, and the whole list is abandoned.
		liste.ForEach(objet => listeProto.Add(objet.ToObjectProto()));

		return new ListObjectProto { Liste = { listeProto } };
	}

	public static object[] ToObjectArray(this ObjectArray objArray)
	{
		// Each cell is decoded with ObjectProtoToValue, so null cells appear as null entries at
		// the same index.
		return objArray.Objects.Select(objProto => objProto.ObjectProtoToValue()).ToArray();
	}
	public static IEnumerable<object?[]> ToEnumerableObjectArray(this IEnumerable<ObjectArray> enumerable)
	{
	 // Select is deferred: nothing is converted until the result is enumerated, and each new
	 // enumeration converts every array again.
	 return	enumerable.Select(objArray => objArray.ToObjectArray());
	}

	private static ObjectArray ValuesToObjectArray(this object?[] objArray)
	{
		return new ObjectArray
		{
			Objects = { objArray.Select(objProto => objProto.ToObjectProto()) }
		};
	}

	/// <summary>
	/// Also deferred, so an unsupported value throws only when the returned sequence is enumerated,
	/// not when ToProto is called.
	/// </summary>
	public static IEnumerable<ObjectArray> ToProto(this IEnumerable<object?[]> enumerableObjects)
	{
		return enumerableObjects.Select(objProto => objProto.ValuesToObjectArray());
	}
	public static RecuperateurValeursProto ToProto(this RecuperateurValeurs recuperateurValeurs)
	{
		// Fills the message from the triple returned by GetInformationsForProto: zones become
		// named lists of ObjectProto, attributes named AttributsExecutionProto, and variables are
		// copied as they are. MapField.Add throws on a repeated key, so each name may appear only
		// once per collection.
		RecuperateurValeursProto recuperateurValeursProto = new RecuperateurValeursProto();
		var (valeurZone, valeursAttributs, valeurVariables) = recuperateurValeurs.GetInformationsForProto();
		foreach (var (nomZone, valeurZone1) in valeurZone)
		{
			var list = new ListeZonesProto();
			list.Zones.AddRange(valeurZone1.Select(o => o.ToObjectProto()));
			recuperateurValeursProto.ValeursZones.Add(nomZone, list);
		}
		foreach (var (nomAttribut, attributExecutions) in valeursAttributs)
		{
			recuperateurValeursProto.ValeurAttributs.Add(nomAttribut, attributExecutions.AttributExecutionsToProto());
		}
		foreach (var (nom, valeur) in valeurVariables)
		{
			recuperateurValeursProto.ValeurVariables.Add(nom, valeur);
		}
		// Each correspondence-table group is converted to its binary form and sent as that
		// message. ToRecuperateurValeurs reverses this through ToGroupePersistantBinaire and then
		// ToGroupePersistantDico.
		recuperateurValeursProto.GroupeTablesCorrespondances.AddRange(recuperateurValeurs._GroupeTablesCorrespondances.Select(g=>g.ToGroupePersistantBinaire().ToProto()));
		return recuperateurValeursProto;
	}
	private static AttributsExecutionProto AttributExecutionsToProto(this IEnumerable<AttributExecution> attributs)
	{
		// Wraps the attribute executions in a single message and keeps their order.
		AttributsExecutionProto attributsExecutionProto = new AttributsExecutionProto();
		attributsExecutionProto.AttributsExecution.AddRange(attributs.Select(a =>a.AttributExecutionToProto()));

		return attributsExecutionProto;

	}
	private static AttributExecutionProto AttributExecutionToProto(this AttributExecution attribut)
	{
		// The group name and group flag are copied straight across.
		AttributExecutionProto attributExecutionProto = new AttributExecutionProto
		{
			Groupe = attribut.NomGroupe,
			IsAttributGroupe = attribut.IsGroupe
		};
		// Only the Valeur string of each ValeurAttribut is sent, and AttributExecutionFromProto
		// rebuilds ValeurAttribut objects from those strings.
		attributExecutionProto.Valeurs.AddRange(attribut.Valeurs.Select(item => item.Valeur).ToList());
		return attributExecutionProto;
	}
	private static AttributExecution AttributExecutionFromProto(this AttributExecutionProto attributExecutionProto)
	{
		// The constructor takes the values, then the group flag, then the group name, which is a
		// different order from the fields set in AttributExecutionToProto.
		return new AttributExecution(attributExecutionProto.Valeurs.Select(nom => new ValeurAttribut(nom)).ToList(), attributExecutionProto.IsAttributGroupe, attributExecutionProto.Groupe);
	}
	public static RecuperateurValeurs ToRecuperateurValeurs(this RecuperateurValeursProto proto)
	{
		// Starts from an empty RecuperateurValeurs and fills it through AjouterZone,
		// AjouterAttribut and AjouterVariable. The correspondence tables are assigned directly at
		// the end, replacing whatever the constructor set.
		RecuperateurValeurs recuperateurValeurs = new RecuperateurValeurs();
		
		foreach (var (nom, listeZonesProto) in proto.ValeursZones)
		{
			// Zone values come back as CLR objects with null entries kept, which inverts the
			// ToObjectProto mapping used when sending.
			recuperateurValeurs.AjouterZone(nom, listeZonesProto.Zones.Select(o => o.ObjectProtoToValue()).ToList());
		}
		foreach (var (nomAttribut, attributsExecutionsProto) in proto.ValeurAttributs)
		{
			recuperateurValeurs.AjouterAttribut(nomAttribut, attributsExecutionsProto.AttributsExecution.Select(a => a.AttributExecutionFromProto()).ToList());
		}
		foreach (var (nom, valeur) in proto.ValeurVariables)
		{
			recuperateurValeurs.AjouterVariable(nom, valeur);
		}
		// ToList makes the tables an eager list, so they are decoded here rather than when first
		// read.
		recuperateurValeurs._GroupeTablesCorrespondances = proto.GroupeTablesCorrespondances.Select(g => g.ToGroupePersistantBinaire().ToGroupePersistantDico()).ToList();
		return recuperateurValeurs;
	}
	#endregion

	public static RetourAvecErreur<List<Enregistrement>> ToRetourListeEnregistrement(this RetourListeEnregistrementProto proto)
	{
		// The error case is tested first, and an unset oneof falls out of the switch to the
		// InterneException below.
		switch (proto.RetourCase)
		{
			case RetourListeEnregistrementProto.RetourOneofCase.Erreur:
				return proto.Erreur.ToRetour<List<Enregistrement>>();
			case RetourListeEnregistrementProto.RetourOneofCase.Valeur:
				// Each record is decoded cell by cell through ToObjet(EnregistrementProto) and
				// collected in received order.
				return new RetourAvecErreur<List<Enregistrement>>(new List<Enregistrement>(proto.Valeur.Liste.Select(p => p.ToObjet())), true);
		}
		
		throw new InterneException(nameof(proto));
	}
	public static RetourListeEnregistrementProto ToProto(this RetourAvecErreur<List<Enregistrement>> retour)
	{
		// On failure only the error is sent, and Retour is never read.
		if (!retour.IsOperationReussie)
		{
			return new RetourListeEnregistrementProto { Erreur = ConverterIdentityHelper.ToProto(retour) };
		}
		// Records are converted in order into a nested RepeatedField placed inside the list
		// message.
		return new RetourListeEnregistrementProto
		{
			Valeur = new ListeEnregistrementProto { Liste = { new RepeatedField<EnregistrementProto> { retour.Retour.Select(e => e.ToProto()) } } }
		};
	}
	public static EnregistrementProto ToProto(this Enregistrement enregistrement)
	{
		EnregistrementProto proto = new EnregistrementProto();
		// Cells are read by index from 0 to Taille - 1 so the proto keeps cell order. A cell of an
		// unsupported type throws from ToObjectProto.
		for (int i = 0; i < enregistrement.Taille; i++)
		{
			proto.Tableau.Add((enregistrement[i]).ToObjectProto());
		}
		return proto;
	}
	public static Enregistrement ToObjet(this EnregistrementProto enregistrementProto)
	{
		// Hands the decoded cells, in order, to the Enregistrement constructor, with null cells
		// staying null.
		return new Enregistrement(enregistrementProto.Tableau.Select(o => o.ObjectProtoToValue()));
	}

	private static TupleIntInt TupleToProto(this Tuple<int, int> tuple)
	{
		// Item1 maps to T1 and Item2 to T2, and ToObjet(IEnumerable<TupleIntInt>) uses the same
		// pairing on the way back.
		return new TupleIntInt
		{
			T1 = tuple.Item1,
			T2 = tuple.Item2
		};
	}
	public static IEnumerable<TupleIntInt> ToProto (this List<Tuple<int,int>> tuples)
	{
		// The query is deferred, so tuples are converted only when the result is enumerated.
		return from Tuple<int, int> tuple in tuples select tuple.TupleToProto();
	}

	public static List<Tuple<int, int>> ToObjet(this IEnumerable<TupleIntInt> tuples)
	{
		// Unlike the deferred ToProto, this builds the full list immediately.
		return tuples.Select(t => new Tuple<int, int>(t.T1, t.T2)).ToList();
	}

	public static EnumEtatExecutionProto ToProto(this EnumEtatExecution etatExecution)
	{
		// Only Annuler, Pause and Reprendre are mapped, and any other value throws
		// ArgumentOutOfRangeException, so a new member needs an arm here and in ToEnum.
		return etatExecution switch
		{
			EnumEtatExecution.Annuler => EnumEtatExecutionProto.Annuler,
			EnumEtatExecution.Pause => EnumEtatExecutionProto.Pause,
			EnumEtatExecution.Reprendre => EnumEtatExecutionProto.Reprendre,
			_ => throw new ArgumentOutOfRangeException(nameof(etatExecution),etatExecution,null)
		};
	}

	public static EnumEtatExecution ToEnum(this EnumEtatExecutionProto proto)
	{
		// Any value outside the three, including an unknown number received from a peer, throws.
		return proto switch
		{
			EnumEtatExecutionProto.Annuler => EnumEtatExecution.Annuler,
			EnumEtatExecutionProto.Pause => EnumEtatExecution.Pause,
			EnumEtatExecutionProto.Reprendre => EnumEtatExecution.Reprendre,
			_ => throw new ArgumentOutOfRangeException(nameof(proto),proto,null)
		};
	}


	public static EnumExecutionTypeAuditProto ToProto(this EnumExecutionTypeAudit etatExecution)	
	{
		// The five audit types map one to one, and ToObjet(EnumExecutionTypeAuditProto) mirrors
		// this table; any other value throws.
		return etatExecution switch
		{
			EnumExecutionTypeAudit.BuilderCreation => EnumExecutionTypeAuditProto.BuilderCreation,
			EnumExecutionTypeAudit.BuilderUpdate => EnumExecutionTypeAuditProto.BuilderUpdate,
			EnumExecutionTypeAudit.BuilderZoom => EnumExecutionTypeAuditProto.BuilderZoom,
			EnumExecutionTypeAudit.Center => EnumExecutionTypeAuditProto.Center,
			EnumExecutionTypeAudit.Messenger => EnumExecutionTypeAuditProto.Messenger,
			_ => throw new ArgumentOutOfRangeException(nameof(etatExecution), etatExecution, null)
		};
	}

	public static EnumExecutionTypeAudit ToObjet(this EnumExecutionTypeAuditProto proto)
	{
		return proto switch
		{
			EnumExecutionTypeAuditProto.BuilderCreation => EnumExecutionTypeAudit.BuilderCreation,
			EnumExecutionTypeAuditProto.BuilderUpdate => EnumExecutionTypeAudit.BuilderUpdate,
			EnumExecutionTypeAuditProto.BuilderZoom => EnumExecutionTypeAudit.BuilderZoom,
			EnumExecutionTypeAuditProto.Center => EnumExecutionTypeAudit.Center,
			EnumExecutionTypeAuditProto.Messenger => EnumExecutionTypeAudit.Messenger,
			_ => throw new ArgumentOutOfRangeException(nameof(proto), proto, null)
		};
	}



	public static AuditUtilisateur? ToObjet(this AuditUtilisateurProto? proto)
	{
		// Null maps to null in both directions. The constructor takes Login, Prenom, Nom,
		// Identifiant and IsGroupe in that order.
		if (proto == null) return null;
		return new AuditUtilisateur(proto.Login, proto.Prenom, proto.Nom, proto.Identifiant, proto.IsGroupe);
	}

	public static AuditUtilisateurProto? ToProto(this AuditUtilisateur? objet)
	{
		if (objet == null) return null;
		return new AuditUtilisateurProto
		{
			Login = objet.Login,
			Prenom = objet.Prenom,
			Nom = objet.Nom,
			Identifiant = objet.Identifiant,
			IsGroupe = objet.IsGroupe
		};
	}

	public static AuditProto? ToProto(this Audit? objet)
	{
		// Null recipients are skipped when sending, so the received list can be shorter than the
		// original. The Guid travels as text.
		if (objet == null) return null;
		return new AuditProto
		{
			ExecutionTypeAudit = objet.ExecutionTypeAudit.ToProto(),
			MachineNom = objet.MachineNom,
			ListeDestinataires = { objet.Destinataires.Where(y => y != null).Select(x => x!.ToProto()) },
			ExecutionGuid = objet.ExecutionGuid.ToString()
		};
	}

	public static Audit? ToObjet(this AuditProto? proto)
	{
		if (proto == null) return null;
		// The null-forgiving ToObjet is sound because each repeated element received is a message
		// instance. new Guid throws FormatException if ExecutionGuid cannot be parsed.
		return Audit.GetAuditPourProto(
			proto.ExecutionTypeAudit.ToObjet(),
			proto.MachineNom,
			proto.ListeDestinataires.Select(destinataire => destinataire.ToObjet()!).ToList(),
			new Guid(proto.ExecutionGuid)
		);
	}

	public static AuditParametresProto? ToProto(this AuditParametres? objet)
	{
		// Each sub-part is optional: a null part leaves its message field unset, and the generated
		// getter then reads it back as null on the receiving side.
		if (objet == null) return null;
		return new AuditParametresProto
		{
			ParametreClasseur = objet.Classeur?.ClasseurToProto(),
			ParametresDashBoard = objet.Dashboard?.DashBoardToProto(),
			ParametresDashboardOnglet = objet.DashboardOnglet?.OngletToProto(),
			ParametresProgrammation = objet.Programmation?.ProgrammationToProto(),
			ParametresDiffusion = objet.Diffusion?.DiffusionToProto()
		};
	}

	public static AuditParametres? ToObjet(this AuditParametresProto? proto)
	{
		// The FromProto helpers are extension methods with their own null check, so calling them
		// on an unset sub-message is valid and yields null for that part.
		if (proto == null) return null;
		return AuditParametres.GetAuditParametresPourProto(
			proto.ParametreClasseur.ClasseurFromProto(),
			proto.ParametresDashBoard.DashBoardFromProto(),
			proto.ParametresDashboardOnglet.OngletFromProto(),
			proto.ParametresProgrammation.ProgrammationFromProto(),
			proto.ParametresDiffusion.DiffusionFromProto()
		);
	}

	/// <summary>
	/// Copies the workbook name, path and absolute cell address; ClasseurFromProto passes them back
	/// to the constructor in the same order.
	/// </summary>
	private static AuditClasseurProto? ClasseurToProto(this AuditParametresClasseur? objet)
	{
		if (objet == null) return null;
		return new AuditClasseurProto
		{
			ClasseurNom = objet.ClasseurNom,
			ClasseurChemin = objet.ClasseurChemin,
			CelluleAdresseAbsolue = objet.CelluleAdresseAbsolue
		};
	}

	private static AuditParametresClasseur? ClasseurFromProto(this AuditClasseurProto? objet)
	{
		if (objet == null) return null;
		return new AuditParametresClasseur(
			objet.ClasseurNom,
			objet.ClasseurChemin,
			objet.CelluleAdresseAbsolue
		);
	}

	private static AuditDashboardProto? DashBoardToProto(this AuditParametresDashBoard? objet)
	{
		// Copies the dashboard id, name and embedded flag, and DashBoardFromProto reverses this in
		// the same order.
		if (objet == null) return null;
		return new AuditDashboardProto
		{
			DashboardId = objet.DashboardId,
			DashboardNom = objet.DashboardNom,
			IsEmbedded = objet.IsEmbedded
		};
	}

	private static AuditParametresDashBoard? DashBoardFromProto(this AuditDashboardProto? objet)
	{
		if (objet == null) return null;
		return new AuditParametresDashBoard(
			objet.DashboardId,
			objet.DashboardNom,
			objet.IsEmbedded
		);
	}

	private static AuditDashboardOngletProto? OngletToProto(this AuditParametresDashBoardOnglet? objet)
	{
		// The tab carries only its name.
		if (objet == null) return null;
		return new AuditDashboardOngletProto
		{
			TabName = objet.TabName
		};
	}

	private static AuditParametresDashBoardOnglet? OngletFromProto(this AuditDashboardOngletProto? objet)
	{
		if (objet == null) return null;
		return new AuditParametresDashBoardOnglet(
			objet.TabName
		);
	}

	private static AuditProgrammationProto? ProgrammationToProto(this AuditParametresProgrammation? objet)
	{
		// Copies the programming id and name, and ProgrammationFromProto takes them back in that
		// order.
		if (objet == null) return null;
		return new AuditProgrammationProto
		{
			ProgrammationId = objet.ProgrammationId,
			ProgrammationNom = objet.ProgrammationNom
		};
	}

	private static AuditParametresProgrammation? ProgrammationFromProto(this AuditProgrammationProto? objet)
	{
		if (objet == null) return null;
		return new AuditParametresProgrammation(
			objet.ProgrammationId,
			objet.ProgrammationNom
		);
	}

	private static AuditDiffusionProto? DiffusionToProto(this AuditParametresDiffusion? objet)
	{
		// Copies the distribution id and name, and DiffusionFromProto takes them back in that
		// order.
		if (objet == null) return null;
		return new AuditDiffusionProto
		{
			DistributionId = objet.DistributionId,
			DistributionNom = objet.DistributionNom
		};
	}

	private static AuditParametresDiffusion? DiffusionFromProto(this AuditDiffusionProto? objet)
	{
		if (objet == null) return null;
		return new AuditParametresDiffusion(
			objet.DistributionId,
			objet.DistributionNom
		);
	}
	
	public static EnumBoolNullableProto ToBoolNullableProto(this bool? value)
	{
		// Three-state mapping: null becomes BooleanNull, and any value becomes True or False.
		if (value == null) return EnumBoolNullableProto.BooleanNull;
		return value.Value ? EnumBoolNullableProto.True : EnumBoolNullableProto.False;
	}

	public static bool? ToBoolNullable(this EnumBoolNullableProto proto)
	{
		// Any other value, such as an unknown number from a peer, throws NotImplementedException.
		return proto switch
		{
			EnumBoolNullableProto.False => false,
			EnumBoolNullableProto.True => true,
			EnumBoolNullableProto.BooleanNull => null,
			_ => throw new NotImplementedException($"L'énumération n'est pas implémentée {proto.ToString()} {nameof(EnumBoolNullableProto)}"),
		};
	}

	#region DateTime

	public static RetourDateTimeProto ToRetourDateTimeProto(this IRetourAvecErreur<DateTime> dto)
   {
	   // Timestamp.FromDateTime accepts only UTC kind, so the value is converted with
	   // ToUniversalTime first, and that call treats an Unspecified value as local time.
	   if (dto.IsOperationReussie is false)
		   return new RetourDateTimeProto { Erreur = dto.ToProto() };
	   return new RetourDateTimeProto { DateTime = Timestamp.FromDateTime(dto.Retour.ToUniversalTime()) };
   }

   public static RetourAvecErreur<DateTime> ToRetourDateTime(this RetourDateTimeProto proto)
   {
	   switch (proto.RetourCase)
	   {
		   case RetourDateTimeProto.RetourOneofCase.DateTime:
			   // ToDateTime already returns UTC kind, so the result is UTC whatever kind the
			   // sender started with.
			   return new RetourAvecErreur<DateTime>(proto.DateTime.ToDateTime().ToUniversalTime(), true);
		   case RetourDateTimeProto.RetourOneofCase.Erreur:
			   return proto.Erreur.ToRetour<DateTime>();
		   default:
			   throw new InterneException(nameof(proto));
	   }
   }
   #endregion
   #region ProjectDTOProto

   public static ProjectDTO ToDto(this ProjectDTOProto proto)
   {
	   // The constructor takes Id, IdCompte, Nom and Path in that order.
	   return new ProjectDTO(proto.Id, proto.IdCompte, proto.Nom, proto.Path);
   }

   public static List<ProjectDTO> ToDto(this RepeatedField<ProjectDTOProto> protos)
   {
	   var dtos = new List<ProjectDTO>();
	   // Projects are converted in order, and an empty field gives an empty list.
	   protos.ForEach(proto=>dtos.Add(proto.ToDto()));

	   return dtos;
   }
   public static ProjectDTOProto ToProto(this ProjectDTO dto)
   {
	   return new ProjectDTOProto()
	   {
		   Id = dto.Id,
		   IdCompte = dto.IdCompte,
		   Nom = dto.Nom,
		   Path = dto.Path
	   };
   }
   public static RepeatedField<ProjectDTOProto> ToProto(this List<ProjectDTO> dtos)
   {
	   var protos = new RepeatedField<ProjectDTOProto>();
	   // Builds a new repeated field in list order, and a null list throws before anything is
	   // added.
	   dtos.ForEach(dto=>protos.Add(dto.ToProto()));
	
	   return protos;
   }
   public static RetourListProjectDTOProto ToRetourListProjectDTOProto(this IRetourAvecErreur<List<ProjectDTO>> dto)
   {
	   if (dto.IsOperationReussie is false)
		   return new RetourListProjectDTOProto { Erreur = dto.ToProto() };
	   // The repeated field from ToProto is added into the Liste of a new ListProjectDTOProto,
	   // keeping the order.
	   return new RetourListProjectDTOProto { Projects = new ListProjectDTOProto{Liste = { dto.Retour.ToProto() } } };
   }
   public static RetourAvecErreur<List<ProjectDTO>> ToRetourListProjectDTO(this RetourListProjectDTOProto proto)
   {
	   switch (proto.RetourCase)
	   {
		   case RetourListProjectDTOProto.RetourOneofCase.Erreur:
			   return proto.Erreur.ToRetour<List<ProjectDTO>>();
		   case RetourListProjectDTOProto.RetourOneofCase.Projects:
			   // Returns the bare list, which becomes the result through the implicit conversion
			   // RetourAvecErreur<List<ProjectDTO>> must provide, and that conversion sets the
			   // result state.
			   return proto.Projects.Liste.ToDto();
		   default:
			   throw new InterneException(nameof(proto));
	   }
   }

   public static RetourProjectDTOProto ToRetourProjectDTOProto(this IRetourAvecErreur<ProjectDTO> dto)
   {
	   if (dto.IsOperationReussie is false)
		   return new RetourProjectDTOProto { Erreur = dto.ToProto() };
	   // On success the single project is sent in the Projet case.
	   return new RetourProjectDTOProto { Projet = dto.Retour.ToProto() };
   }
   public static RetourAvecErreur<ProjectDTO> ToRetourProjectDTO(this RetourProjectDTOProto proto)
   {
	   switch (proto.RetourCase)
	   {
		   case RetourProjectDTOProto.RetourOneofCase.Erreur:
			   return proto.Erreur.ToRetour<ProjectDTO>();
		   case RetourProjectDTOProto.RetourOneofCase.Projet:
			   // Relies on the same kind of implicit conversion, this time from a single
			   // ProjectDTO.
			   return proto.Projet.ToDto();
		   default:
			   throw new InterneException(nameof(proto));
	   }
   }
   #endregion
   #region EnumProjetOrigineModification

   public static EnumProjetOrigineModificationProto ToProto(this EnumProjetOrigineModification etatExecution)
   {
	   // Three modification origins are mapped, and ToEnum mirrors the table; any other value
	   // throws ArgumentOutOfRangeException.
	   return etatExecution switch
	   {
		   EnumProjetOrigineModification.ImportExtension => EnumProjetOrigineModificationProto.ImportExtension,
		   EnumProjetOrigineModification.MajIdentifiantsModels => EnumProjetOrigineModificationProto.MajIdentifiantsModels,
		   EnumProjetOrigineModification.SuppressionExtension => EnumProjetOrigineModificationProto.SuppressionExtension,
		   _ => throw new ArgumentOutOfRangeException(nameof(etatExecution), etatExecution, null)
	   };
   }
	public static EnumProjetOrigineModification ToEnum(this EnumProjetOrigineModificationProto proto)
    {
	    // Any other proto value, including an unknown number received from a peer, throws.
	    return proto switch
	    {
		    EnumProjetOrigineModificationProto.ImportExtension => EnumProjetOrigineModification.ImportExtension,
		    EnumProjetOrigineModificationProto.MajIdentifiantsModels => EnumProjetOrigineModification.MajIdentifiantsModels,
		    EnumProjetOrigineModificationProto.SuppressionExtension =>EnumProjetOrigineModification.SuppressionExtension,
		    _ => throw new ArgumentOutOfRangeException(nameof(proto), proto, null)
	    };
    }
    #endregion
}
