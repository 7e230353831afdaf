/*
 * Builds one formatted report sheet. BuildReportTable chooses the label-prefix fields from the
 * report type. It builds the indicator, grouping and break sheets and joins them with
 * AssembleTable. It then passes the result through grouping, validation-cell filling and
 * date-header writing, gathering their errors and warnings. The other helpers do smaller jobs:
 * ComputeOffsets works out the prefix rows and columns for labels and sparklines, FillFieldLabels
 * and CreateHeaderTable write label cells, and ApplySparklines builds sparkline header blocks.
 * Each block is pasted into the target sheet at given offsets through CopyTableauBlock.
 */
using MyBuilder.Engine.Moteur.Execution;
using MyTableur.FW.FW.MyEnum;
using MyBuilder.Engine.Classe;
using MyBuilder.Engine.Execution;
using MyBuilder.FW.FW.MyEnum;
using MyBuilder.Engine.Moteur.Interface;
using MyBuilder.Engine.Moteur.Helper;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System;
using MyTableur.FW.FW.Classe;
using MyKernel.BI.Moteur.Classe;
using MyKernel.BI.Moteur.Execution;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Interface;
using MyTableur.FW.FW.Interface;
using MyTableur.FW.Enum;
using MyTableur.FW;
using MyBuilder.Engine.MyEnum;
using MyException.FW.Classe;
using MyBuilder.FW.MyEnum;
using MyTranslation.FW;

namespace MyBuilder.Engine.Moteur
{
	public static partial class MoteurMiseEnForme<T> where T : ICelluleMoteurMiseEnForme<T>
	{

		#region Calculs
		/// <summary>
		/// Returns the assembled sheet wrapped with its errors and warnings. The height shift
		/// stored on it is whatever offsetPrefixHauteur holds after grouping, and the width shift
		/// is always zero.
		/// </summary>
		private static RetourAvecListErreurEtWarnings<TableauTableurAvecRupture> BuildReportTable(EnumTableur tableur, ICrossTabTotals<T> body, ReportMiseEnForme report, bool hasFixFormat,
			System.DateTime? dateArchive, FusionneurFormat fusionneurFormat,
			IFiltreGroupeExecution filtreAppliqueGroupeAvantRupture, IFiltreGroupeExecution filtreAppliqueGroupeApresRupture)
		{
			TableauTableurAvecRupture SheetMiseEnForme;
			List<ChampMiseEnForme> champsPréfixLibellé;
			// Cellule, ListeDeroulante and Invite reports each use their own field list as the
			// label prefix. Any other report type falls back to the indicator fields.
			switch (report.GetTypeReport())
			{
				case EnumTypeReport.Cellule:
					champsPréfixLibellé = report.GetCellFields();
					break;
				case EnumTypeReport.ListeDeroulante:
					champsPréfixLibellé = report.GetDropdownFields();
					break;
				case EnumTypeReport.Invite:
					champsPréfixLibellé = report.GetInviteFields();
					break;
				default:
					champsPréfixLibellé = report.ChampsIndicateur;
					break;
			}

			TableauTableur SheetElement;
			// Starts at zero and is passed by ref to BuildGroupedTable, which may change it. Its
			// final value becomes DecallageHauteur on the result.
			int offsetPrefixHauteur = 0;

			// BuildReportTables fills this list, and ConvertCellulesValeur converts those cells
			// once the three sheets exist.
			var hauteurRetenueParValeurRupture = new List<CelluleTableur>();
			// Called with two empty field lists and the total-cell equality comparer; the three
			// sheets come back as one tuple.
			var (sheetIndicateurs, sheetRegroupement, sheetRupture) = BuildReportTables(body.CelluleTotale, body.IsSparadrapProfondeurTableauCroisePrendTotal, report,
				new List<ChampMiseEnForme>(), new List<ChampMiseEnForme>(), champsPréfixLibellé, EqualityComparerTotal.Instance, hauteurRetenueParValeurRupture, fusionneurFormat);

			SheetElement = sheetIndicateurs;
			TableauTableur SheetRegroupements = sheetRegroupement;
			TableauTableur SheetRupture = sheetRupture;
			ConvertCellulesValeur(hauteurRetenueParValeurRupture);


			// Assemble SheetElement, SheetRupture et SheetRegroupements
			var ListeHauteurTableur = SheetElement.Hauteur + offsetPrefixHauteur + (report.IsTimestamped() ? 1 : 0);
			// All blocks use horizontal offset 0, so the grouping, break and indicator blocks are
			// pasted at column 0. The vertical offset here is 0, so the break block also starts at
			// row 0.
			SheetMiseEnForme = AssembleTable(0, offsetPrefixHauteur, 0, SheetRegroupements, SheetRupture, SheetElement, SheetElement.Largeur, ListeHauteurTableur, body.ValeurRupture);
			// Nothing below reads these three sheets again; only SheetMiseEnForme is used from
			// here on.
			SheetElement = null;
			SheetRegroupements = null;
			SheetRupture = null;

			// Must run before validation and the date header, because those work on the grouped
			// sheet and DecallageHauteur is read only after this call has updated the offset.
			SheetMiseEnForme = BuildGroupedTable(body, report, SheetMiseEnForme, ref offsetPrefixHauteur, fusionneurFormat, filtreAppliqueGroupeAvantRupture, filtreAppliqueGroupeApresRupture);

			var result = new RetourAvecListErreurEtWarnings<TableauTableurAvecRupture>(SheetMiseEnForme, false);


			// Validation cells are filled on the final grouped sheet, and any errors or warnings
			// they raise are merged into the result.
			var retourFormatConditionnel = FillValidationCells(tableur, body, report, SheetMiseEnForme, hasFixFormat);
			result.Erreurs.AddRange(retourFormatConditionnel.Erreurs);
			result.Warnings.AddRange(retourFormatConditionnel.Warnings);

			// Written last, after validation has filled its cells.
			WriteDateHeader(report, dateArchive, SheetMiseEnForme);
			result.Retour.DecallageHauteur = offsetPrefixHauteur;
			result.Retour.DecallageLargeur = 0;
			return result;
		}

