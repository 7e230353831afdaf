/*
 * Turns a crossed Excel-style grid, stored as rows of cells, into flat records of row-axis
 * headers, column-axis headers and indicator values. GetVisualisation returns an empty list for an
 * empty table or one with no indicator, row or column flags, the input itself in listing mode, and
 * otherwise the crossed result. GetVisualiationTableauCroise splits off trailing zone values,
 * expands greyed cells, picks a CrossingMode from where the indicator cells sit, then walks the
 * data area from the first indicator cell; the readers take cells by (column, row) and raise a
 * shared flag that drops any record touching a greyed cell.
 */
using MyCore.FW.Helper;
using MyKernel.BI.BI.Classe;

namespace MyKernel.BI.Moteur;


public static class MoteurDecroisement
{
    /// <summary>
    /// Chosen from the indicator cells' positions; it sets how the walk steps and where each
    /// indicator's value is read relative to the current cell.
    /// </summary>
    private enum CrossingMode
    {
        BlocsHorizontaux = 0,
        ColonnesContigues = 1,
        BlocsVerticaux = 2,
        LignesContigues = 3,
    }

    public static List<List<object?>> GetVisualisation(List<List<object?>> tableauDonnee, IReadOnlyConfigurationExcel configurationExcel, int nbZone)
    {
        // Cas tableau Vide -> Pas de visualisation
        if (!tableauDonnee.Any())
        {
            return new();
        }

        // Listing mode returns the same list instance, not a copy.
        if (configurationExcel.IsModeListing)
        {
            return tableauDonnee;
        }

        // Si le tableau contient un indicateur, une ligne ou une colonne on fait le croisement :
        if (configurationExcel.GetCellulesFlagIndicateur().Count != 0
            || configurationExcel.GetCellulesFlagColonne().Count != 0
            || configurationExcel.GetCellulesFlagLigne().Count != 0)
        {
            return GetVisualiationTableauCroise(tableauDonnee, configurationExcel, nbZone);
        }

        return new();
    }

