/*
 * Reads delimited or fixed-width flat text files, possibly several consolidated into one source,
 * and turns them into table data, column definitions and row counts for the base class.
 * GetTableDonnee wraps ParseFichier in a cached getter that is built on the first call and reused
 * after that. ParseFichier checks that the files exist and can first check that every consolidated
 * file has the same header. It then passes the streams to FichierPlatHelper, with SplitLine and
 * TransformationEntete as callbacks. SplitLine uses either the quote-aware state machine in
 * SplitInterne or fixed-width offsets.
 */
#region

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MyCore.FW.Classe;
using MyCore.FW.Helper;
using MyException.FW.Classe;
using GalroVik.FW.Classe;
using GalroVik.FW.Helper;
using GalroVik.FW.Struct;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Execution.Classe;
using MyTranslation.FW;

#endregion

namespace MyKernel.BI.Moteur.Classe;

public sealed class TraitementTexte : TraitementFichierTexteBase
{
	private readonly StructureTexte _tableTexteParam;

	/// <summary>
	/// Row count stored by CountRows after its first full read; it is only assigned there, so later
	/// calls reuse it.
	/// </summary>
	private int? _nbLigne;

	/// <summary>
	/// Cached parser built on first use; the caching flag and configuration name read at that
	/// moment stay fixed for the life of the instance.
	/// </summary>
	private Func<bool, int, RetourAvecErreur<IDonneesTable>>? _parseFichierSav;

	internal TraitementTexte(StructureTexte tableTexteParam, IExecutionFichier executionFichier) : base(tableTexteParam,
		executionFichier)
	{
		_tableTexteParam = tableTexteParam;
	}

	protected override RetourAvecErreur<IDonneesTable> GetTableDonnee(bool isVerifierHomogeneiteFichiersConsolided,
		int nbLigneMax = -1)
	{
		_parseFichierSav ??= MemoryCacheDonneesTableHelper.CreateCachedGetter(ParseFichier, IsCacheEnabled(),
			_ExecutionFichier.NomConfiguration);
		return _parseFichierSav(isVerifierHomogeneiteFichiersConsolided, nbLigneMax);
	}

	/// <summary>
	/// Returns the first failure among missing files, non-homogeneous consolidated headers and
	/// stream reading. The homogeneity check opens and disposes its own streams, so the files are
	/// opened once for headers and again for data.
	/// </summary>
	private RetourAvecErreur<DonneesTableEnumerable> ParseFichier(bool isVerifierHomogeneiteFichiersConsolided,
		int nbLigneMax)
	{
		var isDansDossierRetour = _Structure.VerifierPresenceFichiers();
		if (!isDansDossierRetour.IsOperationReussie)
		{
			return isDansDossierRetour.ToRetour<DonneesTableEnumerable>();
		}

		RetourAvecErreur<IEnumerable<List<string>>> donnee;
		if (isVerifierHomogeneiteFichiersConsolided)
		{
			var retour = ParseFichierSiConsolide();
			if (!retour.IsOperationReussie)
			{
				return retour.ToRetour<DonneesTableEnumerable>();
			}
		}

		// A fresh GetStream call is needed because ParseFichierSiConsolide has already disposed
		// the streams it materialized.
		donnee = ParseFichier(_ExecutionFichier.GetStream(), nbLigneMax);

		IEnumerable<List<string>> info;
		if (!donnee.TryGetRetour(out info!))
		{
			return donnee.ToRetour<DonneesTableEnumerable>();
		}

		return FichierPlatHelper.ChargerFichierPlat(info, _tableTexteParam.IsEntete, TransformationEntete);
	}

