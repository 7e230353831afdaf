/*
 * Resolves and validates place names (countries, regions, departments, communes and postal codes)
 * against reference data embedded as JSON in the assembly's manifest resources. Country data is
 * loaded once, on first use. Region, department and commune tables hold one EnumPays at a time and
 * are rebuilt whenever a call asks for another country; commune tables are filled only for FR.
 * Each query goes through a GetReadOnly… accessor, which triggers the load under a lock and then
 * looks up exact keys. The Resolve… methods fall back to a normalized spelling (lowercased,
 * accents removed, hyphens and apostrophes turned into spaces) to map loose input to the stored
 * official name. Lookups that can fail return RetourAvecErreur with a translated message rather
 * than throwing.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

using MyException.FW.Classe;

using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Execution.Helper.LocalisationClassesJSONHelper;

using MyTranslation.FW;

namespace MyKernel.BI.Execution.Helper
{
	public static partial class LocalisationHelper
	{
		/// <summary>
		/// Set only after the country tables are built; it stays false if loading throws, so the
		/// next access tries again.
		/// </summary>
		private static bool paysCharges;
		/// <summary>
		/// Read together with paysCourant: the region, department and commune tables count as
		/// usable only when this is true and paysCourant equals the requested country.
		/// </summary>
		private static bool regionsChargees;
		/// <summary>
		/// Country whose tables are currently cached; asking for a different country reloads every
		/// region, department and commune table.
		/// </summary>
		private static EnumPays paysCourant;

		/// <summary>
		/// Every resource stream is read from the assembly that contains this class.
		/// </summary>
		private static readonly global::System.Reflection.Assembly assembly = global::System.Reflection.Assembly.GetExecutingAssembly();
		/// <summary>
		/// Guards the country tables and paysCharges.
		/// </summary>
		private static readonly object verrouPays = new object();
		/// <summary>
		/// Guards region, department and commune tables plus regionsChargees and paysCourant; C#
		/// locks are reentrant, so a method holding it can call the accessors that lock it again.
		/// </summary>
		private static readonly object verrouRegions = new object();

		/// <summary>
		/// One entry per exact (name, postal code) pair; if the same pair is loaded twice, the
		/// later commune overwrites the earlier.
		/// </summary>
		private static ReadOnlyDictionaryWrapper<(NameKey, CodeKey), LocalisationClassesJSONHelper.IReadOnlyCommune> communesParNomEtCodePostal;

		/// <summary>
		/// Exact commune names from the loaded data, used for membership tests.
		/// </summary>
		private static SetMembership<NameKey> nomsCommunes;
		private static SetMembership<CodeKey> codesPostaux;

		/// <summary>
		/// All communes sharing a postal code, in resource order; the resolver relies on that order
		/// for its fallback choice.
		/// </summary>
		private static ReadOnlyDictionaryWrapper<CodeKey, global::System.Collections.Generic.List<LocalisationClassesJSONHelper.IReadOnlyCommune>> communesParCodePostal;
		/// <summary>
		/// Communes grouped by normalized name, so spellings that differ only in case, accents or
		/// separators share one list.
		/// </summary>
		private static ReadOnlyDictionaryWrapper<NormalizedKey, global::System.Collections.Generic.List<LocalisationClassesJSONHelper.IReadOnlyCommune>> communesParNomNormalise;

		private static ReadOnlyDictionaryWrapper<NameKey, LocalisationClassesJSONHelper.IReadOnlyPays> paysParNom;
		private static ReadOnlyDictionaryWrapper<NameKey, LocalisationClassesJSONHelper.IReadOnlyRegion> regionsParNom;
		/// <summary>
		/// Keyed by the accent-stripped name from the string overload of Normaliser, not by the
		/// full normalization.
		/// </summary>
		private static ReadOnlyDictionaryWrapper<NameKey, LocalisationClassesJSONHelper.IReadOnlyRegion> regionsParNomAlternatif;

		private static ReadOnlyDictionaryWrapper<NameKey, LocalisationClassesJSONHelper.IReadOnlyDepartement> departementsParNom;
		private static ReadOnlyDictionaryWrapper<CodeKey, LocalisationClassesJSONHelper.IReadOnlyDepartement> departementsParCode;

		/// <summary>
		/// Maps a normalized spelling back to the stored official name; when two names normalize
		/// alike, the last one loaded wins.
		/// </summary>
		private static ReadOnlyDictionaryWrapper<NormalizedKey, NameKey> nomsPaysParNomNormalise;
		private static ReadOnlyDictionaryWrapper<NormalizedKey, NameKey> nomsRegionsParNomNormalise;
		private static ReadOnlyDictionaryWrapper<NormalizedKey, NameKey> nomsDepartementsParNomNormalise;

		/// <summary>
		/// For each normalized name, each distinct exact spelling with every postal code it appears
		/// under.
		/// </summary>
		private static ReadOnlyDictionaryWrapper<NormalizedKey, global::System.Collections.Generic.List<(NameKey, global::System.Collections.Generic.List<CodeKey>)>> codesCommunesParNomNormalise;

		/// <summary>
		/// Holds the first commune name met for each postal code during loading.
		/// </summary>
		private static ReadOnlyDictionaryWrapper<CodeKey, NameKey> nomsCommunesParCodePostal;

		/// <summary>
		/// Builds the comparison key used by every fuzzy lookup: lowercase, fixed substitutions,
		/// accent removal, cutting at " cedex", trimming, more substitutions, separators turned
		/// into spaces, a repeated substitution, then ordinal rewrites for specific commune names.
		/// The same function builds both the stored keys at load time and the probe at query time,
		/// so any change here shifts both sides and changes which inputs resolve.
		/// </summary>
		private static NormalizedKey Normaliser(NameKey nom)
		{
			var s = nom.GetValeur();
			s = s.ToLower();
			s = MyCore.FW.Helper.StringHelper.Remplacer(s, StringResources.arw(-2049127048), StringResources.arw(-2049168591), StringComparison.Ordinal);
			s = MyCore.FW.Helper.StringHelper.Remplacer(s, StringResources.arw(-2049127072), StringResources.arw(-2049127057), StringComparison.Ordinal);
			s = MyCore.FW.Helper.StringHelper.Remplacer(s, StringResources.arw(-2049127146), StringResources.arw(-2049127138), StringComparison.Ordinal);
			// Accents are stripped only after the first substitutions, so those substitutions
			// still see the accented lowercase text.
			s = Normaliser(s);

			// Suppression du Cedex éventuel
			s = s.Split(new string[] { " cedex" }, StringSplitOptions.None)[0];

			// suppression des blanc
			s = s.Trim();

			// Runs after trimming, so these substitutions act on text already cut at " cedex".
			s = MyCore.FW.Helper.StringHelper.Remplacer(s, StringResources.arw(-2049127119), StringResources.arw(-2049127105), StringComparison.Ordinal);
			s = MyCore.FW.Helper.StringHelper.Remplacer(s, StringResources.arw(-2049127125), StringResources.arw(-2049126703), StringComparison.Ordinal);
			// Example: "saint-etienne" and "saint etienne" both become "saint etienne" here, so
			// they produce the same key.
			s = new string(s.Select(c => c == '-' || c == '\'' ? ' ' : c).ToArray());

			// Keeps substituting until the search text no longer occurs anywhere in the string,
			// rather than making a single pass.
			while (s.Contains(StringResources.arw(-2049142572), StringComparison.Ordinal))
				s = MyCore.FW.Helper.StringHelper.Remplacer(s, StringResources.arw(-2049142572), StringResources.arw(-2049164794), StringComparison.Ordinal);

			// Cas Special Camaret Sur Mer
			s = MyCore.FW.Helper.StringHelper.ReplaceOnce(s, "Camaret Sur", "Camaret-sur-", StringComparison.Ordinal);

			// Cas Special La Motte D Aveillans
			s = MyCore.FW.Helper.StringHelper.ReplaceLastOnce(s, " D ", " d'", StringComparison.Ordinal);

			// Cas Special Coueron
			s = MyCore.FW.Helper.StringHelper.Remplacer(s, "Coueron", "Couëron", StringComparison.Ordinal);

			// Cas Special Remire Montjoly
			s = MyCore.FW.Helper.StringHelper.ReplaceOnce(s, "Remire", "Rémire-", StringComparison.Ordinal);

			// Cas Special Fort De France
			s = MyCore.FW.Helper.StringHelper.ReplaceLastOnce(s, " De ", " de ", StringComparison.Ordinal);

			// Cas Special Vigy
			s = MyCore.FW.Helper.StringHelper.Remplacer(s, "Vigy (Moselle)", "Vigy", StringComparison.Ordinal);

			// Wrapping in NormalizedKey keeps normalized keys from being passed where a raw
			// NameKey is expected.
			return new NormalizedKey(s);
		}

		/// <summary>
		/// Returns the input unchanged when it is already an exact country name or when no
		/// normalized match exists; otherwise it returns the stored spelling. Example: an input
		/// that differs from a stored name only in accents normalizes to the same key and yields
		/// the stored name.
		/// </summary>
		internal static string ResolveCountryName(string ville)
		{
			lock (verrouPays)
			{
				// Called first so that nomsPaysParNomNormalise, read below, is loaded.
				var tousLesPays = GetReadOnlyNomPaysDictionary();

				var nomPaysNomalise = new NameKey(ville);

				if (tousLesPays.HasKey(nomPaysNomalise))
					return ville;

				var nomVilleNomalise = Normaliser(nomPaysNomalise);
				if (nomsPaysParNomNormalise.TryGetItem(nomVilleNomalise, out var nomPaysRecuperer) == false)
					return ville;

				return nomPaysRecuperer.GetValeur();
			}
		}

		/// <summary>
		/// Same resolution as for countries, applied to the regions of the given country; loading
		/// may discard cached data for another country.
		/// </summary>
		internal static string ResolveRegionName(string ville, EnumPays pays)
		{
			lock (verrouRegions)
			{
				var toutes_les_regions = GetReadOnlyNomRegionDictionary(pays);

				var nomVilleNomalise = new NameKey(ville);

				if (toutes_les_regions.HasKey(nomVilleNomalise))
					return ville;

				var nomVilleNomalise2 = Normaliser(nomVilleNomalise);
				if (nomsRegionsParNomNormalise.TryGetItem(nomVilleNomalise2, out var nomRegionRecuperer) == false)
					return ville;

				return nomRegionRecuperer.GetValeur();
			}
		}

		/// <summary>
		/// Same resolution, applied to department names of the given country.
		/// </summary>
		internal static string ResolveDepartementName(string ville, EnumPays pays)
		{
			lock (verrouRegions)
			{
				var tous_les_departements = GetReadOnlyDepartementDictionary(pays);

				var nomVilleNomalise = new NameKey(ville);

				if (tous_les_departements.HasKey(nomVilleNomalise))
					return ville;

				var nomVilleNomalise2 = Normaliser(nomVilleNomalise);
				if (nomsDepartementsParNomNormalise.TryGetItem(nomVilleNomalise2, out var nomDepartementRecuperer) == false)
					return ville;

				return nomDepartementRecuperer.GetValeur();
			}
		}

		/// <summary>
		/// With rechercheParCodePostal, picks among the communes of that postal code; without it,
		/// picks among communes whose name normalizes like the input. In both modes the input is
		/// returned unchanged when nothing is found.
		/// </summary>
		internal static string ResolveCommuneName(string ville, string codePostal, bool rechercheParCodePostal, EnumPays pays)
		{
			lock (verrouRegions)
			{
				// Called only to make sure the fields read below hold this country's tables; for
				// any country other than FR they are empty, so every path returns the input.
				GetReadOnlyCommuneDictionary(pays);

				var nomVille = new NameKey(ville);
				var cleCodePostal = new CodeKey(codePostal);

				if (rechercheParCodePostal)
				{
					// An empty or unknown postal code leaves the input unchanged.
					if (string.IsNullOrEmpty(codePostal) || codesPostaux.Contains(cleCodePostal) == false)
						return ville;

					if (communesParCodePostal.TryGetItem(cleCodePostal, out var communes_avec_meme_code_postal) == false)
						return ville;

					// A code with a single commune yields that commune's name whatever the input
					// was.
					if (communes_avec_meme_code_postal.Count == 1)
						return communes_avec_meme_code_postal[0].Nom;

					// Exact string comparison, before falling back to the costlier normalized
					// comparison.
					var communeAvecMemeNom = communes_avec_meme_code_postal.FirstOrDefault(c => c.Nom == ville);
					if (communeAvecMemeNom != null)
						return communeAvecMemeNom.Nom;

					var nomVilleNormalise = Normaliser(nomVille);
					// Each candidate is normalized on every call, so the cost grows with the
					// number of communes sharing the code.
					var communeAvecMemeNomNormalise = communes_avec_meme_code_postal.FirstOrDefault(c => Normaliser(new NameKey(c.Nom)).Equals(nomVilleNormalise));
					if (communeAvecMemeNomNormalise != null)
						return communeAvecMemeNomNormalise.Nom;

					// Example: a code shared by "A" then "B" with input "C" matching neither
					// returns "A", the first in resource order.
					return communes_avec_meme_code_postal.First().Nom;
				}

				// An input that is already an exact commune name under any postal code is returned
				// as is.
				if (string.IsNullOrEmpty(ville) || nomsCommunes.Contains(nomVille))
					return ville;

				var key2 = Normaliser(nomVille);
				if (communesParNomNormalise.TryGetItem(key2, out var ensemble_communes_avec_meme_nom) == false)
					return ville;

				if (ensemble_communes_avec_meme_nom.Any() == false)
					return ville;

				// A single normalized match is returned even when its postal code differs from the
				// one given.
				if (ensemble_communes_avec_meme_nom.Count == 1)
					return ensemble_communes_avec_meme_nom[0].Nom;

				// Compares the raw postal code strings, without the CodeKey transformation.
				var communeAvecMemeCodePostal = ensemble_communes_avec_meme_nom.FirstOrDefault(c => c.CodePostal == codePostal);
				if (communeAvecMemeCodePostal != null)
					return communeAvecMemeCodePostal.Nom;

				// Cas Special en prenant le premier que l'on trouve si les communes possèdes toutes le même nom
				return ensemble_communes_avec_meme_nom.First().Nom;
			}
		}

		/// <summary>
		/// Loads the country tables on first call only; later calls return the cached wrapper.
		/// </summary>
		private static ReadOnlyDictionaryWrapper<NameKey, LocalisationClassesJSONHelper.IReadOnlyPays> GetReadOnlyNomPaysDictionary()
		{
			lock (verrouPays)
			{
				if (paysCharges == false)
					ChargementDesPays();

				return paysParNom;
			}
		}

		/// <summary>
		/// Reloads when nothing is loaded yet or the cache holds another country; the other
		/// per-country accessors below follow the same rule.
		/// </summary>
		private static ReadOnlyDictionaryWrapper<NameKey, LocalisationClassesJSONHelper.IReadOnlyRegion> GetReadOnlyNomRegionDictionary(EnumPays pays)
		{
			lock (verrouRegions)
			{
				if (regionsChargees == false || paysCourant != pays)
					ChargementDesRegions(pays);

				return regionsParNom;
			}
		}

		private static ReadOnlyDictionaryWrapper<NameKey, LocalisationClassesJSONHelper.IReadOnlyDepartement> GetReadOnlyDepartementDictionary(EnumPays pays)
		{
			lock (verrouRegions)
			{
				if (regionsChargees == false || paysCourant != pays)
					ChargementDesRegions(pays);

				return departementsParNom;
			}
		}

		/// <summary>
		/// Department table keyed by code, used by the code-based department queries.
		/// </summary>
		private static ReadOnlyDictionaryWrapper<CodeKey, LocalisationClassesJSONHelper.IReadOnlyDepartement> GetReadOnlyNumeroDepartementDictionary(EnumPays pays)
		{
			lock (verrouRegions)
			{
				if (regionsChargees == false || paysCourant != pays)
					ChargementDesRegions(pays);

				return departementsParCode;
			}
		}

		/// <summary>
		/// Returns the (name, postal code) table; empty for countries other than FR.
		/// </summary>
		private static ReadOnlyDictionaryWrapper<(NameKey, CodeKey), LocalisationClassesJSONHelper.IReadOnlyCommune> GetReadOnlyCommuneDictionary(EnumPays pays)
		{
			lock (verrouRegions)
			{
				if (regionsChargees == false || paysCourant != pays)
					ChargementDesRegions(pays);

				return communesParNomEtCodePostal;
			}
		}

		/// <summary>
		/// Returns the first-name-per-postal-code table built during loading.
		/// </summary>
		private static ReadOnlyDictionaryWrapper<CodeKey, NameKey> GetReadOnlyCodePostalDictionary(EnumPays pays)
		{
			lock (verrouRegions)
			{
				if (regionsChargees == false || paysCourant != pays)
					ChargementDesRegions(pays);

				return nomsCommunesParCodePostal;
			}
		}

		private static SetMembership<NameKey> GetReadOnlyNomVilleHashset(EnumPays pays)
		{
			lock (verrouRegions)
			{
				if (regionsChargees == false || paysCourant != pays)
					ChargementDesRegions(pays);

				return nomsCommunes;
			}
		}

		private static SetMembership<CodeKey> GetReadOnlyCodePostalHashset(EnumPays pays)
		{
			lock (verrouRegions)
			{
				if (regionsChargees == false || paysCourant != pays)
					ChargementDesRegions(pays);

				return codesPostaux;
			}
		}

		/// <summary>
		/// Success wraps the department name; an unknown code gives a translated error with a null
		/// value.
		/// </summary>
		internal static RetourAvecErreur<string> GetDepartementNameByCode(string numeroDepartement, EnumPays pays)
		{
			if (GetReadOnlyNumeroDepartementDictionary(pays).TryGetItem(new CodeKey(numeroDepartement), out var departement))
				return RetourAvecErreurHelper.Create<string>(departement.Nom);

			return new RetourAvecErreur<string>(Traduction.rs_NumeroDepartementInexistant, null);
		}

		internal static RetourAvecErreur<string> GetDepartementCodeByName(string nomDepartement, EnumPays pays)
		{
			// The name must match a stored department name exactly; no normalization is applied
			// here.
			if (GetReadOnlyDepartementDictionary(pays).TryGetItem(new NameKey(nomDepartement), out var departement) == false)
				return new RetourAvecErreur<string>(Traduction.rs_NomDepartementInexistant, null);

			return RetourAvecErreurHelper.Create<string>(departement.Code);
		}

		internal static RetourAvecErreur<string> GetDepartementChefLieu(string numero_departement, EnumPays pays)
		{
			if (GetReadOnlyNumeroDepartementDictionary(pays).TryGetItem(new CodeKey(numero_departement), out var departement) == false)
				return new RetourAvecErreur<string>(Traduction.rs_NumeroDepartementInexistant, null);

			return RetourAvecErreurHelper.Create<string>(departement.ChefLieu);
		}

		internal static RetourAvecErreur<string> GetDepartementRegionName(string numero_departement, EnumPays pays)
		{
			if (GetReadOnlyNumeroDepartementDictionary(pays).TryGetItem(new CodeKey(numero_departement), out var departement) == false)
				return new RetourAvecErreur<string>(Traduction.rs_NumeroDepartementInexistant, null);

			// Reads the name through the department's Region reference as produced by the
			// deserializer.
			return RetourAvecErreurHelper.Create<string>(departement.Region.Nom);
		}

		/// <summary>
		/// Uses the country table, which is loaded once and does not depend on EnumPays.
		/// </summary>
		internal static RetourAvecErreur<string> GetCountryCapital(string nomPays)
		{
			if (GetReadOnlyNomPaysDictionary().TryGetItem(new NameKey(nomPays), out var pays) == false)
				return new RetourAvecErreur<string>(Traduction.rs_NomPaysInexistant, null);

			return RetourAvecErreurHelper.Create<string>(pays.CapitaleFrancais);
		}

		/// <summary>
		/// Returns the first commune name recorded for that code; the error message is formatted
		/// with the code as given.
		/// </summary>
		internal static RetourAvecErreur<string> GetCommuneByPostalCode(string codePostal, EnumPays pays)
		{
			if (GetReadOnlyCodePostalDictionary(pays).TryGetItem(new CodeKey(codePostal), out var commune) == false)
				return new RetourAvecErreur<string>(string.Format(Traduction.rs_CodePostalInexistant, codePostal), null);

			return RetourAvecErreurHelper.Create<string>(commune.GetValeur());
		}

		internal static RetourAvecErreur<string> GetDepartementCodeOfCommune(string nom_ville, string code_postal, EnumPays pays)
		{
			// Both the exact name and the postal code, after the CodeKey transformation, must
			// match one loaded commune.
			var key = (new NameKey(nom_ville), new CodeKey(code_postal));

			if (GetReadOnlyCommuneDictionary(pays).TryGetItem(key, out var commune) == false)
				return new RetourAvecErreur<string>(Traduction.rs_CommuneInexistante, null);

			return RetourAvecErreurHelper.Create<string>(commune.Departement.Code);
		}

		/// <summary>
		/// Exact-name test against the country table, with no normalization.
		/// </summary>
		public static bool MondeExiste(string pays)
		{
			return GetReadOnlyNomPaysDictionary().HasKey(new NameKey(pays));
		}

		public static bool RegionExiste(string region, EnumPays pays = EnumPays.FR)
		{
			return GetReadOnlyNomRegionDictionary(pays).HasKey(new NameKey(region));
		}

		public static bool NomDepartementExiste(string departement, EnumPays pays = EnumPays.FR)
		{
			return GetReadOnlyDepartementDictionary(pays).HasKey(new NameKey(departement));
		}

		public static bool NumeroDepartementExiste(string departement, EnumPays pays = EnumPays.FR)
		{
			return GetReadOnlyNumeroDepartementDictionary(pays).HasKey(new CodeKey(departement));
		}

		/// <summary>
		/// Always false for countries other than FR, whose commune tables are empty.
		/// </summary>
		internal static bool PostalCodeExists(string codePostal, EnumPays pays)
		{
			return GetReadOnlyCodePostalHashset(pays).Contains(new CodeKey(codePostal));
		}

		/// <summary>
		/// Exact-name test, independent of postal code; false for every commune outside FR.
		/// </summary>
		public static bool CommuneExiste(string commune, EnumPays pays = EnumPays.FR)
		{
			return GetReadOnlyNomVilleHashset(pays).Contains(new NameKey(commune));
		}

		internal static bool CommuneExists(string commune, string codePostal, EnumPays pays)
		{
			return GetReadOnlyCommuneDictionary(pays).HasKey((new NameKey(commune), new CodeKey(codePostal)));
		}

		/// <summary>
		/// Opens the manifest resource named from the prefix, the file name and ".xml", hands a
		/// reader to the callback, and disposes both afterwards. A missing resource raises
		/// InterneException before the callback runs.
		/// </summary>
		private static void ChargementRessource(string nom_fichier_a_charger_en_ressource, Action<StreamReader> on_ouverture)
		{
			using (var stream = assembly.GetManifestResourceStream(Constante.NomFichierCodePostauxRessource + nom_fichier_a_charger_en_ressource + ".xml"))
			{
				if (stream == null)
					throw new MyCore.FW.Classe.InterneException(Constante.NomFichierCodePostauxRessource + nom_fichier_a_charger_en_ressource + ".xml" + Constante.NonTrouve);

				using (var streamreader = new StreamReader(stream))
				{
					// on effectue le deserialize
					on_ouverture(streamreader);
				}
			}
		}

		/// <summary>
		/// Same as the overload above, with the country's enum name inserted between the prefix and
		/// the file name.
		/// </summary>
		private static void ChargementRessource(EnumPays pays, string nom_fichier_a_charger_en_ressource, Action<StreamReader> on_ouverture)
		{
			using (var stream = assembly.GetManifestResourceStream(Constante.NomFichierCodePostauxRessource + pays.ToString() + nom_fichier_a_charger_en_ressource + ".xml"))
			{
				if (stream == null)
					throw new MyCore.FW.Classe.InterneException(Constante.NomFichierCodePostauxRessource + pays + " " + nom_fichier_a_charger_en_ressource + ".xml" + Constante.NonTrouve);

				using (var streamreader = new StreamReader(stream))
				{
					// on effectue le deserialize
					on_ouverture(streamreader);
				}
			}
		}

		/// <summary>
		/// Deserializes the country list and builds the exact-name and normalized-name tables; the
		/// fields are replaced only once the whole list has been processed.
		/// </summary>
		private static void ChargementDesPays()
		{
			// On charge le format JSON
			ChargementRessource(Constante.NomFichierFormatsPays, streamreader1 =>
			{
				var reader1 = new global::Newtonsoft.Json.JsonTextReader(streamreader1);

				var serializer = new global::Newtonsoft.Json.JsonSerializer()
				{
					Converters =
					{
						new LocalisationClassesJSONHelper.PaysListInterfaceConverter(),
						new PaysInterfaceConverter(),
						new CodePostauxRegexInterfaceConverter(),
					}
				};

				// The converters let Json.NET build the interface-typed list.
				var listeDePays = serializer.Deserialize<System.Collections.Generic.List<IReadOnlyPays>>(reader1);

				var dictionnaireNomPays_Pays = new Dictionary<NameKey, IReadOnlyPays>();

				var dictionnaireNomPaysNormalise_NomPays = new Dictionary<NormalizedKey, NameKey>();

				foreach (var p in listeDePays)
				{
					// Indexer assignment: a repeated name overwrites the earlier entry instead of
					// throwing.
					dictionnaireNomPays_Pays[new NameKey(p.Nom)] = p;

					dictionnaireNomPaysNormalise_NomPays[Normaliser(new NameKey(p.Nom))] = new NameKey(p.Nom);
				}

				paysParNom = new ReadOnlyDictionaryWrapper<NameKey, IReadOnlyPays>(dictionnaireNomPays_Pays);

				nomsPaysParNomNormalise = new ReadOnlyDictionaryWrapper<NormalizedKey, NameKey>(dictionnaireNomPaysNormalise_NomPays);
			});

			// Set after the callback returns, so a failure inside it leaves the flag false.
			paysCharges = true;
		}

		/// <summary>
		/// Rebuilds every per-country table from the regions, departments and postal code resources
		/// of the given country, then records which country is loaded. Each table is built in a
		/// local collection and assigned to its field only after its own resource has been read.
		/// </summary>
		private static void ChargementDesRegions(EnumPays pays)
		{
			var dictionnaireNomRegion_NomRegion = new Dictionary<NameKey, IReadOnlyRegion>();

			var dictionnaireNomRegionNormalise_NomRegion = new Dictionary<NameKey, IReadOnlyRegion>();

			var dictionnaireNomRegionNormalise_NomRegionOriginal = new Dictionary<NormalizedKey, NameKey>();

			// On charge le format JSON
			ChargementRessource(pays, Constante.NomFichierJSON_Regions, streamreader1 =>
			{
				var reader1 = new global::Newtonsoft.Json.JsonTextReader(streamreader1);

				var serializer = new global::Newtonsoft.Json.JsonSerializer()
				{
					Converters =
					{
						new RegionListInterfaceConverter(),
						new RegionInterfaceConverter(),
					}
				};

				var listeDeRegion = serializer.Deserialize<List<IReadOnlyRegion>>(reader1);

				foreach (var r in listeDeRegion)
				{
					dictionnaireNomRegion_NomRegion[new NameKey(r.Nom)] = r;

					// Uses the string overload of Normaliser, which only strips accents.
					dictionnaireNomRegionNormalise_NomRegion[new NameKey(Normaliser(r.Nom))] = r;

					dictionnaireNomRegionNormalise_NomRegionOriginal[Normaliser(new NameKey(r.Nom))] = new NameKey(r.Nom);
				}
			});

			// Region fields are replaced before the department resource is read.
			regionsParNom = new ReadOnlyDictionaryWrapper<NameKey, IReadOnlyRegion>(dictionnaireNomRegion_NomRegion);

			regionsParNomAlternatif = new ReadOnlyDictionaryWrapper<NameKey, IReadOnlyRegion>(dictionnaireNomRegionNormalise_NomRegion);

			nomsRegionsParNomNormalise = new ReadOnlyDictionaryWrapper<NormalizedKey, NameKey>(dictionnaireNomRegionNormalise_NomRegionOriginal);

			var dictionaireNomDepartement_NomDepartement = new Dictionary<NameKey, IReadOnlyDepartement>();

			var dictionaireNumeroDepartement_NomDepartement = new Dictionary<CodeKey, IReadOnlyDepartement>();

			var dictionaireNomDepartementNormalise_NomDepartement = new Dictionary<NormalizedKey, NameKey>();

			// On charge le format JSON
			ChargementRessource(pays, Constante.NomFichierJSON_Departements, streamreader1 =>
			{
				var reader1 = new global::Newtonsoft.Json.JsonTextReader(streamreader1);

				var serializer = new global::Newtonsoft.Json.JsonSerializer()
				{
					Converters =
					{
						new DepartementListInterfaceConverter(true),
						new DepartementInterfaceConverter(true),
					}
				};

				var listeDeDepartement = serializer.Deserialize<List<IReadOnlyDepartement>>(reader1);

				foreach (var d in listeDeDepartement)
				{
					dictionaireNomDepartement_NomDepartement[new NameKey(d.Nom)] = d;

					dictionaireNumeroDepartement_NomDepartement[new CodeKey(d.Code)] = d;

					dictionaireNomDepartementNormalise_NomDepartement[Normaliser(new NameKey(d.Nom))] = new NameKey(d.Nom);
				}
			});

			departementsParNom = new ReadOnlyDictionaryWrapper<NameKey, IReadOnlyDepartement>(dictionaireNomDepartement_NomDepartement);

			departementsParCode = new ReadOnlyDictionaryWrapper<CodeKey, IReadOnlyDepartement>(dictionaireNumeroDepartement_NomDepartement);

			nomsDepartementsParNomNormalise = new ReadOnlyDictionaryWrapper<NormalizedKey, NameKey>(dictionaireNomDepartementNormalise_NomDepartement);

			// The commune collections are created even when nothing is read into them, so other
			// countries get empty tables rather than the previous country's data.
			var nomVilleEtCodePostal = new Dictionary<(NameKey, CodeKey), IReadOnlyCommune>();

			var nomsVilles = new HashSet<NameKey>();

			var codesPostauxCommunes = new HashSet<CodeKey>();

			var nomVilleNormalise_NomEtCodesPostaux = new Dictionary<NormalizedKey, List<(NameKey, List<CodeKey>)>>();

			var codePostal_NomVille = new Dictionary<CodeKey, NameKey>();

			var codePostalEtListeCommune = new Dictionary<CodeKey, List<IReadOnlyCommune>>();

			var nomVille_ListeCommune = new Dictionary<NormalizedKey, List<IReadOnlyCommune>>();

			// Commune data is read only for FR. For any other pays the commune tables are
			// replaced by empty ones.
			if (pays == EnumPays.FR)
			{
				// On charge le format JSON
				ChargementRessource(pays, Constante.NomFichierJSON_CodePostaux, streamreader1 =>
				{
					var reader11 = new global::Newtonsoft.Json.JsonTextReader(streamreader1);

					var serializer1 = new global::Newtonsoft.Json.JsonSerializer()
					{
						Converters =
						{
							new CommuneListInterfaceConverter(warning_si_nom_commune_different_dans_cp: true),
							new CommuneInterfaceConverter(warning_si_nom_commune_different_dans_cp: true),
						}
					};

					var listeDeCommune = serializer1.Deserialize<List<IReadOnlyCommune>>(reader11);

					// La liste des correspondances
					foreach (var commune in listeDeCommune)
					{
						var nom = new NameKey(commune.Nom);
						var codePostal = new CodeKey(commune.CodePostal);
						// Computed once per commune and shared by the maps keyed on normalized
						// names.
						var nomNormalise = Normaliser(nom);

						// On met a jour le dictionnaire
						nomVilleEtCodePostal[(nom, codePostal)] = commune;

						nomsVilles.Add(nom);
						codesPostauxCommunes.Add(codePostal);

						// Ajout que si elle n'est pas présente
						if (codePostal_NomVille.ContainsKey(codePostal) == false)
							codePostal_NomVille[codePostal] = nom;

						{
							// GetValueOrDefault creates a fresh list when the code is new; writing
							// it back stores that new list, and for an existing code it reassigns
							// the same list.
							var liste = codePostalEtListeCommune.GetValueOrDefault(codePostal, new List<IReadOnlyCommune>());
							liste.Add(commune);

							codePostalEtListeCommune[codePostal] = liste;
						}

						{
							var liste = nomVille_ListeCommune.GetValueOrDefault(nomNormalise, new List<IReadOnlyCommune>());
							liste.Add(commune);

							nomVille_ListeCommune[nomNormalise] = liste;
						}

						{
							var liste = nomVilleNormalise_NomEtCodesPostaux.GetValueOrDefault(nomNormalise, new List<(NameKey, List<CodeKey>)>());

							// Groups identical exact spellings. liste[index] yields a copy of the
							// tuple, but Item2 refers to the same list, so the Add below updates
							// the stored entry.
							var index = liste.FindIndex(e => e.Item1.Equals(nom));
							if (index < 0)
								liste.Add((nom, new List<CodeKey>() { codePostal }));
							else
								liste[index].Item2.Add(codePostal);

							nomVilleNormalise_NomEtCodesPostaux[nomNormalise] = liste;
						}
					}
				});
			}

			communesParNomEtCodePostal = new ReadOnlyDictionaryWrapper<(NameKey, CodeKey), IReadOnlyCommune>(nomVilleEtCodePostal);

			nomsCommunes = new SetMembership<NameKey>(nomsVilles);

			codesPostaux = new SetMembership<CodeKey>(codesPostauxCommunes);

			codesCommunesParNomNormalise = new ReadOnlyDictionaryWrapper<NormalizedKey, List<(NameKey, List<CodeKey>)>>(nomVilleNormalise_NomEtCodesPostaux);

			nomsCommunesParCodePostal = new ReadOnlyDictionaryWrapper<CodeKey, NameKey>(codePostal_NomVille);

			communesParCodePostal = new ReadOnlyDictionaryWrapper<CodeKey, List<IReadOnlyCommune>>(codePostalEtListeCommune);

			communesParNomNormalise = new ReadOnlyDictionaryWrapper<NormalizedKey, List<IReadOnlyCommune>>(nomVille_ListeCommune);

			// The flags are updated last, after every table has been replaced.
			regionsChargees = true;
			paysCourant = pays;
		}

		/// <summary>
		/// Removes diacritics: FormD splits accented letters into base letter plus combining mark,
		/// the marks are dropped, and FormC recomposes the rest. Example: "é" becomes "e" + U+0301,
		/// and only "e" is kept.
		/// </summary>
		private static string Normaliser(string s)
		{
			var normalizedString = s.Normalize(NormalizationForm.FormD);
			var stringBuilder = new System.Text.StringBuilder();

			foreach (var c in normalizedString)
			{
				var unicodeCategory = CharUnicodeInfo.GetUnicodeCategory(c);

				if (unicodeCategory != UnicodeCategory.NonSpacingMark)
				{
					stringBuilder.Append(c);
				}
			}

			return stringBuilder.ToString().Normalize(NormalizationForm.FormC);
		}

		/// <summary>
		/// Postal or department code key that removes every occurrence of a fixed substring from
		/// the code at construction. Default struct equality compares the stored string, so codes
		/// that match after the removal share one key.
		/// </summary>
		private readonly struct CodeKey
		{
			private readonly string valeur;

			public CodeKey(string code)
			{
				valeur = MyCore.FW.Helper.StringHelper.Remplacer(code, StringResources.arw(-2049173961), string.Empty, StringComparison.Ordinal);
			}
		}

		private readonly partial struct NameKey
		{
			private readonly string valeur;

			/// <summary>
			/// Stores the name unchanged, with no trimming or case folding at construction.
			/// </summary>
			public NameKey(string nom)
			{
				valeur = nom;
			}
		}

		/// <summary>
		/// Holds the output of Normaliser; default struct equality compares the stored string,
		/// which is what makes it usable as a dictionary key and in the Equals call in
		/// ResolveCommuneName.
		/// </summary>
		private readonly struct NormalizedKey
		{
			private readonly string valeur;

			public NormalizedKey(string nomNormalise)
			{
				valeur = nomNormalise;
			}
		}
	}
}