    private static List<List<object?>> GetVisualiationTableauCroise(IReadOnlyList<List<object?>> enregistrements, IReadOnlyConfigurationExcel configuration, int nbZone)
    {
        //====================================
        // DECROISEMENT TABLEAU EXPLO EXCEL  |
        //====================================

        if (configuration.GetCellulesFlagIndicateur().Count == 0)
        {
            return new();
        }

        // Each record is split: its last nbZone values go to tableauZone and the rest to
        // tableauLigne, so with 10 values and nbZone 2, columns 0 to 7 form the grid.
        var tableauLigne = new List<List<object?>>();
        var tableauZone = new List<List<object?>>();

        foreach (var enregistrementCourant in enregistrements)
        {
            var ligneCourante = new List<object?>();
            var zoneCourante = new List<object?>();
            tableauLigne.Add(ligneCourante);
            tableauZone.Add(zoneCourante);
            for (var j = 0; j < enregistrementCourant.Count; j++)
            {
                var val = enregistrementCourant[j];
                if (j < enregistrementCourant.Count - nbZone)
                {
                    ligneCourante.Add(val);
                }
                else
                {
                    zoneCourante.Add(val);
                }
            }
        }

        // Valeurs de zone ajoutées en fin de chaque ligne visualisée
        var ledti = new List<object?>();
        // The zone values come from the second record, and only when there are at least two
        // records and the first one has zone values; otherwise nothing is appended later.
        if (tableauZone.Count > 1 && tableauZone[0].Count > 0)
        {
            for (var j = 0; j < nbZone; j++)
            {
                ledti.Add(tableauZone[1][j]);
            }
        }

        // The first indicator in sorted grid order sets the start row and column of the data area.
        var cpti = configuration.GetCellulesFlagIndicateur().OrderBy(e => e).First();
        // ledts holds the X of each row-axis cell and cpts the Y of each column-axis cell, both in
        // sorted cell order.
        var ledts = new List<int>();
        var cpts = new List<int>();

        // Les cellule vide sont grisé
        var cellulesGrised = new List<Tuple<int, int>>();

        // Les Axes lignes
        foreach (var axe in configuration.GetCellulesFlagLigne().OrderBy(e => e).ToList())
        {
            ledts.Add(axe.X);
        }

        //Les Axes colonnes
        foreach (var axec in configuration.GetCellulesFlagColonne().OrderBy(e => e).ToList())
        {
            cpts.Add(axec.Y);
        }

        //Les Indicateurs
        var cptsInds = configuration.GetCellulesFlagIndicateur().OrderBy(e => e).Select(e => new Tuple<int, int>(e.X, e.Y)).ToList();

        // Liste des cellules grisées
        if (tableauLigne.Any())
        {
            // Greyed markers are expanded into (column, row) tuples: X of -1 greys row Y across
            // the first line's width, Y of -1 greys column X over every row.
            var nbLigne = tableauLigne.Count;
            var nbCol = tableauLigne[0].Count;
            foreach (var cell in configuration.GetCellulesGrised())
            {
                // cas Ensemble de la ligne
                if (cell.X == -1)
                {
                    for (var i = 0; i < nbCol; i++)
                    {
                        cellulesGrised.Add(new Tuple<int, int>(i, cell.Y));
                    }
                    continue;
                }

                // Cas Ensemble de la colonne
                if (cell.Y == -1)
                {
                    for (var i = 0; i < nbLigne; i++)
                    {
                        cellulesGrised.Add(new Tuple<int, int>(cell.X, i));
                    }
                    continue;
                }
                cellulesGrised.Add(new Tuple<int, int>(cell.X, cell.Y));
            }
        }

        // Disposition des indicateurs
        var ligneDepart = cpti.Y;
        var colonneDepart = cpti.X;
        // BlocsVerticaux is kept for a single indicator or when no other test holds; the checks
        // run in order, so contiguous columns win over contiguous rows.
        var mode = CrossingMode.BlocsVerticaux;
        if (cptsInds.Count > 1)
        {
            // Indicateurs sur des colonnes contiguës
            if (EnumerableHelper.IsContinu(cptsInds.Select(e => e.Item1).OrderBy(e => e)))
            {
                mode = CrossingMode.ColonnesContigues;
            }

            // Indicateurs sur des lignes contiguës
            else if (EnumerableHelper.IsContinu(cptsInds.Select(e => e.Item2).OrderBy(e => e)))
            {
                mode = CrossingMode.LignesContigues;
            }

            // Indicateurs sur la même ligne
            else if (EnumerableHelper.AreAllEquals(cptsInds.Select(e => e.Item2)))
            {
                mode = CrossingMode.BlocsHorizontaux;
            }
        }

        var visualisation = new List<List<object?>>();
        // With several indicators, hauteurBloc is ligneDepart plus the row gap between the first
        // two: starting at row 3 with indicators at rows 3 and 8, it is 8, so the vertical walk
        // covers rows 3 to 7.
        var hauteurBloc = cptsInds.Count > 1
            ? cptsInds[1].Item2 - cptsInds[0].Item2 + ligneDepart
            : tableauLigne.Count;

        var hauteur = mode == CrossingMode.BlocsVerticaux ? hauteurBloc : tableauLigne.Count;

        // LignesContigues steps over as many rows as there are indicators, since each step reads
        // one row per indicator; a row is skipped when the configuration's greyed cells contain
        // (-1, row).
        for (var dli = ligneDepart; dli < hauteur; dli += mode == CrossingMode.LignesContigues ? cptsInds.Count : 1)
        {
            if (configuration.GetCellulesGrised().Contains(new PointPersistant(-1, dli)))
            {
                continue;
            }
            var lineCourante = tableauLigne[dli];

            // adroite is the exclusive end column: in BlocsHorizontaux with several indicators it
            // is colonneDepart plus the column gap between the first two, otherwise the current
            // line's length.
            var adroite = mode switch
            {
                CrossingMode.BlocsHorizontaux => cptsInds.Count > 1
                    ? cptsInds[1].Item1 - cptsInds[0].Item1 + colonneDepart
                    : lineCourante.Count,
                CrossingMode.ColonnesContigues or CrossingMode.BlocsVerticaux or CrossingMode.LignesContigues => lineCourante.Count,
                _ => 0,
            };

            // ColonnesContigues steps over as many columns as there are indicators; columns greyed
            // with a Y of -1 are skipped.
            for (var dri = colonneDepart; dri < adroite; dri += mode == CrossingMode.ColonnesContigues ? cptsInds.Count : 1)
            {
                if (configuration.GetCellulesGrised().Contains(new PointPersistant(dri, -1)))
                {
                    continue;
                }

                var dontaddrecinterrompu = false;
                var recordBrut = new List<object?>();

                // Row-axis values are read at each axis column in the current row, column-axis
                // values at each axis row in the current column.
                foreach (var element in ledts)// elements de la ligne
                {
                    recordBrut.Add(GetValue(element, dli, tableauLigne, cellulesGrised, ref dontaddrecinterrompu));
                }

                foreach (var element in cpts)// elements de la colonne
                {
                    recordBrut.Add(GetValueColonne(dri, element, tableauLigne, cellulesGrised, ref dontaddrecinterrompu));
                }

                for (var indexIndicateur = 0; indexIndicateur < cptsInds.Count; indexIndicateur++)// indicateurs
                {
                    // tailleBloc is the offset between consecutive indicators' blocks: the row gap
                    // in BlocsVerticaux, such as 8 - 3 = 5, otherwise adroite - colonneDepart.
                    var tailleBloc = mode == CrossingMode.BlocsVerticaux ? hauteurBloc - ligneDepart : adroite - colonneDepart;
                    recordBrut.Add(GetValue(dri, dli, tableauLigne, indexIndicateur, tailleBloc, mode, cellulesGrised, ref dontaddrecinterrompu));
                }

                // A record with any greyed cell, axis headers included, is dropped whole; cells
                // out of range only give null.
                if (!dontaddrecinterrompu)
                {
                    visualisation.Add(recordBrut);
                }
            }
        }

        if (nbZone > 0)
        {
            foreach (var line in visualisation)
            {
                // Every line gets the same zone values, which may be none when ledti stayed empty.
                line.AddRange(ledti);
            }
        }

        return visualisation;
    }