		/// <summary>
		/// Moves offsetX and offsetY past the label and sparkline prefixes placed before the body,
		/// and returns the offsets the caller places on its own. For example, with offsetY = 1,
		/// column and indicator labels shown, Ligne alignment, a Tete row sparkline and not export,
		/// offsetY becomes 1 + 1 + 1 + 1 = 4 and the method returns (1, 0, 0).
		/// </summary>
		private static (int offsetIndicateurs, int offsetLargeurLibelleHeader, int offsetHauteurLibelleHeader) ComputeOffsets(ref int offsetX, ref int offsetY, ReportMiseEnForme report, EnumAlignementIndicateur alignementIndicateur, bool isExport, bool isSimple)
		{
			int offsetPrefixHauteurGroupe = 0;
			int offsetPrefixLargeurIndicateurs = 0; // Offset des indicateurs
			int offsetPrefixHauteurIndicateurs = 0;
			int offsetPrefixLargeurLibelle = 0;
			int offsetPrefixHauteurLibelle = 0;
			int offsetPrefixLargeurLibelleHeader = 0;
			int offsetPrefixHauteurLibelleHeader = 0;

			// Les indicateurs toujours en premier
			if (report.IsColumnLabelShown() && offsetY > 0)
			{
				offsetPrefixHauteurIndicateurs = 1;
			}
			if (report.IsIndicatorLabelShown())
			{
				// Ligne alignment adds a prefix row; any other alignment adds a prefix column
				// instead.
				if (alignementIndicateur != EnumAlignementIndicateur.Ligne)
				{
					offsetPrefixLargeurIndicateurs = 1;
				}
				else
				{
					offsetPrefixHauteurGroupe = 1;
				}
			}

			// Sparklines count only outside export. Tete sparklines shift the body through offsetX
			// and offsetY, while Pied sparklines only set the returned header offsets.
			if (!isExport)
			{
				if (report.GetColumnSparkline() == EnumPositionElement.Tete)
				{
					offsetPrefixLargeurLibelle = 1;
				}
				if (report.GetRowSparkline() == EnumPositionElement.Tete)
				{
					offsetPrefixHauteurLibelle = 1;
				}

				if (report.GetColumnSparkline() == EnumPositionElement.Pied)
				{
					offsetPrefixLargeurLibelleHeader = 1;
				}
				if (report.GetRowSparkline() == EnumPositionElement.Pied)
				{
					offsetPrefixHauteurLibelleHeader = 1;
				}
			}

			offsetY += offsetPrefixHauteurGroupe + offsetPrefixHauteurIndicateurs + offsetPrefixHauteurLibelle;
			// If no prefix row was added and offsetY was zero, a simple report with row labels
			// still reserves one row.
			if (offsetY == 0)
			{
				offsetY += (report.IsRowLabelShown() && isSimple ? 1 : 0);
			}

			offsetX += offsetPrefixLargeurIndicateurs + offsetPrefixLargeurLibelle;

			return (offsetPrefixHauteurIndicateurs, offsetPrefixLargeurLibelleHeader, offsetPrefixHauteurLibelleHeader);
		}

