using Microsoft.Office.Core;
using Microsoft.Office.Interop.Excel;
using MyCore.FW.Helper;
using MyException.FW.Classe;
using GalroVik.FW.Diagnostics;
using MyTableur.FW.FW.Classe;
using MyTableur.FW.FW.Enum;
using MyTableur.FW.FW.Helper;
using MyTableur.FW.FW.Interface;
using MyTableur.FW.FW.Struct;
// Resources in another assembly.
using MyTranslation.FW;
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Threading;
using Excel = Microsoft.Office.Interop.Excel;
using Range = Microsoft.Office.Interop.Excel.Range;

namespace MyExcel.FW.FW.Classe
{
	public sealed partial class TableurXL : TableurBase
	{
		#region --------------- Attributs publics ---------------

		#endregion

		#region --------------- Attributs privés ---------------

		#endregion

		#region --------------- Attributs privés managés ---------------

		#endregion

		#region --------------- Attributs privés Système ---------------

		#endregion

		#region --------------- Constructeurs ---------------

		#endregion

		#region --------------- Propriétés Privées ---------------

		#endregion

		#region --------------- Propriétés Privées Managées ---------------

		#endregion

		#region --------------- Propriétés Privées Système ---------------

		#endregion

		#region --------------- Propriétés internes ---------------

		#endregion

		#region --------------- Propriétés internes Managées ---------------

		#endregion

		#region --------------- Propriétés internes Système ---------------

		#endregion

		#region --------------- Propriétés publiques ---------------

		#endregion

		#region --------------- Propriétés publiques Managées ---------------

		#endregion

		#region --------------- Propriétés publiques Système ---------------

		#endregion

		#region --------------- Méthodes Privées ---------------

		/// <summary>
		/// Expects a formula that ends with one closing character to drop; on an empty string
		/// Remove throws because the index is -1.
		/// </summary>
		IMyRange ParseFirstRange(string adresse)
		{
			adresse = adresse.Replace("=", string.Empty);
			// Drops the last character of the formula, which for a chart series formula is its
			// closing parenthesis, so the final argument does not keep it.
			adresse = adresse.Remove(adresse.Length - 1, 1);
			foreach (string zone in adresse.Split(','))
			{
				string zoneCurrent = zone.Trim();
				// SERIES is removed before SERIE, because removing SERIE first would leave a stray
				// "S" in front of the first argument.
				zoneCurrent = zoneCurrent.Replace("SERIES", string.Empty, StringComparison.OrdinalIgnoreCase).Trim();
				zoneCurrent = zoneCurrent.Replace("SERIE", string.Empty, StringComparison.OrdinalIgnoreCase).Trim();
				zoneCurrent = zoneCurrent.TrimStart('(');
				zoneCurrent = zoneCurrent.TrimEnd(')');
				// Returns the first comma-separated argument that resolves to a range; labels and
				// order numbers give null and are skipped.
				IMyRange retour = base.GetRange(zoneCurrent.Trim(), false);
				if (retour != null)
				{
					return retour;
				}
			}
			return null;
		}

		IMyRange GetActiveChartRange()
		{
			Chart currentChart = workbook.ActiveChart;
			if (currentChart == null)
			{
				return null;
			}

			List<Shape> shapes = ((Worksheet)workbook.ActiveSheet).Shapes.OfType<Shape>().ToList();

			Shape shCurrent = null;
			foreach (Shape shape in shapes)
			{
				try
				{
					// Reading Chart on a shape that holds no chart throws, so the comparison is
					// wrapped and such shapes are skipped.
					if (shape.Chart == currentChart)
					{
						shCurrent = shape;
						break;
					}
				}
				catch
				{
					// Si pas un graphique, on passe à la Shape suivante.
				}
			}

			// shCurrent stays null when no shape on the active sheet holds the active chart, for
			// example a chart sheet.
			return GetShapeRange(shCurrent);
		}

		#endregion

		#region --------------- Méthodes internes ---------------

		#endregion

		#region --------------- Méthodes publiques ---------------

		public override void SetSelectionActive(FeuillePlage selection)
		{
			// On sélectionne l'adresse souhaitée.
			_Worksheet currentWorksheet = workbook.Worksheets.Cast<_Worksheet>().FirstOrDefault(feuille => feuille.Name == selection.Feuille);
			if (currentWorksheet != null)
			{
				try
				{
					currentWorksheet.Activate();
					currentWorksheet.Range[selection.Plage].Select();
				}
				catch
				{
				}
			}
		}

