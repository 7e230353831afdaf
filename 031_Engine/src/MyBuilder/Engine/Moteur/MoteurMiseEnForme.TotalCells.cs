/*
 * Lays out the total and indicator cells of a spreadsheet grid for one source cell, choosing for
 * each cell a value, a display mask, a format and alerts. FillTotalCells either walks a maxY by
 * maxX block where a total from one axis meets a total from the other, reading each value through
 * GetIndicateurValeurEtMasque, or writes a single cell for the FichePaysage disposition.
 * FillRowCells writes one field's row, spreading row totals across columns and moving the caller's
 * column offset forward through ref id2. Formats come from ResolveFormat or from a delegate the
 * caller supplies, and every cell is built by CreateCell, which can wrap the value in the field's
 * hyperlink template. Formula fields (EnumCalcul.Tableur) get formula text in place of their value
 * and a normalized mask, and FillTotalCells also adds those cells to the caller's collection of
 * cells to check.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MyBuilder.Engine.Interface;
using MyBuilder.Engine.Moteur.Execution;
using MyBuilder.Engine.Moteur.Helper;
using MyBuilder.Engine.Moteur.Interface;
using MyBuilder.Engine.MyEnum;
using MyCore.FW.Helper;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Execution.Classe;
using MyKernel.BI.Moteur.Classe;
using MyTableur.FW.FW.Interface;
using MyTableur.FW.FW.MyEnum;

namespace MyBuilder.Engine.Moteur
{
  public static partial class MoteurMiseEnForme<T> where T : ICelluleMoteurMiseEnForme<T>
  {
    /// <summary>
    /// Writes one indicator field's total cells for currentCellule into tableau, starting at (id,
    /// id2). Outside FichePaysage, row index i picks a total from one axis and column index j a
    /// total from the other, and each pair gives one cell. In FichePaysage only the cell at (id,
    /// id2) is written, and it gets a chart key when the report runs with a chart. Formula cells
    /// are added to dictionaryPourCellulesAVerifier.
    /// </summary>
    private static void FillTotalCells(bool vertical, T currentCellule, ReportMiseEnForme reportMiseEnForme, IReadOnlyCollection<ChampMiseEnForme> enregistrement, TableauTableur tableau, int id, int id2, int maxY, int maxX, ChampMiseEnForme structure, int nbTotauxGeneraux, int nbColonnesSelect, int calculNbLigneSelect,
                              IEqualityComparer<IReadOnlyTotal> totalComparer,ICollection<CelluleTableur> dictionaryPourCellulesAVerifier, FusionneurFormat fusionneurFormat)
    {
      int rangIndicateur = structure.GetIndicatorRank();
      // General totals sit before the listing fields in the record, so the value index is shifted
      // by their count: listing position 2 with 1 general total reads index 3.
      int indexDansEnregistrement = structure.GetListingPosition() + nbTotauxGeneraux;
      IReadOnlyFormat format = ResolveFormat(reportMiseEnForme, currentCellule.Disposition, structure, fusionneurFormat);
      // Only the field's alerts that match this cell's disposition are kept.
      IReadOnlyCollection<IAlerte> alertes = GetAlertesByDisposition(currentCellule.Disposition, structure.GetAlerts());
      if (currentCellule.Disposition != EnumDisposition.FichePaysage)
      {
        FormatableValue formatableValue = null;
        //recherche totaux sur ligne/colonne
        List<IReadOnlyTotal> readOnlyTotaux;
        List<IReadOnlyTotal> readOnlyMiddleTotaux;
        // When not vertical, column totals run along j and row totals along i; vertical swaps
        // them. Totals flagged IsBaseSurSource are dropped, and a null list becomes an empty one
        // so the Count checks below still work.
        if (!vertical)
        {
          readOnlyTotaux = currentCellule.ReadOnlyTotauxColonne != null ? currentCellule.ReadOnlyTotauxColonne.Where(x => !x.IsBaseSurSource).ToList() : new List<IReadOnlyTotal>();
          readOnlyMiddleTotaux = currentCellule.ReadOnlyTotauxLigne != null ? currentCellule.ReadOnlyTotauxLigne.Where(x => !x.IsBaseSurSource).ToList() : new List<IReadOnlyTotal>();
        }
        else
        {
          readOnlyTotaux = currentCellule.ReadOnlyTotauxLigne != null ? currentCellule.ReadOnlyTotauxLigne.Where(x => !x.IsBaseSurSource).ToList() : new List<IReadOnlyTotal>();
          readOnlyMiddleTotaux = currentCellule.ReadOnlyTotauxColonne != null ? currentCellule.ReadOnlyTotauxColonne.Where(x => !x.IsBaseSurSource).ToList() : new List<IReadOnlyTotal>();
        }
        // The loops cover the whole maxY by maxX block even when there are fewer totals; an index
        // past the end of a list leaves that total null, and GetIndicateurValeurEtMasque then
        // reads through the other axis alone.
        for (var i = 0; i < maxY; i++)
        {
          for (var j = 0; j < maxX; j++)
          {
            IReadOnlyTotal readOnlyMiddleTotal = null;
            if (readOnlyMiddleTotaux.Count > i)
            {
              readOnlyMiddleTotal = readOnlyMiddleTotaux[i];
            }
            IReadOnlyTotal readOnlyTotal = null;
            if (readOnlyTotaux.Count > j)
            {
              readOnlyTotal = readOnlyTotaux[j];
            }

            // The field's own mask is the default; it is replaced by the native standard mask when
            // the value comes from a count aggregation.
            string masque = structure.GetDisplayMask().MasqueNatif;
            (object value, var enumMasque) = GetIndicateurValeurEtMasque(currentCellule, structure.GetCalculation(), totalComparer, indexDansEnregistrement, readOnlyMiddleTotal, readOnlyTotal);
            if (enumMasque.HasValue)
            {
              masque = MasqueAffichageHelper.GetMasqueNatif(enumMasque.Value);
            }
            // When indicators are not laid out above, each indicator step spans nbColonnesSelect
            // positions, so i is scaled: i = 2 with 3 selected columns gives an offset of 6.
            var indexIntersection = i;
            if (!reportMiseEnForme.IsIndicatorAbove())
            {
              indexIntersection *= nbColonnesSelect;
            }
            bool isFromRupture = false;
            if (structure.GetCalculation() == EnumCalcul.Tableur)
            {
              // Maps each field identifier to its position in enregistrement so the formula
              // builder can refer to fields; the map is rebuilt on every pass.
              var controlesPourRupture = new Dictionary<string, int>();
              controlesPourRupture.AddRange(enregistrement.Select((x, index) => new KeyValuePair<string, int>(x.Identifiant, index)));
              // The formula from the previous pass (null on the first pass) is passed back in,
              // together with this cell's own grid coordinates, so the formula can be built
              // relative to the cell.
              formatableValue = BuildFormatedFormule(reportMiseEnForme.IsIndicatorAbove(), rangIndicateur, controlesPourRupture, calculNbLigneSelect, structure.GetFormulaDisplay().GetValueOrDefault(), formatableValue, vertical, id + indexIntersection, id2 + j);
              value = formatableValue;
              isFromRupture = true;
              // Formula cells get a normalized mask in place of the field mask.
              masque = NormalizeMasque(masque);
            }

            CelluleTableur celluleTableur = CreateCell(currentCellule.Enregistrement, format, value, structure.GetHyperlink(), masque,
                                                  currentCellule.Disposition, alertes, null, false);
            // Only formula cells are added to the collection of cells to check.
            if (isFromRupture)
            {
              dictionaryPourCellulesAVerifier.Add(celluleTableur);
            }
            // vertical swaps the axes: j moves along the first grid index and the intersection
            // offset along the second; otherwise it is the reverse.
            int ligne = vertical ? id + j : id + indexIntersection;
            int colonne = vertical ? id2 + indexIntersection : id2 + j;
            SetCelluleIfInBounds(tableau, ligne, colonne, celluleTableur);

            // For variation or difference fields, the cell is flagged for removal when the source
            // cell asks to hide this indicator's first element.
            if (structure.IsVariation() || structure.IsDifference())
            {
              if (currentCellule.IsIndicateurCacherPremierElement(structure.Identifiant))
              {
                tableau[ligne, colonne].SetIsCelluleAEnlever();
              }
            }
          }
        }
        // Only the FichePaysage disposition reaches the single-cell layout below.
        return;
      }
      // id is the first index of the grid (below Largeur) and id2 the second (below Hauteur), as
      // SetCelluleIfInBounds and tableau[id, id2] below use them.
      if (id < tableau.Largeur && id2 < tableau.Hauteur)
      {
        // The single cell's value is read without any total.
        object valeur = currentCellule.GetValeur(indexDansEnregistrement);
        string masqueFiche = structure.GetDisplayMask().MasqueNatif;
        bool isFromRupture = false;
        if (structure.GetCalculation() == EnumCalcul.Tableur)
        {
          var controlesPourRupture = new Dictionary<string, int>();
          controlesPourRupture.AddRange(enregistrement.Select((x, index) => new KeyValuePair<string, int>(x.Identifiant, index)));
          // Unlike the grid case, no previous formula is passed, and the formula is placed at (id,
          // id2).
          valeur = BuildFormatedFormule(reportMiseEnForme.IsIndicatorAbove(), rangIndicateur, controlesPourRupture, calculNbLigneSelect, structure.GetFormulaDisplay().GetValueOrDefault(), null, vertical, id, id2);
          isFromRupture = true;
          masqueFiche = NormalizeMasque(masqueFiche);
        }
        string structureEnregistrement = null;
        bool isCelluleDependanteDeLaValeur = true;
        // When a chart is produced, a key for the cell is built by joining record values with a
        // separator taken from the string cache.
        if (reportMiseEnForme.RunsWithChart())
        {
          // Only formula fields are counted. Column-axis charts take the first nbChampsLigne
          // record values; other charts take the next nbChampsColonne values, starting just after
          // those.
          int nbChampsLigne = reportMiseEnForme.ChampsLigne.Count(x => x.GetCalculation() == EnumCalcul.Tableur);
          int nbChampsColonne = reportMiseEnForme.ChampsColonne.Count(x => x.GetCalculation() == EnumCalcul.Tableur);
          if (reportMiseEnForme.IsChartColumnAxis())
          {
            for (var k = 0; k < nbChampsLigne; k++)
            {
              if (!string.IsNullOrEmpty(structureEnregistrement))
              {
                structureEnregistrement += IdStringCache.ahf(-1608180648);
              }
              structureEnregistrement += currentCellule.Enregistrement[k]?.ToString();
            }
            // When the indicator alignment matches the axis in use, the field name is added to the
            // key, first if indicators are above and last otherwise: values A and B with name N
            // give N, A, B or A, B, N, joined by the separator.
            if (reportMiseEnForme.AlignementIndicateur == EnumAlignementIndicateur.Ligne)
            {
              if (reportMiseEnForme.IsIndicatorAbove())
              {
                structureEnregistrement = structure.Nom + IdStringCache.ahf(-1608180648) + structureEnregistrement;
              }
              else
              {
                if (!string.IsNullOrEmpty(structureEnregistrement))
                {
                  structureEnregistrement += IdStringCache.ahf(-1608180648);
                }
                structureEnregistrement += structure.Nom;
              }
            }
          }
          else
          {
            for (var k = 0; k < nbChampsColonne; k++)
            {
              if (!string.IsNullOrEmpty(structureEnregistrement))
              {
                structureEnregistrement += IdStringCache.ahf(-1608180648);
              }
              structureEnregistrement += currentCellule.Enregistrement[k + nbChampsLigne]?.ToString();
            }
            if (reportMiseEnForme.AlignementIndicateur == EnumAlignementIndicateur.Colonne)
            {
              if (reportMiseEnForme.IsIndicatorAbove())
              {
                structureEnregistrement = structure.Nom + IdStringCache.ahf(-1608180648) + structureEnregistrement;
              }
              else
              {
                if (!string.IsNullOrEmpty(structureEnregistrement))
                {
                  structureEnregistrement += IdStringCache.ahf(-1608180648);
                }
                structureEnregistrement += structure.Nom;
              }
            }
          }
          // A key made only of whitespace becomes empty; any other key is trimmed.
          structureEnregistrement = !string.IsNullOrWhiteSpace(structureEnregistrement) ? structureEnregistrement.Trim() : string.Empty;
          // The value-dependence flag is cleared for fields that are active in the chart.
          isCelluleDependanteDeLaValeur = !structure.IsActiveForChart();
        }
        SetCelluleIfInBounds(tableau, id, id2, CreateCell(currentCellule.Enregistrement, format, valeur, structure.GetHyperlink(), masqueFiche,
                                                          currentCellule.Disposition, alertes, structureEnregistrement, isCelluleDependanteDeLaValeur));
        if (isFromRupture)
        {
          // The formula cell is added to the check collection.
          dictionaryPourCellulesAVerifier.Add(tableau[id, id2]);
        }
        if (structure.IsVariation() || structure.IsDifference())
        {
          if (currentCellule.IsIndicateurCacherPremierElement(structure.Identifiant))
          {
            tableau[id, id2].SetIsCelluleAEnlever();
          }
        }
      }
    }

    /// <summary>
    /// Reads the value where an abscissa total meets an ordinate total. With no usable totals on
    /// either axis it returns the value under the default sum total. With one total missing it
    /// reads through the other, and with both present it reads a value only when totalComparer
    /// finds them equal; otherwise the value stays null. Count aggregations return the standard
    /// mask, and in every other case the mask is null.
    /// </summary>
    public static (object, EnumMasqueAffichage?) GetIndicateurValeurEtMasque(T currentCellule, EnumCalcul calcul, IEqualityComparer<IReadOnlyTotal> totalComparer, int indexDansEnregistrement, IReadOnlyTotal totalAbscisse, IReadOnlyTotal totalOrdonnee)
    {
      EnumMasqueAffichage? masque = null;
      object valeur = null;
      // Totals flagged IsBaseSurSource are ignored when deciding whether any totals exist.
      if ((currentCellule.ReadOnlyTotauxLigne == null || currentCellule.ReadOnlyTotauxLigne.Count(x => !x.IsBaseSurSource) == 0)
          && (currentCellule.ReadOnlyTotauxColonne == null || currentCellule.ReadOnlyTotauxColonne.Count(x => !x.IsBaseSurSource) == 0))
      {
        valeur = currentCellule.GetValeur(indexDansEnregistrement, TotalDefaults.GetTotalSomme());
        return (valeur, masque);
      }
      // Past the check above, at least one axis has totals; a missing abscissa total means the
      // value is read through the ordinate total alone.
      if (totalAbscisse == null)
      {
        valeur = currentCellule.GetValeur(indexDansEnregistrement, totalOrdonnee);
        if (totalOrdonnee.AgregationGenerale.IsIn(EnumAgregation.NombreDe, EnumAgregation.NombreDeSansDoublon))
        {
          masque = EnumMasqueAffichage.MasqueStandard;
        }
      }
      else if (totalOrdonnee == null)
      {
        valeur = currentCellule.GetValeur(indexDansEnregistrement, totalAbscisse);
        if (totalAbscisse.AgregationGenerale.IsIn(EnumAgregation.NombreDe, EnumAgregation.NombreDeSansDoublon))
        {
          masque = EnumMasqueAffichage.MasqueStandard;
        }
      }
      else if (totalComparer.Equals(totalOrdonnee, totalAbscisse))
      {
        // Both totals are equal, so the abscissa one is enough to read the value. When two present
        // totals differ, valeur stays null.
        valeur = currentCellule.GetValeur(indexDansEnregistrement, totalAbscisse);
        if (totalAbscisse.AgregationGenerale.IsIn(EnumAgregation.NombreDe, EnumAgregation.NombreDeSansDoublon))
        {
          masque = EnumMasqueAffichage.MasqueStandard;
        }
      }
      // A formula field with no value read from a total falls back to the raw record entry at the
      // same index.
      if (valeur == null && calcul == EnumCalcul.Tableur)
      {
        valeur = currentCellule.Enregistrement[indexDansEnregistrement];
      }
      return (valeur, masque);
    }

    /// <summary>
    /// Starts from the report's format for the disposition and merges in the field's custom format
    /// for indicator dispositions (horizontal or vertical). For need dispositions it merges only
    /// when the field's format covers totals, and every other disposition keeps the report's
    /// format.
    /// </summary>
    private static IReadOnlyFormat ResolveFormat(ReportMiseEnForme report, EnumDisposition disposition, ChampMiseEnForme structure, FusionneurFormat fus)
    {
      var r = report.GetFormat(disposition, fus);
      if (disposition.IsIn(EnumDisposition.Indicateur | EnumDisposition.Horizontal, EnumDisposition.Indicateur | EnumDisposition.Vertical))
      {
        r = fus.Fusionner(r, structure.GetCustomFormat(), isFormatAvanced: false);
      }
      else if ((disposition.IsIn(EnumDisposition.Besoin | EnumDisposition.Horizontal, EnumDisposition.Besoin  | EnumDisposition.Vertical)) && structure.FormatIncludesTotal())
      {
        r = fus.Fusionner(r, structure.GetCustomFormat(), isFormatAvanced: false);
      }
      return r;
    }

    /// <param name="formatFunc">appelé pour chaque total lorsqu'il y en a , ou une fois pour la structure si il n'y a pas de total</param>
    private static void FillRowCells(TableauTableur tableau, ReportMiseEnForme reportMiseEnForme, T currentCellule, int lineIndex, int maxY, ref int id2, ChampMiseEnForme structure, IReadOnlyCollection<ChampMiseEnForme> enregistrement, bool isFirstElement, Func<ValueTuple<EnumDisposition, ChampMiseEnForme>, IReadOnlyFormat> formatFunc)
    {
      // Writes one field's cells for the row lineIndex. Fiche dispositions are mapped to an
      // indicator or need disposition only to choose the format; the cells keep the source cell's
      // own disposition. With row totals (outside FichePaysage) one cell per total is written
      // starting at column maxY + id2; otherwise a single cell is written at maxY + id2.
      object valeur;
      string structureEnregistrement = null;
      bool isCelluleDependanteDeLaValeur = false;
      // Sized by the enregistrement count and indexed by lineIndex, so lineIndex must be below
      // that count.
      string[] formatsRupture = new string[enregistrement.Count];
      EnumDisposition newDispo = currentCellule.Disposition;
      switch (currentCellule.Disposition)
      {
        // FichePaysage takes the vertical indicator format for the first element and the
        // horizontal one for every later element.
        case EnumDisposition.FichePaysage:
          newDispo = isFirstElement ? EnumDisposition.Indicateur | EnumDisposition.Vertical : EnumDisposition.Indicateur | EnumDisposition.Horizontal;
          break;
        case EnumDisposition.FicheHorizontalHautBas:
          newDispo = EnumDisposition.Besoin | EnumDisposition.Horizontal;
          break;
        case EnumDisposition.FicheVerticalGaucheDroite:
          newDispo = EnumDisposition.Besoin | EnumDisposition.Vertical;
          break;
      }
      // The format is resolved once and used for every cell written by this call.
      var format = formatFunc(ValueTuple.Create(newDispo, structure));

      List<IReadOnlyTotal> readOnlyTotaux;
      string masque;
      IReadOnlyCollection<IAlerte> alertes = AssignChampIndexes(currentCellule.Disposition, structure, reportMiseEnForme);
      Dictionary<string, int> dictionaryPourCelluleRupture;
      CelluleTableur celluleTableur;
      IReadOnlyFormat formatSecondaire;
      Dictionary<string, int>  controlesPourRupture;
      string nouveauFormat;
      if (currentCellule.Disposition != EnumDisposition.FichePaysage && currentCellule.ReadOnlyTotauxLigne != null)
      {
        {
          readOnlyTotaux = currentCellule.ReadOnlyTotauxLigne.Where(x => !x.IsBaseSurSource).ToList();
          for (var index = 0; index < readOnlyTotaux.Count; index++)
          {
            if (currentCellule.ReadOnlyTotauxLigne == null || currentCellule.ReadOnlyTotauxLigne.Count(x => !x.IsBaseSurSource) == 0)
            {
              valeur = currentCellule.GetValeur(lineIndex, TotalDefaults.GetTotalSomme());
            }
            else
            {
              // A total's value is read only if the field is aggregated, the field lists this
              // total, or the report's listing contains it; otherwise the cell is left with a null
              // value.
              valeur = structure.GetAggregation().IsAgreged() || (structure.GetTotals().Any(x => x.Identifiant == readOnlyTotaux[index].Identifiant) || (reportMiseEnForme.ContainsTotalListing(readOnlyTotaux[index].Identifiant))) 
                         ? currentCellule.GetValeur(structure.GetListingPosition(), readOnlyTotaux[index]) : null;
            }
            // Counts shown for an aggregated field use the native standard mask in place of the
            // field mask.
            if (structure.GetAggregation().IsAgreged() && readOnlyTotaux[index].AgregationGenerale.IsIn(EnumAgregation.NombreDe, EnumAgregation.NombreDeSansDoublon))
            {
              masque = MasqueAffichageHelper.GetMasqueNatif(EnumMasqueAffichage.MasqueStandard);
            }
            else
            {
              masque = structure.GetDisplayMask().MasqueNatif;
            }
            if (structure.GetCalculation() == EnumCalcul.Tableur)
            {
              dictionaryPourCelluleRupture = new Dictionary<string, int>();
              // Unlike FillTotalCells, positions here count only formula fields: for fields [A
              // formula, B plain, C formula], A maps to 0 and C maps to 1.
              dictionaryPourCelluleRupture.AddRange(enregistrement.Where(x => x.GetCalculation() == EnumCalcul.Tableur).Select((x, i) => new KeyValuePair<string, int>(x.Identifiant, i)));
              valeur = FormulaToText(lineIndex, dictionaryPourCelluleRupture,structure.GetFormulaDisplay().GetValueOrDefault());
              masque = NormalizeMasque(masque);
            }

            celluleTableur = CreateCell(currentCellule.Enregistrement, format, valeur, structure.GetHyperlink(), masque,
                                       currentCellule.Disposition,  alertes, structureEnregistrement, isCelluleDependanteDeLaValeur);
            // The totals fill consecutive columns that start at maxY + id2.
            tableau[lineIndex, maxY + index + id2] = celluleTableur;
          }

          //Add Fusion 
          if (lineIndex == enregistrement.Count(x => x is ChampMiseEnForme) - 1)
          {
            // After the last field row, the caller's id2 moves forward by the number of totals
            // minus one, so later columns start past this block: 3 totals with id2 = 0 leave id2 =
            // 2.
            id2 = id2 + readOnlyTotaux.Count - 1;
          }
        }
        //FIN
      }
      else
      {
        // With no row totals, or in FichePaysage, the plain value at the field's listing position
        // is used.
        valeur = currentCellule.GetValeur(structure.GetListingPosition());
        masque = structure.GetDisplayMask().MasqueNatif;
        if (structure.GetCalculation() == EnumCalcul.Tableur)
        {
          // When the report generates without data, the value read above is kept, but the mask is
          // still normalized below.
          if (!reportMiseEnForme.GeneratesWithoutData())
          {
            // Formula text for this row is built once and stored at lineIndex; a stored entry is
            // reused as it is.
            if (formatsRupture[lineIndex] == null)
            {
              controlesPourRupture = new Dictionary<string, int>();
              controlesPourRupture.AddRange(enregistrement.Where(x => x.GetCalculation() == EnumCalcul.Tableur).Select((x, i) => new KeyValuePair<string, int>(x.Identifiant, i)));
              nouveauFormat = FormulaToText(lineIndex, controlesPourRupture, structure.GetFormulaDisplay().GetValueOrDefault());
              formatsRupture[lineIndex] = nouveauFormat;
              valeur = nouveauFormat;
            }
            else
            {
              valeur = formatsRupture[lineIndex];
            }
          }

          masque = NormalizeMasque(masque);
        }

        IReadOnlyFormat format2 = format;
        celluleTableur = CreateCell(currentCellule.Enregistrement, format2, valeur, structure.GetHyperlink(), masque,
                                   currentCellule.Disposition,  alertes, structureEnregistrement, isCelluleDependanteDeLaValeur);

        // A secondary format for this row, when the source cell provides one, is attached to the
        // cell.
        formatSecondaire = currentCellule.GetFormatSecondaire(lineIndex);
        if (formatSecondaire != null)
        {
          celluleTableur.SetFormatSecondaire(formatSecondaire);
        }

        // The single cell goes to column maxY + id2 with no per-total offset.
        tableau[lineIndex, maxY + id2] = celluleTableur;
      }
    }

    /// <summary>
    /// Builds a cell. When the field has a hyperlink property and a value, the value becomes text
    /// formatted from a template: a placeholder in the property is replaced, ignoring case, by the
    /// value's text, and the value is passed as a further argument. The mask is then normalized
    /// because the value is now text. The last constructor flag is false for every cell built here.
    /// </summary>
    private static CelluleTableur CreateCell(Enregistrement enregistrement, IReadOnlyFormat format, object valeur, string valeurNativePropriete, string masqueAffichageNatif, EnumDisposition? propertyBindingDisposition
                                          , IReadOnlyCollection<IAlerte> alertes, string structureEnregistrement, bool isCelluleDependanteDeLaValeur)
    {
      if (!string.IsNullOrEmpty(valeurNativePropriete) && valeur != null)
      {
        valeur = string.Format(IdStringCache.ahf(-1608180656), valeurNativePropriete.Remplacer(IdStringCache.ahf(-1608180546), valeur.ToString(), StringComparison.OrdinalIgnoreCase), valeur);

        masqueAffichageNatif = NormalizeMasque(masqueAffichageNatif);
      }

      return new CelluleTableur(enregistrement, format, valeur, masqueAffichageNatif, propertyBindingDisposition, alertes, structureEnregistrement, isCelluleDependanteDeLaValeur, false);
    }
  }
}