	/// <summary>
	/// Headers are compared only when there is more than one stream. The first header is the
	/// reference, and its file name is kept for the message. A differing FileStream is collected,
	/// but a differing stream of another type aborts at once with the generic message. Example:
	/// files A, B, C where B and C differ gives one error that names A and lists B and C joined by
	/// the translated separator.
	/// </summary>
	private RetourAvecErreur ParseFichierSiConsolide()
	{
		RetourAvecErreur<(List<string> Entete, Stream Stream)> retourVerifEntete;
		int i;

		// ToList materializes every stream result so each one can be reached by index and disposed
		// in the finally block, even after an early return.
		var fichierStream = _ExecutionFichier.GetStream().ToList();

		try
		{
			var count = fichierStream.Count;
			List<string>? entete = null;
			var nomfichierEntete = string.Empty;
			var listeFichiersNONConforme = new List<string>();
			if (count > 1)
			{
				for (i = 0; i < count; i++)
				{
					retourVerifEntete = GetEntetesParStream(fichierStream, i);
					if (!retourVerifEntete.IsOperationReussie)
					{
						return retourVerifEntete.ToRetourAvecErreur();
					}

					if (entete is null)
					{
						entete = retourVerifEntete.Retour!.Entete;
						if (retourVerifEntete.Retour.Stream is FileStream streamEntete)
						{
							nomfichierEntete = Path.GetFileName(streamEntete.Name);
						}
					}
					else if (!entete.AreListPareil(retourVerifEntete.Retour!.Entete))
					{
						if (retourVerifEntete.Retour.Stream is FileStream streamCourant)
						{
							listeFichiersNONConforme.Add(Path.GetFileName(streamCourant.Name));
							// Non-conforming files are collected through the last file, so that the
							// error after the loop lists all of them at once.
							continue;
						}

						return new RetourAvecErreur(false, Traduction.rs_StructureFichiersConsolidedPasHomogene);
					}
				}
			}

			if (listeFichiersNONConforme.Count > 0)
			{
				return new RetourAvecErreur(false,
					string.Format(Traduction.rs_StructureFichiersConsolidedPasHomogeneAvecNomFichier,
						nomfichierEntete, string.Join(Traduction.rs_VirgulePourSpysedEspace,
							listeFichiersNONConforme)));
			}

			return RetourAvecErreur.OperationReussie;
		}
		finally
		{
			// Runs on every exit path, including the early returns inside the loop.
			foreach (var element in fichierStream)
			{
				element.Dispose();
			}
		}
	}

	/// <summary>
	/// Header and first-import line numbers, delimiter, text qualifier, escape character and
	/// encoding come from the structure; nbLigneMax is forwarded unchanged.
	/// </summary>
	private RetourAvecErreur<IEnumerable<List<string>>> ParseFichier(
		IEnumerable<RetourAvecErreurDisposable<MyDisposable<Stream>>> streams, int nbLigneMax)
	{
		return FichierPlatHelper.ChargerDossierPlat(streams, _tableTexteParam.IsEntete, _tableTexteParam.NoLigneEntete,
			_tableTexteParam.NoPremiereLigneImportation, TransformationEntete, SplitLine,
			_tableTexteParam.GetSplitCaractere(), _tableTexteParam.DelimiteurTexte, _tableTexteParam.CaractereEchappement,
			_tableTexteParam.Encodage, nbLigneMax);
	}

	/// <summary>
	/// When a file name is given, one extra header is appended. It is the translated file-name
	/// label if isNomFichier is true, otherwise the name without extension (for example
	/// "ventes.csv" gives "ventes"). The list is changed in place and returned; a null or empty
	/// name leaves it untouched.
	/// </summary>
	private List<string> TransformationEntete(List<string> listeChampEntete, string nomFichier, bool isNomFichier)
	{
		if (!string.IsNullOrEmpty(nomFichier))
		{
			if (isNomFichier)
			{
				listeChampEntete.Add(Traduction.rs_NomDuFichier);
			}
			else
			{
				listeChampEntete.Add(Path.GetFileNameWithoutExtension(nomFichier));
			}
		}

		return listeChampEntete;
	}

