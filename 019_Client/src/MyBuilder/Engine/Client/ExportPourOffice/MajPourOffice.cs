/*
 * Refreshes the Excel-linked content of an open PowerPoint or Word document. Each public entry
 * point connects to its Office application and hands the export document to MiseAJourDocument.
 * That method gets the document's reports grouped by workbook path, and for each workbook either
 * reuses an Excel instance that already has it open or opens it. The caller's afficherMaj callback
 * then receives the list of targets, and the group's shapes are refreshed. A failed connection,
 * report fetch or workbook open stops the loop and is returned, while a failed shape refresh is
 * only shown to the user.
 */
using System;
using System.Linq;
using System.Threading.Tasks;

namespace MyBuilder.Engine.Client.ExportPourOffice
{
    using System.Collections.Generic;
    using BI.BI.Classe;
    using MyException.FW.Classe;
    using MyException.FW.Interface;
    using GalroVik.FW.Classe;
    using MyOffice.FW.FW.Classe;
    using MyOffice.FW.FW.Interface;
    using MyTableur.FW.FW.Classe;
    using MyTableur.FW.FW.Interface;
    using MyTableur.FW.FW.MyEnum;

    /// <summary>
    /// Classe <c>MajPourOffice</c>.
    /// </summary>
    public static class MajPourOffice
    {
        /// <summary>
        /// Met à jour un document PowerPoint <see cref="TableurPpt"/>
        /// </summary>
        /// <param name="isMajComplete">Est une mise à jour complète.</param>
        /// <param name="onContentRendered">Evènement de contenu affiché.</param>
        /// <param name="afficherMaj">Action à réaliser lors de l'affichage des mises à jour.</param>
        /// <returns>Le résultat de l'action.</returns>
        public static async Task<IRetourAvecErreur> MiseAJourPowerPoint(bool isMajComplete, EventHandler onContentRendered, Func<TableurBase, List<Tuple<bool, string, string>>, EventHandler, Task> afficherMaj)
        {
            // A failed connection is returned, for the caller to show, and no update runs.
            using (var retour = TableurPpt.SeConnecter())
            {
                if (!retour.IsOperationReussie)
                {
                    return RetourAvecErreurHelper.ToRetourAvecErreur(retour);
                }

                return await MiseAJourDocument(isMajComplete, retour.Retour, onContentRendered, afficherMaj);
            }
        }

        /// <summary>
        /// Met à jour un document Word <see cref="TableurWord"/>.
        /// </summary>
        /// <param name="isMajComplete">Est une mise à jour complète.</param>
        /// <param name="onContentRendered">Evènement de contenu affiché.</param>
        /// <param name="afficherMaj">Action à réaliser lors de l'affichage des mises à jour.</param>
        /// <returns>Le résultat de l'action.</returns>
        public static async Task<IRetourAvecErreur> MiseAJourWord(bool isMajComplete, EventHandler onContentRendered, Func<TableurBase, List<Tuple<bool, string, string>>, EventHandler, Task> afficherMaj)
        {
            // Same flow as the PowerPoint path: a failed connection is returned without running
            // the update.
            using (var retour = TableurWord.SeConnecter())
            {
                if (!retour.IsOperationReussie)
                {
                    return RetourAvecErreurHelper.ToRetourAvecErreur(retour);
                }

                return await MiseAJourDocument(isMajComplete, retour.Retour, onContentRendered, afficherMaj);
            }
        }

