/*
 * Writes one report anchor's total and subtotal cells into a spreadsheet grid, plus a resolver for
 * the cell format of a given disposition. FillReportCells first works out the row spacing and
 * column offset, then the default header disposition, optionally writes the total label cells, and
 * then fills one column per visible field. A field gets either one subtotal cell or one cell per
 * column total, stacked downward. The grid is indexed as column first and row second. Numeric
 * formula cells are also appended to the caller's list so they can be processed later.
 */
using System.Collections.Generic;
using System.Linq;
using MyBuilder.Engine.Moteur.Execution;
using MyBuilder.Engine.Moteur.Helper;
using MyBuilder.Engine.Moteur.Interface;
using MyCore.FW.Helper;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Moteur.Classe;
using MyTableur.FW.FW.Interface;
using MyTableur.FW.FW.MyEnum;

namespace MyBuilder.Engine.Moteur
{
    public static partial class MoteurMiseEnForme<T> where T : ICelluleMoteurMiseEnForme<T>
    {
        /// <summary>
        /// These flags are only tested through DispositionHelper.Has, so a disposition can carry
        /// several of them at once.
        /// </summary>
        private const EnumDisposition DrapeauDispositionFin = EnumDisposition.Fin;
        private const EnumDisposition DrapeauDispositionTotal = EnumDisposition.Total;
        private const EnumDisposition DrapeauDispositionLivre = EnumDisposition.Livre;
        private const EnumDisposition DrapeauDispositionDebut = EnumDisposition.Debut;
        private const EnumDisposition DrapeauDispositionIntermediaire = EnumDisposition.Intermediaire;