	/// <summary>
	/// Reads without the consolidation check. The counter starts at 0 and never equals -1, so -1
	/// keeps every row, while for example 15 keeps at most 15.
	/// </summary>
	internal RetourAvecErreur<InfoGetDonnees> GetDataInfo(int nbLigneMax)
	{
		var donneeRetour = GetTableDonnee(false, nbLigneMax);
		if (!donneeRetour.IsOperationReussie)
		{
			return donneeRetour.ToRetour<InfoGetDonnees>();
		}

		var donnee = new List<object[]>();
		var i = 0;
		foreach (var element in donneeRetour.Retour!)
		{
			if (i == nbLigneMax)
			{
				break;
			}

			donnee.Add(element.Retour!.ToArray<object>());
			i++;
		}

		// Each row is a separate array from ToArray, so IndexOf finds it by reference and the rows
		// keep their insertion order.
		var donneeFinal = new object[donnee.Count][];
		foreach (var element in donnee)
		{
			donneeFinal[donnee.IndexOf(element)] = element;
		}


		return new InfoGetDonnees(donneeFinal.ToArray(), donneeRetour.Retour!.Colonnes);
	}

	/// <summary>
	/// Preview of at most 15 data rows. When the file has a header, the column names come first, so
	/// up to 16 lists can be returned.
	/// </summary>
	private RetourAvecErreur<List<List<object>>> GetInfoGetDonneesListe()
	{
		var retour = GetDataInfo(15);
		if (!retour.IsOperationReussie)
		{
			return retour.ToRetour<List<List<object>>>();
		}

		var liste = new List<List<object>>();
		var info = retour.Retour;

		if (info is not null)
		{
			if (_tableTexteParam.IsEntete)
			{
				liste.Add(info.Colonnes.ToList<object>());
			}

			foreach (var ligne in info.Donnees)
			{
				liste.Add(ligne.ToList());
			}
		}

		return liste;
	}

	/// <summary>
	/// Reads lines until the end of the stream. The counter starts at the number of lines already
	/// gathered from earlier streams, so the limit spans all streams. Example: with nbLigneMax 5
	/// and a first stream of 4 lines, the second stream is read at counters 4 and 5, giving 6 lines
	/// in total.
	/// </summary>
	private static List<string> Info(MyDisposable<Stream> stream, int nombreDejaCompte, int nbLigneMax)
	{
		using var reader = new StreamReader(stream.Element);
		var ligneDeRetour = new List<string>();
		for (var ligneCourante = nombreDejaCompte; reader.Peek() >= 0; ligneCourante++)
		{
			if (nbLigneMax != -1 && ligneCourante > nbLigneMax)
			{
				break;
			}

			ligneDeRetour.Add(reader.ReadLine()!);
		}

		return ligneDeRetour;
	}

	/// <summary>
	/// Streams are handled in order, and each result is disposed after use. The first failed result
	/// stops the loop and returns its error, and lines already read are dropped.
	/// </summary>
	internal static RetourAvecErreur<List<string>> ReadLinesFromStreams(
		IEnumerable<RetourAvecErreurDisposable<MyDisposable<Stream>>> streams, int nbLigneMax)
	{
		var ligneRetour = new List<string>();

		foreach (var retourStream in streams)
		{
			using var surcharge = retourStream;
			if (!surcharge.IsOperationReussie)
			{
				return surcharge.ToRetour<List<string>>();
			}

			var elementTrouver = Info(surcharge.Retour!, ligneRetour.Count, nbLigneMax);
			ligneRetour.AddRange(elementTrouver);
		}

		return ligneRetour;
	}

	/// <summary>
	/// Delimited files go through SplitInterne and throw when no delimiter is set. For fixed files,
	/// LargeurFixe values are cumulative end offsets, not widths: offsets [3,5] on "abcdefg" give
	/// "abc", "de", "fg". Any other file type returns an empty list.
	/// </summary>
	internal List<string> SplitLine(string valeurASplitter)
	{
		int i;
		var ligneRetour = new List<string>();

		if (_tableTexteParam.TypeFichier == EnumTypeFichier.Delimite)
		{
			var delimiteur = _tableTexteParam.GetSplitCaractere();
			if (string.IsNullOrEmpty(delimiteur))
			{
				throw new InterneException(Traduction.rs_SplitFichierPlatCaractereNull);
			}

			ligneRetour = SplitInterne(valeurASplitter, delimiteur, _tableTexteParam.CaractereEchappement,
				_tableTexteParam.DelimiteurTexte);
		}

		if (EnumTypeFichier.Fixe == _tableTexteParam.TypeFichier)
		{
			if (_tableTexteParam.LargeurFixe.Count > 0)
			{
				i = 0;
				foreach (var valeur in _tableTexteParam.LargeurFixe.Select(p => p))
				{
					// An offset past the line end takes the rest from the previous offset and
					// stops. Setting i to that offset stops the tail from being added twice:
					// [3,10] on "abcdef" gives "abc", "def".
					if (valeur > valeurASplitter.Length)
					{
						ligneRetour.Add(valeurASplitter[i..^0]);
						i = valeur;
						break;
					}

					ligneRetour.Add(valeurASplitter[i..valeur]);
					i = valeur;
				}

				// The tail is added only when at least one character remains after the last
				// offset.
				if (valeurASplitter.Length > i)
				{
					ligneRetour.Add(valeurASplitter[i..^0]);
				}
			}
			else
			{
				// With no offsets, the whole line is one field.
				return new List<string> { valeurASplitter };
			}
		}

		return ligneRetour;
	}