		public override IMyRange GetCelluleCommentaireEC(ICommentaireReader commentaireReader, CancellationTokenSource cancellationToken)
		{
			// Si pas de cellule en cours, on sort.
			if (excelApplication.ActiveCell == null)
			{
				return null;
			}

			IMyRange celluleActive = GetCelluleActiveAvanced();
			return base.GetCelluleCommentaire(celluleActive, commentaireReader, cancellationToken).FirstOrDefault();
		}

		public override (string zoneReport, List<string> chemins) GetZonesReportEnCours(ICommentaireReader commentaireReader, CancellationTokenSource cancellationToken)
		{
			ExcelRange celluleActive = (ExcelRange)GetCelluleActiveAvanced();
			if (celluleActive == null)
			{
				return (string.Empty, new List<string>());
			}

			string nomFeuille = celluleActive.NomFeuille;
			ExcelRange celluleCommentaire = (ExcelRange)GetCelluleCommentaire(celluleActive, commentaireReader, cancellationToken).FirstOrDefault();
			if (celluleCommentaire != null)
			{
				// Si un commentaire de tableur a été trouvé, on tente de le lire.
				if (commentaireReader.GetCommentaire(celluleCommentaire).TryGetRetour(out IReportDeTableur commentaireReport) && commentaireReport != null)
				{
					// Si les informations lues sont correctes, on affecte la zone active.
					if (!string.IsNullOrEmpty(commentaireReport.NomZone) || commentaireReport.NomsZonesListing.Count > 0)
					{
						return (commentaireReport.NomZone, commentaireReport.NomsZonesListing);
					}

					// Sinon, on laisse la suite du code détecter la zone active automatiquement.
				}
			}

			// Si on arrive ici, on essaye de récupérer celle de la cellule active.
			Range rangeActive = celluleActive.GetRange();

			// On boucle pour trouver la zone.
			object wbParent = rangeActive.Parent;
			foreach (Excel.Name name in EnumerateNames(nomFeuille))
			{
				Range zoneCurrent = name.RefersToRange;
				// On commence par controler si la zone est sur la feuille en cours (tout classeur différent est interdit).
				if (wbParent == zoneCurrent.Parent)
				{
					// Si la cellule est présente dans la collection Zoom des zones de tableau, on renvoi ce nom.
					if (excelApplication.Intersect(rangeActive, zoneCurrent) != null)
					{
						return (name.Name, new List<string>());
					}
				}
			}

			return (string.Empty, new List<string>());
		}

		protected override RetourAvecErreur<string> InterneTraduireDeMasqueLocalAInternationnal(string masqueLocal)
		{
			ExcelRange cellWB = (ExcelRange)GetCellulePremiereFeuille("A1");
			// The first sheet's A1 is used as a scratch cell; its local format is saved so the
			// finally block can put it back whether the conversion worked or threw.
			object oldFormat = cellWB.GetRange().NumberFormatLocal;

			try
			{
				// The application converts the mask: it is written in local form and read back in
				// international form.
				cellWB.GetRange().NumberFormatLocal = masqueLocal;
				return RetourAvecErreurHelper.TryCreate<string>(cellWB.GetRange().NumberFormat);
			}
			catch (Exception e)
			{
				return new RetourAvecErreur<string>(e, false, string.Format(Traduction.rs_ErreurTraductionMasqueInternational, masqueLocal));
			}
			finally
			{
				cellWB.GetRange().NumberFormatLocal = oldFormat;
			}
		}

		protected override RetourAvecErreur<string> InterneTraduireDeMasqueInternationalALocal(string masqueInternational)
		{
			ExcelRange cellWB = (ExcelRange)GetCellulePremiereFeuille("A1");
			object oldFormat = cellWB.GetRange().NumberFormat;

			try
			{
				// Reverse of the local-to-international conversion: the mask is written in
				// international form and read back in local form, and A1's format is restored
				// afterwards.
				cellWB.GetRange().NumberFormat = masqueInternational;
				return RetourAvecErreurHelper.TryCreate<string>(cellWB.GetRange().NumberFormatLocal);
			}
			catch (Exception e)
			{
				return new RetourAvecErreur<string>(e, false, string.Format(Traduction.rs_ErreurTraductionMasqueLocal, masqueInternational));
			}
			finally
			{
				cellWB.GetRange().NumberFormat = oldFormat;
			}
		}