		/// <summary>
		/// Creates a sheet decalageVertical wide and nbLigneBody high. When listing labels are
		/// shown, row 0 gets the name of entetes[x] for each column, so entetes needs at least
		/// decalageVertical items. SheetElement is then pasted at column 0, row
		/// offsetPrefixHauteurIndicateurs.
		/// </summary>
		private static TableauTableurAvecRupture CreateHeaderTable(ReportMiseEnForme report, IReadOnlyList<IChampMiseEnForme> entetes, TableauTableur SheetElement, int offsetPrefixHauteurIndicateurs, int nbLigneBody, int decalageVertical, FusionneurFormat fusionneurFormat, ValeurRupture valeurRupture)
		{
			TableauTableurAvecRupture sheetRupture = new TableauTableurAvecRupture(decalageVertical, nbLigneBody, valeurRupture);
			if (report.IsListingLabelShown())
			{
				for (int x = 0; x < decalageVertical; x++)
				{
					sheetRupture[x, 0] = new CelluleTableur(report.GetFormat(EnumDisposition.GeneralIndicateur, fusionneurFormat), entetes[x].Nom, MasqueAffichageHelper.GetMasqueNatif(EnumMasqueAffichage.MasqueStandard), EnumDisposition.GeneralIndicateur, null);
				}
			}

			CopyTableauBlock(sheetRupture, SheetElement, 0, offsetPrefixHauteurIndicateurs);
			return sheetRupture;
		}

		private static void FillFieldLabels(ReportMiseEnForme report, int offsetPrefixHauteurIndicateurs, int hauteurEntete, EnumAlignementIndicateur alignementIndicateur, IEnumerable<ChampMiseEnForme> champsIndicateur, IEnumerable<ChampMiseEnForme> champsFixeCrossTab, int sheetIndicateursLargeur, int sheetIndicateursHauteur, TableauTableur resultatTableurAvecRupture, FusionneurFormat fusionneurFormat)
		{
			if (report.IsRowLabelShown())
			{
				int offsetPrefixHauteurEnteteIndicateurs = 0;
				// When indicators sit above in Colonne alignment with their label shown, the
				// labels start one position later.
				if (report.IsIndicatorAbove() && alignementIndicateur == EnumAlignementIndicateur.Colonne && report.IsIndicatorLabelShown())
				{
					offsetPrefixHauteurEnteteIndicateurs = 1;
				}
				// indicateurs ligne d'entete
				List<string> libelles = champsIndicateur.Where(i => i.IsVisible()).Select(i => i.Nom).ToList();
				for (int x = 0; x < libelles.Count; x++)
				{
					resultatTableurAvecRupture[x + offsetPrefixHauteurEnteteIndicateurs, hauteurEntete - 1] = new CelluleTableur(report.GetFormat(EnumDisposition.LibelleIndicateur, fusionneurFormat), libelles[x], MasqueAffichageHelper.GetMasqueNatif(EnumMasqueAffichage.MasqueTexte), EnumDisposition.LibelleIndicateur, null);
				}
			}

			// Break labels are written only when the indicator sheet has a positive width.
			if (sheetIndicateursLargeur > 0)
			{
				// Rupture ligne d'entete
				List<string> libellesEntete = champsFixeCrossTab.Where(i => i.IsVisible()).Select(i => i.Nom).ToList();
				// With fewer positions than labels, every visible label is joined with
				// EngineCore.Separateur and written only in the first cell of the window; later
				// cells get the format with a null value. For example, height 2, labels A, B, C
				// and offset 1 leave cell 0 empty, and cell 1 gets the joined string.
				if (sheetIndicateursHauteur < libellesEntete.Count)
				{
					bool autoriseAffichageLibelle = true;
					string libelleEnteteLigne = string.Join(EngineCore.Separateur, libellesEntete);
					for (int i = 0; i < sheetIndicateursHauteur; i++)
					{
						if (i >= offsetPrefixHauteurIndicateurs && i < libellesEntete.Count + offsetPrefixHauteurIndicateurs)
						{
							resultatTableurAvecRupture[i, 0] = new CelluleTableur(report.GetFormat(EnumDisposition.LibelleRupture, fusionneurFormat), autoriseAffichageLibelle ? libelleEnteteLigne : null, MasqueAffichageHelper.GetMasqueNatif(EnumMasqueAffichage.MasqueTexte), EnumDisposition.LibelleRupture, null);
							autoriseAffichageLibelle = false;
						}
						else
						{
							resultatTableurAvecRupture[i, 0] = new CelluleTableur(null, null, MasqueAffichageHelper.GetMasqueNatif(EnumMasqueAffichage.MasqueStandard), EnumDisposition.Vide, null);
						}
					}
				}
				else
				{
					// Otherwise each cell holds one label. For example, height 4, labels A and B
					// and offset 1 give empty, A, B, empty.
					for (int i = 0; i < sheetIndicateursHauteur; i++)
					{
						if (i >= offsetPrefixHauteurIndicateurs && i < libellesEntete.Count + offsetPrefixHauteurIndicateurs)
						{
							resultatTableurAvecRupture[i, 0] = new CelluleTableur(report.GetFormat(EnumDisposition.LibelleRupture, fusionneurFormat), libellesEntete[i - offsetPrefixHauteurIndicateurs], MasqueAffichageHelper.GetMasqueNatif(EnumMasqueAffichage.MasqueTexte), EnumDisposition.LibelleRupture, null);
						}
						else
						{
							resultatTableurAvecRupture[i, 0] = new CelluleTableur(null, null, MasqueAffichageHelper.GetMasqueNatif(EnumMasqueAffichage.MasqueStandard), EnumDisposition.Vide, null);
						}
					}
				}
			}
		}