	// Cette fonction implémente une machine à état, il n'est pas judicieux de la splitter en plusieurs méthodes.
	public static List<string> SplitInterne(string valeurASplitter, string delimiteur, char caractereEchapement,
		char texteEncadrePar)
	{
		// Si le caractère d'échappement est le même que le texte encadré par, on le remplace par un caractère absent de la valeur.
		if (caractereEchapement == texteEncadrePar)
		{
			// Each pass tests the current candidate and, if it occurs in the value, moves to the
			// next letter. After six moves the method throws. Example: with '"' for both, a value
			// holding '"' but no '¤' moves once to '¤' and stops there.
			var lettreUtilisableComme = new[] { '¤', '£', '`', '_', '|', '°' };
			var caractereUnique = caractereEchapement;
			var increment = 0;
			foreach (var lettre in lettreUtilisableComme)
			{
				if (!valeurASplitter.Contains(caractereUnique))
				{
					break;
				}

				caractereUnique = lettre;
				increment++;
			}

			if (increment == lettreUtilisableComme.Length)
			{
				throw new InterneException(Traduction.rs_NettoyageFichierMemeAucuneLettreLibreCommeCaractereSpecial);
			}

			// After this replacement, a doubled qualifier inside a quoted field reads as escape
			// followed by qualifier, so it is kept as a literal character.
			valeurASplitter = valeurASplitter.Remplacer($"{caractereEchapement}{texteEncadrePar}",
				$"{caractereUnique}{texteEncadrePar}", StringComparison.OrdinalIgnoreCase);
			caractereEchapement = caractereUnique;
		}

		var ligneRetour = new List<string>();
		// The escape character itself is never appended. The character after it is appended as is
		// and does not toggle quoting. lettreDebut and lettreCourante hold the first and last
		// appended characters of the current field, which decide whether enclosing qualifiers are
		// stripped.
		var valeurBuilder = new System.Text.StringBuilder();
		var estDansUnEncadrement = false;
		var estCaracterePrecedentEchappant = false;
		var lettreDebut = 'a';
		// 'a' Est une valeur arbitraire.
		var lettreCourante = 'a';
		foreach (var lettre in valeurASplitter)
		{
			// C'est un caractère échapement, on continue
			if (lettre == caractereEchapement && !estCaracterePrecedentEchappant)
			{
				estCaracterePrecedentEchappant = true;
				continue;
			}

			// On est dans un texte encadré
			if (lettre == texteEncadrePar && !estCaracterePrecedentEchappant)
			{
				estDansUnEncadrement = !estDansUnEncadrement;
			}

			estCaracterePrecedentEchappant = false;
			// On a rencontré le séparateur. On rajoute dans la liste.
			if (lettre == delimiteur[0] && !estDansUnEncadrement)
			{
				AjoutRetourLigne();
				continue;
			}

			if (valeurBuilder.Length == 0)
			{
				lettreDebut = lettre;
			}

			lettreCourante = lettre;
			valeurBuilder.Append(lettreCourante);
		}

		// The last field is handled separately. If quoting is still open, only the final character
		// is dropped; otherwise both ends are dropped. Example: a,"b,c" gives "a" and "b,c".
		if (valeurBuilder.Length > 1 && lettreDebut == texteEncadrePar && lettreCourante == texteEncadrePar)
		{
			if (estDansUnEncadrement)
			{
				ligneRetour.Add(valeurBuilder.ToString(0, valeurBuilder.Length - 1));
			}
			else
			{
				ligneRetour.Add(valeurBuilder.ToString(1, valeurBuilder.Length - 2));
			}
		}
		else
		{
			ligneRetour.Add(valeurBuilder.ToString());
		}

		return ligneRetour;

		// Closes the current field. A field made of a single qualifier character becomes an empty
		// string, and an empty builder adds an empty field.
		void AjoutRetourLigne()
		{
			// On a commencé avec un texte encadré, finie avec un texte encadré, on enlève les extrémités.
			if (valeurBuilder.Length > 0 && lettreDebut == texteEncadrePar && lettreCourante == texteEncadrePar)
			{
				if (valeurBuilder.Length == 1)
				{
					ligneRetour.Add(string.Empty);
				}
				else
				{
					ligneRetour.Add(valeurBuilder.ToString(1, valeurBuilder.Length - 2));
				}
			}
			else
			{
				ligneRetour.Add(valeurBuilder.ToString());
			}

			valeurBuilder.Clear();
		}
	}