        /// <summary>
        /// Every write is guarded by the grid's Largeur and Hauteur, so a position outside the grid
        /// is skipped rather than written.
        /// </summary>
        private static void FillReportCells(bool isActivationBandeParPageActif, T reportAncre, ReportMiseEnForme format, IReadOnlyList<ChampMiseEnForme> champMiseEnForme, TableauTableur tableau, int positionLigneForm, int positionColonneForm, string libelleTotal, int nbColonne, ICollection<CelluleTableur> liste, FusionneurFormat fusionneurFormat)
        {
            var filtreIndex = new IndexLimitFilter { Champs = champMiseEnForme };

            // Sets the row step between successive column totals. For example, with band-per-page
            // active, the indicator not above and nbColonne 3, totals land on rows
            // positionLigneForm, +3 and +6. In every other case they are on consecutive rows.
            var ecart = !isActivationBandeParPageActif || format.IsIndicatorAbove() ? 1 : nbColonne;

            // When the label is shown above with band-per-page active, the value cells start one
            // column to the right, leaving column 0 for the label.
            var compteur = format.IsIndicatorLabelShown() && format.IsIndicatorAbove() && isActivationBandeParPageActif ? 1 : 0;

            // Debut takes priority. Intermediaire applies only when Fin is absent, and Livre is
            // the fallback.
            EnumDisposition dispositionDefautLigneEntete = EnumDisposition.Livre;

            if (DispositionHelper.Has(reportAncre.Disposition, DrapeauDispositionDebut))
            {
                dispositionDefautLigneEntete = EnumDisposition.Debut;
            }
            else if (DispositionHelper.Has(reportAncre.Disposition, DrapeauDispositionIntermediaire) && !DispositionHelper.Has(reportAncre.Disposition, DrapeauDispositionFin))
            {
                dispositionDefautLigneEntete = EnumDisposition.Intermediaire;
            }

            var formatEnteteDefinitif = format.GetFormat(dispositionDefautLigneEntete, fusionneurFormat);

            var masqueLibelle = MasqueAffichageHelper.GetMasqueNatif(EnumMasqueAffichage.MasqueTexte);

            if (format.IsIndicatorLabelShown() && isActivationBandeParPageActif)
            {
                // With the indicator above, the label goes in column 0. Otherwise it goes in the
                // column just after the fields counted by CheckFlagP.
                var largeur = format.IsIndicatorAbove() ? 0 : champMiseEnForme.Count(DelegateCache.Instance.CheckFlagP);
                if (format.IsIndicatorAbove())
                {
                    // Same rule as the header disposition except that Debut is ignored, so only
                    // Livre or Intermediaire can result.
                    var disposition = EnumDisposition.Livre;
                    if (DispositionHelper.Has(reportAncre.Disposition, DrapeauDispositionIntermediaire) && !DispositionHelper.Has(reportAncre.Disposition, DrapeauDispositionFin))
                    {
                        disposition = EnumDisposition.Intermediaire;
                    }

                    var formatTotalDefinitifGlobal = format.GetFormat(disposition, fusionneurFormat);
                    if (largeur < tableau.Largeur && positionLigneForm < tableau.Hauteur)
                    {
                        // An intermediate disposition without the Total flag gets one label cell
                        // per column total. Any other disposition gets a single label cell.
                        if (DispositionHelper.Has(disposition, DrapeauDispositionIntermediaire) && !DispositionHelper.Has(disposition, DrapeauDispositionTotal))
                        {
                            if (reportAncre.ReadOnlyTotauxColonne != null)
                            {
                                for (int j = 0; j < reportAncre.ReadOnlyTotauxColonne.Count(DelegateCache.Instance.CheckDimensionNameD); j++)
                                {
                                    var libelle = string.Empty;
                                    // The total's own label is written only when the grid is a
                                    // single column wide; otherwise the cell text stays empty.
                                    if (tableau.Largeur == 1)
                                    {
                                        libelle = reportAncre.ReadOnlyTotauxColonne[j].Libelle;
                                    }

                                    var celluleTotal = new CelluleTableur(formatTotalDefinitifGlobal, libelle, masqueLibelle, disposition, (IAlerte)null) { Sens = EnumSensFusion.TotalSsTotal, IsFusion = format.IsMerged() };
                                    if (reportAncre.EnregistrementsAgregationTotalSsTotal != null)
                                    {
                                        // Uses the first aggregated value recorded for this column
                                        // total as the cell's parent value.
                                        celluleTotal.AjouterValeursParentes(new object[] { reportAncre.EnregistrementsAgregationTotalSsTotal[reportAncre.ReadOnlyTotauxColonne[j]][0] });
                                    }
                                    SetCelluleIfInBounds(tableau, largeur, positionLigneForm + j, celluleTotal);
                                }
                            }
                        }
                        else
                        {
                            // This cell is written directly because the bounds check above already
                            // covers its single position.
                            var celluleLibelle = new CelluleTableur(formatTotalDefinitifGlobal, libelleTotal, masqueLibelle, disposition, (IAlerte)null) { Sens = EnumSensFusion.Intermediaire, IsFusion = format.IsMerged() };
                            celluleLibelle.AjouterValeursParentes(new object[] { libelleTotal });
                            tableau[largeur, positionLigneForm] = celluleLibelle;
                        }
                    }
                }
                else
                {
                    // The per-row label prefix is used only when no field matches CheckFlagQ and
                    // the header disposition is intermediate.
                    bool avecLibelleLigne = champMiseEnForme.Count(DelegateCache.Instance.CheckFlagQ) == 0 && DispositionHelper.Has(dispositionDefautLigneEntete, DrapeauDispositionIntermediaire);
                    // Writes one label per row position up to positionColonneForm, spaced by ecart
                    // exactly like the value cells below.
                    for (int j = 0; j < positionColonneForm; j++)
                    {
                        var libelle = libelleTotal;
                        if (avecLibelleLigne)
                        {
                            libelle = format.GetTotalRowLabel(j) + IdStringCache.ahf(-1608180169) + libelleTotal;
                        }

                        if (largeur < tableau.Largeur && positionLigneForm + j * ecart < tableau.Hauteur)
                        {
                            tableau[largeur, positionLigneForm + j * ecart] = new CelluleTableur(formatEnteteDefinitif, libelle, masqueLibelle, dispositionDefautLigneEntete, true);
                        }
                    }
                }
            }

            // Counts only visible fields, so hidden fields leave no empty column. The target
            // column is compteurGlobal + compteur.
            var compteurGlobal = 0;
            for (int i = 0; i < champMiseEnForme.Count; i++)
            {
                if (champMiseEnForme[i].IsVisible())
                {
                    IReadOnlyCollection<IAlerte> erreurs = AssignRowIndexes(champMiseEnForme[i], format);

                    IReadOnlyFormat formatEnteteUtilise;

                    EnumDisposition disposition;

                    // Fields above the deepest row level use the Livre format and disposition.
                    // Only the fields from the last level onward use the default header
                    // disposition.
                    if (i < reportAncre.ProfondeurLigne - 1)
                    {
                        formatEnteteUtilise = format.GetFormat(EnumDisposition.Livre, fusionneurFormat);
                        disposition = EnumDisposition.Livre;
                    }
                    else
                    {
                        formatEnteteUtilise = formatEnteteDefinitif;
                        disposition = dispositionDefautLigneEntete;
                    }

                    var formatSecondaireLigne = reportAncre.GetFormatSecondaire(i);

                    // The fusion step receives the default header disposition rather than the
                    // per-field one chosen just above.
                    formatEnteteUtilise = ApplyFusionFormat(formatEnteteUtilise, dispositionDefautLigneEntete, champMiseEnForme[i],
                        fusionneurFormat);

                    var nomMasque = champMiseEnForme[i].GetDisplayMask().MasqueNatif;

                    #region Sous total

                    // A single cell per field is used when the anchor is a Block, or when there
                    // are no column totals to expand.
                    if (reportAncre.Disposition == EnumDisposition.Block || reportAncre.ReadOnlyTotauxColonne == null || reportAncre.ReadOnlyTotauxColonne.Count(DelegateCache.Instance.CheckDimensionNameE) == 0)
                    {
                        if (compteurGlobal + compteur < tableau.Largeur && positionLigneForm < tableau.Hauteur)
                        {
                            var valeur = ObjectValueHelper.GetMoyenne(reportAncre.Enregistrement[i]);
                            var isIncremental = false;
                            // For a numeric calculation, the averaged value is replaced by a
                            // formula built from the decimal places of all fields and this cell's
                            // grid position. The mask is normalized and the cell is flagged for
                            // the caller's list.
                            if (champMiseEnForme[i].GetCalculation() == EnumCalcul.Numerique)
                            {
                                var placesDecimales = new Dictionary<string, int>();
                                EnumerableHelper.AddRange(placesDecimales, champMiseEnForme.Select(DelegateCache.Instance.MakeIdentifierPairB));

                                valeur = BuildFormatedFormule(format.IsIndicatorAbove(), i, placesDecimales, 1, champMiseEnForme[i].GetFormulaDisplay().GetValueOrDefault(), null, false, compteurGlobal + compteur, positionLigneForm);
                                isIncremental = true;
                                nomMasque = NormalizeMasque(nomMasque);
                            }

                            var cellule = CreateCell(CloneEnregistrementFiltered(reportAncre, filtreIndex.IsBelowCountCheck), formatEnteteUtilise, valeur, champMiseEnForme[i].GetHyperlink(), nomMasque, disposition, erreurs, null, false);
                            cellule.Sens = EnumSensFusion.Intermediaire;
                            cellule.IsFusion = format.IsMerged();
                            cellule.IsDrill = champMiseEnForme[i].IsOutlineMode();
                            cellule.SetFormatSecondaire(formatSecondaireLigne);
                            // Parent values are the non-empty record values up to and including
                            // this field. For example, with i = 2 the first three values are taken
                            // and the empty ones are dropped.
                            cellule.AjouterValeursParentes(reportAncre.Enregistrement.Take(i + 1).Where(DelegateCache.Instance.CheckObjectNotEmptyC).ToArray());
                            tableau[compteurGlobal + compteur, positionLigneForm] = cellule;
                            if (isIncremental)
                            {
                                liste.Add(tableau[compteurGlobal + compteur, positionLigneForm]);
                            }
                        }
                    }
                    else if (reportAncre.ReadOnlyTotauxColonne != null)
                    {
                        // Writes one cell per column total for this field, on row
                        // positionLigneForm + j * ecart.
                        for (int j = 0; j < reportAncre.ReadOnlyTotauxColonne.Count(DelegateCache.Instance.CheckDimensionNameF); j++)
                        {
                            if (compteurGlobal + compteur < tableau.Largeur && positionLigneForm + j * ecart < tableau.Hauteur)
                            {
                                // Livre cells merge in the intermediate direction. The Debut and
                                // Intermediaire cells merge as total or subtotal.
                                bool estSensIntermediaire = ExtensionsHelper.IsIn(disposition, new[] { EnumDisposition.Livre });

                                var valeur = GetValeurAt(reportAncre, reportAncre.ReadOnlyTotauxColonne[j], i);

                                int indexChamp = i - 1;

                                // For Debut or Intermediaire, walks back through earlier fields
                                // while the value is null, or while it is an empty string and the
                                // earlier field is hidden. For example, with i = 3 and a null
                                // value, fields 2, 1 and then 0 are read until one gives a value,
                                // stopping after field 0.
                                while (ExtensionsHelper.IsIn(disposition, new[] { EnumDisposition.Debut, EnumDisposition.Intermediaire }) &&
                                    indexChamp >= 0 &&
                                    ((!champMiseEnForme[indexChamp].IsVisible() && valeur is string texte && string.IsNullOrEmpty(texte)) ||
                                    valeur == null))
                                {
                                    valeur = GetValeurAt(reportAncre, reportAncre.ReadOnlyTotauxColonne[j], indexChamp);
                                    indexChamp--;
                                }

                                var cellule = CreateCell(CloneEnregistrementFiltered(reportAncre, filtreIndex.IsBelowCountCheckB), formatEnteteUtilise, valeur, champMiseEnForme[i].GetHyperlink(), nomMasque, disposition, erreurs, null, false);
                                cellule.Sens = estSensIntermediaire ? EnumSensFusion.Intermediaire : EnumSensFusion.TotalSsTotal;
                                cellule.IsFusion = format.IsMerged();
                                cellule.IsDrill = champMiseEnForme[i].IsOutlineMode();
                                cellule.SetFormatSecondaire(formatSecondaireLigne);

                                if (reportAncre.EnregistrementsAgregationTotalSsTotal != null)
                                {
                                    // Takes the aggregated values for this total up to this field,
                                    // keeping the non-empty ones. Debut and Intermediaire cells
                                    // apply a second filter on top.
                                    var valeursParenteBrute = reportAncre.EnregistrementsAgregationTotalSsTotal[reportAncre.ReadOnlyTotauxColonne[j]].Take(i + 1).Where(DelegateCache.Instance.CheckObjectNotEmptyD);
                                    if (ExtensionsHelper.IsIn(disposition, new[] { EnumDisposition.Debut, EnumDisposition.Intermediaire }))
                                    {
                                        valeursParenteBrute = valeursParenteBrute.Where(DelegateCache.Instance.CheckSecureStringNotEmptyB);
                                    }
                                    cellule.AjouterValeursParentes(valeursParenteBrute.ToArray());
                                }
                                tableau[compteurGlobal + compteur, positionLigneForm + j * ecart] = cellule;
                            }
                        }
                    }
                    #endregion
                    // Advances only after a visible field, whether or not its cell fell inside the
                    // grid.
                    compteurGlobal++;
                }
            }
        }