		/// <summary>
		/// Only non-pivot reports get sparklines. A row sparkline uses a one-row block
		/// largeurSparklineLigne wide, and a column sparkline uses a one-column block
		/// hauteurSparklineColonne high. Both are filled and then pasted into resultat.
		/// </summary>
		private static void ApplySparklines(ReportMiseEnForme report, int indexSparklineLigne, int indexSparklineColonne, TableauTableur sheetRegroupement, TableauTableur sheetRupture, TableauTableur sheetIndicateurs, int largeurSparklineLigne, int hauteurSparklineColonne, TableauTableur resultat, FusionneurFormat fusionneurFormat)
		{
			TableauTableur sheetPrefixeLibelle;
			TableauTableur sheetHeader = null;
			if (!report.IsPivot() && report.GetRowSparkline() != EnumPositionElement.Aucun)
			{
				sheetHeader = CreateTableauCellules(largeurSparklineLigne, 1, null, report.GetFormat(EnumDisposition.LibelleHeader, fusionneurFormat));
			}

			sheetPrefixeLibelle = null;
			if (!report.IsPivot() && report.GetColumnSparkline() != EnumPositionElement.Aucun)
			{
				sheetPrefixeLibelle = CreateTableauCellules(1, hauteurSparklineColonne, null, report.GetFormat(EnumDisposition.LibelleOptionHeader, fusionneurFormat));
			}

			if (sheetHeader != null)
			{
				// Each cell across the grouping width is labelled as a sparkline and marked for
				// vertical merging. The counts below are written on the cell at
				// indexSparklineLigne.
				for (int x = 0; x < sheetRegroupement.Largeur; x++)
				{
					if (x < sheetRegroupement.Largeur)
					{
						sheetHeader[x, 0].SetFormat(report.GetFormat(EnumDisposition.LibelleOptionLigne, fusionneurFormat));
						sheetHeader[x, 0].Valeur = Traduction.rs_Sparklines;
						sheetHeader[x, 0].Sens = EnumSensFusion.Vertical;
						sheetHeader[x, 0].AjouterValeursParentes(Traduction.rs_Sparklines);
						sheetHeader[x, 0].IsFusion = true;
					}

					sheetHeader[indexSparklineLigne, 0].NbSparklineLigne = sheetIndicateurs.Largeur;

					int signeOffset = 1;
					int offset = 0;
					// When the totals share the sparkline's position, they are skipped:
					// signeOffset becomes the total count plus one and offset stays 0. Otherwise
					// offset is the total count and signeOffset stays 1. For example, with Tete,
					// height 12 and 2 totals also at Tete, 3 values are skipped and 9 are counted.
					if (report.GetRowTotalPosition() == report.GetRowSparkline())
					{
						signeOffset = report.GetRowTotalCount() + 1;
					}
					else
					{
						offset = report.GetRowTotalCount();
					}

					if (report.GetRowSparkline() == EnumPositionElement.Tete)
					{
						sheetHeader[indexSparklineLigne, 0].NbValeursSparkline = sheetIndicateurs.Hauteur - offset - signeOffset;
						sheetHeader[indexSparklineLigne, 0].NbValeursSparklineASauter = signeOffset;
					}
					else
					{
						// For Pied, both counts are the negated Tete formula. With the same
						// numbers this gives -9 values and -3 to skip.
						sheetHeader[indexSparklineLigne, 0].NbValeursSparkline = -sheetIndicateurs.Hauteur + offset + signeOffset;
						sheetHeader[indexSparklineLigne, 0].NbValeursSparklineASauter = -signeOffset;
					}
				}
			}

			if (sheetPrefixeLibelle != null)
			{
				// Mirrors the row case for the column block, using a horizontal merge and the
				// indicator width in place of its height.
				for (var y = 0; y < sheetRupture.Hauteur; y++)
				{
					if (y < sheetRupture.Hauteur)
					{
						sheetPrefixeLibelle[0, y].SetFormat(report.GetFormat(EnumDisposition.LibelleOptionColonne, fusionneurFormat));
						sheetPrefixeLibelle[0, y].Valeur = Traduction.rs_Sparklines;
						sheetPrefixeLibelle[0, y].Sens = EnumSensFusion.Horizontal;
						sheetPrefixeLibelle[0, y].AjouterValeursParentes(Traduction.rs_Sparklines);
						sheetPrefixeLibelle[0, y].IsFusion = true;
					}
					sheetPrefixeLibelle[0, indexSparklineColonne].NbSparklineColonne = sheetIndicateurs.Hauteur;

					int signeOffset = 1;
					int offset = 0;
					if (report.GetColumnTotalPosition() == report.GetColumnSparkline())
					{
						signeOffset = report.GetColumnTotalCount() + 1;
					}
					else
					{
						offset = report.GetColumnTotalCount();
					}

					if (report.GetColumnSparkline() == EnumPositionElement.Tete)
					{
						sheetPrefixeLibelle[0, indexSparklineColonne].NbValeursSparkline = sheetIndicateurs.Largeur - offset - signeOffset;
						sheetPrefixeLibelle[0, indexSparklineColonne].NbValeursSparklineASauter = signeOffset;
					}
					else
					{
						sheetPrefixeLibelle[0, indexSparklineColonne].NbValeursSparkline = -sheetIndicateurs.Largeur + offset + signeOffset;
						sheetPrefixeLibelle[0, indexSparklineColonne].NbValeursSparklineASauter = -signeOffset;
					}
				}
			}

			// When both blocks exist, the column-block cell at the row where the header row lands
			// takes the LibelleOptionRupture format.
			if (sheetHeader != null && sheetPrefixeLibelle != null)
			{
				sheetPrefixeLibelle[0, report.GetRowSparkline() == EnumPositionElement.Tete ? sheetRupture.Hauteur : (resultat.Hauteur) - 1].SetFormat(report.GetFormat(EnumDisposition.LibelleOptionRupture, fusionneurFormat));
			}

			if (sheetHeader != null)
			{
				// The header row goes below the break rows for Tete, or on the last row of
				// resultat otherwise.
				CopyTableauBlock(resultat, sheetHeader, 0, report.GetRowSparkline() == EnumPositionElement.Tete ? sheetRupture.Hauteur : resultat.Hauteur - 1);
			}

			if (sheetPrefixeLibelle != null)
			{
				// The column block goes right after the grouping columns for Tete, or in the last
				// column of resultat otherwise.
				CopyTableauBlock(resultat, sheetPrefixeLibelle, report.GetColumnSparkline() == EnumPositionElement.Tete ? sheetRegroupement.Largeur : (resultat.Largeur) - 1, 0);
			}
		}

		/// <summary>
		/// The result is sized from the indicator width and height given. The indicator is pasted
		/// at (decalageHorizontal, decalageVertical), the grouping block at (0, decalageVertical)
		/// and the break block at (decalageHorizontal, decalageBottom).
		/// </summary>
		private static TableauTableurAvecRupture AssembleTable(int decalageHorizontal, int decalageVertical, int decalageBottom, TableauTableur contenuRegroupement, TableauTableur contenuRupture,
			TableauTableur indicateur, int largeurIndicateur, int hauteurIndicateur, ValeurRupture valeurRupture)
		{
			var resultat = new TableauTableurAvecRupture(largeurIndicateur, hauteurIndicateur, valeurRupture);

			CopyTableauBlock(resultat, indicateur, decalageHorizontal, decalageVertical);
			CopyTableauBlock(resultat, contenuRegroupement, 0, decalageVertical);
			CopyTableauBlock(resultat, contenuRupture, decalageHorizontal, decalageBottom);

			return resultat;
		}
		#endregion

	}
}
