/*
 * Attaches to a Word instance that is already running and uses it as an export target. Images
 * exported from a spreadsheet go into the active document as inline pictures, and each picture's
 * alternative text holds the link back to its source. SeConnecter attaches and turns off alerts
 * and screen updating. GetReports collects linked pictures grouped by workbook name, and
 * ActualiserShapes replaces each with a fresh export. Dispose restores the settings captured at
 * connection time. All members except SeConnecter and Dispose dereference the application with no
 * null check, so they need a successful connection.
 */
using Microsoft.Office.Interop.Word;
using MyException.FW.Classe;
using GalroVik.FW.Helper;
using GalroVik.FW.Win.Helper;
using MyOffice.FW.FW.Classe;
using MyTableur.FW.FW.Classe;
using MyTableur.FW.FW.Interface;
using MyTranslation.FW;
using System;
using System.Collections.Generic;
using System.Linq;
using Application = Microsoft.Office.Interop.Word.Application;
using static GalroVik.FW.Win.MethodesNatives;
using static GalroVik.FW.Helper.GarbageCollectorHelper;
namespace MyOffice.FW.FW.Classe
{
    public sealed class TableurWord : TableurExportBase
    {
        /// <summary>
        /// Alert level as it was at connection time, kept so ReactiverMessage can put it back.
        /// </summary>
        private readonly WdAlertLevel _displayAlert;
        private Application? _appWord;

        /// <summary>
        /// Finds the running Word through the CLSID of its ProgID. If none is running, the
        /// exception is logged and _appWord stays null, which SeConnecter turns into an error
        /// result.
        /// </summary>
        private TableurWord(bool isOuvrirSiNecessaire)
        {
            try
            {
                CLSIDFromProgID("Word.Application", out var clsId);
                GetActiveObject(ref clsId, IntPtr.Zero, out var o);
                _appWord = (Application)o;
                // Must be read before DesactiverMessage changes it, or the user's own level would
                // be lost.
                _displayAlert = _appWord.DisplayAlerts;
                if (isOuvrirSiNecessaire)
                {
                    DesactiverMessage();
                }
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
            }
        }

        /// <summary>
        /// The object is returned even on failure, together with the failure flag and a message, so
        /// the caller still holds something to dispose.
        /// </summary>
        public static RetourAvecErreurDisposable<TableurExportBase> SeConnecter()
        {
            var word = new TableurWord(true);
            if (word._appWord == null)
            {
                return new RetourAvecErreurDisposable<TableurExportBase>(word, false, Traduction.rs_VeuillezOuvrirPptAvantApplication);
            }
            return new RetourAvecErreurDisposable<TableurExportBase>(word, true);
        }

        /// <summary>
        /// If ReactiverMessage throws, the exception is logged and _appWord keeps its reference,
        /// because the reset to null comes after it inside the try.
        /// </summary>
        public override void Dispose()
        {
            Collecter();
            if (_appWord != null)
            {
                try
                {
                    ReactiverMessage();
                    _appWord = null;
                }
                catch (Exception ex)
                {
                    Journal.EcrireException(ex);
                }
            }
            Collecter();
        }

        #region transfert depuis Word
        /// <summary>
        /// Word offers no position, so callers always get null here.
        /// </summary>
        public override PositionShape? TrouverPosition(bool isRedimensionnerDansExcel)
        {
            return null;
        }

        /// <summary>
        /// Inserts the file as an inline picture that is not linked to the file but saved in the
        /// document. The link string goes into its alternative text, where GetReports later finds
        /// it. The position and resize arguments are ignored.
        /// </summary>
        public override RetourAvecErreur CollerDepuisExcel(string lien, bool isRedimensionnerDansExcel, PositionShape? position, string cheminImage)
        {
            var inlineShapes = _appWord!.ActiveDocument.InlineShapes;
            var image = inlineShapes.AddPicture(cheminImage!, false, true);
            if (image == null)
            {
                return new RetourAvecErreur(false, false, Traduction.rs_VousDevezModifierLaSelectionAfinDePouvoirCollerElt);
            }

            image.AlternativeText = lien;
            return RetourAvecErreur.OperationReussie;
        }

        #endregion

        #region transfert vers Word

        public override void SetFocus()
        {
            _appWord!.ActiveWindow.Activate();
        }

        public override RetourAvecErreur<IEnumerable<IGrouping<string, ShapeBase>>> GetReports(bool isMajComplete)
        {
            try
            {
                // on recupere les shapes
                List<ShapeWord> shapes = [];
                // A full update scans every inline shape of the active document; otherwise only
                // the shapes in the current selection are read.
                foreach (var s in (isMajComplete ? _appWord!.ActiveDocument.InlineShapes : _appWord!.Selection.InlineShapes).OfType<InlineShape>())
                {
                    var lien = s.AlternativeText;
                    // Pictures with empty alternative text, or text that ParserLien rejects, are
                    // skipped without error.
                    if (!string.IsNullOrEmpty(lien) && ParserLien(lien, out var nomClasseur, out var nomFeuille, out var adresse, out var isGraphique, out _))
                    {
                        shapes.Add(new ShapeWord(s, nomClasseur!, isGraphique, nomFeuille!, adresse!));
                    }
                }

                // Each group holds the shapes that come from one workbook.
                return RetourAvecErreurHelper.Create<IEnumerable<IGrouping<string, ShapeBase>>>(shapes.GroupBy(i => i.NomClasseur));
            }
            catch (Exception e)
            {
                Journal.EcrireException(e);
                return new RetourAvecErreur<IEnumerable<IGrouping<string, ShapeBase>>>(e, true);
            }
        }