		/// <summary>
		/// The general format name is read from the application once and then reused from
		/// cachedGeneralFormat.
		/// </summary>
		public override string TraductionMasqueGeneral => cachedGeneralFormat ?? (cachedGeneralFormat ??= excelApplication.get_International(XlApplicationInternational.xlGeneralFormatName));

		public override string SeparateurDecimal
		{
			get
			{
				// Correction du bug XL14-16 de la propriété DecimalSeparator mal initialisée dans le CTOR.
				if (cachedDecimalSeparator == null)
				{
					// With system separators in use, the application's own DecimalSeparator value
					// is not the one in effect, so the current culture is read instead.
					if (excelApplication.UseSystemSeparators)
					{
						cachedDecimalSeparator = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
					}
					else
					{
						cachedDecimalSeparator = excelApplication.DecimalSeparator;
					}
				}
				return cachedDecimalSeparator;
			}
		}

		public override string SeparateurMillier
		{
			get
			{
				// Correction du bug XL14-16 de la propriété ThousandsSeparator mal initialisée dans le CTOR.
				if (cachedThousandsSeparator == null)
				{
					// Same rule as the decimal separator: the culture's group separator is used
					// when system separators are on.
					if (excelApplication.UseSystemSeparators)
					{
						cachedThousandsSeparator = CultureInfo.CurrentCulture.NumberFormat.NumberGroupSeparator;
					}
					else
					{
						cachedThousandsSeparator = excelApplication.ThousandsSeparator;
					}
				}
				return cachedThousandsSeparator;
			}
		}

		protected override IMyRange GetRange(IMyWorksheet feuille, string cellule)
		{
			try
			{
				if (feuille == null)
				{
					return null;
				}

				ExcelWorksheetWrapper feuilleXL = (ExcelWorksheetWrapper)feuille;
				// The address may come in R1C1 form and is converted to A1 before Range is
				// indexed; any failure gives null instead of an exception.
				string cellTraduite = TableurHelper.GetAdresseA1FromRC(cellule);
				return new ExcelRange(feuilleXL.GetExcelWorksheet().Range[cellTraduite], null);
			}
			catch
			{
				return null;
			}
		}

		public override IMyRange GetRangeByZone(string nomZone, string nomFeuilleEnCours)
		{
			if (string.IsNullOrEmpty(nomZone))
			{
				return null;
			}

			// A plain address such as "B2:C5" is tried first; a defined name is looked up only
			// when that gives nothing.
			IMyRange IMyRangeFirstChart = base.GetRange(nomFeuilleEnCours, nomZone);
			if (IMyRangeFirstChart != null)
			{
				return IMyRangeFirstChart;
			}

			Microsoft.Office.Interop.Excel.Name zone = FindNamedZone(nomZone, nomFeuilleEnCours);
			if (zone == null)
			{
				return null;
			}

			ExcelRange retour = new(zone.RefersToRange, null);
			(bool isLigne, bool isColonne) = TableurHelper.IsRangeInfini(retour.Adresse);
			// A whole-row or whole-column reference is cut down using the sheet's used range, so
			// callers do not walk the whole sheet.
			if (isLigne)
			{
				IMyRange rangeFeuille = retour.Parent.GetUsedRange();
				if (isColonne)
				{
					// Width is the used range's first column plus its column count, e.g. used
					// range C1:E9 gives 3 + 3 = 6 columns.
					int maxColonne = rangeFeuille.Colonne + rangeFeuille.GetNbColonne();
					object rngMax = retour.Resize(1, maxColonne);
					// The result of Resize is cast with as, so retour becomes null if that value
					// is not an ExcelRange.
					retour = rngMax as ExcelRange;
				}
				else
				{
					int maxLigne = rangeFeuille.Ligne + rangeFeuille.GetNbLigne();
					object rngMax = retour.Resize(maxLigne, 1);
					retour = rngMax as ExcelRange;
				}
			}

			return retour;
		}

		public override IMyWorksheet GetFeuille(string feuille)
		{
			// Quotes around the name, as in 'My Sheet', are removed so the Worksheets index takes
			// the bare name.
			string feuilleTraitee = feuille.Trim('\'');
			return new ExcelWorksheetWrapper((_Worksheet)workbook.Worksheets[feuilleTraitee]);
		}

		public override IMyWorksheet GetFeuille(int numFeuille, bool isOnlyVisible = false)
		{
			// ElementAtOrDefault gives null for an index out of range, and that null is wrapped
			// without a check.
			return new ExcelWorksheetWrapper(GetWorksheets(isOnlyVisible).ElementAtOrDefault(numFeuille));
		}

