/*
 * Defines the shared logic of a spreadsheet back end. Subclasses supply the primitives for sheets,
 * ranges, charts, pivot tables and saving, and this class builds common read, write and geometry
 * routines on top of them. Reads go through LirePlage, or through GetListValeurZone, which caches
 * each result by absolute address for the life of the instance. Writes go through Ecrire, which
 * runs a fixed pipeline: activate the sheet, fit to merged cells, apply formats and alerts, write
 * masks and values, then merge, autofit, drill, add sparklines, name zones and filter, and finally
 * reactivate the original sheet. The freeze state in _Figer is shared by Figer, Defiger,
 * GestionFigage and Dispose.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using MyCore.FW.Helper;
using MyException.FW.Classe;
using GalroVik.FW.Classe;
using GalroVik.FW.Helper;
using MyTableur.FW.FW.Helper;
using MyTableur.FW.FW.Interface;
using MyTableur.FW.FW.MyEnum;
using MyTableur.FW.FW.Struct;

namespace MyTableur.FW.FW.Classe;

public abstract partial class TableurBase : IDisposable
{
	protected const string _MR_NOM_CONFIGURATION = "MrName";

	protected const string _MR_CONFIGURATION = "MrConf";

	/// <summary>
	/// Last freeze state recorded by Figer, Defiger or GestionFigage. Dispose reads it to decide
	/// whether it must unfreeze first.
	/// </summary>
	protected EnumFiger _Figer;

	protected const int _LARGEUR_JAUGE = 70;

	protected const float _SIZE_ETIQUETTE = 18f;

	protected const int _ANGLE_COMPTEUR = 225;

	/// <summary>
	/// Upper bound on a cell value's length. 32767 is 2^15 - 1, the character limit Excel sets for
	/// a single cell.
	/// </summary>
	public const int TAILLE_MAX_VALEUR_CELLULE = 32767;

	protected static readonly Color _GrisComplement = Color.LightGray;

	/// <summary>
	/// Filled only by GetListValeurZone and keyed by absolute address alone. A second read of the
	/// same address returns the first list, even if the sheet changed meanwhile or isRecupererTime
	/// differs.
	/// </summary>
	private readonly Dictionary<string, List<object>> AddressValueCache = new Dictionary<string, List<object>>();

	/// <summary>
	/// Unfreezes before the subclass cleanup, so InterneDispose always runs on an unfrozen
	/// workbook.
	/// </summary>
	public void Dispose()
	{
		if (_Figer == EnumFiger.Figer)
		{
			Defiger();
		}
		InterneDispose();
	}

	protected abstract void InterneDispose();

	/// <summary>
	/// Returns the range as a list of rows, each a list of cell values in column order. A 2x3 value
	/// array becomes 2 lists of 3 values each. A missing range or a null value array gives an empty
	/// list.
	/// </summary>
	public List<List<object>> LirePlage(FeuillePlage feuillePlage)
	{
		bool isConserverType = feuillePlage.IsConserverType();
		// There are three cases. A whole sheet uses its used range. A named zone is resolved with
		// the sheet as the current sheet. Otherwise the sheet and the address are used directly.
		IMyRange myRange = ((!feuillePlage.IsFeuilleEntiere) ? (feuillePlage.IsZoneNommed ? GetRangeByZone(feuillePlage.Plage, feuillePlage.Feuille) : GetRange(feuillePlage.Feuille, feuillePlage.Plage)) : GetFeuille(feuillePlage.Feuille).GetUsedRange());
		object?[,]? valeurs = myRange?.GetValeurs(returnTermineParEspace: true, isConserverType);
		List<List<object>> list = new List<List<object>>();
		if (valeurs != null)
		{
			for (int i = 0; i < valeurs.GetLength(0); i++)
			{
				List<object> list2 = new List<object>();
				for (int j = 0; j < valeurs.GetLength(1); j++)
				{
					list2.Add(valeurs[i, j]);
				}
				list.Add(list2);
			}
		}
		return list;
	}

	public abstract RetourAvecErreur TestConnexionTableur();

	public abstract EnumTableur TypeTableur { get; }

	public abstract void ViderContenu(IMyRange range);

	public abstract FeuillePlage GetSelectionActiveBasique();

	public abstract IMyRange GetRangeSelectionBasique();

	public abstract IMyRange GetCelluleActiveBasique();

	public abstract List<FeuillePlage> GetSelectionActiveAvanced();

	public abstract List<IMyRange> GetRangeSelectionAvanced();

	public abstract IMyRange GetCelluleActiveAvanced();

	public abstract void SetSelectionActive(FeuillePlage selection);

	public abstract IMyRange? GetCelluleCommentaireEC(ICommentaireReader commentaireReader, CancellationTokenSource cancellationToken);

	public abstract (string zoneReport, List<string> chemins) GetZonesReportEnCours(ICommentaireReader commentaireReader, CancellationTokenSource cancellationToken);

	protected abstract string GetSeparatorRange();

	protected abstract string GetUnionRange();

	/// <summary>
	/// Lazy iterator: nothing is scanned until enumeration starts. Cells are visited row by row,
	/// and each one is fetched through GetRange and yielded when it contains the reader's keyword.
	/// The bounds are re-read from the range on every pass of the loop.
	/// </summary>
	public IEnumerable<IMyRange> GetCelluleCommentaire(IMyRange range, ICommentaireReader commentaireReader, CancellationTokenSource cancellationToken)
	{
		int i = range.Ligne;
		while (i < range.Ligne + range.GetNbLigne())
		{
			int j = range.Colonne;
			while (j < range.Colonne + range.GetNbColonne())
			{
				IMyRange rangeCommentaire = GetRange(range.NomFeuille, i, j);
				if (rangeCommentaire.AChaine(commentaireReader.MotCleCommentaire))
				{
					yield return rangeCommentaire;
				}
				// Cancellation is checked after every cell, including one just yielded. It ends
				// the inner loop, and the outer check then ends the scan.
				if (cancellationToken.IsCancellationRequested)
				{
					break;
				}
				// checked makes an index overflow throw OverflowException instead of wrapping
				// around.
				checked { j++; }
			}
			if (cancellationToken.IsCancellationRequested)
			{
				break;
			}
			checked { i++; }
		}
	}

	protected abstract IMyRange GetRange(IMyWorksheet feuille, string cellule);

	public abstract IMyRange GetRangeByZone(string zone, string nomFeuilleEnCours);

	public abstract IMyWorksheet GetFeuille(string feuille);

	public abstract IMyWorksheet GetFeuille(int numFeuille, bool isOnlyVisible = false);

	public abstract IMyWorksheet GetFeuilleActive();

	public abstract void ActiverFeuille(IMyWorksheet feuille);

	public abstract bool IsFeuilleExiste(string feuille);

	public abstract string CreerFeuille(string feuille, string feuilleprecedente);

	public abstract string CreerFeuillePremierePosition(string feuille);

	public abstract void CreerFeuilleApresFeuilleActive(string feuille);

	public abstract void DeplacerFeuilleApres(IMyWorksheet feuille, string nomFeuillePrecedente);

	public abstract List<FeuilleCellule> GetReportClasseurEntier();

	public abstract List<FeuilleCellule> GetReportFeuille(List<string> feuilles);

	public abstract IEnumerable<Zone> GetZones();

	/// <summary>
	/// Builds the report's full area from the cell. Its width is NombreColonne and its height is
	/// NombreLigne + DecalageTitre, and the column and row offsets are negated. For example, with
	/// NombreLigne 5, DecalageLigne 1 and DecalageTitre 2, the height is 7 and the row offset is
	/// -3. Only the reference is split into sub-ranges.
	/// </summary>
	internal bool IsRangeInReport(IMyRange reference, IMyRange cellule, IReportDeTableur report)
	{
		IMyRange myRange = GetRange(cellule, report.NombreColonne, report.NombreLigne + report.DecalageTitre, -report.DecalageColonne, -(report.DecalageLigne + report.DecalageTitre));
		return IsIntersecte(reference, myRange, isVerifierMultiRange1: true, isVerifierMultiRange2: false);
	}

	/// <summary>
	/// Recursive test. When its flag is set, a multi-range is replaced by its sub-ranges, and the
	/// recursive call clears that flag so sub-ranges are not split again. range1 is split first;
	/// each inner call can still split range2. The result is true as soon as any pair of plain
	/// ranges overlaps.
	/// </summary>
	public bool IsIntersecte(IMyRange range1, IMyRange range2, bool isVerifierMultiRange1, bool isVerifierMultiRange2)
	{
		if (isVerifierMultiRange1 && range1.IsMultiRange)
		{
			return range1.SousRanges.Any((IMyRange i) => IsIntersecte(i, range2, isVerifierMultiRange1: false, isVerifierMultiRange2));
		}
		if (isVerifierMultiRange2 && range2.IsMultiRange)
		{
			return range2.SousRanges.Any((IMyRange i) => IsIntersecte(range1, i, isVerifierMultiRange1, isVerifierMultiRange2: false));
		}
		return AreRangesOverlapping(range1, range2);
	}

	/// <summary>
	/// Two ranges overlap only if they are on the same sheet, compared case-sensitively, and their
	/// inclusive intervals overlap on both axes. Columns 2..4 and 4..6 share column 4, but rows
	/// 1..3 and 5..6 do not meet, so the result is false.
	/// </summary>
	private static bool AreRangesOverlapping(IMyRange range1, IMyRange range2)
	{
		if (range1.NomFeuille.Equals(range2.NomFeuille, StringComparison.Ordinal))
		{
			int colonne = range1.Colonne;
			int num = colonne + range1.GetNbColonne() - 1;
			int colonne2 = range2.Colonne;
			int num2 = colonne2 + range2.GetNbColonne() - 1;
			if (num >= colonne2 && colonne <= num2)
			{
				int ligne = range1.Ligne;
				int num3 = ligne + range1.GetNbLigne() - 1;
				int ligne2 = range2.Ligne;
				int num4 = ligne2 + range2.GetNbLigne() - 1;
				if (ligne <= num4)
				{
					return num3 >= ligne2;
				}
				return false;
			}
			return false;
		}
		return false;
	}

	/// <summary>
	/// Point-in-rectangle test on the top-left cell of item only. Both corner cells must be on
	/// item's sheet, and the bounds are inclusive.
	/// </summary>
	public static bool IsIntersecte(IMyRange topLeftCell, IMyRange bottomRightCell, IMyRange item)
	{
		string nomFeuille = item.NomFeuille;
		int ligne = item.Ligne;
		int colonne = item.Colonne;
		return topLeftCell.NomFeuille.Equals(nomFeuille, StringComparison.Ordinal) && bottomRightCell.NomFeuille.Equals(nomFeuille, StringComparison.Ordinal) && topLeftCell.Colonne <= colonne && bottomRightCell.Colonne >= colonne && topLeftCell.Ligne <= ligne && bottomRightCell.Ligne >= ligne;
	}

	/// <summary>
	/// Substitutes certain local tokens before the subclass translates the mask. Each pair is an
	/// if/else, so at most one substitution is made per pair. The second test of the first pair
	/// ignores case, while every replacement is ordinal.
	/// </summary>
	public RetourAvecErreur<string> TraduireDeMasqueLocalAInternationnal(string masqueLocal)
	{
		if (masqueLocal.Contains(RuntimeState.ca(-1114235958), StringComparison.Ordinal))
		{
			masqueLocal = StringHelper.Remplacer(masqueLocal, RuntimeState.ca(-1114235958), RuntimeState.ca(-1114235945), StringComparison.Ordinal);
		}
		else if (masqueLocal.Contains(RuntimeState.ca(-1114235932), StringComparison.OrdinalIgnoreCase) && !masqueLocal.Contains(RuntimeState.ca(-1114235921), StringComparison.Ordinal))
		{
			masqueLocal = StringHelper.Remplacer(masqueLocal, RuntimeState.ca(-1114235932), RuntimeState.ca(-1114235921), StringComparison.Ordinal);
		}
		if (masqueLocal.Contains(RuntimeState.ca(-1114235912), StringComparison.Ordinal))
		{
			masqueLocal = StringHelper.Remplacer(masqueLocal, RuntimeState.ca(-1114235912), RuntimeState.ca(-1114236029), StringComparison.Ordinal);
		}
		else if (masqueLocal.Contains(RuntimeState.ca(-1114236020), StringComparison.Ordinal) && !masqueLocal.Contains(RuntimeState.ca(-1114236012), StringComparison.Ordinal))
		{
			masqueLocal = StringHelper.Remplacer(masqueLocal, RuntimeState.ca(-1114236020), RuntimeState.ca(-1114236012), StringComparison.Ordinal);
		}
		return InterneTraduireDeMasqueLocalAInternationnal(masqueLocal);
	}

	protected abstract RetourAvecErreur<string> InterneTraduireDeMasqueLocalAInternationnal(string masqueLocal);

	/// <summary>
	/// Runs the subclass translation first and returns a failure unchanged. The reverse
	/// substitutions are then applied to the translated text.
	/// </summary>
	public RetourAvecErreur<string> TraduireDeMasqueInternationalALocal(string masqueLocal)
	{
		RetourAvecErreur<string> retourAvecErreur = InterneTraduireDeMasqueInternationalALocal(masqueLocal);
		if (!retourAvecErreur.IsOperationReussie)
		{
			return retourAvecErreur;
		}
		string? retour = retourAvecErreur.Retour;
		if (retour.Contains(RuntimeState.ca(-1114235945), StringComparison.Ordinal))
		{
			retour = StringHelper.Remplacer(retour, RuntimeState.ca(-1114235945), RuntimeState.ca(-1114235958), StringComparison.Ordinal);
		}
		else if (retour.Contains(RuntimeState.ca(-1114235921), StringComparison.Ordinal))
		{
			retour = StringHelper.Remplacer(retour, RuntimeState.ca(-1114235921), RuntimeState.ca(-1114235932), StringComparison.Ordinal);
		}
		if (retour.Contains(RuntimeState.ca(-1114236001), StringComparison.Ordinal))
		{
			retour = StringHelper.Remplacer(retour, RuntimeState.ca(-1114236001), RuntimeState.ca(-1114235912), StringComparison.Ordinal);
		}
		// The plain string is converted implicitly into the RetourAvecErreur<string> result.
		return retour;
	}

	protected abstract RetourAvecErreur<string> InterneTraduireDeMasqueInternationalALocal(string masqueInternational);

	public abstract string TraductionMasqueGeneral { get; }

	public abstract string SeparateurDecimal { get; }

	public abstract string SeparateurMillier { get; }

	/// <summary>
	/// Uses List.Contains, so the match is exact and case-sensitive. It is checked against every
	/// sheet name, cached and empty ones included.
	/// </summary>
	public bool IsFeuille(string cheminCellules)
	{
		return GetFeuilles(inclureFeuilleCached: true, inclureFeuillesVides: true).Contains(cheminCellules);
	}

	public IMyRange? GetRange(string cheminCellules, bool isAccepterFeuille = true)
	{
		// A path with '!' is read as sheet!cells, with surrounding quotes removed from the sheet
		// name; the sheet is found whatever the case of its name.
		if (cheminCellules.Contains('!'))
		{
			// Only the first two parts of the split are used. For example, 'Data'!A1:B2 gives
			// sheet Data and cells A1:B2. The sheet name as typed, not the workbook's spelling, is
			// then passed to GetFeuille.
			string[] array = cheminCellules.Split('!', StringSplitOptions.None);
			string text = array[0].Trim('\'');
			if (GetFeuilles(inclureFeuilleCached: true, inclureFeuillesVides: true).Select((string i) => i.ToUpper()).Contains(text.ToUpper()))
			{
				return GetRange(text, array[1]);
			}
			return null;
		}
		// Without a sheet separator, an exact sheet name takes precedence over a zone name, and
		// the sheet's used range is returned. Setting isAccepterFeuille to false skips this test.
		if (isAccepterFeuille && IsFeuille(cheminCellules))
		{
			return GetFeuille(cheminCellules).GetUsedRange();
		}
		// Anything else is looked up as a named zone with no current sheet.
		return GetRangeByZone(cheminCellules, null);
	}

	public IMyRange? GetRange(string? nomfeuille, string cellule)
	{
		// A null or empty sheet name returns null without any sheet lookup.
		if (string.IsNullOrEmpty(nomfeuille))
		{
			return null;
		}
		IMyWorksheet feuille = GetFeuille(nomfeuille);
		return GetRange(feuille, cellule);
	}

	/// <summary>
	/// Narrows a named zone to the row or column that crosses the given cell. A zone on another
	/// sheet, or one the cell does not cross, is returned whole.
	/// </summary>
	public IMyRange? GetZoneDeCellule(string zone, IMyRange range)
	{
		IMyRange myRange = GetRangeByZone(zone, range.NomFeuille);
		Tuple<bool, bool> item = myRange.IsRangeInfini();
		bool item2 = item.Item1;
		bool item3 = item.Item2;
		// When IsRangeInfini reports its first flag, the zone is cut to the used range's extent.
		// If the second flag is set, the zone becomes one row wide up to the used range's end
		// column; otherwise it becomes one column high down to the used range's end row.
		if (item2)
		{
			IMyRange usedRange = myRange.Parent.GetUsedRange();
			myRange = ((!item3) ? myRange.Resize(usedRange.Ligne + usedRange.GetNbLigne(), 1) : myRange.Resize(1, usedRange.Colonne + usedRange.GetNbColonne()));
		}
		if (myRange != null && string.Equals(range.NomFeuille, myRange.NomFeuille, StringComparison.OrdinalIgnoreCase))
		{
			int ligne = range.Ligne;
			int ligne2 = myRange.Ligne;
			int nbLigne = myRange.GetNbLigne();
			int nbColonne = myRange.GetNbColonne();
			// The row test is tried before the column test. For a zone at row 5 with 10 rows and a
			// cell on row 8, the result is GetRange(3, 0, 1, nbColonne), which is the zone's
			// fourth row.
			if (ligne >= ligne2 && ligne < ligne2 + nbLigne)
			{
				myRange = myRange.GetRange(ligne - ligne2, 0, 1, nbColonne);
			}
			else
			{
				int colonne = range.Colonne;
				int colonne2 = myRange.Colonne;
				if (colonne >= colonne2 && colonne < colonne2 + nbColonne)
				{
					myRange = myRange.GetRange(0, colonne - colonne2, nbLigne, 1);
				}
			}
		}
		return myRange;
	}

	public void ActiverFeuille(IMyRange? celluleReference)
	{
		ActiverFeuille(GetFeuille(celluleReference.NomFeuille));
	}

	public List<FeuilleCellule>? GetReportRange(IMyRange range, ICommentaireReader commentaireReader)
	{
		// The token is new and never cancelled, so the whole range is scanned.
		return TableurHelper.ToFeuilleCellules(GetCelluleCommentaire(range, commentaireReader, new CancellationTokenSource()));
	}

	public List<object> GetListValeurZone(IMyRange? zone, bool isRecupererTime)
	{
		if (zone == null)
		{
			// A null zone gets a fresh empty list, and nothing is cached for it.
			return new List<object>();
		}
		if (!AddressValueCache.TryGetValue(zone.AdresseAbsolue, out var value))
		{
			value = InternalGetListValeurZone(zone, isRecupererTime);
			AddressValueCache[zone.AdresseAbsolue] = value;
		}
		return value;
	}

	protected abstract List<object> InternalGetListValeurZone(IMyRange zone, bool isRecupererTime);

	public abstract void ConserverClasseur();

	/// <summary>
	/// The base implementation only records the state; overrides add the actual freezing.
	/// </summary>
	public virtual void Figer()
	{
		_Figer = EnumFiger.Figer;
	}

	public virtual void Defiger()
	{
		_Figer = EnumFiger.Defiger;
	}

	/// <summary>
	/// _Figer is assigned after the virtual call, so the requested value stands even if an override
	/// sets another one. NeRienFaire only records the state, and any other value throws.
	/// </summary>
	protected void GestionFigage(EnumFiger figer)
	{
		switch (figer)
		{
		case EnumFiger.Figer:
			Figer();
			_Figer = figer;
			break;
		case EnumFiger.Defiger:
			Defiger();
			_Figer = figer;
			break;
		case EnumFiger.NeRienFaire:
			_Figer = figer;
			break;
		default:
			throw new ArgumentOutOfRangeException();
		}
	}

	protected virtual void InterneDebutEcrire()
	{
	}

	protected virtual void InterneFinEcrire()
	{
	}

	/// <summary>
	/// The order matters: formats and masks are applied before values, merging and autofit come
	/// after values, and zones are named on the final range. The original active sheet is
	/// reactivated near the end, and the drill is closed after that.
	/// </summary>
	public void Ecrire(IMyRange cellule, ITableauTableurSimple<IReadOnlyCelluleTableur> tableauDeCellule, bool isAffecterMasque, bool isAffecterFormat, bool isAutoFit, string? nomZone, int decallageEntete, bool hasZoneNomChamp, bool isPasserLesZoneMerged, bool isFiltreAutomatique, IProprieteSparkline? sparklineProperties, bool isAfficherLibelleListing, bool isHoradate, bool isDrill, bool isACalculer, bool isListingZebred, Dictionary<int, string> zonesListing)
	{
		InterneDebutEcrire();
		IMyWorksheet feuilleActive = GetFeuilleActive();
		// The sheet names are compared with string !=, which is ordinal and case-sensitive.
		if (feuilleActive.Nom != cellule.NomFeuille)
		{
			ActiverFeuille(GetFeuille(cellule.NomFeuille));
		}
		// A table with no width or no height writes nothing.
		if (tableauDeCellule.Largeur == 0 || tableauDeCellule.Hauteur == 0)
		{
			return;
		}
		// The target range covers Largeur by Hauteur cells anchored at the cell, with no offset.
		IMyRange myRange = GetRange(cellule, tableauDeCellule.Largeur, tableauDeCellule.Hauteur, 0, 0);
		if (isPasserLesZoneMerged)
		{
			myRange = ResizeToMergedCells(tableauDeCellule, myRange);
		}
		// Every later step uses the table returned by Intervertir, except sparklines, which
		// receive the original table.
		ITableauTableurSimple<IReadOnlyCelluleTableur> tableauDeCellule2 = tableauDeCellule.Intervertir();
		ApplyAlertFormats(cellule, tableauDeCellule2, isAffecterFormat, decallageEntete, isListingZebred);
		if (isAffecterMasque)
		{
			AffecterMasque(cellule, tableauDeCellule2);
		}
		AffecterValeurs(tableauDeCellule2, cellule);
		// Recalculation happens only when the subclass requires it and the caller also asks for
		// it.
		if (HasCalculObligatoire() && isACalculer)
		{
			Calculate();
		}
		MergeSpannedCells(tableauDeCellule2, myRange);
		if (isAutoFit)
		{
			Autofit(myRange);
		}
		if (isDrill)
		{
			DrillRange(tableauDeCellule2, myRange);
		}
		if (IsSupportSparklines)
		{
			GererSparkline(cellule, tableauDeCellule, sparklineProperties);
		}
		int nbLigne = myRange.GetNbLigne();
		// Data area without the header rows. With 12 rows and decallageEntete set to 2, it starts
		// 2 rows down and spans 10 rows.
		IMyRange myRange2 = myRange.GetRange(decallageEntete, 0, nbLigne - decallageEntete, myRange.GetNbColonne());
		if (!string.IsNullOrEmpty(nomZone))
		{
			AffecterZone(myRange2, nomZone, hasZoneNomChamp, isHoradate, isAfficherLibelleListing);
		}
		if (zonesListing != null)
		{
			foreach (KeyValuePair<int, string> item in zonesListing)
			{
				// Each key is a column offset inside the written range. It gives a one-column zone
				// below the header, and entries with an empty name are skipped.
				IMyRange myRange3 = myRange.GetRange(decallageEntete, item.Key, nbLigne - decallageEntete, 1);
				if (!string.IsNullOrEmpty(item.Value))
				{
					AffecterZone(myRange3, item.Value, hasZoneNomChamp: false, isHoradate, isAfficherLibelleListing);
				}
			}
		}
		if (isFiltreAutomatique)
		{
			AjouterFiltreSurListing(myRange2);
		}
		InterneFinEcrire();
		ActiverFeuille(feuilleActive);
		if (isDrill)
		{
			myRange.FermerDrill();
		}
	}

	/// <summary>
	/// Walks from the top-left cell of the range's first area. A single-row table is walked across
	/// and any other table is walked down. For each table cell, the walk records the merge size and
	/// jumps past it. Sizes 1, 2 and 1 sum to 4 for 3 cells, so the table is reset with those sizes
	/// and the range resized to the table's new dimensions. If every size is 1, the range is
	/// returned unchanged.
	/// </summary>
	private IMyRange ResizeToMergedCells(ITableauTableurSimple<IReadOnlyCelluleTableur> tableauDeCellule, IMyRange myRange)
	{
		bool flag = tableauDeCellule.Hauteur == 1;
		List<int> list = new List<int>();
		IMyRange myRange2 = myRange.GetRanges().First().First();
		IMyRange myRange3 = myRange2;
		if (flag)
		{
			for (int i = 0; i < tableauDeCellule.Largeur; i++)
			{
				int tailleMerge = myRange3.GetTailleMerge(horizontal: true);
				list.Add(tailleMerge);
				myRange3 = myRange3.GetRange(0, tailleMerge);
			}
		}
		else
		{
			for (int j = 0; j < tableauDeCellule.Hauteur; j++)
			{
				int tailleMerge2 = myRange3.GetTailleMerge(horizontal: false);
				list.Add(tailleMerge2);
				myRange3 = myRange3.GetRange(tailleMerge2, 0);
			}
		}
		if (list.Sum() != list.Count)
		{
			tableauDeCellule.ResetTableau(flag, list);
			return myRange2.Resize(tableauDeCellule.Hauteur, tableauDeCellule.Largeur);
		}
		return myRange;
	}

	/// <summary>
	/// Cells of the table are grouped by the comparer that looks at IsMerge, and only groups whose
	/// key is merged are kept. Within them, only addresses that contain the range separator or the
	/// union string are merged, so single-cell addresses are left alone. The column comes from
	/// Adresse and the row from AdresseFixe.
	/// </summary>
	private void MergeSpannedCells(ITableau<IReadOnlyCelluleTableur> tableau, IMyRange myRange)
	{
		if (tableau.Enumerer().Any((IReadOnlyCelluleTableur i) => i.IsMerge))
		{
			int numeroColonne = TableurHelper.GetNumeroColonne(TableurHelper.GetLettreColonne(myRange.Adresse));
			int numeroLigne = TableurHelper.GetNumeroLigne(myRange.AdresseFixe);
			FilteredCelluleComparer comparer = new FilteredCelluleComparer((IReadOnlyCelluleTableur impl) => impl.IsMerge);
			IEnumerable<KeyValuePair<IReadOnlyCelluleTableur, List<string>>> groupes = TableurHelper.GrouperDansTableau<IReadOnlyCelluleTableur>(tableau, numeroColonne, numeroLigne, comparer, false).Where((KeyValuePair<IReadOnlyCelluleTableur, List<string>> i) => i.Key.IsMerge);
			IMyWorksheet feuille = GetFeuille(myRange.NomFeuille);
			foreach (KeyValuePair<IReadOnlyCelluleTableur, List<string>> keyValuePair in groupes)
			{
				foreach (string item2 in keyValuePair.Value)
				{
					if (item2.Contains(GetSeparatorRange(), StringComparison.OrdinalIgnoreCase) || item2.Contains(GetUnionRange(), StringComparison.OrdinalIgnoreCase))
					{
						GetRange(feuille, item2).Merge();
					}
				}
			}
		}
	}

	/// <summary>
	/// Existing drill on the range is cleared first. Groups flagged IsDrillable are drilled at row
	/// level. A second grouping, made with the last argument true and the same comparer, is
	/// filtered on IsSecondaryDrillable and drilled at column level.
	/// </summary>
	private void DrillRange(ITableau<IReadOnlyCelluleTableur> table, IMyRange range)
	{
		range.UnDrill();
		string adresse = range.Adresse;
		int numeroColonne = TableurHelper.GetNumeroColonne(TableurHelper.GetLettreColonne(adresse));
		int numeroLigne = TableurHelper.GetNumeroLigne(adresse);
		FilteredCelluleComparer comparer = new FilteredCelluleComparer((IReadOnlyCelluleTableur impl) => impl.Format?.IsDrillable ?? false);
		foreach (KeyValuePair<IReadOnlyCelluleTableur, List<string>> keyValuePair in TableurHelper.GrouperDansTableau<IReadOnlyCelluleTableur>(table, numeroColonne, numeroLigne, comparer, false).Where((KeyValuePair<IReadOnlyCelluleTableur, List<string>> i) => i.Key.Format?.IsDrillable ?? false))
		{
			foreach (string item2 in keyValuePair.Value)
			{
				GetRange(range.NomFeuille, item2).Drill(isRowLevel: true);
			}
		}
		foreach (KeyValuePair<IReadOnlyCelluleTableur, List<string>> keyValuePair2 in TableurHelper.GrouperDansTableau<IReadOnlyCelluleTableur>(table, numeroColonne, numeroLigne, comparer, true).Where((KeyValuePair<IReadOnlyCelluleTableur, List<string>> i) => i.Key.Format?.IsSecondaryDrillable ?? false))
		{
			foreach (string item3 in keyValuePair2.Value)
			{
				GetRange(range.NomFeuille, item3).Drill(isRowLevel: false);
			}
		}
	}

	/// <summary>
	/// Builds, for each distinct alert, a list of sheet-qualified addresses it covers. When
	/// isAffecterFormat is set, it applies the cell formats. Finally it applies each alert to the
	/// union of its addresses, in reverse order when the subclass asks for it.
	/// </summary>
	private void ApplyAlertFormats(IMyRange range, ITableauTableurSimple<IReadOnlyCelluleTableur> table, bool isAffecterFormat, int decallageEntete, bool isListingZebred)
	{
		int largeur = table.Largeur;
		int hauteur = table.Hauteur;
		string adresse = range.Adresse;
		string nomFeuille = range.NomFeuille;
		int numeroColonne = TableurHelper.GetNumeroColonne(TableurHelper.GetLettreColonne(adresse));
		int numeroLigne = TableurHelper.GetNumeroLigne(adresse);
		ITableau<IReadOnlyCollection<IAlerte>> tableDeFormat = table.GetAlertes();
		// Null alert sets are ignored. The dictionary keeps one empty address list per distinct
		// alert, inserted in order of first appearance.
		Dictionary<IAlerte, List<string>> dictionary = tableDeFormat.Enumerer().Where((IReadOnlyCollection<IAlerte> i) => i != null).SelectMany((IReadOnlyCollection<IAlerte> i) => i)
			.Distinct()
			.ToDictionary((IAlerte i) => i, (IAlerte i) => new List<string>());
		Dictionary<IReadOnlyCelluleTableur, List<string>> dictionary2 = TableurHelper.GrouperDansTableau<IReadOnlyCelluleTableur>(table, numeroColonne, numeroLigne, new CelluleFormatComparer(false), false);
		Dictionary<IReadOnlyCelluleTableur, List<string>> dictionary3 = null;
		// Secondary-format grouping is built only when some cell has a secondary format.
		if (table.Enumerer().Any((IReadOnlyCelluleTableur i) => i.FormatSecondaire != null))
		{
			dictionary3 = TableurHelper.GrouperDansTableau<IReadOnlyCelluleTableur>(table, numeroColonne, numeroLigne, new CelluleFormatComparer(true), false);
		}
		foreach (KeyValuePair<IAlerte, List<string>> item in dictionary)
		{
			IAlerte alerte = item.Key;
			List<string> cellules = item.Value;
			for (int indexColonne = 0; indexColonne < hauteur; indexColonne++)
			{
				for (int indexLigne = 0; indexLigne < largeur; indexLigne++)
				{
					IReadOnlyCollection<IAlerte> alertes = tableDeFormat[indexLigne, indexColonne];
					if (alertes == null || !alertes.Contains(alerte) || !alertes.Any())
					{
						continue;
					}
					// A cell starts a block when it is at the first second-index position or when
					// the previous position along that index lacks the alert. Only such cells
					// produce addresses.
					bool isDebutZone = indexColonne == 0 || tableDeFormat[indexLigne, indexColonne - 1] == null || !tableDeFormat[indexLigne, indexColonne - 1].Contains(alerte);
					// The block grows along the second index while cells still hold the alert, and
					// its extent along the first index is the shortest run found in those columns.
					// With largeur 2 and the alert at [0,0], [1,0] and [0,1], the block is 1 by 2.
					// indexLigne then skips the cells the block covered.
					if (isDebutZone && ExtensionsHelper.IsIn(alerte.AppliqueA, new EnumAlerteAppliqueA[] { EnumAlerteAppliqueA.Valeurs, EnumAlerteAppliqueA.SousTotaux, EnumAlerteAppliqueA.Totaux }))
					{
						// The second index maps to sheet columns and the first to sheet rows, both
						// offset from the anchor cell.
						string celluleDebut = TableurHelper.GetLettreDuNumero(numeroColonne + indexColonne) + (numeroLigne + indexLigne).ToString();
						int nbLignes = largeur - indexLigne;
						int nbColonnes = 0;
						while (nbColonnes < hauteur - indexColonne && tableDeFormat[indexLigne, indexColonne + nbColonnes] != null && tableDeFormat[indexLigne, indexColonne + nbColonnes].Contains(alerte))
						{
							for (int k = 0; k < nbLignes; k++)
							{
								if (tableDeFormat[indexLigne + k, indexColonne + nbColonnes] == null || !tableDeFormat[indexLigne + k, indexColonne + nbColonnes].Contains(alerte))
								{
									nbLignes = Math.Min(nbLignes, k);
								}
							}
							nbColonnes++;
						}
						indexLigne += nbLignes - 1;
						string plage = celluleDebut;
						if (nbColonnes > 0 && nbLignes > 0)
						{
							plage = plage + RuntimeState.ca(-1114235991) + TableurHelper.GetLettreDuNumero(numeroColonne + indexColonne + nbColonnes - 1) + (numeroLigne + indexLigne).ToString();
						}
						if (string.IsNullOrEmpty(plage))
						{
							continue;
						}
						// The address is prefixed with the sheet name. An address already in the
						// list is not added again.
						string cellulePlage = nomFeuille + RuntimeState.ca(-1114235983) + plage;
						if (!cellules.Contains(cellulePlage))
						{
							cellules.Add(cellulePlage);
						}
						continue;
					}
					// Row and column alerts cover one area below the header, whatever cell
					// triggered them. A Ligne alert starts at column offset IndexLigneColonne, and
					// a Colonne alert starts IndexLigneColonne rows below the header. The Contains
					// check keeps that address to a single entry.
					if (isDebutZone && ExtensionsHelper.IsIn(alerte.AppliqueA, new EnumAlerteAppliqueA[] { EnumAlerteAppliqueA.Ligne, EnumAlerteAppliqueA.Colonne }))
					{
						string adresseZone = ((alerte.AppliqueA == EnumAlerteAppliqueA.Ligne) ? range.GetRange(decallageEntete, alerte.IndexLigneColonne, largeur - decallageEntete, hauteur - alerte.IndexLigneColonne).Adresse : range.GetRange(decallageEntete + alerte.IndexLigneColonne, 0, largeur - decallageEntete - alerte.IndexLigneColonne, hauteur).Adresse);
						string celluleZone = nomFeuille + RuntimeState.ca(-1114235983) + adresseZone;
						if (!cellules.Contains(celluleZone))
						{
							cellules.Add(celluleZone);
						}
					}
				}
			}
		}
		if (isAffecterFormat)
		{
			// Cells without a secondary format are formatted first, then cells with one. Secondary
			// formats are then applied on top.
			foreach (KeyValuePair<IReadOnlyCelluleTableur, List<string>> keyValuePair in dictionary2.Where((KeyValuePair<IReadOnlyCelluleTableur, List<string>> i) => i.Key.FormatSecondaire == null))
			{
				if (keyValuePair.Key.Format != null && keyValuePair.Value.Count > 0)
				{
					FormaterRange(range, keyValuePair.Value, keyValuePair.Key.Format);
				}
			}
			foreach (KeyValuePair<IReadOnlyCelluleTableur, List<string>> keyValuePair2 in dictionary2.Where((KeyValuePair<IReadOnlyCelluleTableur, List<string>> i) => i.Key.FormatSecondaire != null))
			{
				if (keyValuePair2.Key.Format != null && keyValuePair2.Value.Count > 0)
				{
					FormaterRange(range, keyValuePair2.Value, keyValuePair2.Key.Format);
				}
			}
			if (dictionary3 != null)
			{
				foreach (KeyValuePair<IReadOnlyCelluleTableur, List<string>> keyValuePair3 in dictionary3)
				{
					if (keyValuePair3.Key.FormatSecondaire != null && keyValuePair3.Value.Count > 0)
					{
						FormaterRange(range, keyValuePair3.Value, keyValuePair3.Key.FormatSecondaire);
					}
				}
			}
		}
		// The union function is wrapped by Memoiser before the loop uses it.
		Func<List<string>, IMyRange> func = new Func<List<string>, IMyRange>(UnionAddressRangeMemo).Memoiser();
		IEnumerable<KeyValuePair<IAlerte, List<string>>> enumerable = dictionary;
		if (IsOrdreAlerteInverser())
		{
			enumerable = dictionary.Reverse();
		}
		foreach (KeyValuePair<IAlerte, List<string>> item in enumerable)
		{
			if (item.Value.Count <= 0)
			{
				continue;
			}
			// The anchor column is stored on the alert before it is applied.
			item.Key.IndexColonneCelluleHautGauche = numeroColonne;
			IMyRange myRange = func(item.Value);
			ApplyAdvancedAlert(myRange, item.Key);
		}
	}

	/// <summary>
	/// Clamps the first address and takes its row as the target. The remaining addresses are then
	/// clamped against it. Each clamped address removes earlier equal entries before it is
	/// appended, so the last occurrence keeps its place. Addresses clamped away come back as null
	/// and are still appended.
	/// </summary>
	private static List<string> MergeAddressRange(IReadOnlyCollection<string> celluleAlertes, int indexDeLaZoneCourante)
	{
		string text = ClampAddressRows(celluleAlertes.First(), indexDeLaZoneCourante, -1);
		int numeroLigne = TableurHelper.GetNumeroLigne(text);
		return (from i in celluleAlertes.Skip(1)
			select ClampAddressRows(i, indexDeLaZoneCourante, numeroLigne)).Aggregate(new List<string> { text }, (List<string> a, string i) => (from j in a
			where j != i
			select j).Concat(new HashSet<string> { i }).ToList());
	}

	/// <summary>
	/// Limits an address to plus rows from its start. A range B3 to D10 with plus 3 becomes B3 to
	/// D5. A range is dropped when the target row lies more than plus - 1 rows above its start, and
	/// a single cell is dropped when it lies more than plus - 1 rows below the target. A target of
	/// -1 disables both drops.
	/// </summary>
	private static string ClampAddressRows(string cellule, int plus, int targetedLine)
	{
		int num = plus - 1;
		if (TableurHelper.ContainsRangeSeparator(cellule))
		{
			RegexHelper.GetLimitesRange(cellule, out var colonne, out var ligne, out var colonne2, out var ligne2);
			if (targetedLine != -1 && targetedLine < int.Parse(ligne) - num)
			{
				return null;
			}
			string text = colonne + ligne;
			string text2 = ((int.Parse(ligne2) - int.Parse(ligne) > num) ? $"{colonne2}{int.Parse(ligne) + num}" : (colonne2 + ligne2));
			return text + RuntimeState.ca(-1114235991) + text2;
		}
		if (targetedLine != -1 && TableurHelper.GetNumeroLigne(cellule) > targetedLine + num)
		{
			return null;
		}
		return cellule;
	}

	/// <summary>
	/// The start is the top-left of the first address. The end is the bottom-right of the last
	/// address found, scanning in order, whose row or column exceeds the current choice. The range
	/// between them is resolved on the given sheet.
	/// </summary>
	private IMyRange GetAddressRangeFromGroups(IReadOnlyList<IReadOnlyList<string>> celluleAlertes, string nomFeuille)
	{
		string first = celluleAlertes.First().First();
		string text = first;
		foreach (string item in celluleAlertes.SelectMany((IReadOnlyList<string> i) => i).Skip(1))
		{
			var (num, num2) = ParseAddressCoordinates(text);
			var (num3, num4) = ParseAddressCoordinates(item);
			if ((num < num3) || (num2 < num4))
			{
				text = item;
			}
		}
		string debut;
		if (TableurHelper.ContainsRangeSeparator(first))
		{
			RegexHelper.GetLimitesRange(first, out var colonne, out var ligne, out _, out _);
			debut = colonne + ligne;
		}
		else
		{
			debut = first;
		}
		string fin;
		if (TableurHelper.ContainsRangeSeparator(text))
		{
			RegexHelper.GetLimitesRange(text, out _, out _, out var colonne2, out var ligne2);
			fin = colonne2 + ligne2;
		}
		else
		{
			fin = text;
		}
		return GetRange(nomFeuille, debut + RuntimeState.ca(-1114235991) + fin);
	}

	/// <summary>
	/// Returns (row, column) of a range's bottom-right corner, or of a single cell.
	/// </summary>
	internal static (int, int) ParseAddressCoordinates(string adresse)
	{
		if (TableurHelper.ContainsRangeSeparator(adresse))
		{
			RegexHelper.GetLimitesRange(adresse, out _, out _, out var colonne2, out var ligne2);
			return (int.Parse(ligne2), TableurHelper.GetNumeroColonne(TableurHelper.GetLettreColonne(colonne2)));
		}
		return (TableurHelper.GetNumeroLigne(adresse), TableurHelper.GetNumeroColonne(TableurHelper.GetLettreColonne(adresse)));
	}

	/// <summary>
	/// Dispatches on the alert's category. Any exception is swallowed, so one failing alert does
	/// not stop the others. Categories not listed do nothing.
	/// </summary>
	private void ApplyAdvancedAlert(IMyRange range, IAlerte alerte)
	{
		try
		{
			switch (alerte.TypeAlerteAvancee.GetCategorie())
			{
			case EnumCategorieAlerteAvancee.SubrillanceDouble:
				SetAlerteSurbrillanceDouble(range, alerte);
				break;
			case EnumCategorieAlerteAvancee.Subrillance:
				SetAlerteSurbrillance(range, alerte);
				break;
			case EnumCategorieAlerteAvancee.Valeur:
				SetAlerteValeur(range, alerte);
				break;
			case EnumCategorieAlerteAvancee.Barre:
				SetAlerteBarre(range, alerte);
				break;
			case EnumCategorieAlerteAvancee.Nuance2Couleurs:
				SetAlerteNuance2Couleurs(range, alerte);
				break;
			case EnumCategorieAlerteAvancee.Nuance3Couleurs:
				SetAlerteNuance3Couleurs(range, alerte);
				break;
			case EnumCategorieAlerteAvancee.Icone:
				SetAlerteIcone(range, alerte);
				break;
			}
		}
		catch
		{
		}
	}

	protected abstract bool IsOrdreAlerteInverser();

	protected abstract void SetAlerteSurbrillanceDouble(IMyRange range, IAlerte iAlerte);

	protected abstract void SetAlerteSurbrillance(IMyRange range, IAlerte iAlerte);

	protected abstract void SetAlerteValeur(IMyRange range, IAlerte iAlerte);

	protected abstract void SetAlerteBarre(IMyRange range, IAlerte iAlerte);

	protected abstract void SetAlerteNuance2Couleurs(IMyRange range, IAlerte iAlerte);

	protected abstract void SetAlerteNuance3Couleurs(IMyRange range, IAlerte iAlerte);

	protected abstract void SetAlerteIcone(IMyRange range, IAlerte iAlerte);

	protected abstract void CopierFormat(IMyRange rangeACopier, IMyRange rangeAFormater);

	protected abstract void FormaterRange(IMyRange reference, IReadOnlyList<string> identifiantsCellule, IReadOnlyFormat format);

	protected abstract void AffecterMasque(IMyRange cellule, ITableauTableurSimple<IReadOnlyCelluleTableur> tableauDeCellule);

	protected abstract void AffecterValeurs(ITableauTableurSimple<IReadOnlyCelluleTableur> tableauDeCellule, IMyRange cellule);

	/// <summary>
	/// Unmerging comes before clearing the contents, and formats are cleared last.
	/// </summary>
	protected void ViderRange(IMyRange range, bool isViderFormat, bool isUnMerge, bool isDrill)
	{
		if (isUnMerge)
		{
			range.UnMerge();
		}
		ViderContenu(range);
		if (isDrill)
		{
			range.UnDrill();
		}
		if (isViderFormat)
		{
			ViderFormat(range);
		}
	}

	protected abstract void ViderFormat(IMyRange range);

	public abstract IMyRange GetRange(IMyRange range, int largeur, int hauteur, int offsetLargeur, int offsetHauteur);

	public abstract Point GetPointCentralDuTableur();

	protected abstract void Autofit(IMyRange range);

	public abstract void AffecterZone(IMyRange range, string nomZone, bool hasZoneNomChamp, bool isHorodate, bool isAfficheLibelleListing);

	/// <summary>
	/// With isDiffere set, the sequence is lazy and reads the workbook as it is enumerated.
	/// Otherwise it is read into a list immediately. Every sheet is always included.
	/// </summary>
	public IEnumerable<Tuple<IMyRange, string>> EnumererCommentaires(bool isDiffere, Func<string, bool> comparateurFunc = null)
	{
		if (isDiffere)
		{
			return InterneEnumererCommentaires(null, comparateurFunc);
		}
		return InterneEnumererCommentaires(null, comparateurFunc).ToList();
	}

	protected abstract IEnumerable<Tuple<IMyRange, string>> InterneEnumererCommentaires(string? nomfeuille = null, Func<string, bool> comparateurFunc = null);

	protected bool IsSupportSparklines => true;

	/// <summary>
	/// Slicer support depends on the subclass's version check, while sparklines are always reported
	/// as supported.
	/// </summary>
	protected bool IsSupportSlicers => IsExcel2013OuSuperieur();

	protected abstract void GererSparkline(IMyRange currentCellule, ITableauTableurSimple<IReadOnlyCelluleTableur> tableauDeCellule, IProprieteSparkline sparklineProperties);

	public abstract IProprieteSparkline NettoyageRangeTableau(IMyRange range, IReportDeTableur report, bool isViderFormat, bool isUnMerge, bool hasReportTitre, bool hasDrill);

	public abstract void Calculate();

	public abstract void SetFocus();

	public abstract void Fermer(bool isSauvegarder);

	public abstract string NomClasseur { get; }

	public abstract string CheminClasseur { get; }

	public abstract IEnumerable<string> CheminsClasseurs { get; }

	public abstract void EnregistrerSous(string cheminDestination, EnumFormat format, OptionsCSV options);

	public abstract void EnregistrerCopieSous(string cheminDestination);

	public abstract void EnregistrerStream(Stream stream);

	public abstract void Enregistrer();

	public abstract void MettreAJourIconeBarreOutil();

	public abstract void LibererTableurApresAction();

	public abstract double GetVersionTableur();

	public abstract string GetLibelleTableur();

	public abstract List<string> GetFeuilles(bool inclureFeuilleCached, bool inclureFeuillesVides);

	public abstract void RestaurerTableurSiMinimized();

	public abstract void AfficherTableur();

	protected abstract bool IsExcel2013OuSuperieur();

	protected abstract void AjouterFiltreSurListing(IMyRange cellule);

	public abstract void SupprimerFeuille(IMyWorksheet worksheet);

	public abstract IMyRange GetCellulePremiereFeuille(string adresse);

	public abstract bool IsGraphiqueExiste(string nom, IMyRange rangeReport);

	/// <summary>
	/// Enumerates comments lazily, passes each comment's text with this instance to the callback,
	/// and keeps every non-empty result, duplicates included.
	/// </summary>
	public List<string> GetIdentifiantsGraphiquesSansShape(Func<string, TableurBase, string> getIdReelGraphique)
	{
		List<string> list = new List<string>();
		foreach (Tuple<IMyRange, string> item in EnumererCommentaires(isDiffere: true))
		{
			string text = getIdReelGraphique(item.Item2, this);
			if (!string.IsNullOrEmpty(text))
			{
				list.Add(text);
			}
		}
		return list;
	}

	public abstract List<string> GetIdentifiantsGraphiques();

	public abstract List<string> GetIdentifiantsGraphiques(IMyWorksheet worksheet);

	private IMyRange UnionAddressRange(List<string> adresses)
	{
		// Each address is resolved through GetRange(string, bool), so a sheet-qualified address, a
		// sheet name or a zone name all work.
		return MyUnion(adresses.Select(GetRangeFromAddress).ToList());
	}

	private IMyRange GetRangeFromAddress(string adresse)
	{
		return GetRange(adresse, true);
	}

	/// <summary>
	/// This is the method that ApplyAlertFormats wraps with Memoiser.
	/// </summary>
	private IMyRange UnionAddressRangeMemo(List<string> adresses)
	{
		return UnionAddressRange(adresses);
	}

	public abstract void CalculTailleGraphe(bool isAjusterTaille, bool isConserverProportion, double proportion, EnumPositionGraphique positionGraphique, int nbLignes, int nbColonnes, IMyRange newCellule, ref int hauteur, ref int largeur);

	public abstract void CreerGraphique(IMyRange rangeReport, IMyRange celluleGraphe, GraphiqueProperties properties, string feuilleDepart, IMyGraphe modele);

	public abstract void CreerCompteur(IMyRange rangeReport, IMyRange celluleGraphe, CompteurProperties properties, string feuilleDepart, IMyGraphe modele);

	public abstract void CreerThermometre(IMyRange rangeReport, IMyRange celluleGraphe, ThermometreProperties properties, string feuilleDepart, IMyGraphe modele);

	public abstract Tuple<IMyRange, IMyRange> GetRangeGraphique(IMyGraphe graph);

	public abstract void SupprimerGraphique(IMyGraphe graph);

	public abstract void ViderGraphique(IMyGraphe graph);

	public abstract IMyRange MyUnion(List<IMyRange> ranges);

	public abstract RetourAvecErreur<List<string>> GetConfigurations();

	public abstract RetourAvecErreur SetConfigurations(List<string> configurations);

	public abstract IMyGraphe? GetGraphique(string identifiant, IMyRange rangeReport = null);

	public abstract IEnumerable<IMyGraphe> GetGraphiques(string identifiant);

	public abstract void CreerTCD(ITableauCroiseDynamique tblCroiseDynamique, bool isCreerTcd);

	public abstract void DeplacerTcd(string identifiantTcd, IMyRange nouvelleCellule, string feuilleOrigine);

	public abstract void RafraichirTcd();

	public abstract IMyRange? TcdExiste(string nomTcd, string zoneSource);

	public abstract int NombreDeTcd(string prefixe);

	public abstract void SupprimerTcd(string identifiantTcd, string zoneSource);

	public abstract IMyRange SupprimerSlicers(string identifiantSlicer);

	public abstract RetourAvecErreurDisposable<FichierTemporaire> ExporterLaRange(IMyRange range);

	public abstract IMyRange? GetReportFromGraphique(IMyGraphe graph, ICommentaireReader commentaireReader);

	public abstract bool IsGraphiqueSelected();

	public abstract void RedimensionnerGraphique(IMyGraphe graph, double width, double height);

	public abstract void RecupererDimensionGraphique(IMyGraphe graph, out double width, out double height);

	public abstract RetourAvecErreurDisposable<FichierTemporaire> ExporterLeGraphique(IMyGraphe graph);

	public abstract string? GetIdentifiantGraphiqueSelected();

	protected abstract bool HasCalculObligatoire();

	public abstract void ChangerFichier(string chemin);

	public abstract long CalculerTaille();

	public abstract void SetMaximized();

	public abstract void SetZoom(int zoom);
}
