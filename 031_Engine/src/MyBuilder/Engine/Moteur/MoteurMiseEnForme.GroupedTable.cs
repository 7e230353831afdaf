/*
 * Fills spreadsheet tables for the formatting engine: cell contents, drop-down or prompt values,
 * header blocks and an execution date. FillValidationCells first puts a standard-mask cell into
 * every empty position, then writes into cell [0,0] according to the report type, and returns the
 * warnings it gathers. BuildGroupedTable builds a separate header block from the displayed WHERE
 * filters, HAVING filters, visible break values and header alerts, in that order, using one of
 * three layouts. It then stacks that block above the given table with one blank row between them
 * and moves the caller's break index down by the same amount. WriteDateHeader writes the execution
 * date into the first cell of the table's last row when the report is timestamped.
 */
using System;
using System.Linq;
using System.Globalization;
using System.Collections.Generic;
using MyTranslation.FW;
using MyTableur.FW.FW.Classe;
using MyTableur.FW.FW.Interface;
using MyTableur.FW.FW.MyEnum;
using MyCore.FW.Classe;
using MyCore.FW.Helper;
using GalroVik.FW.Interface;
using MyException.FW.Classe;
using MyKernel.BI;
using MyKernel.BI.Moteur;
using MyKernel.BI.Moteur.Classe;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Execution.Classe;
using MyKernel.BI.Execution.Formule;
using MyKernel.Engine;
using MyBuilder.BI.BI.Classe;
using MyBuilder.BI.BI.MyEnum;
using MyBuilder.Engine.MyEnum;
using MyBuilder.Engine.Moteur.Execution;
using MyBuilder.Engine.Moteur.Helper;
using MyBuilder.Engine.Moteur.Interface;

