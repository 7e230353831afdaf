/*
 * Lays out the tree of totals held by an ICrossTabTotals as a spreadsheet table, in one of three
 * shapes: a formatted listing, a cross-table with row and column header blocks, or a two-column
 * flat table. Each builder flattens the cells under row.CelluleTotale into an ordered list, sizes
 * a TableauTableurAvecRupture from that list and the report fields, and fills it cell by cell.
 * Each then merges the errors and warnings from FillValidationCells into its result and records
 * the height and width offsets the headers take. The listing and cross-table builders also pass
 * through BuildGroupedTable and WriteDateHeader; the flat builder does neither.
 */
namespace MyBuilder.Engine.Moteur
{
    using MyBuilder.Engine.Classe;
    using MyBuilder.Engine.Execution;
    using MyBuilder.Engine.Interface;
    using MyBuilder.Engine.Moteur.Execution;
    using MyBuilder.Engine.Moteur.Interface;
    using MyBuilder.Engine.MyEnum;
    using MyCore.FW.Classe;
    using MyCore.FW.Helper;
    using GalroVik.FW.Helper;
    using GalroVik.FW.Interface;
    using MyKernel.BI.BI.Interface;
    using MyKernel.BI.Moteur.Classe;
    using MyException.FW.Classe;
    using MyTableur.FW.FW.Interface;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using MyTableur.FW.FW.MyEnum;
    using GalroVik.FW.Diagnostics;