	/// <summary>
	/// Cells that are empty, or all cells when there is no header, get the default name. Each name
	/// is passed to NomHelper.NouveauNom with the fields built so far, and its SQL name to
	/// GenerateurNomSQL with the SQL names already taken. Display names come back in input order.
	/// </summary>
	private List<string> TransformationEntete(List<string> liste)
	{
		var listeChampRetour = new List<Champ>();
		var listeChampEnteteRetour = new List<string>();
		foreach (var element in liste)
		{
			var nomEntete =
				_tableTexteParam.IsEntete
					? string.IsNullOrEmpty(element)
						? Champ.NomParDefaut
						: element
					: Champ.NomParDefaut;
			var nomChamp = NomHelper.NouveauNom(listeChampRetour, nomEntete.Trim(), !_tableTexteParam.IsEntete);
			var nomSql = GenerateurNomSQL.GenererNomSQL(
				nomChamp, listeChampRetour.Select(p => p.NomSQL).ToList(),
				-1);
			var champ = new Champ(Champ.IdentifiantParDefaut, nomSql, nomChamp, parent: null,
				owner: null);
			listeChampRetour.Add(champ);
			listeChampEnteteRetour.Add(champ.Nom);
		}

		return listeChampEnteteRetour;
	}

	/// <summary>
	/// The first call reads every row with no limit and counts them. Later calls return the stored
	/// count without reading the files again.
	/// </summary>
	internal override RetourAvecErreur<int> CountRows()
	{
		if (!_nbLigne.HasValue)
		{
			var retour = GetDataInfo(-1);
			if (!retour.IsOperationReussie)
			{
				return retour.ToRetour<int>();
			}

			_nbLigne = retour.Retour!.Donnees.Length;
		}

		return _nbLigne.Value;
	}

	/// <summary>
	/// Only the header of the first stream, at index 0, is used to define the columns.
	/// </summary>
	internal override RetourAvecErreur<List<Champ>> ReadColumns(Table tableMere)
	{
		var isSuccessFichier = _Structure.VerifierPresenceFichiers();
		if (!isSuccessFichier.IsOperationReussie)
		{
			return isSuccessFichier.ToRetour<List<Champ>>();
		}

		var ligneRetour = GetEntetesParStream(_ExecutionFichier.GetStream(), 0);
		if (!ligneRetour.IsOperationReussie)
		{
			return ligneRetour.ToRetour<List<Champ>>();
		}

		var modele = new Modele();

		return GetListeChamp(modele, ligneRetour.Retour!.Entete, tableMere);
	}