        /// <summary>
        /// Starts from the report format for the disposition, then merges in the field's custom
        /// format when the disposition has Livre. For Debut or Intermediaire, the merge happens
        /// only if the field's format includes totals. Because Livre is checked first, a
        /// disposition carrying Livre always merges. A disposition with none of these flags returns
        /// the base format unchanged.
        /// </summary>
        internal static IReadOnlyFormat ResolveFormat(EnumDisposition disposition, ReportMiseEnForme format, ChampMiseEnForme champ, FusionneurFormat fusionneurFormat)
        {
            var formatResultat = format.GetFormat(disposition, fusionneurFormat);
            if (DispositionHelper.Has(disposition, DrapeauDispositionLivre))
            {
                formatResultat = fusionneurFormat.Fusionner(formatResultat, champ.GetCustomFormat(), false);
            }
            else if (DispositionHelper.Has(disposition, DrapeauDispositionDebut) && champ.FormatIncludesTotal())
            {
                formatResultat = fusionneurFormat.Fusionner(formatResultat, champ.GetCustomFormat(), false);
            }
            else if (DispositionHelper.Has(disposition, DrapeauDispositionIntermediaire) && champ.FormatIncludesTotal())
            {
                formatResultat = fusionneurFormat.Fusionner(formatResultat, champ.GetCustomFormat(), false);
            }

            return formatResultat;
        }
    }
}
