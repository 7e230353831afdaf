/*
 * Translates spreadsheet-zone lists and spreadsheet-data read results between their protobuf
 * messages and the domain types, in both directions. Each result message carries a oneof that
 * holds either a value or an error. Reading a result dispatches on which case is set. Writing a
 * result picks the case from the success flag. Value conversion goes down through the list, item
 * and data helpers below.
 */
using MyException.FW.Classe;
using MyKernel.BI.BI.Classe;
using MyIdentity.Service.Converters;
using MyCore.FW.Helper;
using Google.Protobuf.Collections;
using TelbeZa.RPC;
using MyTableur.FW.FW.Struct;

namespace MyKernel.RPC.Client.Converters.Requeteurs;

public static class ConverterRequeteurExcel
{
	#region // zone
	/// <summary>
	/// An unset oneof (None) yields a default result from RetourAvecErreurHelper.Create rather than
	/// failing. Any other case value throws.
	/// </summary>
	public static RetourAvecErreur<List<Zone>> ToRetour(this RetourListZoneProto retourProto)
	{
		var result = retourProto.RetourCase switch
		{
			RetourListZoneProto.RetourOneofCase.Valeur => (RetourAvecErreur<List<Zone>>)retourProto.Valeur.ToObjet(),
			RetourListZoneProto.RetourOneofCase.Erreur => retourProto.Erreur.ToRetour<List<Zone>>(),
			RetourListZoneProto.RetourOneofCase.None => RetourAvecErreurHelper.Create<List<Zone>>(),
			_ => throw new ArgumentOutOfRangeException()
		};
		return result;
	}
	
	public static RetourListZoneProto ToProto(this RetourAvecErreur<List<Zone>> objet)
	{
		// A failed result sends only the error part and drops Retour. A successful one sends only
		// the value, and Retour is assumed non-null there.
		if (!objet.IsOperationReussie)
		{
			return new RetourListZoneProto()
			{
				Erreur = ConverterIdentityHelper.ToProto(objet)
			};
		}
		return new RetourListZoneProto()
		{ 
			Valeur = objet.Retour!.ToProto()
		};
	}

	public static List<Zone> ToObjet(this ListZoneProto listeProto)
	{
		List<Zone> liste = new();
		// Each proto item becomes one Zone in the same order. The result is an empty list when
		// Liste is null or has no items.
		listeProto.Liste?.ForEach(proto => liste.Add(proto.ToObjet()));
		return liste;
	}
	
	public static Zone ToObjet(this ZoneProto zoneProto)
	{
		// Arguments are positional, so IsFeuille fills the sheet flag and Range fills the
		// reference. Keep this order matched to the Zone constructor.
		Zone zone = new(zoneProto.Nom, zoneProto.IsFeuille, zoneProto.NomFeuille, zoneProto.Range,
			zoneProto.Commentaire);
		return zone;
	}

	public static ZoneProto ToProto(this Zone zone)
	{
		// The field names differ between the two sides: IsZoneFeuille maps to IsFeuille and
		// Reference maps to Range.
		ZoneProto zoneProto = new ()
		{
			Nom = zone.Nom,
			IsFeuille = zone.IsZoneFeuille,
			NomFeuille = zone.NomFeuille,
			Range = zone.Reference,
			Commentaire = zone.Commentaire
		};
		return zoneProto;
	}
	
	public static ListZoneProto ToProto(this List<Zone> liste)
	{
		ListZoneProto listeProto = new ()
		{
			Liste = {liste.Select(infoAction => (ZoneProto)infoAction.ToProto())}
		};
		return listeProto;
	}
	#endregion

	#region // info get
	public static RetourAvecErreur<InfoGetDonneesExcel> ToRetour(this RetourInfoGetDonneesExcelProto retourProto)
	{
		var result = retourProto.RetourCase switch
		{
			RetourInfoGetDonneesExcelProto.RetourOneofCase.Valeur => (RetourAvecErreur<InfoGetDonneesExcel>)retourProto.Valeur.ToObjet(),
			RetourInfoGetDonneesExcelProto.RetourOneofCase.Erreur => retourProto.Erreur.ToRetour<InfoGetDonneesExcel>(),
			RetourInfoGetDonneesExcelProto.RetourOneofCase.None => RetourAvecErreurHelper.Create<InfoGetDonneesExcel>(),
			_ => throw new ArgumentOutOfRangeException()
		};
		return result;
	}
	
	public static RetourInfoGetDonneesExcelProto ToProto(this RetourAvecErreur<InfoGetDonneesExcel> objet)
	{
		if (!objet.IsOperationReussie)
		{
			return new RetourInfoGetDonneesExcelProto()
			{
				Erreur = ConverterIdentityHelper.ToProto(objet)
			};
		}
		return new RetourInfoGetDonneesExcelProto()
		{ 
			Valeur = objet.Retour.ToProto()
		};
	}

	public static InfoGetDonneesExcel ToObjet(this InfoGetDonneesExcelProto infoProto)
	{
		// The repeated Donnees field is turned into an array of object arrays. The offsets,
		// listing flag and field count are copied unchanged.
		InfoGetDonneesExcel info = new(infoProto.Donnees.ToEnumerableObjectArray().ToArray(), infoProto.DecallageLigne,
			infoProto.DecallageColonne,infoProto.IsListing,infoProto.NombreChampZone);
		return info;
	}
	
	
	public static InfoGetDonneesExcelProto ToProto(this InfoGetDonneesExcel info)
	{
		InfoGetDonneesExcelProto infoProto = new ()
		{
			Donnees = {info.Donnees.ToProto()},
			DecallageLigne = info.DecallageLigne,
			DecallageColonne = info.DecallageColonne,
			IsListing = info.IsListing,
			NombreChampZone = info.NombreChampZone
		};
		return infoProto;
	}
	#endregion

}