	/// <summary>
	/// Each column gets an identifier made of the parent table's prefix and the header text, and is
	/// qualified as a dimension. A null header list returns the translated empty-file error.
	/// </summary>
	private RetourAvecErreur<List<Champ>> GetListeChamp(Modele modele, List<string>? info, Table tableMere)
	{
		var isSuccessFichier = _Structure.VerifierPresenceFichiers();
		if (!isSuccessFichier.IsOperationReussie)
		{
			return isSuccessFichier.ToRetour<List<Champ>>();
		}

		var listeChamp = new List<Champ>();

		if (info is null)
		{
			return new RetourAvecErreur<List<Champ>>(Traduction.rs_FichierPlatNePeutPasEtreVide);
		}

		foreach (var entetes in info)
		{
			var identifiant = GenerateurIdentifiant.GenererIdentifiant(modele, false,
				string.Concat(tableMere.GetPrefixeIdentifiant(), entetes), false);
			listeChamp.Add(new Champ(identifiant, entetes, null, tableMere, EnumQualification.Dimension));
		}

		return listeChamp;
	}

	/// <summary>
	/// ElementAt walks the enumeration up to index i. Without a header, the first import line is
	/// split to find the column count. The stream is returned beside the header; callers here use
	/// it only to read the file name.
	/// </summary>
	private RetourAvecErreur<(List<string> Entete, Stream Stream)> GetEntetesParStream(
		IEnumerable<RetourAvecErreurDisposable<MyDisposable<Stream>>> streams, int i)
	{
		var surcharge = streams.ElementAt(i);
		using (surcharge)
		{
			if (!surcharge.IsOperationReussie)
			{
				return surcharge.ToRetour<(List<string> Entete, Stream Stream)>();
			}

			var ligneEntetes = _tableTexteParam.IsEntete ? _tableTexteParam.NoLigneEntete : _tableTexteParam.NoPremiereLigneImportation;

			var stream = surcharge.Retour!.Element;
			return new RetourAvecErreur<(List<string> Entete, Stream Stream)>((FichierPlatHelper.DefinirEnteteFichier
				(surcharge.Retour,
					ligneEntetes, TransformationEntete, TransformationEntete, SplitLine, _tableTexteParam.Encodage), stream));
		}
	}

	/// <summary>
	/// The model matches when the field counts are equal and, for files with a header, when names
	/// match position by position. Without a header, only the count is compared, and missing files
	/// give false.
	/// </summary>
	internal override bool AppliquerModele(List<Champ> liste, ModeleFichier modeleFichier)
	{
		var isSuccessFichier = _Structure.VerifierPresenceFichiers();
		if (!isSuccessFichier.IsOperationReussie)
		{
			return false;
		}

		var champsTableLocale = modeleFichier.GetTableLocale().Champs.OfType<Champ>().ToList();

		if (liste.Count != champsTableLocale.Count)
		{
			return false;
		}

		if (_tableTexteParam.IsEntete)
		{
			for (var i = 0; i < liste.Count; i++)
			{
				var champInterne = liste[i];
				var champDataPool = champsTableLocale[i];
				if (champInterne.Nom != champDataPool.Nom)
				{
					return false;
				}
			}
		}

		return true;
	}

	internal override RetourAvecErreur<InfoGetDonnees> GetInfoAt(int nbLigneMax = -1)
	{
		return GetDataInfo(nbLigneMax);
	}

	internal override RetourAvecErreur<List<List<object>>> ReadAllRows()
	{
		return GetInfoGetDonneesListe();
	}

	internal override RetourAvecErreur<IEnumerable<RetourAvecListErreur<Enregistrement>>> GetListEnregistrement(
		IReadOnlyList<Champ> champs, Func<GalroVik.FW.MyEnum.EnumEtatExecution> getEtatExecution,
		ModeleFichier modeleFichier,
		int nbLigneMax = -1)
	{
		// Unlike GetDataInfo, this path asks for the consolidated-file header check before
		// building records.
		var retourDonnes = GetTableDonnee(true, nbLigneMax);
		if (!retourDonnes.IsOperationReussie)
		{
			return retourDonnes.ToRetour<IEnumerable<RetourAvecListErreur<Enregistrement>>>();
		}

		return RetourAvecErreurHelper.Create<IEnumerable<RetourAvecListErreur<Enregistrement>>>(
			InterneGetEnregistrements(retourDonnes.Retour!, getEtatExecution, champs));
	}
}