    /// <summary>
    /// Reads tableau[j][i], i being the column and j the row; a greyed cell sets the drop flag and
    /// gives null, an out-of-range cell gives null without it.
    /// </summary>
    private static object? GetValue(int i, int j, IReadOnlyList<List<object?>> tableau, ICollection<Tuple<int, int>> cellulesGrised, ref bool dontaddrecinterrompu)
    {
        if (cellulesGrised.Contains(new Tuple<int, int>(i, j)))
        {
            dontaddrecinterrompu = true;
            return null;
        }

        if (tableau.Count <= j || tableau[j].Count <= i)
        {
            return null;
        }

        return tableau[j][i];
    }

    private static object? GetValueColonne(int i, int j, IReadOnlyList<List<object?>> tableau, ICollection<Tuple<int, int>> cellulesGrised, ref bool dontaddrecinterrompu)
    {
        if (cellulesGrised.Contains(new Tuple<int, int>(i, j)))
        {
            dontaddrecinterrompu = true;
            return null;
        }

        if (tableau.Count <= j || tableau[j].Count <= i)
        {
            return null;
        }

        return tableau[j][i];
    }

    /// <summary>
    /// Offsets the current cell into the indicator's own block: in ColonnesContigues at column 4,
    /// indicator 2 is read at column 6; in BlocsVerticaux with tailleBloc 5, indicator 1 is read 5
    /// rows below.
    /// </summary>
    private static object? GetValue(int colonne, int ligne, IReadOnlyList<List<object?>> tableau, int indexIndicateur, int tailleBloc, CrossingMode mode, IEnumerable<Tuple<int, int>> cellulesGrised, ref bool dontaddrecinterrompu)
    {
        var i = colonne;
        var j = ligne;
        switch (mode)
        {
            case CrossingMode.BlocsHorizontaux:
                i = colonne + (indexIndicateur * tailleBloc);
                break;
            case CrossingMode.ColonnesContigues:
                i = colonne + indexIndicateur;
                break;
            case CrossingMode.BlocsVerticaux:
                j = ligne + (indexIndicateur * tailleBloc);
                break;
            case CrossingMode.LignesContigues:
                j = ligne + indexIndicateur;
                break;
            default: return null;
        }

        if (cellulesGrised.Contains(new Tuple<int, int>(i, j)))
        {
            dontaddrecinterrompu = true;
            return null;
        }

        return tableau.Count <= j || tableau[j].Count <= i ? null : tableau[j][i];
    }
}
