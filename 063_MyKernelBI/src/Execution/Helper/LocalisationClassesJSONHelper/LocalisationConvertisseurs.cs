using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using GalroVik.FW.Helper;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace MyKernel.BI.Execution.Helper.LocalisationClassesJSONHelper
{
	/// <summary>
	/// The JSON readers of LocalisationHelper's reference lists: a list is the "features" array of its file (or the array
	/// itself), an item is read into its struct; a department is linked to its region by its parent id, a commune to its
	/// department by its department code, among those read last (the loader reads regions, then departments, then communes).
	/// </summary>
	internal static class LocalisationLecture
	{
		internal static readonly Dictionary<string, IReadOnlyRegion> RegionsParId = new Dictionary<string, IReadOnlyRegion>();
		internal static readonly Dictionary<string, IReadOnlyDepartement> DepartementsParCode = new Dictionary<string, IReadOnlyDepartement>();

		internal static List<T> LireListe<T>(JsonReader reader, JsonSerializer serializer)
		{
			JToken token = JToken.Load(reader);
			JToken tableau = token is JObject objet && objet["features"] != null ? objet["features"]! : token;
			var liste = new List<T>();
			foreach (JToken item in tableau)
				liste.Add(item.ToObject<T>(serializer)!);
			return liste;
		}

		internal static T LireItem<T>(JsonReader reader) => JToken.Load(reader).ToObject<T>()!;
	}

	public abstract class LocalisationListConverter<T> : JsonConverter<List<T>>
	{
		public override bool CanWrite => false;

		public override void WriteJson(JsonWriter writer, List<T>? value, JsonSerializer serializer) => throw new NotSupportedException();

		public override List<T> ReadJson(JsonReader reader, Type objectType, List<T>? existingValue, bool hasExistingValue, JsonSerializer serializer)
		{
			Commencer();
			return LocalisationLecture.LireListe<T>(reader, serializer);
		}

		protected virtual void Commencer()
		{
		}
	}

	public abstract class LocalisationItemConverter<T> : JsonConverter<T>
	{
		public override bool CanWrite => false;

		public override void WriteJson(JsonWriter writer, T? value, JsonSerializer serializer) => throw new NotSupportedException();
	}

	public sealed class PaysListInterfaceConverter : LocalisationListConverter<IReadOnlyPays>
	{
	}

	public sealed class PaysInterfaceConverter : LocalisationItemConverter<IReadOnlyPays>
	{
		public override IReadOnlyPays ReadJson(JsonReader reader, Type objectType, IReadOnlyPays? existingValue, bool hasExistingValue, JsonSerializer serializer) => LocalisationLecture.LireItem<Pays>(reader);
	}

	/// <summary>A country's postal-code pattern, written as text in the countries' file.</summary>
	public sealed class CodePostauxRegexInterfaceConverter : LocalisationItemConverter<Regex>
	{
		public override Regex? ReadJson(JsonReader reader, Type objectType, Regex? existingValue, bool hasExistingValue, JsonSerializer serializer)
		{
			return reader.Value is string motif && motif.Length > 0 ? new Regex(motif) : null;
		}
	}

	public sealed class RegionListInterfaceConverter : LocalisationListConverter<IReadOnlyRegion>
	{
		protected override void Commencer() => LocalisationLecture.RegionsParId.Clear();
	}

	public sealed class RegionInterfaceConverter : LocalisationItemConverter<IReadOnlyRegion>
	{
		public override IReadOnlyRegion ReadJson(JsonReader reader, Type objectType, IReadOnlyRegion? existingValue, bool hasExistingValue, JsonSerializer serializer)
		{
			Region region = LocalisationLecture.LireItem<Region>(reader);
			if (region.Id != null)
				LocalisationLecture.RegionsParId[region.Id] = region;
			return region;
		}
	}

	public sealed class DepartementListInterfaceConverter : LocalisationListConverter<IReadOnlyDepartement>
	{
		public DepartementListInterfaceConverter(bool lierRegion)
		{
		}

		protected override void Commencer() => LocalisationLecture.DepartementsParCode.Clear();
	}

	public sealed class DepartementInterfaceConverter : LocalisationItemConverter<IReadOnlyDepartement>
	{
		private readonly bool _lierRegion;

		/// <param name="lierRegion">links the department to the region of its parent id</param>
		public DepartementInterfaceConverter(bool lierRegion)
		{
			_lierRegion = lierRegion;
		}

		public override IReadOnlyDepartement ReadJson(JsonReader reader, Type objectType, IReadOnlyDepartement? existingValue, bool hasExistingValue, JsonSerializer serializer)
		{
			Departement lu = LocalisationLecture.LireItem<Departement>(reader);
			IReadOnlyRegion? region = _lierRegion && lu.IdParent != null ? LocalisationLecture.RegionsParId.GetValueOrDefault(lu.IdParent) : null;
			var departement = new Departement(lu.Nom, lu.NomSysteme, lu.Code, lu.ChefLieu, lu.IdParent, region!);
			if (departement.Code != null)
				LocalisationLecture.DepartementsParCode[departement.Code] = departement;
			return departement;
		}
	}

	public sealed class CommuneListInterfaceConverter : LocalisationListConverter<IReadOnlyCommune>
	{
		public CommuneListInterfaceConverter(bool warning_si_nom_commune_different_dans_cp)
		{
		}
	}

	public sealed class CommuneInterfaceConverter : LocalisationItemConverter<IReadOnlyCommune>
	{
		private readonly bool _warning;

		/// <param name="warning_si_nom_commune_different_dans_cp">writes a warning to the log for a commune whose department code names no department read</param>
		public CommuneInterfaceConverter(bool warning_si_nom_commune_different_dans_cp)
		{
			_warning = warning_si_nom_commune_different_dans_cp;
		}

		public override IReadOnlyCommune ReadJson(JsonReader reader, Type objectType, IReadOnlyCommune? existingValue, bool hasExistingValue, JsonSerializer serializer)
		{
			Commune lu = LocalisationLecture.LireItem<Commune>(reader);
			IReadOnlyDepartement? departement = lu.CodeDepartement != null ? LocalisationLecture.DepartementsParCode.GetValueOrDefault(lu.CodeDepartement) : null;
			if (departement == null && _warning)
				EnumJournalDiagnostic.ActionBase.Ecrire(() => $"Commune {lu.Nom} ({lu.CodePostal}) : département {lu.CodeDepartement} inconnu");
			return new Commune(lu.Nom, lu.NomSysteme, lu.Code, lu.CodePostal, lu.CodeDepartement, departement!);
		}
	}
}