		IEnumerable<_Worksheet> GetWorksheets(bool isOnlyVisible)
		{
			// Very hidden sheets are always left out; isOnlyVisible also leaves out ordinary
			// hidden sheets.
			return isOnlyVisible
				? workbook.Worksheets.Cast<_Worksheet>().Where(q_ => q_.Visible == XlSheetVisibility.xlSheetVisible)
				: workbook.Worksheets.Cast<_Worksheet>().Where(q_ => q_.Visible == XlSheetVisibility.xlSheetVisible || q_.Visible == XlSheetVisibility.xlSheetHidden);
		}

		public override IMyWorksheet GetFeuilleActive()
		{
			return new ExcelWorksheetWrapper((_Worksheet)workbook.ActiveSheet);
		}

		public override void ActiverFeuille(IMyWorksheet feuille)
		{
			((ExcelWorksheetWrapper)feuille).GetExcelWorksheet().Activate();
		}

		public override void CreerFeuilleApresFeuilleActive(string feuille)
		{
			CreerFeuille(feuille, ((_Worksheet)workbook.ActiveSheet).Name);
		}

		public override void DeplacerFeuilleApres(IMyWorksheet feuille, string nomFeuillePrecedente)
		{
			string feuilleTraitee = nomFeuillePrecedente.Trim('\'');
			dynamic feuillePrecedente = workbook.Worksheets[feuilleTraitee];
			((ExcelWorksheetWrapper)feuille).GetExcelWorksheet().Move(After: feuillePrecedente);
		}

		public override List<FeuilleCellule> GetReportClasseurEntier()
		{
			List<FeuilleCellule> retour = new();
			IEnumerable<_Worksheet> worksheets = GetWorksheets(false);
			foreach (_Worksheet wsCurrent in worksheets)
			{
				// Si la feuille a des cellules avec commentaire, on l'ajoute.
				FeuilleCellule fc_CurrentWithHasComment = BuildSheetCells(wsCurrent);
				if (fc_CurrentWithHasComment.Cellules.Count > 0)
				{
					retour.Add(fc_CurrentWithHasComment);
				}
			}
			return retour;
		}

		public override List<FeuilleCellule> GetReportFeuille(List<string> feuilles)
		{
			List<FeuilleCellule> retour = new();
			foreach (_Worksheet wsCurrent in workbook.Worksheets)
			{
				string nom = wsCurrent.Name;
				// Sheet names are matched ignoring case, and GetReportFeuille walks every sheet,
				// including very hidden ones.
				if (feuilles.Contains(nom, StringComparer.OrdinalIgnoreCase))
				{
					ConsoleHelper.WriteLine(wsCurrent.CodeName + "/Feuille/" + nom + "/");
					// On intersecte les zones à parcourir avec les feuilles demandées.
					FeuilleCellule fcCurrentWithHasComment = BuildSheetCells(wsCurrent);
					if (fcCurrentWithHasComment.Cellules.Count > 0)
					{
						retour.Add(fcCurrentWithHasComment);
					}
				}
			}
			return retour;
		}

		static FeuilleCellule BuildSheetCells(_Worksheet ws)
		{
			FeuilleCellule feuille = new(new ExcelWorksheetWrapper(ws));

			// On parcourt les cellules contenant un commentaire.
			foreach (Comment comment in ws.Comments)
			{
				feuille.Cellules.Add(new ExcelRange((Range)comment.Parent, null));
			}

			foreach (Shape sp in ws.Shapes.OfType<Shape>())
			{
				// On prend juste les shapes qui contiennent un graphique et qui ont un texte alternatif.
				if (sp.HasChart == MsoTriState.msoTrue && !string.IsNullOrEmpty(sp.AlternativeText))
				{
					feuille.Cellules.Add(new ExcelRange(sp.TopLeftCell, sp));
				}
			}

			return feuille;
		}

#if DOUBLON // the form that the class calls is TableurXL.Enumerations.cs's, which also filters out macro and hidden names
		IEnumerable<Excel.Name> EnumerateNames(string nomFeuille)
		{
			return nomFeuille.ExtendSelectNotNull(nomFeuille => ((ExcelWorksheetWrapper)GetFeuille(nomFeuille)).GetExcelWorksheet().Names.Cast<Excel.Name>());
		}
#endif

