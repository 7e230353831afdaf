/*
 * Removes break ("rupture") columns and rows that carry nothing to show, and lays out the report
 * grid from a model layer. ApplyRuptures picks each column or row whose cells are all null, or are
 * all marked for removal, or hold only removed indicator cells. It shifts the positions and spans
 * of the total cells around those indexes, then copies the surviving cells into a smaller
 * TableauTableurAvecRupture. BuildReportTables flattens the model layer twice into rows of cells,
 * sizes three tables from their total counts, and calls WriteCellFormat at each position.
 * WriteCellFormat fills the header tables and the main table. Every table and collection these
 * methods write to is passed in by the caller; nothing is kept in static state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MyBuilder.Engine.Moteur.Execution;
using MyBuilder.Engine.Interface;
using MyBuilder.Engine.MyEnum;
using MyBuilder.Engine.Moteur.Interface;
using MyBuilder.Engine.Moteur.Helper;
using MyCore.FW.Classe;
using MyCore.FW.Helper;
using MyKernel.BI.Moteur.Classe;
using MyTableur.FW.FW.MyEnum;

namespace MyBuilder.Engine.Moteur
{
    // ReSharper disable once HollowTypeName
    public static partial class MoteurMiseEnForme<T> where T : ICelluleMoteurMiseEnForme<T>
    {
        /// <summary>
        /// Returns the table with empty break columns and rows removed, and whether any were found.
        /// When nothing qualifies, the input instance comes back unchanged with false. Otherwise
        /// the Valeur of each total cell in celluleTableurTotaux is changed in place: its X and
        /// spans are moved (or Y, when ruptureColonnePlusDeuxPositions is set), and some totals are
        /// flagged for removal.
        /// </summary>
        private static (TableauTableurAvecRupture, bool) ApplyRuptures(
            TableauTableurAvecRupture tableauSansTotal,
            bool ruptureColonne,
            bool ruptureLignePlusDeuxPositions,
            bool ruptureColonnePlusDeuxPositions,
            IReadOnlyCollection<CelluleTableur> celluleTableurTotaux,
            int leftInsertion,
            int topInsertion)
        {
            // Row and column indexes are collected in ascending order. Both lists are used later
            // to skip cells during the copy, so they must not be changed until then, apart from
            // the Reverse below.
            var celluleRuptureASupprimerLigne = new List<int>();
            var celluleRuptureASupprimerColonne = new List<int>();
            // Becomes true as soon as one column or row is selected; it is returned so the caller
            // knows the layout shrank.
            var rupturesSupprimees = false;
            for (var i = 0; i < tableauSansTotal.Largeur; i++)
            {
                List<CelluleTableur> dimensionYCellule;
                // Trims the cells that are tested in this column: Skip(1) drops the first cell
                // when ruptureLignePlusDeuxPositions is set, and SaufDernier is applied when
                // ruptureColonne is set. Trimmed cells never block a removal, but they are still
                // dropped with the column.
                if (ruptureColonne)
                {
                    if (ruptureLignePlusDeuxPositions)
                    {
                        dimensionYCellule = tableauSansTotal.EnumerateDimensionY(i).Skip(1)
                            .SaufDernier()
                            .ToList();
                    }
                    else
                    {
                        dimensionYCellule =
                            tableauSansTotal.EnumerateDimensionY(i).SaufDernier().ToList();
                    }
                }
                else if (ruptureLignePlusDeuxPositions)
                {
                    dimensionYCellule = tableauSansTotal.EnumerateDimensionY(i).Skip(1).ToList();
                }
                else
                {
                    dimensionYCellule = tableauSansTotal.EnumerateDimensionY(i).ToList();
                }

                // True when at least one non-null cell in the column has a disposition containing
                // Indicateur.
                var containIndicateurDisposition = false;
                foreach (var celluleTableur in dimensionYCellule)
                {
                    if (celluleTableur != null)
                    {
                        var dispositionCell = celluleTableur.Disposition;
                        if (dispositionCell != null && dispositionCell.Value.Has(EnumDisposition.Indicateur))
                        {
                            containIndicateurDisposition = true;
                            break;
                        }
                    }
                }

                // Stays true only if no cell is null and every cell is either marked for removal
                // or has a non-null disposition without Indicateur. So any live Indicateur cell,
                // or any cell with no disposition, keeps the column.
                var isCelluleRuptureOrNotInIndicateurColonneLigne = true;
                foreach (var celluleTableur in dimensionYCellule)
                {
                    if (celluleTableur == null)
                    {
                        isCelluleRuptureOrNotInIndicateurColonneLigne = false;
                        break;
                    }

                    if (celluleTableur.IsCelluleAEnlever)
                    {
                        continue;
                    }

                    var dispositionCellule = celluleTableur.Disposition;
                    if (dispositionCellule != null && !dispositionCellule.Value.Has(EnumDisposition.Indicateur))
                    {
                        continue;
                    }

                    isCelluleRuptureOrNotInIndicateurColonneLigne = false;
                    break;
                }

                // Example: the cells are [Indicateur cell marked for removal, cell with a
                // non-indicator disposition], so both flags are true and the column is dropped. An
                // empty cell list also qualifies, because All returns true on an empty sequence.
                if (dimensionYCellule.All(celluleTableur => celluleTableur == null ||
                                                            celluleTableur.IsCelluleAEnlever) ||
                    (containIndicateurDisposition && isCelluleRuptureOrNotInIndicateurColonneLigne))
                {
                    celluleRuptureASupprimerColonne.Add(i);
                    rupturesSupprimees = true;
                }
            }

            // When ruptureColonne is set, the last row is never tested, so it is always kept by
            // the copy below. Rows are tested on all their cells, with no trimming.
            for (var i = 0; i < tableauSansTotal.Hauteur - (ruptureColonne ? 1 : 0); i++)
            {
                var dimensionXCellule = tableauSansTotal.EnumerateDimensionX(i).ToList();

                var containIndicateurDisposition = dimensionXCellule.Any(
                    cell => cell != null && cell.Disposition != null &&
                            cell.Disposition.Value.Has(EnumDisposition.Indicateur));

                var isCelluleRuptureOrNotInIndicateurColonneLigne = true;
                foreach (var celluleTableur in dimensionXCellule)
                {
                    if (celluleTableur == null)
                    {
                        isCelluleRuptureOrNotInIndicateurColonneLigne = false;
                        break;
                    }

                    if (celluleTableur.IsCelluleAEnlever)
                    {
                        continue;
                    }

                    var dispositionCellule = celluleTableur.Disposition;
                    if (dispositionCellule != null && !dispositionCellule.Value.Has(EnumDisposition.Indicateur))
                    {
                        continue;
                    }

                    isCelluleRuptureOrNotInIndicateurColonneLigne = false;
                    break;
                }

                if (dimensionXCellule.All(celluleTableur => celluleTableur == null ||
                                                            celluleTableur.IsCelluleAEnlever) ||
                    (containIndicateurDisposition && isCelluleRuptureOrNotInIndicateurColonneLigne))
                {
                    celluleRuptureASupprimerLigne.Add(i);
                    rupturesSupprimees = true;
                }
            }

            // Each selected index removes exactly one row or column, because an index is added at
            // most once per loop.
            var heightSize = tableauSansTotal.Hauteur - celluleRuptureASupprimerLigne.Count;
            var widthSize = tableauSansTotal.Largeur - celluleRuptureASupprimerColonne.Count;

            // Both sizes are unchanged only when both lists are empty, so rupturesSupprimees is
            // false here.
            if (heightSize == tableauSansTotal.Hauteur && widthSize == tableauSansTotal.Largeur)
            {
                return (tableauSansTotal, rupturesSupprimees);
            }

            var newTableauSansTotal =
                new TableauTableurAvecRupture(widthSize, heightSize,
                    tableauSansTotal.ValeurRupture);

            // Counts the removed columns met so far during the copy; it becomes the left shift of
            // each surviving column.
            var nbInsertion = 0;
            // Only one axis of totals is adjusted. Column removals move X positions unless
            // ruptureColonnePlusDeuxPositions is set; in that case row removals move Y positions.
            if (!ruptureColonnePlusDeuxPositions)
            {
                // Removals are processed from the highest index down. A total moved left for a
                // high index then stays to the right of every lower index still to be processed.
                // Order does not matter for the later Contains checks.
                celluleRuptureASupprimerColonne.Reverse();
                foreach (var indexToRemove in celluleRuptureASupprimerColonne)
                {
                    foreach (var celluleTableur in celluleTableurTotaux)
                    {
                        var tupleCell = (FormatableValue)celluleTableur.Valeur;
                        // The start is taken in table coordinates by adding leftInsertion. It is
                        // read before any SetX, so the span tests below use the position before
                        // this removal.
                        var positionXStart = tupleCell.GetX() + leftInsertion;
                        var listIntToAdd = new List<int>();

                        // A total that starts exactly at the removed index falls into neither
                        // branch and is left as it is.
                        if (positionXStart < indexToRemove)
                        {
                            foreach (var spanCell in tupleCell.GetSpanX())
                            {
                                // A span that ends before the removed column is kept. One that
                                // ends on it flags the total for removal. One that crosses it
                                // shrinks by one. Example: start 2, span 3, removed column 3 gives
                                // 5 > 3, so the span becomes 2.
                                if (positionXStart + spanCell < indexToRemove)
                                {
                                    listIntToAdd.Add(spanCell);
                                }
                                else if (positionXStart + spanCell == indexToRemove)
                                {
                                    celluleTableur.SetIsCelluleAEnlever();
                                    listIntToAdd.Add(spanCell);
                                }
                                else
                                {
                                    listIntToAdd.Add(spanCell - 1);
                                }
                            }

                            tupleCell.SetSpanX(listIntToAdd);
                        }
                        else if (positionXStart > indexToRemove)
                        {
                            // A total to the right of the removed column moves one place left. The
                            // span tests below still use the start taken before the move.
                            tupleCell.SetX(tupleCell.GetX() - 1);

                            foreach (var spanCell in tupleCell.GetSpanX())
                            {
                                // Mirror of the left-hand case: a span that stays beyond the
                                // removed index is kept, one that lands on it flags the total, and
                                // any other span grows by one.
                                if (positionXStart + spanCell > indexToRemove)
                                {
                                    listIntToAdd.Add(spanCell);
                                }
                                else if (positionXStart + spanCell == indexToRemove)
                                {
                                    celluleTableur.SetIsCelluleAEnlever();
                                    listIntToAdd.Add(spanCell);
                                }
                                else
                                {
                                    listIntToAdd.Add(spanCell + 1);
                                }
                            }

                            tupleCell.SetSpanX(listIntToAdd);
                        }
                    }
                }
            }
            else
            {
                // Same rules as the column branch, applied to Y plus topInsertion against the
                // removed rows, highest index first. The span list is read and written through
                // GetSpanX and SetSpanX.
                celluleRuptureASupprimerLigne.Reverse();
                foreach (var indexToRemove in celluleRuptureASupprimerLigne)
                {
                    foreach (var celluleTableur in celluleTableurTotaux)
                    {
                        var tupleCell = (FormatableValue)celluleTableur.Valeur;
                        var positionYStart = tupleCell.GetY() + topInsertion;
                        var listIntToAdd = new List<int>();

                        if (positionYStart < indexToRemove)
                        {
                            foreach (var spanCell in tupleCell.GetSpanX())
                            {
                                if (positionYStart + spanCell < indexToRemove)
                                {
                                    listIntToAdd.Add(spanCell);
                                }
                                else if (positionYStart + spanCell == indexToRemove)
                                {
                                    celluleTableur.SetIsCelluleAEnlever();
                                    listIntToAdd.Add(spanCell);
                                }
                                else
                                {
                                    listIntToAdd.Add(spanCell - 1);
                                }
                            }

                            tupleCell.SetSpanX(listIntToAdd);
                        }
                        else if (positionYStart > indexToRemove)
                        {
                            // A total below the removed row moves up one place; positionYStart
                            // keeps the value from before the move.
                            tupleCell.SetY(tupleCell.GetY() - 1);

                            foreach (var spanCell in tupleCell.GetSpanX())
                            {
                                if (positionYStart + spanCell > indexToRemove)
                                {
                                    listIntToAdd.Add(spanCell);
                                }
                                else if (positionYStart + spanCell == indexToRemove)
                                {
                                    celluleTableur.SetIsCelluleAEnlever();
                                    listIntToAdd.Add(spanCell);
                                }
                                else
                                {
                                    listIntToAdd.Add(spanCell + 1);
                                }
                            }

                            tupleCell.SetSpanX(listIntToAdd);
                        }
                    }
                }
            }

            // Copies every surviving cell into the smaller table. Example: with column 1 and row 0
            // removed, the old cell [2,3] lands at [1,2].
            for (var i = 0; i < tableauSansTotal.Largeur; i++)
            {
                if (celluleRuptureASupprimerColonne.Contains(i))
                {
                    nbInsertion++;
                    continue;
                }

                // Counts the removed rows met so far in this column. It restarts at zero for each
                // column, because row removals apply to every column alike.
                var containIndicateurDispositionSum = 0;

                for (var j = 0; j < tableauSansTotal.Hauteur; j++)
                {
                    if (celluleRuptureASupprimerLigne.Contains(j))
                    {
                        containIndicateurDispositionSum++;
                        continue;
                    }

                    newTableauSansTotal[i - nbInsertion, j - containIndicateurDispositionSum] =
                        tableauSansTotal[i, j];
                }
            }

            return (newTableauSansTotal, rupturesSupprimees);
        }

        /// <summary>
        /// Builds the main grid and the two header tables (indicator headers, then dimension
        /// headers) from the model layer. It throws InterneException when flattening yields no row
        /// or an empty first row.
        /// </summary>
        private static (TableauTableur, TableauTableur, TableauTableur) BuildReportTables(
            T modelCouche,
            bool isRupture,
            ReportMiseEnForme miseEnForme,
            IReadOnlyList<ChampMiseEnForme> dimensionX,
            IReadOnlyList<ChampMiseEnForme> dimensionY,
            IReadOnlyList<ChampMiseEnForme> champsTotalGeneraux,
            IEqualityComparer<IReadOnlyTotal> indicateurComparer,
            ICollection<CelluleTableur> cellulesVideAEnlever,
            FusionneurFormat fusionneurFormat)
        {
            var indicateurs = champsTotalGeneraux;
            var alignementIndicateur = miseEnForme.AlignementIndicateur;

            // One inner list per flattened outer cell. Each inner list holds the cells along the
            // other axis.
            var tableauMaterialise = new List<List<T>>();

            // Indicators in columns come first: ComputeOffsets leaves them a label column, and
            // indicators in line (last) a label row.
            var isAlignementIndicateurPremier =
                alignementIndicateur == EnumAlignementIndicateur.Colonne;
            // Runs before flattening, on the same model layer and field lists.
            SetPremiersElements(
                modelCouche, isRupture, indicateurs, dimensionX, dimensionY);

            // The outer pass walks dimensionY when indicators are in columns, and dimensionX
            // otherwise. The inner pass on each outer cell walks the other list with the opposite
            // flag.
            foreach (var cellule in MiseAPlat(modelCouche, !isAlignementIndicateurPremier, miseEnForme,
                isAlignementIndicateurPremier ? dimensionY : dimensionX,
                -1, miseEnForme.IsPivot(), indicateurs.Any()))
            {
                tableauMaterialise.Add(MiseAPlat(cellule, isAlignementIndicateurPremier, miseEnForme,
                    isAlignementIndicateurPremier ? dimensionX : dimensionY,
                    -1, miseEnForme.IsPivot(), indicateurs.Any()));
            }

            var marginWidth = 0;
            var marginHeight = 0;

            // Label margins only exist for crossed tables and maps, and only when indicator labels
            // are shown. Line alignment adds a dimension-header column; column alignment adds an
            // indicator-header row.
            if (miseEnForme.GetTypeReport().IsIn(EnumTypeReport.TableauCroise,
                    EnumTypeReport.TableauCroiseTcd, EnumTypeReport.Carte))
            {
                marginWidth = miseEnForme.IsIndicatorLabelShown() &&
                              alignementIndicateur == EnumAlignementIndicateur.Ligne
                    ? 1
                    : 0;

                marginHeight = miseEnForme.IsIndicatorLabelShown() &&
                               isAlignementIndicateurPremier
                    ? 1
                    : 0;
            }

            // These counts are the number of fields matching ChampMiseEnForme.EnumIndicateur on
            // each axis. They give the depth of the header tables.
            var nbDimensionXChampsIndicateur =
                dimensionX.Count(ChampMiseEnForme.EnumIndicateur);
            var nbDimensionYChampsIndicateur =
                dimensionY.Count(ChampMiseEnForme.EnumIndicateur);

            if (tableauMaterialise.Count == 0 || tableauMaterialise[0].Count == 0)
            {
                throw new InterneException(
                    "Le report ne contient pas d'indicateur, ce n'est pas normal");
            }

            int width;
            int height;

            // The grid size is the sum of total counts. Along one axis it is summed over the first
            // row, where each total holds every indicator; along the other it is summed over the
            // first cell of each row.
            if (isAlignementIndicateurPremier)
            {
                // Example: indicators in columns, two indicators, and a first row whose cells have
                // 3 and 2 column totals gives width (3+2)*2 = 10. First() throws if any later row
                // is empty.
                width = tableauMaterialise[0].Select(x => x.ReadOnlyTotauxColonne.Count).Sum() * indicateurs.Count;
                height = tableauMaterialise.Select(x => x.First().ReadOnlyTotauxLigne.Count).Sum();
            }
            else
            {
                height = tableauMaterialise[0].Select(x => x.ReadOnlyTotauxLigne.Count).Sum() * indicateurs.Count;
                width = tableauMaterialise.Select(x => x.First().ReadOnlyTotauxColonne.Count).Sum();
            }

            // The indicator header table is created with the header depth as its first argument
            // and the grid width as its second. The dimension header table takes the grid height
            // first and its header depth second.
            var modelIndicateur =
                new TableauTableur(
                    nbDimensionXChampsIndicateur + marginHeight,
                    width);
            var modelDimension =
                new TableauTableur(height,
                    nbDimensionYChampsIndicateur + marginWidth);

            var mainTableau = new TableauTableur(height, width);

            if (tableauMaterialise.Count > 0)
            {
                if (miseEnForme.IsIndicatorAbove())
                {
                    // pos holds the widest extent reached by the previous indicator's pass.
                    // posYColonne adds it up, so each indicator writes its own block after the
                    // previous one.
                    var pos = 0;

                    var posYColonne = 0;

                    // With indicators above, the whole grid is walked once per indicator, and each
                    // block is offset by the extent of the previous blocks.
                    foreach (var c in indicateurs)
                    {
                        posYColonne += pos;
                        pos = 0;
                        var posXLigne = 0;

                        for (var i = 0; i < tableauMaterialise.Count; i++)
                        {
                            var posTotalColonneOrLigne = 0;
                            for (var j = 0; j < tableauMaterialise[i].Count; j++)
                            {
                                // totalPos is the position along the indicator axis, counted over
                                // all blocks. Only the first block's first slot, or the first row
                                // when the axes are swapped, counts as first line or column for
                                // header writing.
                                var totalPos = posTotalColonneOrLigne + posYColonne;
                                var isFirstLigne = (isAlignementIndicateurPremier ? totalPos : i) == 0;
                                var isFirstColonne = (!isAlignementIndicateurPremier ? totalPos : i) == 0;
                                var celluleModel = tableauMaterialise[i][j];

                                WriteCellFormat(mainTableau, modelIndicateur, modelDimension,
                                    celluleModel,
                                    miseEnForme, totalPos, posXLigne, c, dimensionX, dimensionY, indicateurs,
                                    isAlignementIndicateurPremier,
                                    isFirstColonne, isFirstLigne,
                                    tableauMaterialise[i].Count, indicateurComparer, cellulesVideAEnlever,
                                    fusionneurFormat);
                                // Each cell takes as many slots as it has totals along the
                                // indicator axis, with a minimum of one slot.
                                posTotalColonneOrLigne +=
                                    GetTotalSpan(celluleModel, isAlignementIndicateurPremier);
                            }

                            // Keeps the widest row of this pass, so the next indicator block
                            // starts past every row.
                            pos = Math.Max(pos, posTotalColonneOrLigne);
                            // The next row starts after the span of this row's first cell along
                            // the other axis.
                            posXLigne += GetTotalSpan(tableauMaterialise[i][0],
                                !isAlignementIndicateurPremier);
                        }
                    }
                }
                else
                {
                    // Otherwise the indicators are interleaved: every cell writes each indicator
                    // at consecutive positions posX, posX+1, and so on.
                    var posX = 0;
                    var posY = 0;
                    int posSimplificationDeLaFusion2;

                    foreach (var currentLigne in tableauMaterialise)
                    {
                        posX = 0;

                        posSimplificationDeLaFusion2 = 0;

                        foreach (var cellule in currentLigne)
                        {
                            // posX advances by this multiplier after the indicators are written.
                            // posY advances by the largest cross-axis multiplier in the row, so a
                            // taller cell pushes the next row further down.
                            var cellSize = GetIndicatorMultiplier(cellule, isAlignementIndicateurPremier,
                                alignementIndicateur, true, indicateurs.Count);

                            posSimplificationDeLaFusion2 = Math.Max(
                                GetIndicatorMultiplier(cellule, !isAlignementIndicateurPremier,
                                    alignementIndicateur, false, indicateurs.Count),
                                posSimplificationDeLaFusion2);

                            for (var i = 0; i < indicateurs.Count; i++)
                            {
                                var champIndicateur = indicateurs[i];

                                // Line and column swap roles with the alignment. In column
                                // alignment, the first line is the slot at posX+i == 0 and the
                                // first column is the row at posY == 0.
                                var isFirstLine = (isAlignementIndicateurPremier ? posX + i : posY) == 0;
                                var isFirstColumn = (!isAlignementIndicateurPremier ? posX + i : posY) == 0;

                                WriteCellFormat(mainTableau, modelIndicateur, modelDimension,
                                    cellule,
                                    miseEnForme, posX + i, posY, champIndicateur, dimensionX, dimensionY,
                                    indicateurs,
                                    isAlignementIndicateurPremier,
                                    isFirstColumn, isFirstLine, currentLigne.Count, indicateurComparer,
                                    cellulesVideAEnlever, fusionneurFormat);
                            }

                            posX += cellSize;
                        }

                        posY += posSimplificationDeLaFusion2;
                    }
                }
            }

            return (mainTableau, modelIndicateur, modelDimension);
        }

        /// <summary>
        /// Gives the number of slots a cell takes: its column total count when indicateurDansLigne
        /// is set, otherwise its line total count. A null or empty list counts as 1, so a cell
        /// without totals still takes one slot.
        /// </summary>
        private static int GetTotalSpan(T modelCouche, bool indicateurDansLigne)
        {
            if (indicateurDansLigne)
            {
                if (modelCouche.ReadOnlyTotauxColonne != null &&
                    modelCouche.ReadOnlyTotauxColonne.Count > 0)
                {
                    return modelCouche.ReadOnlyTotauxColonne.Count;
                }
            }
            else if (modelCouche.ReadOnlyTotauxLigne != null &&
                    modelCouche.ReadOnlyTotauxLigne.Count > 0)
            {
                return modelCouche.ReadOnlyTotauxLigne.Count;
            }

            return 1;
        }

        /// <summary>
        /// Returns a new table of the wished size that holds the overlapping top-left part of the
        /// source. It works for both shrinking and growing. Example: 5x4 into 3x6 copies 3x4 cells,
        /// and the two extra rows keep the constructor's content.
        /// </summary>
        private static TableauTableur ResizeTable(TableauTableur tableauAReduire, int wishedWidth,
            int wishedHeight)
        {
            var newTableauTableur =
                new TableauTableur(wishedWidth, wishedHeight);

            var maxIndice1 =
                Math.Min(wishedWidth, tableauAReduire.Largeur);
            var maxIndice2 =
                Math.Min(wishedHeight, tableauAReduire.Hauteur);

            for (var i = 0; i < maxIndice1; i++)
            {
                for (var j = 0; j < maxIndice2; j++)
                {
                    newTableauTableur[i, j] = tableauAReduire[i, j];
                }
            }

            return newTableauTableur;
        }

        /// <summary>
        /// Writes one cell of the grid. Header cells are written only on the first line and first
        /// column, and the main table is written every time. The three tables and
        /// cellulesVideAEnlever are changed in place and belong to the caller.
        /// </summary>
        private static void WriteCellFormat(
            TableauTableur tableauPrincipale,
            TableauTableur tableauIndicateur,
            TableauTableur tableauDimension,
            T cellule,
            ReportMiseEnForme miseEnForme,
            int indiceGlobal,
            int indiceLocal,
            ChampMiseEnForme champForme,
            IReadOnlyList<ChampMiseEnForme> dimensionX,
            IReadOnlyList<ChampMiseEnForme> dimensionY,
            IReadOnlyCollection<ChampMiseEnForme> champsTotalGeneraux,
            bool indicateurDansLigne,
            bool isFirstColonne,
            bool isFirstLigne,
            int sizeColonneOrLine,
            IEqualityComparer<IReadOnlyTotal> indicateurComparer,
            ICollection<CelluleTableur> cellulesVideAEnlever,
            FusionneurFormat fusionneurFormat)
        {
            var nbIndicateurMesure = champsTotalGeneraux.Count;

            int indexGlobal;
            int indexLocal;

            // When indicators are in line, the position along the indicator axis becomes the local
            // index and the other position becomes the global index. Each writer then always
            // receives the index for the axis it fills.
            if (indicateurDansLigne)
            {
                indexGlobal = indiceLocal;
                indexLocal = indiceGlobal;
            }
            else
            {
                indexGlobal = indiceGlobal;
                indexLocal = indiceLocal;
            }

            // Cell extents on both axes are computed with the flag false, unlike the posX step in
            // BuildReportTables, which passes true.
            var widthSizeTotalTable = GetIndicatorMultiplier(cellule, indicateurDansLigne,
                miseEnForme.AlignementIndicateur, false, nbIndicateurMesure);
            var heightSizeTotalTable = GetIndicatorMultiplier(cellule, !indicateurDansLigne,
                miseEnForme.AlignementIndicateur, false, nbIndicateurMesure);

            // Dimension headers go into tableauDimension along the global index. They are written
            // once per position, from the first line only, so cells further down do not write them
            // again.
            if (isFirstLigne)
            {
                WriteFormattedCells(indicateurDansLigne, cellule, miseEnForme, dimensionY,
                    tableauDimension, indexGlobal, widthSizeTotalTable, champForme.Nom, nbIndicateurMesure,
                    dimensionX.Count, cellulesVideAEnlever, fusionneurFormat);
            }

            // Indicator headers go into tableauIndicateur along the local index, from the first
            // column only.
            if (isFirstColonne)
            {
                FillReportCells(indicateurDansLigne, cellule, miseEnForme, dimensionX,
                    tableauIndicateur, indexLocal, widthSizeTotalTable, champForme.Nom, nbIndicateurMesure,
                    cellulesVideAEnlever, fusionneurFormat);
            }

            // The values always go into the main table. The total number of dimension fields on
            // both axes is passed as a single count.
            FillTotalCells(
                indicateurDansLigne,
                cellule,
                miseEnForme,
                champsTotalGeneraux,
                tableauPrincipale,
                indexGlobal,
                indexLocal,
                widthSizeTotalTable,
                heightSizeTotalTable,
                champForme,
                dimensionY.Count + dimensionX.Count,
                nbIndicateurMesure,
                sizeColonneOrLine,
                indicateurComparer,
                cellulesVideAEnlever,
                fusionneurFormat);
        }
    }
}
