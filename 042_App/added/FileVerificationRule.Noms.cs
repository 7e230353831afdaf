using System;
using System.Collections.Generic;
using System.Linq;
using MyData.RUI.VueModele;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Helper;
using MyKernel.RUI.VueModele.Interface;
using MyTranslation.FW;

/// <summary>
/// The model's names: two tables of the model, two destination fields (by name or SQL name) and two fields of one
/// table may not share a name; each pass gathers its duplicates, and a pass that concludes states the rule from all of
/// them. A file model's file is its local access.
/// </summary>
internal partial class FileVerificationRule
{
	private void VerifierMemeNomTable(bool isConclure = true)
	{
		lock (_verrou)
		{
			_duplicateTableName.Clear();
			_duplicateTableName.AddRange(Doublons(ModeleAVerifier.Tables.Select(t => t.Nom)));
		}
		if (isConclure) Conclure();
	}

	private void VerifierNomUniqueChamp(bool isConclure = true)
	{
		lock (_verrou)
		{
			_duplicateKeys.Clear();
			List<ChampDestinationVM> champs = ModeleAVerifier.ChampsDestinations.EnumererArbreChamp().OfType<ChampDestinationVM>().ToList();
			HashSet<string> noms = new HashSet<string>(Doublons(champs.Select(c => c.Nom)), StringComparer.OrdinalIgnoreCase);
			HashSet<string> nomsSQL = new HashSet<string>(Doublons(champs.Select(c => c.NomSQL)), StringComparer.OrdinalIgnoreCase);
			foreach (ChampDestinationVM champ in champs)
			{
				List<string> doublons = new[] { champ.Nom }.Where(noms.Contains).Concat(new[] { champ.NomSQL }.Where(nomsSQL.Contains)).ToList();
				if (doublons.Count > 0) _duplicateKeys[champ] = doublons;
			}
		}
		if (isConclure) Conclure();
	}

	private void VerifierNomUniqueChampParTable(bool isConclure = true)
	{
		lock (_verrou)
		{
			_duplicateChampForTable.Clear();
			foreach (TableVM table in ModeleAVerifier.Tables)
			{
				List<string> doublons = Doublons(table.ObjetBinded.Champs.EnumererArbreChamp().OfType<Champ>().Select(c => c.Nom)).ToList();
				if (doublons.Count > 0) _duplicateChampForTable[table] = doublons;
			}
		}
		if (isConclure) Conclure();
	}

	private void Conclure()
	{
		lock (_verrou)
		{
			List<string> messages = _duplicateTableName
				.Concat(_duplicateChampForTable.SelectMany(t => t.Value.Select(nom => t.Key.Nom + "." + nom)))
				.Concat(_duplicateKeys.Values.SelectMany(n => n))
				.Distinct(StringComparer.OrdinalIgnoreCase)
				.Select(nom => string.Format(Traduction.rs_LeNomXDevraitEtreUnique, nom)).ToList();
			IsRespected = messages.Count == 0;
			Description = string.Join(Environment.NewLine, messages);
		}
	}

	private static IEnumerable<string> Doublons(IEnumerable<string> noms) =>
		noms.Where(nom => !string.IsNullOrEmpty(nom)).GroupBy(nom => nom, StringComparer.OrdinalIgnoreCase).Where(g => g.Count() > 1).Select(g => g.Key);

	private AccesLocal GetModeleFichier() => (ModeleAVerifier.ObjetBinded as ModeleFichier)?.Configuration.AccesFichier as AccesLocal;
}