		public override IEnumerable<Zone> GetZones()
		{
			// Les zones autorisées n'ont que le nom changé.
			foreach (Excel.Name name in EnumerateNames(TableurHelper.ZoneWorkbook))
			{
				string refersLocal = name.RefersToLocal as string;
				yield return new Zone(name.Name, false, string.Empty, refersLocal, string.Empty);
			}

			foreach (ZoneFeuille zone in TableurHelper.ZonesFeuilles)
			{
				Excel.Name name = FindNamedZone(zone.Zone, zone.NomFeuille);
				if (name != null)
				{
					string refersLocal = name.RefersToLocal as string;
					yield return new Zone(name.Name, true, zone.NomFeuille, refersLocal, string.Empty);
				}
			}
		}

		static Excel.Name FindNameInCollection(string nomZone, Names feuilleNamesHT)
		{
			try
			{
				// Item looks the name up directly; if that throws, the collection is scanned with
				// an exact, case-sensitive match.
				return feuilleNamesHT.Item(nomZone, Type.Missing, Type.Missing);
			}
			catch
			{
				// On dépile chaque élément.
				foreach (Excel.Name namCurrent in feuilleNamesHT)
				{
					// Suivant la culture, les e et E sont considérés comme différents.
					if (namCurrent.Name.Equals(nomZone, StringComparison.Ordinal))
					{
						// On renvoi le premier élément trouvé (il peut y avoir des doublons là, du coup, on prend le premier).
						return namCurrent;
					}
				}
				// Impossible à trouver.
				return null;
			}
		}

		Excel.Name FindNamedZone(string nomZone, string nomFeuilleEnCours)
		{
			if (string.IsNullOrEmpty(nomZone))
			{
				return null;
			}

			Microsoft.Office.Interop.Excel.Name zone = null;
			if (!string.IsNullOrEmpty(nomFeuilleEnCours))
			{
				// Si on passe le nom de feuille, c'est que l'on souhaite la plage localisée en priorité.
				Excel.Names names = ((ExcelWorksheetWrapper)GetFeuille(nomFeuilleEnCours)).GetExcelWorksheet().Names;
				var zoneFound = TableurHelper.GetZonePerName(nomZone, nomFeuilleEnCours, NamesToZones(names));
				if (zoneFound != null)
				{
					// Item is called with no catch, so it throws if GetZonePerName matched a name
					// that Item cannot resolve.
					zone = names.Item(nomZone, Type.Missing, Type.Missing);
				}
			}

			return zone ?? FindNameInCollection(nomZone, workbook.Names);
		}

		public static List<Zone> NamesToZones(Names names)
		{
			string nomFeuille;
			string nomSansFeuille = string.Empty;
			nomFeuille = string.Empty;
			List<Zone> retour = new();
			foreach (Excel.Name name in names)
			{
				nomFeuille = string.Empty;
				nomSansFeuille = name.Name;
				// Si la zone à un ! c'est une zone de feuille donc, on indique quel est la feuille en plus du nom.
				if (name.Name.Contains('!'))
				{
					// A sheet-scoped name has the form Sheet!Name; only the first two parts are
					// kept and quotes around the sheet name are removed.
					string[] nomsFeuilles = name.Name.Split('!');
					nomFeuille = nomsFeuilles[0].Trim('\'');
					nomSansFeuille = nomsFeuilles[1];
				}
				retour.Add(new Zone(nomSansFeuille, nomFeuille != string.Empty, nomFeuille, name.RefersToLocal as string, string.Empty));
			}
			return retour;
		}

		#endregion

		#region --------------- Méthodes Privées Managées ---------------

		#endregion

		#region --------------- Méthodes Privées Système ---------------

		#endregion

		#region --------------- Constructeurs et Destructeurs ---------------

		#endregion

		#region --------------- Méthodes protégées ---------------

		protected override List<object> InternalGetListValeurZone(IMyRange zone, bool isRecupererTime)
		{
			List<object> retour = new();
			if (zone != null)
			{
				// Pour chaque range dans le zone.
				foreach (Range rg in ((ExcelRange)zone).GetRange())
				{
					// isRecupererTime chooses the raw cell value over the formatted one, for every
					// cell of the range in turn.
					retour.Add(isRecupererTime ? GroupSites.GetValueRangeXL(rg) : GroupSites.GetValueRangeXLFormate(rg));
				}
			}
			return retour;
		}

		#endregion

		#region --------------- Méthodes protégées Managées ---------------

		#endregion

		#region --------------- Méthodes protégées Système ---------------

		#endregion
	}
}