        /// <summary>
        /// Items that are not ShapeWord are ignored. Charts and sheet ranges take different export
        /// paths, and each result goes to AddSiErreur, so one failure does not stop the loop.
        /// </summary>
        public override RetourAvecListErreur ActualiserShapes(TableurBase tableur, IEnumerable<ShapeBase> groupe)
        {
            var returnList = new RetourAvecListErreur();
            foreach (var item in groupe.OfType<ShapeWord>())
            {
                var ret = item.IsGraphique ? ExporterImageGraphique(tableur, item) : ExporterImageFromFeuille(tableur, item);
                returnList.AddSiErreur(ret);
            }
            return returnList;
        }

        /// <summary>
        /// An empty selection returns an error message. A non-empty selection whose pictures all
        /// lack alternative text returns an empty list.
        /// </summary>
        public RetourAvecErreur<List<string>> GetLiensClasseurSelection()
        {
            if (_appWord!.ActiveWindow.Selection.InlineShapes.Count == 0)
            {
                return new RetourAvecErreur<List<string>>((Exception?)null, false, Traduction.rs_AucunElementSelected);
            }

            List<string> retour = [];
            foreach (InlineShape lien in _appWord.ActiveWindow.Selection.InlineShapes)
            {
                if (!string.IsNullOrEmpty(lien.AlternativeText))
                {
                    retour.Add(lien.AlternativeText);
                }
            }

            return retour;
        }

        #endregion

        #region private methodes

        /// <summary>
        /// Both a missing sheet and an exception from GetRange give the same not-found message, so
        /// a bad address reads like a missing sheet.
        /// </summary>
        private RetourAvecErreur ExporterImageFromFeuille(TableurBase tableur, ShapeWord shape)
        {
            if (!tableur.IsFeuilleExiste(shape.NomFeuille))
            {
                return new RetourAvecErreur(false, string.Format(Traduction.rs_LaFeuilleOuZoneXNExistePas, shape.NomFeuille));
            }

            IMyRange rangeTarget;
            try
            {
                rangeTarget = tableur.GetRange(shape.NomFeuille, shape.Adresse);
            }
            catch (Exception)
            {
                return new RetourAvecErreur(false, string.Format(Traduction.rs_LaFeuilleOuZoneXNExistePas, shape.NomFeuille));
            }

            // The using disposes the export result when the method ends, after ExportImage has
            // already inserted its file.
            using var ret = tableur.ExporterLaRange(rangeTarget);
            if (!ret.IsOperationReussie)
            {
                return ret.ToRetourAvecErreur();
            }
            ExportImage(shape, ret.Retour!.Fichier);
            return RetourAvecErreur.OperationReussie;
        }

        private RetourAvecErreur ExporterImageGraphique(TableurBase tableur, ShapeWord shape)
        {
            // For charts, Adresse is the key handed to GetGraphique.
            var rangeTarget = tableur.GetGraphique(shape.Adresse!);
            if (rangeTarget == null)
            {
                return new RetourAvecErreur(false, string.Format(Traduction.rs_Graphique0Introuvable, shape.Adresse!));
            }

            using var ret = tableur.ExporterLeGraphique(rangeTarget);
            if (!ret.IsOperationReussie)
            {
                return ret.ToRetourAvecErreur();
            }
            ExportImage(shape, ret.Retour!.Fichier);
            return RetourAvecErreur.OperationReussie;
        }

        /// <summary>
        /// Replaces the old picture in place. Its size and alternative text are read before Delete
        /// removes it. Selecting it first lets AddPicture insert at Selection.Range, where the old
        /// picture was, and the new picture gets the old dimensions.
        /// </summary>
        private void ExportImage(ShapeWord shape, string path)
        {
            var width = shape.GetInlineShape().Width;
            var height = shape.GetInlineShape().Height;
            var tag = shape.GetInlineShape().AlternativeText;

            shape.GetInlineShape().Select();
            shape.GetInlineShape().Delete();

            var inlineShapes = _appWord!.ActiveDocument.InlineShapes;
            var image = inlineShapes.AddPicture(path, false, true, _appWord.Selection.Range);
            image.AlternativeText = tag;
            image.Width = width;
            image.Height = height;
        }

        private void DesactiverMessage()
        {
            _appWord!.DisplayAlerts = WdAlertLevel.wdAlertsNone;
            _appWord.ScreenUpdating = false;
        }

        /// <summary>
        /// If the saved level was already none, message boxes are switched on rather than left off.
        /// Screen updating is set to true whatever its earlier state.
        /// </summary>
        private void ReactiverMessage()
        {
            if (_displayAlert == WdAlertLevel.wdAlertsNone)
            {
                _appWord!.DisplayAlerts = WdAlertLevel.wdAlertsMessageBox;
            }
            else
            {
                _appWord!.DisplayAlerts = _displayAlert;
            }
            _appWord!.ScreenUpdating = true;
        }
        #endregion
    }
}