        /// <summary>
        /// Groups are handled in the order GetReports returns them, and each group key is used as a
        /// workbook path. An early return leaves the workbooks already handled refreshed and the
        /// rest untouched.
        /// </summary>
        static async Task<IRetourAvecErreur> MiseAJourDocument(bool isMajComplete, TableurExportBase tableur, EventHandler onContentRendered, Func<TableurBase, List<Tuple<bool, string, string>>, EventHandler, Task> afficherMaj)
        {
            var retour = tableur.GetReports(isMajComplete);
            if (!retour.IsOperationReussie)
            {
                return retour;
            }

            foreach (var ressource in retour.Retour)
            {
                bool isTableurFormesModifie = false;
                // The running Excel instance is inspected only when Excel is already open.
                // Otherwise the flag stays false and the workbook is opened below.
                if (FabriqueTableur.IsTableurOuvert(EnumTableur.Excel))
                {
                    // The using declaration is scoped to this if block, so this connection is
                    // disposed before the next group is handled.
                    using var tableurFormes = FabriqueTableur.SeConnecter(EnumTableur.Excel, EnumFiger.Default, true, true);
                    if (!tableurFormes.IsOperationReussie)
                    {
                        return RetourAvecErreurHelper.ToRetourAvecErreur(tableurFormes);
                    }

                    // True means the workbook is already loaded in the running instance, so the
                    // refresh uses it and no second copy is opened.
                    isTableurFormesModifie = IsClasseurOuvert(ressource.Key, tableurFormes.Retour);
                    if (isTableurFormesModifie)
                    {
                        var retour2 = await MiseAJourShapes(ressource, tableurFormes.Retour, onContentRendered, afficherMaj, tableur);
                        if (!retour2.IsOperationReussie)
                        {
                            return retour2;
                        }
                    }
                }

                // This branch is reached when Excel is not running, or when it is running without
                // this workbook loaded.
                if (!isTableurFormesModifie)
                {
                    using var tableurRapports = FabriqueTableur.OuvrirClasseur(EnumTableur.Excel, ressource.Key, false, true, EnumFiger.Default, true);
                    if (!tableurRapports.IsOperationReussie)
                    {
                        return RetourAvecErreurHelper.ToRetourAvecErreur(tableurRapports);
                    }

                    var retour2 = await MiseAJourShapes(ressource, tableurRapports.Retour, onContentRendered, afficherMaj, tableur);
                    if (!retour2.IsOperationReussie)
                    {
                        return retour2;
                    }
                }
            }

            // Focus goes back to the Word or PowerPoint window only after every group succeeded;
            // the early returns skip this call.
            tableur.SetFocus();

            return RetourAvecErreur.OperationReussie;
        }

        /// <summary>
        /// The comparison ignores case, so a key of "C:\Data\A.xlsx" matches an open workbook
        /// listed as "c:\data\a.xlsx".
        /// </summary>
        static bool IsClasseurOuvert(string key, TableurBase tableur)
            => tableur.CheminsClasseurs.Contains(key, StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// This method always returns success, because a failed ActualiserShapes is shown through
        /// Prompt rather than returned. MiseAJourDocument therefore continues with the next
        /// workbook after such a failure.
        /// </summary>
        static async Task<RetourAvecErreur> MiseAJourShapes(IGrouping<string, ShapeBase> shapesCollection, TableurBase tableur, EventHandler onContentRendered, Func<TableurBase, List<Tuple<bool, string, string>>, EventHandler, Task> afficherMaj, TableurExportBase tableurExports)
        {
            var idsPourMaj = GetIdsPourMaj(tableur, shapesCollection);

            // The callback is awaited before the refresh starts, so the caller has the full target
            // list before any shape changes.
            await afficherMaj(tableur, idsPourMaj, onContentRendered);
            var retour = tableurExports.ActualiserShapes(tableur, shapesCollection);
            if (!retour.IsOperationReussie)
            {
                Prompt.ShowRetourAvecErreur(retour, string.Empty);
            }

            return RetourAvecErreur.OperationReussie;
        }

        /// <summary>
        /// Builds one (isChart, sheet, address) tuple per shape that can be located. A chart shape
        /// is resolved to its chart and then to the report found through the workbook comments, and
        /// that report's absolute address replaces the shape address. Chart shapes whose chart or
        /// report cannot be found are left out, while other shapes keep their own sheet and
        /// address.
        /// </summary>
        static List<Tuple<bool, string, string>> GetIdsPourMaj(TableurBase tableur, IEnumerable<ShapeBase> shapesCollection)
        {
            var idsPourMaj = new List<Tuple<bool, string, string>>();
            // A single reader serves every shape in the group.
            var commentaireReader = new CommentaireReader();
            foreach (var shape in shapesCollection)
            {
                if (shape.IsGraphique)
                {
                    var graphique = tableur.GetGraphique(shape.Adresse);
                    if (graphique != null)
                    {
                        var report = tableur.GetReportFromGraphique(graphique, commentaireReader);
                        if (report != null)
                        {
                            idsPourMaj.Add(Tuple.Create(true/*graphique*/, shape.NomFeuille, report.AdresseAbsolue));
                        }
                    }
                }
                else
                {
                    idsPourMaj.Add(Tuple.Create(false, shape.NomFeuille, shape.Adresse));
                }
            }

            return idsPourMaj;
        }
    }
}