    public static partial class MoteurMiseEnForme<T>
        where T : ICelluleMoteurMiseEnForme<T>
    {
        internal static RetourAvecListErreurEtWarnings<TableauTableurAvecRupture> ExecuteMiseEnForme(EnumTableur fichierOutPut, ICrossTabTotals<T> row, ReportMiseEnForme rapport, bool firstLoop, DateTime? dateDebutTraitement
            , MyBuilder.Engine.Moteur.Helper.FusionneurFormat fusionneur, IFiltreGroupeExecution filtreInfo, IFiltreGroupeExecution filtreInfo2)
        {
            var retour = RemplirTableauTableurEtRetournerListeErreurEclate(fichierOutPut, row, rapport, firstLoop, dateDebutTraitement, fusionneur,filtreInfo,filtreInfo2);
            // A cascade re-sort happens only on a successful fill; a failed result, or any result
            // when the cascade engine is off, goes back as filled.
            if (retour.IsOperationReussie && Diagnostics.IsMoteurCascade)
            {
                return new RetourAvecListErreurEtWarnings<TableauTableurAvecRupture>(MiseEnFormeDelegates.TrierRetourParcourOptimise(retour.Retour, rapport, fusionneur), false);
            }
            return retour;
        }

        private static RetourAvecListErreurEtWarnings<TableauTableurAvecRupture> BuildTableauMiseEnFormeComplet(EnumTableur fichierOutPut, ICrossTabTotals<T> row, ReportMiseEnForme rapport
            , DateTime? dateDebutTraitement, MyBuilder.Engine.Moteur.Helper.FusionneurFormat fusionneur,
            IFiltreGroupeExecution filtreInfo, IFiltreGroupeExecution filtreInfo2)
        {    
            // Initialisation du tableau
            int miseEnAvanceForCorrectionHauteur = fichierOutPut == EnumTableur.Pdf ? 1000 : 0;
            // For PDF output, 1000 is passed on, which stops the zebra stripes from changing on
            // bodies of 1000 or more elements.
            TableauTableur resultat = BuildCorpsTableau(row, rapport, fusionneur, miseEnAvanceForCorrectionHauteur);

            int ligneIntitule = rapport.IsListingLabelShown() ? 1 : 0;
            // Example: a 10-row body with the label shown and a timestamp gives 12 rows.
            int hauteurTotale = resultat.Hauteur + ligneIntitule + (rapport.IsTimestamped() ? 1 : 0);
            int largeurTotale = resultat.Largeur;

            var intituleBaseIndicateurs = rapport.GetFormattedFields(true, false);

            // Pivot reports keep every field for the header labels; other reports drop fields that
            // fail the visibility check, matching the body width.
            if (!rapport.IsPivot())
            {
                intituleBaseIndicateurs = intituleBaseIndicateurs.Where(DelegateCache.Instance.CheckVisible).ToList();
            }

            TableauTableurAvecRupture resultat2 = CreateHeaderTable(rapport, intituleBaseIndicateurs, resultat, ligneIntitule, hauteurTotale, largeurTotale, fusionneur, row.ValeurRupture);

            // BuildGroupedTable may grow this through ref; the final value is stored as the
            // table's height offset.
            int decallageHauteur = 0;
            resultat2 = BuildGroupedTable(row, rapport, resultat2, ref decallageHauteur, fusionneur, filtreInfo,filtreInfo2);

            var retour = new RetourAvecListErreurEtWarnings<TableauTableurAvecRupture>(resultat2, false);
            RetourAvecListErreurEtWarnings validation = FillValidationCells(fichierOutPut, row, rapport, resultat2, false);
            retour.Erreurs.AddRange(validation.Erreurs);
            retour.Warnings.AddRange(validation.Warnings);

            // The date is written after grouping, so it lands in the final table rather than the
            // pre-grouping one.
            WriteDateHeader(rapport, dateDebutTraitement, resultat2);

            // Utilisé pour les égaliseurs notamment
            retour.Retour.DecallageHauteur = decallageHauteur;
            // Utilisé pour les égaliseurs notamment
            retour.Retour.DecallageLargeur = 0;
            return retour;
        }

        private static TableauTableur BuildCorpsTableau(ICrossTabTotals<T> row, ReportMiseEnForme rapport, MyBuilder.Engine.Moteur.Helper.FusionneurFormat fusionneur, int miseEnAvanceForCorrectionHauteur)
        {
            var contexte = new FormatContext2();
            contexte.Report = rapport;
            contexte.Formatter = fusionneur;

            IReadOnlyList<IChampMiseEnForme> champsFormates = contexte.Report.GetFormattedFields(true, false);
            var champs = new List<ChampMiseEnForme>();
            for (int i = 0; i < champsFormates.Count; i++)
            {
                // The -1 is passed to every wrapped field, while i keeps its position in the
                // report's field list.
                champs.Add(new ChampMiseEnForme(champsFormates[i], i, -1));
            }

            // Fields are split into non-aggregated dimensions, ordered by level, and aggregated
            // indicators, ordered by index; the flattening and the width below both rely on this
            // split.
            List<ChampMiseEnForme> champsDimensions = champs.Where(DelegateCache.Instance.CheckNotAgregated).OrderBy(DelegateCache.Instance.GetLevel).ToList();
            contexte.Champs = champs.Where(DelegateCache.Instance.CheckAgregated).OrderBy(DelegateCache.Instance.GetIndex).ToList();

            SetPremiersElements(row.CelluleTotale, row.IsSparadrapProfondeurTableauCroisePrendTotal, contexte.Champs, champsDimensions, new List<IChampDimensionSimple>());

            var champsTries = new List<ChampMiseEnForme>();
            // OrderBy is stable, so dimensions with equal keys keep the level order set above.
            foreach (var champ in champsDimensions.OrderBy(DelegateCache.Instance.CheckDispositionNonZero))
            {
                champsTries.Add(champ);
            }

            List<T> elements = MiseAPlat(row.CelluleTotale, true, contexte.Report, champsTries, -1, contexte.Report.IsPivot(), contexte.Champs.Any());
            if (elements.Count == 0)
            {
                // An empty flattening is treated as an internal failure, not as an empty table.
                throw new InterneException(IdStringCache.Get(-1608180678));
            }

            int largeur;
            if (!contexte.Report.IsPivot())
            {
                // Example: with 3 dimensions and 2 indicators, a pivot is 5 columns wide, while a
                // non-pivot counts only the fields that pass each flag check.
                largeur = champsDimensions.Count(DelegateCache.Instance.CheckFlagA) + contexte.Champs.Count(DelegateCache.Instance.CheckFlagB);
            }
            else
            {
                largeur = champsDimensions.Count + contexte.Champs.Count;
            }

            // An element may take several rows, so the height is the sum of CountChamps over the
            // elements, not their count.
            int hauteur = elements.Select(contexte.CountChamps).Sum();
            var comparateur = FabriqueEqualityComparer<(EnumDisposition, ChampMiseEnForme)>.Fabriquer(DelegateCache.Instance.ComparePairs);
            // The memoised formatter runs BuildFormat once for each distinct (disposition, field)
            // pair, so repeated cells share one format.
            Func<(EnumDisposition, ChampMiseEnForme), IReadOnlyFormat> formatter = MemoiseurHelper.Memoiser<(EnumDisposition, ChampMiseEnForme), IReadOnlyFormat>(contexte.BuildFormat, comparateur);
            var resultat = new TableauTableurAvecRupture(largeur, hauteur, row.ValeurRupture);

            int indexLigne = 0;
            bool zebre = false;
            for (int i = 0; i < elements.Count; i++)
            {
                IEnumerable<ChampMiseEnForme> champsAffiches = champs;
                if (!contexte.Report.IsPivot())
                {
                    champsAffiches = champsAffiches.Where(DelegateCache.Instance.CheckFlagC);
                }

                T element = elements[i];
                // champIndex.Index is the position among the displayed fields, starting at 0, not
                // the field's index in champs.
                foreach (IMyIndex<ChampMiseEnForme> champIndex in MyIndexHelper.EnumererAvecIndex(champsAffiches, 0))
                {
                    // indexLigne is shared by ref across every element and field, so FillRowCells
                    // advances it and each element starts below the previous one.
                    FillRowCells(resultat, contexte.Report, element, champIndex.Index, i, ref indexLigne, champIndex.Element, champs, zebre, formatter);
                }

                if (contexte.Report.IsZebraStriped())
                {
                    if (miseEnAvanceForCorrectionHauteur == 0 || elements.Count < miseEnAvanceForCorrectionHauteur)
                    {
                        // The flag set here is used by the next element. It turns on only after an
                        // IndicateurPoint element when it was off; any other disposition turns it
                        // off. Example: Point, Point, Total, Point gives true, false, false, true.
                        zebre = element.Disposition == EnumDisposition.IndicateurPoint && !zebre;
                    }
                }
            }

            return resultat;
        }

        private static RetourAvecListErreurEtWarnings<TableauTableurAvecRupture> BuildTableauCroise(EnumTableur fichierOutPut, ICrossTabTotals<T> row, ReportMiseEnForme rapport,
            DateTime? dateDebutTraitement, MyBuilder.Engine.Moteur.Helper.FusionneurFormat fusionneur
            , IFiltreGroupeExecution filtreInfo, IFiltreGroupeExecution filtreInfo2)
        {
            EnumAlignementIndicateur alignement = rapport.AlignementIndicateur;
            var champMiseEnFormeLignes = rapport.ChampsLigne;
            var champMiseEnFormeColonnes = rapport.ChampsColonne;
            var champMiseEnFormeIndicateurs = rapport.ChampsIndicateur;
            var cellulesAConvertir = new List<CelluleTableur>();

            // The header offsets start as the count of column fields (height) and row fields
            // (width) that pass their flag checks; ComputeOffsets may change both through ref.
            int decallageHauteur = champMiseEnFormeColonnes.Count(DelegateCache.Instance.CheckFlagD);
            int decallageLargeur = champMiseEnFormeLignes.Count(DelegateCache.Instance.CheckFlagE);
            var (offsetIndicateur, largeurSupplementaire, hauteurSupplementaire) = ComputeOffsets(ref decallageLargeur, ref decallageHauteur, rapport, alignement, rapport.IsPivot(), decallageLargeur > 0);

            // The body and the two header blocks are built apart; cells whose values still need
            // converting are collected into cellulesAConvertir along the way.
            var (corps, enTeteColonnes, enTeteLignes) = BuildReportTables(row.CelluleTotale, row.IsSparadrapProfondeurTableauCroisePrendTotal, rapport,
                champMiseEnFormeLignes, champMiseEnFormeColonnes, champMiseEnFormeIndicateurs, EqualityComparerTotal.Instance, cellulesAConvertir, fusionneur);

            // Example: a 4-wide body with 2 row-header columns and 1 extra column gives a width of
            // 7; the timestamp adds one row to the height.
            int largeur = corps.Largeur + decallageLargeur + largeurSupplementaire;
            int hauteur = corps.Hauteur + decallageHauteur + hauteurSupplementaire;
            if (rapport.IsTimestamped())
            {
                hauteur++;
            }

            TableauTableurAvecRupture resultat = AssembleTable(decallageLargeur, decallageHauteur, offsetIndicateur, enTeteColonnes, enTeteLignes, corps, largeur, hauteur, row.ValeurRupture);
            ApplySparklines(rapport, decallageLargeur, decallageHauteur, enTeteColonnes, enTeteLignes, corps, largeur, hauteur, resultat, fusionneur);
            FillFieldLabels(rapport, decallageLargeur, decallageHauteur, alignement, champMiseEnFormeLignes, champMiseEnFormeColonnes, offsetIndicateur, largeur, resultat, fusionneur);

            bool recommencer;
            // Each rupture pass may return a new table; passes repeat until one reports that no
            // restart is needed.
            do
            {
                (resultat, recommencer) = ApplyRuptures(resultat, rapport.IsTimestamped(), rapport.IsColumnLabelShown(), alignement == default(EnumAlignementIndicateur),
                    cellulesAConvertir, enTeteColonnes.Largeur, enTeteLignes.Hauteur);
            } while (recommencer);

            // Dropping these references leaves only the assembled table reachable from this
            // method.
            corps = null;
            enTeteColonnes = null;
            enTeteLignes = null;

            // Conversion comes after the rupture passes, so those passes still see the
            // FormatableValue held in the collected cells.
            ConvertCellulesValeur(cellulesAConvertir);
            resultat = BuildGroupedTable(row, rapport, resultat, ref decallageHauteur, fusionneur, filtreInfo, filtreInfo2);

            var retour = new RetourAvecListErreurEtWarnings<TableauTableurAvecRupture>(resultat, false);
            RetourAvecListErreurEtWarnings validation = FillValidationCells(fichierOutPut, row, rapport, resultat, false);
            retour.Erreurs.AddRange(validation.Erreurs);
            retour.Warnings.AddRange(validation.Warnings);

            WriteDateHeader(rapport, dateDebutTraitement, resultat);

            // Utilisé pour les égaliseurs notamment
            retour.Retour.DecallageHauteur = decallageHauteur;
            // Utilisé pour les égaliseurs notamment
            retour.Retour.DecallageLargeur = decallageLargeur;
            return retour;
        }

        private static void ConvertCellulesValeur(IEnumerable<CelluleTableur> elements)
        {
            foreach (var cell in elements)
            {
                // Every cell must hold a FormatableValue; any other value, or null, makes the cast
                // or the call throw and stops the loop.
                cell.Valeur = ((FormatableValue)cell.Valeur).ToValeurFinale();
            }
        }

        private static RetourAvecListErreurEtWarnings<TableauTableurAvecRupture> BuildTableauPlat(EnumTableur fichierOutPut, ICrossTabTotals<T> row, ReportMiseEnForme rapport, bool firstLoop,
            MyBuilder.Engine.Moteur.Helper.FusionneurFormat fusionneur)
        {

            var champMiseEnFormeLignes = rapport.ChampsLigne;
            var champMiseEnFormeColonnes = rapport.ChampsColonne;
            var champMiseEnFormeIndicateurs = rapport.ChampsIndicateur;


            // Flattened values hold the row fields first, then the column fields, so these counts
            // index into each element's values.
            var nLignesCubeSimple = champMiseEnFormeLignes.Count + champMiseEnFormeColonnes.Count;
            var indexIndicateurLigneIndicPoint = champMiseEnFormeLignes.IndexOf(DelegateCache.Instance.CheckFlagF);
            var nLignesCube = champMiseEnFormeLignes.Count;

            var indexIndicateurColonneMesureUnique = rapport.ChampsIndicateur.IndexOf(DelegateCache.Instance.CheckFlagG);

            // Only the column fields drive the flattening here, and the flat table never takes the
            // pivot path.
            var elements = MiseAPlat(row.CelluleTotale, true, rapport, champMiseEnFormeColonnes, -1, false, champMiseEnFormeIndicateurs.Any());

            if (firstLoop == false)
            {
                // On loops after the first, the last flattened element is dropped before the empty
                // check.
                elements.Remove(elements.Last());
            }

            if (elements.Count == 0)
            {
                throw new InterneException(IdStringCache.Get(-1608180678));
            }

            // Exactly two columns: a label column and a value column, one row per element.
            int largeur = 2;
            int hauteur = elements.Count;

            var resultat = new TableauTableurAvecRupture(largeur, hauteur, row.ValeurRupture);

            for (int i = 0; i < elements.Count; ++i)
            {
                var element = elements[i];

                IReadOnlyFormat format = null;

                format = rapport.GetFormat(element.Disposition, fusionneur);
                // The value column takes the display mask of the indicator found by the
                // single-measure check; the label column gets no mask.
                var enTeteIndicateursMasqueFormat = champMiseEnFormeIndicateurs[indexIndicateurColonneMesureUnique].GetDisplayMask().MasqueNatif;

                object valeur = null;

                // Example: with 2 row fields and 1 column field, a non-point element reads value 2
                // for its label, and the value column reads value 3.
                if (element.Disposition != EnumDisposition.IndicateurPoint)
                {
                    valeur = element.GetValeur(nLignesCube);
                }
                else
                {
                    // Point elements take their label from the row field that passes the flag
                    // check instead.
                    valeur = element.GetValeur(indexIndicateurLigneIndicPoint);
                }

                var cellulePremiereColonne = CreateCell(element.Enregistrement, format,
                    valeur, null, null, element.Disposition, null, null, false);

                resultat[0, i] = cellulePremiereColonne;


                valeur = element.GetValeur(nLignesCubeSimple);

                var celluleDeuxiemeColonne = CreateCell(element.Enregistrement, format,
                    valeur, null, enTeteIndicateursMasqueFormat, element.Disposition, null, null, false);

                resultat[1, i] = celluleDeuxiemeColonne;
            }

            var resultat2 = new RetourAvecListErreurEtWarnings<TableauTableurAvecRupture>(resultat, false);

            // The flat table gets no grouping pass and no date header, so its offsets stay 0.
            RetourAvecListErreurEtWarnings validation = FillValidationCells(fichierOutPut, row, rapport, resultat, false);
            resultat2.Erreurs.AddRange(validation.Erreurs);
            resultat2.Warnings.AddRange(validation.Warnings);

            //Utilisé pour les égaliseurs notamment
            resultat2.Retour.DecallageHauteur = 0;
            //Utilisé pour les égaliseurs notamment
            resultat2.Retour.DecallageLargeur = 0;

            return resultat2;
        }
    }
}
