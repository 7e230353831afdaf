/*
 * Helpers for a generic formatting engine. They turn a variation's condition text into a prefixed
 * formula whose arguments are replaced by numbered tokens, each paired with a relative cell
 * offset. They also compute indicator step multipliers, build and copy grids of spreadsheet cells,
 * and merge custom formats depending on the layout. Alerts are picked by layout and given the
 * position of their field among row, column or listing fields. The methods keep no shared state
 * and work only on their arguments, so they can be called in any order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MyBuilder.Engine.Interface;
using MyBuilder.Engine.Moteur.Execution;
using MyBuilder.Engine.Moteur.Helper;
using MyBuilder.Engine.Moteur.Interface;
using BuilderEnum =  MyBuilder.Engine.MyEnum;
using MyCoreHelper=MyCore.FW.Helper.StringHelper;
using MyExceptionEnum=MyException.FW.MyEnum;

using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Execution.Classe;
using MyKernel.BI.Execution.ExecutionTypeCalcule;
using MyKernel.BI.Execution.Formule.Helper;
using MyKernel.BI.Moteur.Classe;
using MyKernel.BI.Zcommun;
using MyKernel.BI.Zcommun.Peg.SyntaxeFormule;
using MyCore.FW.Classe;
using MyCore.FW.Helper;
using MyCore.FW.Interface;
using GalroVik.FW.Helper;
using GalroVik.FW.Interface;
using GalroVik.FW.Linq;
using GalroVik.FW.MyEnum;
using MyTableur.FW.FW.Helper;
using MyTableur.FW.FW.Interface;
using MyTableur.FW.FW.MyEnum;
using MyTableur.FW.FW.Ressource;

namespace MyBuilder.Engine.Moteur
{
    public static partial class MoteurMiseEnForme<T> where T : ICelluleMoteurMiseEnForme<T>
    {
        #region Private Methods

        /// <summary>
        /// Text-only entry point: row mode, multiplier 1, no existing result, value tokens, and
        /// parameter indexes 0.
        /// </summary>
        private static string FormulaToText(int indexCellule, IReadOnlyDictionary<string, int> indexs,
            TableurFieldSpec variation)
        {
            return BuildFormatedFormule(false, indexCellule, indexs, 1, variation, null, false, 0, 0).GetValeurIf();
        }

        /// <summary>
        /// Returns the condition text of the variation with every argument replaced by a numbered
        /// token, plus the list of cell offsets in token order. A non-null retour is returned as it
        /// is, so callers can pass an already built value through.
        /// </summary>
        private static FormatableValue BuildFormatedFormule(bool isColonne, int indexCellule, IReadOnlyDictionary<string, int> indexs,
            int multipleursProchain, TableurFieldSpec variation, FormatableValue retour,
            bool isContainsPourcentageOrValeurAbs, int indexParametre, int indexContenuParametre)
        {
            if (retour != null)
            {
                return retour;
            }

            // An empty condition text cannot produce a formula, so it raises an internal error
            // instead of returning a bare prefix.
            if (string.IsNullOrEmpty(variation.GetIfText()))
            {
                throw new InterneException(ConstanteGdDevis.MsgVariationAAppliquerVarIfText);
            }

            // Maps each distinct argument to its token. Repeated arguments reuse the first token,
            // so token number n always matches entry n of the argument list.
            var dicArgument = new Dictionary<string, string>();
            var ligneRetour = new FormatableValue(indexParametre, indexContenuParametre);
            // Counter for token numbers. It only advances for new arguments, so with arguments A,
            // B, A the tokens are 0, 1, 0 and two offsets are stored.
            var add = 0;
            foreach (var allArgument in variation.ExtraireArguments())
            {
                if (!dicArgument.ContainsKey(allArgument))
                {
                    var variaton = ResolveIndexOffset(isColonne, indexCellule, indexs, allArgument, multipleursProchain);
                    // Percentage or absolute-value formulas use the formatting delimiters around
                    // the number; all others use the value delimiters.
                    var newArgument = (isContainsPourcentageOrValeurAbs) ? $"{ConstanteGdDevis.LstArgsMiseEnForme}{add++}{ConstanteGdDevis.LstArgsMiseEnForme}" : $"{ConstanteGdDevis.LstArgsValeur}{add++}{ConstanteGdDevis.LstArgsValeur}";
                    ligneRetour.GetLstArgument().Add(variaton);
                    dicArgument.Add(allArgument, newArgument);
                }
            }

            var newText = variation.GetIfText();
            foreach (var item in dicArgument)
            {
                // Replacement ignores case, matching how arguments are keyed only by their exact
                // first spelling in the dictionary.
                newText = newText.Remplacer(item.Key, item.Value, StringComparison.OrdinalIgnoreCase);
            }
            // Excel and numeric conditions are wrapped in their own format template before the
            // common prefix is added.
            if (variation.IsIfTextExcel() || variation.IsIfTextNumerique())
            {
                newText = string.Format(variation.IsIfTextExcel() ? ConstanteGdDevis.FormatIfExcel : ConstanteGdDevis.FormatIfNumeriqueExcel, newText);
            }
            ligneRetour.SetValeurIf($"{ConstanteGdDevis.PreparationIf}{newText.Trim()}");
            return ligneRetour;
        }

        /// <summary>
        /// Gives the distance from the current cell to the cell of the named indicator, scaled by
        /// the multiplier in column mode.
        /// </summary>
        private static int ResolveIndexOffset(bool isColonne, int indexCellule, IReadOnlyDictionary<string, int> indexs,
            string arg, int multipleursProchain)
        {
            // The indicator id is the argument minus three characters on each side. An argument
            // shorter than six characters throws, and an id missing from indexs throws a
            // KeyNotFoundException.
            var idIndicateur = arg.Substring(3, arg.Length - 6);
            // Example: indexs[id] = 5 and indexCellule = 2 give 3. In column mode with multiplier
            // 4 this becomes 12, and in row mode it stays 3.
            var variation = indexs[idIndicateur] - indexCellule;
            if (isColonne)
            {
                return multipleursProchain * variation;
            }

            return variation;
        }

        /// <summary>
        /// Merges the field's custom format into the given format when totals or subtotals are
        /// shown first. Subtotals-first merges for any field, while row- or column-totals-first
        /// merge only when the field's format includes totals. Otherwise the format comes back
        /// unchanged.
        /// </summary>
        internal static IReadOnlyFormat ApplyFusionFormat(IReadOnlyFormat format, EnumDisposition affichage,
            ChampMiseEnForme chp, FusionneurFormat fusionneur)
        {
            if (affichage.Has(EnumDisposition.SousTotauxAuDebut))
            {
                return fusionneur.Fusionner(format, chp.GetCustomFormat(), false);
            }

            if (affichage.Has(EnumDisposition.TotauxLigneAuxDebut) && chp.FormatIncludesTotal())
            {
                return fusionneur.Fusionner(format, chp.GetCustomFormat(), false);
            }

            if (affichage.Has(EnumDisposition.TotauxColonneAuxDebut) && chp.FormatIncludesTotal())
            {
                return fusionneur.Fusionner(format, chp.GetCustomFormat(), false);
            }

            return format;
        }

        private static object GetValeurAt(T cellule, IReadOnlyTotal other, int index)
        {
            return cellule.GetValeur(index, other);
        }

        /// <summary>
        /// True when the value's string form is not the empty lambda parameter marker. The
        /// comparison ignores case.
        /// </summary>
        private static bool IsNotPlaceholder(object obj)
        {
            return !obj.ToSecureString(string.Empty).Equals(FormuleBIHelper.FormulePredicat.LAMBDA_PARAMETRE_SANS_CONTENU, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Writes every cell of the source grid into the target, shifted by the two offsets.
        /// Nothing is bounds-checked, so the target must reach at least offset plus source size in
        /// both directions.
        /// </summary>
        private static void CopyTableauBlock(TableauTableur initial, TableauTableur variationOrFakePosition, int indexOffSetLargeur, int indexOffSetHauteur)
        {
            for (var i = 0; i < variationOrFakePosition.Largeur; i++)
            {
                for (var j = 0; j < variationOrFakePosition.Hauteur; j++)
                {
                    initial[i + indexOffSetLargeur, j + indexOffSetHauteur] = variationOrFakePosition[i, j];
                }
            }
        }

        /// <summary>
        /// Fills a new grid with separate cell objects that all share the same format and value.
        /// </summary>
        private static TableauTableur CreateTableauCellules(int largeur, int hauteur, object value, IReadOnlyFormat formatfinal)
        {
            var variationOrFakePositionVariation = new TableauTableur(largeur, hauteur);
            for (var indexLargeur = 0; indexLargeur < largeur; indexLargeur++)
            {
                for (var indexHauteur = 0; indexHauteur < hauteur; indexHauteur++)
                {
                    variationOrFakePositionVariation[indexLargeur, indexHauteur] = new CelluleTableur(formatfinal, value, string.Empty, null, false);
                }
            }

            return variationOrFakePositionVariation;
        }

        /// <summary>
        /// Step between consecutive positions of one indicator. Example: width 3 applies when the
        /// orientation matches the alignment and the layout has both rows and columns; two totals
        /// not based on the source then multiply it to 6.
        /// </summary>
        private static int GetIndicatorMultiplier(T celluleViewModel, bool isColonne, BuilderEnum.EnumAlignementIndicateur alignement, bool isLigneColonne, int largeur)
        {
            var retour = 1;
            // Width is used only when the requested direction matches the indicator alignment:
            // column with Colonne, or row with any other alignment.
            if ((isColonne == (alignement == BuilderEnum.EnumAlignementIndicateur.Colonne)) && isLigneColonne)
            {
                retour = largeur;
            }

            // Crossed totals keep the value so far. Other layouts scale by the non-source totals
            // of the matching direction, and no such totals leaves the value as it is.
            if (celluleViewModel.Disposition != EnumDisposition.TotauxCroise)
            {
                var others = (isColonne) ? celluleViewModel.ReadOnlyTotauxColonne : celluleViewModel.ReadOnlyTotauxLigne;
                var othersFiltrer = (others != null) ? others.Where(x => !x.IsBaseSurSource).ToList() : new List<IReadOnlyTotal>();
                if (othersFiltrer.Count > 0)
                {
                    retour = retour * othersFiltrer.Count;
                }
            }

            return retour;
        }

        /// <summary>
        /// For every variation or difference indicator, marks one cell per group so that the
        /// indicator's first element is hidden there. That cell is the first of the group for a
        /// "previous" comparison and the last one otherwise. Empty groups are skipped by the
        /// null-conditional call.
        /// </summary>
        public static void SetPremiersElements(T cellule, bool isSparadrap, IEnumerable<ChampMiseEnForme> indicateurs, IReadOnlyCollection<IIdentifiable> lignes,
         IReadOnlyCollection<IIdentifiable> colonnes)
        {
            foreach (var indicateur in indicateurs)
            {
                if (indicateur.IsVariation() || indicateur.IsDifference())
                {
                    var dicPremierElements = cellule.RegrouperCellules(isSparadrap, indicateur.VariationDifference, lignes, colonnes);
                    foreach ((var cellules, var indexLigne, var indexColonne) in dicPremierElements)
                    {
                        if (indicateur.VariationDifference.IsPrecedent)
                        {
                            (cellules.FirstOrDefault() ?? default)?.AjouterIdIndicateurCacherPremierElement(indicateur.Identifiant);
                        }
                        else
                        {
                            (cellules.LastOrDefault() ?? default)?.AjouterIdIndicateurCacherPremierElement(indicateur.Identifiant);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Replaces the native yes/no mask with the yes/no numeric mask, compared exactly by
        /// ordinal; any other mask passes through. A null mask throws.
        /// </summary>
        private static string NormalizeMasque(string masqueAffichage)
        {
            return masqueAffichage.Equals(MasqueAffichageHelper.GetMasqueNatif(EnumMasqueAffichage.Oui_Non), StringComparison.Ordinal) ? MasqueAffichageHelper.GetMasqueNatif(EnumMasqueAffichage.Oui_Non_Chiffre) : masqueAffichage;
        }

        /// <summary>
        /// Silently drops the write when either index is at or past the grid size. Only upper
        /// bounds are checked.
        /// </summary>
        private static void SetCelluleIfInBounds(TableauTableur tableau, int indexCellule, int indexOffSetCourant, CelluleTableur celluleInitiale)
        {
            if (tableau.Largeur > indexCellule && tableau.Hauteur > indexOffSetCourant)
            {
                tableau[indexCellule, indexOffSetCourant] = celluleInitiale;
            }
        }

        /// <summary>
        /// Selects alerts for the layout: totals alerts for crossed totals, plural column alerts
        /// for totals with crossing, and plural row alerts for subtotals with crossing. Any other
        /// layout returns null, not an empty list.
        /// </summary>
        private static IReadOnlyCollection<IAlerte> GetAlertesByDisposition(EnumDisposition disposition, IEnumerable<IAlerte> allAlerte)
        {
            IReadOnlyCollection<IAlerte> retour = null;
            if (EnumDisposition.TotauxCroise == disposition)
            {
                retour = allAlerte.Where(x => x.AppliqueA == EnumAlerteAppliqueA.Totaux).ToList();
            }
            else
            {
                if (disposition.IsTotalAvecCroise())
                {
                    retour = allAlerte.Where(x => x.AppliqueA == EnumAlerteAppliqueA.Colonnes).ToList();
                }
                else
                {
                    if (disposition.IsSousTotalAvecCroise())
                    {
                        retour = allAlerte.Where(x => x.AppliqueA == EnumAlerteAppliqueA.Lignes).ToList();
                    }
                }
            }

            return retour;
        }

        /// <summary>
        /// Gives each single-column alert of the field the field's zero-based position among column
        /// fields, plus one when the column label is shown. Example: position 2 with the label
        /// shown gives 3. If the field is not a column field, the alerts keep their index.
        /// </summary>
        private static IReadOnlyCollection<IAlerte> AssignColumnIndexes(ChampMiseEnForme chp, ReportMiseEnForme report)
        {
            var grpAsteriskUI = chp.GetAlerts().Where(x => x.AppliqueA == EnumAlerteAppliqueA.Colonne);
            // Materialized so the same alert objects that get updated are the ones returned.
            var grpAsterisk = grpAsteriskUI.ToList();
            foreach (var varErreur in grpAsterisk)
            {
                var varAsterisk = report.ChampsColonne.EnumererAvecIndex(0).FirstOrDefault(x => x.Element.Identifiant == chp.Identifiant);
                if (varAsterisk != null)
                {
                    var index = varAsterisk.Index;
                    if (report.IsColumnLabelShown())
                    {
                        index++;
                    }

                    varErreur.IndexLigneColonne = index;
                }
            }

            return grpAsterisk;
        }

        /// <summary>
        /// Same as the column version, using row fields and with no label shift.
        /// </summary>
        private static IReadOnlyCollection<IAlerte> AssignRowIndexes(ChampMiseEnForme chp, ReportMiseEnForme report)
        {
            var grpAsteriskUI = chp.GetAlerts().Where(x => x.AppliqueA == EnumAlerteAppliqueA.Ligne);
            var grpAsterisk = grpAsteriskUI.ToList();
            foreach (var varErreur in grpAsterisk)
            {
                var varAsterisk = report.ChampsLigne.EnumererAvecIndex(0).FirstOrDefault(x => x.Element.Identifiant == chp.Identifiant);
                if (varAsterisk != null)
                {
                    varErreur.IndexLigneColonne = varAsterisk.Index;
                }
            }

            return grpAsterisk;
        }

        /// <summary>
        /// Chooses alerts by layout like the layout-only filter, but crossed totals take all of the
        /// field's alerts. Each chosen alert then gets the field's position among listing fields.
        /// </summary>
        private static IReadOnlyCollection<IAlerte> AssignChampIndexes(EnumDisposition disposition, ChampMiseEnForme chp, ReportMiseEnForme report)
        {
            IReadOnlyCollection<IAlerte> retour = null;
            if (EnumDisposition.TotauxCroise == disposition)
            {
                retour = chp.GetAlerts().ToList();
            }
            else
            {
                if (disposition.IsTotalAvecCroise())
                {
                    retour = chp.GetAlerts().Where(x => x.AppliqueA == EnumAlerteAppliqueA.Colonnes).ToList();
                }
                else
                {
                    if (disposition.IsSousTotalAvecCroise())
                    {
                        retour = chp.GetAlerts().Where(x => x.AppliqueA == EnumAlerteAppliqueA.Lignes).ToList();
                    }
                }
            }

            // Null means the layout matched none of the cases, and it is returned as null.
            if (retour != null)
            {
                foreach (var varErreur in retour)
                {
                    var varGroupeTotal = report.GetListingFields().EnumererAvecIndex(0).FirstOrDefault(
                        x => x.Element.Identifiant == chp.Identifiant);
                    if (varGroupeTotal != null)
                    {
                        varErreur.IndexLigneColonne = varGroupeTotal.Index;
                    }
                }
            }

            return retour;
        }

        /// <summary>
        /// Copies the cell's record and blanks, to an empty string, every value whose position the
        /// predicate rejects. The same position filter is applied to each detail record of the
        /// group's other values.
        /// </summary>
        private static Enregistrement CloneEnregistrementFiltered(T cellule, Func<int, bool> predicate)
        {
            var retour = cellule.Enregistrement.Cloner();
            for (var indexEnregistrement = 0; indexEnregistrement < cellule.Enregistrement.Count; indexEnregistrement++)
            {
                // Example: a predicate keeping only index 0 turns values (a, b, c) into (a, "",
                // "").
                retour[indexEnregistrement] = (predicate.Invoke(indexEnregistrement)) ? cellule.Enregistrement[indexEnregistrement] : string.Empty;
            }

            if (retour.DetailGroupeAutre != null)
            {
                var lstEnregistrementDetail = new List<Enregistrement>();
                foreach (var varEnregistrement in retour.DetailGroupeAutre)
                {
                    // Detail records are rebuilt with the same length rather than edited, and the
                    // rebuilt list replaces the clone's list.
                    var varFilterEnregistrement = new Enregistrement(varEnregistrement.Count);
                    for (var index = 0; index < varEnregistrement.Count; index++)
                    {
                        varFilterEnregistrement[index] = (predicate.Invoke(index)) ? varEnregistrement[index] : string.Empty;
                    }

                    lstEnregistrementDetail.Add(varFilterEnregistrement);
                }

                retour.DetailGroupeAutre = lstEnregistrementDetail;
            }

            return retour;
        }

        #endregion
    }
}