namespace MyBuilder.Engine.Moteur
{
    public static partial class MoteurMiseEnForme<T>
        where T : ICelluleMoteurMiseEnForme<T>
    {
        /// <summary>
        /// Réalise la se-forme pour format non résolu
        /// </summary>
        /// <param name="tableur">Format à se-former</param>
        /// <param name="remplisseur">Report de mise en forme (données)</param>
        /// <param name="report">Report de mise en forme</param>
        /// <param name="tableau">Tableau à renseigner</param>
        /// <param name="miseAJourDistante">Indique une mise à jour distante</param>
        /// <returns>Retour avec erreurs et warnings</returns>
        private static RetourAvecListErreurEtWarnings FillValidationCells(
            EnumTableur tableur,
            ICrossTabTotals<T> remplisseur,
            ReportMiseEnForme report,
            TableauTableur tableau,
            bool miseAJourDistante)
        {
            // Shared by the drop-down branch: the first-column values of every record, reordered
            // before they are joined into the validation list.
            List<Object> valeurDistinct;
            String chaineValeurDistinct;
            Boolean generationVideEnFirstRow;
            Boolean generationToutEnFirstRow;

            // Joins list entries, so the separator follows the current culture (for example "," or
            // ";") rather than a fixed character.
            String listSeparator = CultureInfo.CurrentCulture.TextInfo.ListSeparator;

            RetourAvecListErreurEtWarnings RetourFormatNonResolu = new RetourAvecListErreurEtWarnings(false);

            // Indexing is [column, row]: a runs over Largeur and b over Hauteur.
            for (int a = 0; a < tableau.Largeur; a++)
            {
                for (int b = 0; b < tableau.Hauteur; b++)
                {
                    // Only null positions are replaced, so cells already filled by earlier steps
                    // keep their content; afterwards every cell exists and [0,0] can be assigned
                    // without a null check.
                    if (tableau[a, b] == null)
                    {
                        tableau[a, b] = new CelluleTableur(null, null, MasqueAffichageHelper.GetMasqueNatif(EnumMasqueAffichage.MasqueStandard), null, null);
                    }
                }
            }

            // Only the drop-down and prompt report types write anything more; for any other type
            // the table is left with the filled cells and the returned object holds no warnings.
            switch (report.GetTypeReport())
            {
                case EnumTypeReport.ListeDeroulante:
                    // The input and error message texts of the list properties become the
                    // validation zone of the top-left cell, the only cell this method configures.
                    tableau[0, 0].ZoneValidation = new ZoneValidation(report.GetListProperties().TitreMessageSaisie, report.GetListProperties().MessageSaisie, report.GetListProperties().TitreMessageErreur, report.GetListProperties().MessageErreur);

                    // Takes column 0 of each record, so each record contributes exactly one entry
                    // and repeated values are kept.
                    valeurDistinct = remplisseur.GetTousLesEnregistrements().Select<Enregistrement, Object>(enregistrement => enregistrement[0]).ToList();

                    generationToutEnFirstRow = false;
                    generationVideEnFirstRow = false;

                    // List.Remove drops only the first match, so the all and empty labels are
                    // pulled out once before sorting and put back on top afterwards.
                    if (valeurDistinct.Contains(Traduction.rs_Tout))
                    {
                        valeurDistinct.Remove(Traduction.rs_Tout);
                        generationToutEnFirstRow = true;
                    }

                    if (valeurDistinct.Contains(Traduction.rs_Vide))
                    {
                        valeurDistinct.Remove(Traduction.rs_Vide);
                        generationVideEnFirstRow = true;
                    }

                    // Sorting uses the default comparer on the remaining objects, so only the
                    // ordinary values end up in sorted order.
                    valeurDistinct.Sort();

                    if (generationVideEnFirstRow == true)
                    {
                        // Inserting the empty label first and the all label second leaves all in
                        // front; records "B", all, "A", empty give all, empty, "A", "B", joined
                        // with the list separator.
                        valeurDistinct.Insert(0, Traduction.rs_Vide);
                    }
                    if (generationToutEnFirstRow == true)
                    {
                        valeurDistinct.Insert(0, Traduction.rs_Tout);
                    }
                    // Drives the rest of the branch: its length is checked against the
                    // spreadsheet's drop-down limit, and it is empty when the source has no
                    // records.
                    chaineValeurDistinct = String.Join(listSeparator, valeurDistinct);

                    // On a remote update the computed list is not used: the cell value is emptied
                    // and the validation values get ConstantKernel.ERROR, without checking the
                    // length limit.
                    if (miseAJourDistante == true)
                    {
                        // valeur ignoré vu que mise a jour distante
                        tableau[0, 0].Valeur = string.Empty;

                        tableau[0, 0].ValeursZoneValidation = ConstantKernel.ERROR;
                    }
                    else if (chaineValeurDistinct != null &&
                        chaineValeurDistinct.ToString().Length > tableur.GetLongueurMaxListeDeroulante())
                    {
                        // A warning naming the report zone tells the user the list is too long and
                        // suggests switching to a prompt; it goes into Warnings, not errors, and
                        // the method still completes.
                        RetourFormatNonResolu.Warnings.Add(
                            new RetourAvecErreur(
                                false,
                                string.Format(Traduction.rs_NbreDeValeursTropImportantListeDeroulantePassezEnInvite, report.GetZoneName()),
                                null,
                                false,
                                null
                            )
                        );

                        // The oversized list is swapped for a short one: the too-many-values
                        // label, then all and empty when they were present, in that order.
                        List<String> valuesListBox = new List<string>();
                        valuesListBox.Add(Traduction.rs_TropDeValeurs);

                        if (generationToutEnFirstRow == true)
                        {
                            valuesListBox.Add(Traduction.rs_Tout);
                        }

                        if (generationVideEnFirstRow == true)
                        {
                            valuesListBox.Add(Traduction.rs_Vide);
                        }

                        // The too-many-values label is always first here, so it becomes the cell
                        // value.
                        tableau[0, 0].Valeur = valuesListBox.FirstOrDefault();

                        if (valuesListBox.Any())
                        {
                            tableau[0, 0].ValeursZoneValidation = String.Join(listSeparator, valuesListBox);
                        }
                        else
                        {
                            tableau[0, 0].ValeursZoneValidation = ConstantKernel.ERROR;
                        }
                    }
                    else
                    {
                        // ToSecureString with an empty default lets a null or empty join fall back
                        // to ConstantKernel.ERROR as the validation values.
                        if (!string.IsNullOrEmpty(StringHelper.ToSecureString(chaineValeurDistinct, string.Empty)))
                        {
                            tableau[0, 0].ValeursZoneValidation = chaineValeurDistinct;
                        }
                        else
                        {
                            tableau[0, 0].ValeursZoneValidation = ConstantKernel.ERROR;
                        }

                        // A default value with non-empty original text wins; otherwise the first
                        // list entry is used, which is the all label when it exists, or null when
                        // there are no records.
                        if (string.IsNullOrEmpty(report.GetListProperties().ValeurParDefaut.TexteOrigine))
                        {
                            tableau[0, 0].Valeur = valeurDistinct.FirstOrDefault();
                        }
                        else
                        {
                            tableau[0, 0].Valeur = report.GetListProperties().ValeurParDefaut.TexteOrigine;
                        }
                    }
                    break;
        

                // Prompt reports carry no validation list; only the cell value is set from the
                // selection stored in the list properties.
                case EnumTypeReport.Invite:
                    // As in the drop-down branch, a remote update leaves the value empty.
                    if (miseAJourDistante == true)
                    {
                        tableau[0, 0].Valeur = string.Empty;
                    }
                    else if (!report.GetListProperties().SelectedValues.Contains(';'))
                    {
                        // A selection without ';' is treated as a single value. It is parsed with
                        // the current culture only when the first prompt field is a date or time.
                        // Text that does not parse in that culture is kept as raw text.
                        if (report.GetInviteFields().First().IsDateOrTime() &&
                            DateTime.TryParse(report.GetListProperties().SelectedValues, CultureInfo.CurrentCulture, DateTimeStyles.None, out DateTime dateSelectionnee))
                        {
                            // The parsed DateTime is stored instead of the text, so the cell holds
                            // a date value; GetInviteFields must return at least one field, since
                            // First() throws on an empty sequence.
                            tableau[0, 0].Valeur = dateSelectionnee;
                        }
                        else
                        {
                            tableau[0, 0].Valeur = report.GetListProperties().SelectedValues;
                        }
                    }
                    else
                    {
                        // Text holding ';' is several selected values and is kept as raw text,
                        // without any date parsing.
                        tableau[0, 0].Valeur = report.GetListProperties().SelectedValues;
                    }
                    break;
            }

            // Callers read warnings from this object; the too-long drop-down case is the only one
            // that adds one.
            return RetourFormatNonResolu;
        }

        /// <summary>
        /// Réalise la se-forme pour format résolu
        /// </summary>
        /// <param name="remplisseur">Tableau décisionnel avec rupture</param>
        /// <param name="ReportFormatting">Report de mise en forme</param>
        /// <param name="tableau">Tableau de mise en forme avec rupture</param>
        /// <param name="indexRupture">Index rupture</param>
        /// <param name="FormatMerger">Fusionneur format</param>
        /// <param name="filtresWhere">Filtres appliqués avant regroupement</param>
        /// <param name="filtresHaving">Filtres appliqués après regroupement</param>
        /// <returns>Format résolu (tableau avec rupture)</returns>
        private static TableauTableurAvecRupture BuildGroupedTable(
            ICrossTabTotals<T> remplisseur,
            ReportMiseEnForme ReportFormatting,
            TableauTableurAvecRupture tableau,
            ref int indexRupture,
            FusionneurFormat FormatMerger,
            IFiltreGroupeExecution filtresWhere,
            IFiltreGroupeExecution filtresHaving)
        {
            // Detail-only reports get no header block, and indexRupture is left unchanged.
            if (ReportFormatting.IsDetailOnly())
            {
                return tableau;
            }

            TableauTableur tableaufiltre;
            Int32 i;
            Int32 indexLigne;
            Action<TableauTableur, String, Int32> actionAdapterDataLibelleCentralise;
            Action<TableauTableur, String, Object, Int32, Alerte, String> donneeFiltre;

            // Only active break fields are kept; their count sizes the header block, visible or
            // not.
            List<ChampMiseEnForme> champMiseEnFormes = ReportFormatting.GetRuptureFields().Where(a => a.IsActive()).ToList();
            // Only filters marked for display are kept; HAVING filters come from filtresHaving and
            // WHERE filters from filtresWhere.
            List<IFiltreExecution> filtreNonSupBase = filtresHaving.Enumerer().OfType<IFiltreExecution>().Where(a => a.IsAfficher).ToList();
            List<IFiltreExecution> filtreSupBase = filtresWhere.Enumerer().OfType<IFiltreExecution>().Where(a => a.IsAfficher).ToList();

            // Multi-report and consolidated reports also show the displayed filters of every
            // sub-report, appended after the parent's own.
            if (ReportFormatting.IsInMultiReport() == true || ReportFormatting.IsConsolidated() == true)
            {
                foreach (ReportMiseEnForme sousReport in ReportFormatting.GetSubReports())
                {
                    filtreSupBase.AddRange(sousReport.GetWhereFilter().Enumerer().OfType<IFiltreExecution>().Where(a => a.IsAfficher).ToList());
                    filtreNonSupBase.AddRange(sousReport.GetHavingFilter().Enumerer().OfType<IFiltreExecution>().Where(a => a.IsAfficher).ToList());
                }
            }

            // Only alerts that are Alerte instances with IsAfficherEntete set are kept, which
            // makes the later casts to Alerte hold.
            List<IAlerte> alertes = ReportFormatting.GetFormattedFields(true, true).SelectMany(a => a.GetAlertes()).Where(a => a is Alerte alerteEntete && alerteEntete.IsAfficherEntete).ToList();

            // With no break field, filter or alert, the table comes back unchanged and
            // indexRupture is not moved.
            if (champMiseEnFormes.Count == 0 && filtreSupBase.Count == 0 && filtreNonSupBase.Count == 0 && alertes.Count == 0)
            {
                return tableau; // s'il n'y a rien a afficher on sort
            }

            // Stays null for the single-cell layout, where label and value share one cell and no
            // separate label is written.
            actionAdapterDataLibelleCentralise = null;

            Int32 nbreFiltreNonSupBase = filtreNonSupBase.Count;
            Int32 nbreFiltreSupBase = filtreSupBase.Count;
            Int32 nbreAlerte = alertes.Count;

            // Labels use the header-left format and values use the header-right format, both
            // resolved through the same format merger.
            var HeaderFormat = ReportFormatting.GetFormat(EnumDisposition.Entete | EnumDisposition.VerticaleGauche, FormatMerger);
            var AlertFormat = ReportFormatting.GetFormat(EnumDisposition.Entete | EnumDisposition.VerticaleDroite, FormatMerger);

            String HeaderLabel = MasqueAffichageHelper.GetMasqueNatif(EnumMasqueAffichage.MasqueTexte);

            EnumDispositionEnteteTableau enumDispositionEnteteTableau = ReportFormatting.GetHeaderLayout();

            // The block gets one slot per item; with 3 items, label-over-value gives 3 columns by
            // 2 rows, and label-left gives 2 columns by 3 rows, or 1 column by 3 rows in
            // single-cell form.
            switch (enumDispositionEnteteTableau)
            {
                // Each item takes a column: label in row 0, value in row 1.
                case EnumDispositionEnteteTableau.LibelleSurValeur:
                    tableaufiltre = new TableauTableur(champMiseEnFormes.Count + nbreFiltreSupBase + nbreFiltreNonSupBase + nbreAlerte, 2);

                    actionAdapterDataLibelleCentralise = WriteTitleCell;
                    donneeFiltre = WriteAlerteRow;

                    break;
                // Each item takes a row: label in column 0, value in column 1.
                case EnumDispositionEnteteTableau.LibelleGaucheValeur2Cellules:
                    tableaufiltre = new TableauTableur(2, champMiseEnFormes.Count + nbreFiltreSupBase + nbreFiltreNonSupBase + nbreAlerte);

                    actionAdapterDataLibelleCentralise = WriteTitleColumn;
                    donneeFiltre = WriteAlerteColumn;
                    break;
                // Each item takes one row of a single column holding "label : value".
                case EnumDispositionEnteteTableau.LibelleGaucheValeur1Cellule:
                    tableaufiltre = new TableauTableur(1, champMiseEnFormes.Count + nbreFiltreSupBase + nbreFiltreNonSupBase + nbreAlerte);
                    donneeFiltre = WriteConcatAlerteRow;
                    break;
                // Any other layout is rejected with an internal exception before anything is
                // written.
                default:
                    {
                        // Valeur non gérée
                        throw new InterneException(ConstantKernel.ERROR);
                    }
            }

            // One running index is shared by filters, break values and alerts, so each section
            // continues where the previous one stopped.
            indexLigne = 0;

            // WHERE filters are written before HAVING filters.
            foreach (IFiltreExecution filtre in filtreSupBase.Concat(filtreNonSupBase))
            {
                String libelle1 = filtre.GetLibelle1();
                String libelle2 = filtre.GetEnteteValeur();

                // For zone filters, zone names inside the displayed value are replaced, one zone
                // formula after another; such filters must implement IFormuleOnlyBI for the cast
                // to succeed.
                if (filtre.FiltreType == EnumFiltre.Zone)
                {
                    foreach (FormuleZone zone in ((IFormuleOnlyBI)filtre).FormuleTelbeZa.EnumererFormulesZone())
                    {
                        libelle2 = zone.ReplaceNomZone(libelle2);
                    }
                }

                FiltreReport filtreReport = filtre as FiltreReport;

                if (filtreReport?.LibelleFormule != null)
                // Si libelle défini par l'utilisateur, il doit (avant afficher) être formulée (afin d'être dynamique : remplacement de $Critere$ par exemple)
                {
                    string tempLibelle2 = StringHelper.ToSecureString(CalculateurHelper.CalculerValeur(new LibelleFormuleExecutionBI(new LibelleFormule(filtreReport.Owner, new TexteFormule(libelle2, filtreReport.TexteFormuleTelbeZa.Langue))
                    { FormuleTelbeZa = filtreReport.LibelleFormule }, String.Empty), ConstantKernel.ERROR), string.Empty);
                    // If the label formula gives an empty result, the value text from the previous
                    // steps is kept.
                    if (!String.IsNullOrEmpty(tempLibelle2))
                    {
                        libelle2 = tempLibelle2;
                    }
                }

                if (actionAdapterDataLibelleCentralise != null)
                {
                    actionAdapterDataLibelleCentralise(tableaufiltre, libelle1, indexLigne);
                }

                // The value is converted to its typed form from the final text, so the display
                // mask of the filter applies to it.
                Object valeur1 = filtre.GetValeurTyped(libelle2);

                donneeFiltre(tableaufiltre, libelle1, valeur1, indexLigne, null, filtre.GetMasque());
                indexLigne++;
            }

            // The layout is read again before each section and the value writer is rebound; the
            // new writers place cells exactly as the first ones did.
            enumDispositionEnteteTableau = ReportFormatting.GetHeaderLayout();

            switch (enumDispositionEnteteTableau)
            {
                case EnumDispositionEnteteTableau.LibelleSurValeur:
                    donneeFiltre = WriteAlerteRowB;

                    break;
                case EnumDispositionEnteteTableau.LibelleGaucheValeur2Cellules:
                    donneeFiltre = WriteAlerteColumnB;

                    break;
                case EnumDispositionEnteteTableau.LibelleGaucheValeur1Cellule:
                    donneeFiltre = WriteConcatAlerteRowB;
                    break;
            }

            // Same query as champMiseEnFormes, so positions here match the slots counted when
            // sizing the block.
            List<ChampMiseEnForme> champMiseEnFormeSurRupture = ReportFormatting.GetRuptureFields().Where(a => a.IsActive()).ToList();

            // i counts all active fields, visible or not, so ValeurRupture.GetByIndex(i) stays
            // aligned with the field's position even when some are hidden.
            for (i = 0; i < champMiseEnFormeSurRupture.Count(); i++)
            {
                if (champMiseEnFormeSurRupture[i].IsVisible())
                {
                    Object valeurRupture = remplisseur.ValeurRupture.GetByIndex(i);

                    if (valeurRupture == null)
                    {
                        // A null break value is shown as the empty label instead of an empty cell.
                        valeurRupture = Traduction.rs_Vide;
                    }

                    if (actionAdapterDataLibelleCentralise != null)
                    {
                        actionAdapterDataLibelleCentralise(tableaufiltre, champMiseEnFormeSurRupture[i].Nom, indexLigne);
                    }
                    // The value is formatted with the field's own native display mask.
                    donneeFiltre(tableaufiltre, champMiseEnFormeSurRupture[i].Nom, valeurRupture, indexLigne, null, champMiseEnFormeSurRupture[i].GetDisplayMask().MasqueNatif);
                    indexLigne++;
                }
            }

            enumDispositionEnteteTableau = ReportFormatting.GetHeaderLayout();
            switch (enumDispositionEnteteTableau)
            {
                case EnumDispositionEnteteTableau.LibelleSurValeur:
                    donneeFiltre = WriteAlerteRowC;

                    break;
                case EnumDispositionEnteteTableau.LibelleGaucheValeur2Cellules:
                    donneeFiltre = WriteAlerteColumnC;

                    break;
                case EnumDispositionEnteteTableau.LibelleGaucheValeur1Cellule:
                    donneeFiltre = WriteConcatAlerteRowC;
                    break;
            }

            // Alerts come last in the block, after filters and break values.
            foreach (IAlerte alerte in alertes)
            {
                String libelle1 = ((Alerte)alerte).GetLibelle();
                String libelle2 = alerte.GetValeurDetail1();

                // For the two multiple-sensitivity alert kinds the value joins both details:
                // detail 1, ConstantKernel.ERROR, the "and" label, ConstantKernel.ERROR, detail 2.
                if (alerte.TypeAlerteAvancee.IsIn(EnumAlerteAvanced.DonneeDoublonsAvecSensibiliteMultiple, EnumAlerteAvanced.DonneeManquanteAvecSensibiliteMultiple))
                {
                    libelle2 = libelle2 + ConstantKernel.ERROR + Traduction.rs_Et + ConstantKernel.ERROR + alerte.GetValeurDetail2();
                }

                // The header cell gets a new report alert copied from the source, with its
                // advanced type reset to NonDefini and a new GUID as execution id, so it does not
                // share identity with the source alert.
                Alerte alerteCleanWithouIdAndTypeAlerteReal = FabriqueAlerte.Fabriquer<Alerte>(EnumCategorieTypeAlerte.AlerteReport);
                alerteCleanWithouIdAndTypeAlerteReal.Copy((Alerte)alerte, CopyArgs.Defaut);
                alerteCleanWithouIdAndTypeAlerteReal.TypeAlerteAvancee = EnumAlerteAvanced.NonDefini;
                alerteCleanWithouIdAndTypeAlerteReal.IdentifiantPourExecution = Guid.NewGuid().ToString();

                if (actionAdapterDataLibelleCentralise != null)
                {
                    actionAdapterDataLibelleCentralise(tableaufiltre, libelle1, indexLigne);
                }

                donneeFiltre(tableaufiltre, libelle1, libelle2, indexLigne, alerteCleanWithouIdAndTypeAlerteReal, ((Alerte)alerte).GetMasque());
                indexLigne++;
            }

            // Width is the larger of the two tables; height adds one blank row, so a 5-wide,
            // 10-high table under a 2-wide, 3-high header becomes 5 by 14.
            TableauTableurAvecRupture tableauAvecRupture = new TableauTableurAvecRupture(Math.Max(tableau.Largeur, tableaufiltre.Largeur), tableau.Hauteur + 1 + tableaufiltre.Hauteur, remplisseur.ValeurRupture);

            // The header goes at the top; the table starts at row header height + 1, after one
            // empty row.
            CopyTableauBlock(tableauAvecRupture, tableaufiltre, 0, 0);
            CopyTableauBlock(tableauAvecRupture, tableau, 0, tableaufiltre.Hauteur + 1);

            // The break index shifts by the same offset: 3 header rows plus the blank row add 4.
            indexRupture = indexRupture + (tableaufiltre.Hauteur + 1);

            // The local writers below are reached only through the delegates assigned above, and
            // they capture HeaderFormat, AlertFormat and HeaderLabel from this call.
            return tableauAvecRupture;

            #region CreationEntetesFiltre

            // Label for the label-over-value layout: column index, row 0, text mask, header
            // format.
            void WriteTitleCell(
                TableauTableur tableauTableur,
                String libelleFiltre,
                Int32 index)
            {
                tableauTableur[index, 0] = new CelluleTableur(HeaderFormat, libelleFiltre, HeaderLabel, null, null);
            }

            // Label for the label-left layout: column 0, row index.
            void WriteTitleColumn(TableauTableur tableauTableur, String libelleFiltre, Int32 index)
            {
                tableauTableur[0, index] = new CelluleTableur(HeaderFormat, libelleFiltre, HeaderLabel, null, null);
            }

            // Every writer takes the label argument so all of them fit the same delegate; the row
            // and column writers ignore it and write only the value.
            void WriteAlerteRow(
                TableauTableur tableauTableur,
                String libelleFiltre,
                Object valeurFiltre,
                Int32 index,
                Alerte alerte = null,
                String masqueAffichageFiltre = null)
            {
                // Value below its label at row 1, with the item's own mask and the optional alert
                // attached to the cell.
                tableauTableur[index, 1] = new CelluleTableur(AlertFormat, valeurFiltre, masqueAffichageFiltre, null, alerte);
            }

            void WriteAlerteColumn(
                TableauTableur tableauTableur,
                String libelleFiltre,
                Object valeurFiltre,
                Int32 index,
                Alerte alerte = null,
                String masqueAffichageFiltre = null)
            {
                // Value to the right of its label in column 1.
                tableauTableur[1, index] = new CelluleTableur(AlertFormat, valeurFiltre, masqueAffichageFiltre, null, alerte);
            }

            void WriteConcatAlerteRow(
                TableauTableur tableauTableur,
                String libelleFiltre,
                Object valeurFiltre,
                Int32 index,
                Alerte alerte = null,
                String masqueAffichageFiltre = null)
            {
                // Single-cell form: label and value joined with " : " as text, under the header
                // format and text mask, so the item's own mask is not applied.
                tableauTableur[0, index] = new CelluleTableur(HeaderFormat, $"{libelleFiltre} : {valeurFiltre}", HeaderLabel, null, alerte);
            }

            // Used for break values; places cells exactly as WriteAlerteRow does.
            void WriteAlerteRowB(
                TableauTableur tableauTableur,
                String libelleFiltre,
                Object valeurFiltre,
                Int32 index,
                Alerte alerte = null,
                String masqueAffichageFiltre = null)
            {
                tableauTableur[index, 1] = new CelluleTableur(AlertFormat, valeurFiltre, masqueAffichageFiltre, null, alerte);
            }

            // Used for break values; places cells exactly as WriteAlerteColumn does.
            void WriteAlerteColumnB(
                TableauTableur tableauTableur,
                String libelleFiltre,
                Object valeurFiltre,
                Int32 index,
                Alerte alerte = null,
                String masqueAffichageFiltre = null)
            {
                tableauTableur[1, index] = new CelluleTableur(AlertFormat, valeurFiltre, masqueAffichageFiltre, null, alerte);
            }

            // Used for break values; same joined text as WriteConcatAlerteRow.
            void WriteConcatAlerteRowB(
                TableauTableur tableauTableur,
                String libelleFiltre,
                Object valeurFiltre,
                Int32 index,
                Alerte alerte = null,
                String masqueAffichageFiltre = null)
            {
                tableauTableur[0, index] = new CelluleTableur(HeaderFormat, $"{libelleFiltre} : {valeurFiltre}", HeaderLabel, null, alerte);
            }

            // Used for alerts; row-1 placement as in WriteAlerteRow, carrying the copied alert.
            void WriteAlerteRowC(
                TableauTableur tableauTableur,
                String libelleFiltre,
                Object valeurFiltre,
                Int32 index,
                Alerte alerte = null,
                String masqueAffichageFiltre = null)
            {
                tableauTableur[index, 1] = new CelluleTableur(AlertFormat, valeurFiltre, masqueAffichageFiltre, null, alerte);
            }

            // Used for alerts; column-1 placement as in WriteAlerteColumn.
            void WriteAlerteColumnC(
                TableauTableur tableauTableur,
                String libelleFiltre,
                Object valeurFiltre,
                Int32 index,
                Alerte alerte = null,
                String masqueAffichageFiltre = null)
            {
                tableauTableur[1, index] = new CelluleTableur(AlertFormat, valeurFiltre, masqueAffichageFiltre, null, alerte);
            }

            // Used for alerts; the joined text cell carries the copied alert.
            void WriteConcatAlerteRowC(
                TableauTableur tableauTableur,
                String libelleFiltre,
                Object valeurFiltre,
                Int32 index,
                Alerte alerte = null,
                String masqueAffichageFiltre = null)
            {
                tableauTableur[0, index] = new CelluleTableur(HeaderFormat, $"{libelleFiltre} : {valeurFiltre}", HeaderLabel, null, alerte);
            }

            #endregion

        }

        /// <summary>
        /// Nothing is written when no execution date is given or the report is not timestamped.
        /// </summary>
        private static void WriteDateHeader(ReportMiseEnForme report, DateTime? dateExecution, TableauTableur tableau)
        {
            if (dateExecution != null)
            {
                if (report.IsTimestamped() == true)
                {
                    // The last row is used, so the table must already have a row reserved for the
                    // date; whatever sits in column 0 of that row is replaced.
                    Int32 ligne = tableau.Hauteur - 1;
                    // The date is stored as a DateTime value with the native date-time mask and no
                    // format or alert.
                    tableau[0, ligne] = new CelluleTableur(null, dateExecution.Value, MasqueAffichageHelper.GetMasqueNatif(EnumMasqueAffichage.MasqueDateHeure), null, null);
                }
            }
        }
    }
}
