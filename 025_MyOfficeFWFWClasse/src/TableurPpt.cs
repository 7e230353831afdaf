/*
 * Drives a running PowerPoint instance that receives spreadsheet content as pictures. SeConnecter
 * attaches to it and locks window redraw, which Dispose releases. GetReports gathers tagged shapes
 * as ShapePpt grouped by slide name. ActualiserShapes refreshes each one: a cell range goes to
 * ExporterPpt, after RedimensionnerEtDo when resizable, while a chart is exported to an image that
 * replaces the old shape at the same place. CollerDepuisExcel pastes at the position found by
 * TrouverPosition.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using GalroVik.FW.Classe;
using GalroVik.FW.Helper;
using GalroVik.FW.Win;
using MyException.FW.Classe;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.PowerPoint;
using MyTableur.FW.FW.Classe;
using MyTableur.FW.FW.Interface;
using MyTranslation.FW;
namespace MyOffice.FW.FW.Classe;
public sealed partial class TableurPpt : TableurExportBase
{
  /// <summary>
  /// Null when no running instance could be reached; SeConnecter and Dispose both check for that.
  /// </summary>
  private Application Powerpoint;
  #region Methodes
  public RetourAvecErreur<string> GetNomActiveWindow()
  {
    return new RetourAvecErreur<string>(((Slide)Powerpoint.ActiveWindow.View.Slide).Name);
  }
  public override RetourAvecErreur<IEnumerable<IGrouping<string, ShapeBase>>> GetReports(bool isMajComplete)
  {
    try
    {
      List<ShapePpt> groupes = [];
      // A full update scans every slide of the active presentation; otherwise only the slide shown
      // in the active window is read.
      if (isMajComplete)
      {
        if (Powerpoint.Presentations.Count == 0)
          return RetourAvecErreurHelper.CreateAvecErreur<IEnumerable<IGrouping<string, ShapeBase>>>(
            null,
            Traduction.rs_VeuillezOuvrirUnePresentation);
        for (int i1 = 1; i1 <= Powerpoint.ActivePresentation.Slides.Count; i1++)
          groupes.AddRange(GetSlideDatas(Powerpoint.ActivePresentation.Slides._Index(i1)));
      }
      else
        groupes.AddRange(GetActiveSlideDatas(Powerpoint.ActiveWindow.View.Slide));
      // Slides without tagged shapes produce no group. The cast works because IGrouping is
      // covariant in its element type.
      return RetourAvecErreurHelper.Create(groupes.GroupBy(a => a.NomSlide) as IEnumerable<IGrouping<string, ShapeBase>>);
    }
    catch (Exception e)
    {
      Journal.EcrireException(e);
      return new RetourAvecErreur<IEnumerable<IGrouping<string, ShapeBase>>>(e, true);
    }
  }
  public override RetourAvecListErreur ActualiserShapes(TableurBase tableur, IEnumerable<ShapeBase> groupe)
  {
    RetourAvecListErreur result = new RetourAvecListErreur();
    // Shapes of other types are skipped. Each shape is refreshed independently, and only its
    // failures are kept in the result.
    foreach (ShapePpt shape in groupe.OfType<ShapePpt>())
    {
      RetourAvecErreur retour;
      if (shape.IsGraphique)
        retour = RecopierDepuisTableurGraphe(tableur, shape);
      else
        retour = RecopierDepuisTableur(tableur, shape);
      result.AddSiErreur(retour);
    }
    return result;
  }
  private static RetourAvecErreur RecopierDepuisTableur(TableurBase tableur, ShapePpt shape)
  {
    IMyRange range;
    // A missing sheet and an address that GetRange rejects give the same not-found message, which
    // names the sheet.
    if (!tableur.IsFeuilleExiste(shape.NomFeuille))
      return new RetourAvecErreur(
        false,
        false,
        string.Format(Traduction.rs_LaFeuilleOuZoneXNExistePas, shape.NomFeuille));
    try { range = tableur.GetRange(shape.NomFeuille, shape.Adresse); }
    catch (Exception)
    {
      return new RetourAvecErreur(
           false,
           false,
           string.Format(Traduction.rs_LaFeuilleOuZoneXNExistePas, shape.NomFeuille));
    }
    // The lambda reads the shape's width and height when it is invoked, so it sees the shape as it
    // is at export time.
    Func<RetourAvecErreur> exportPpt = ()
      => ExporterPpt(tableur, shape, range, shape.GetShape().Width, shape.GetShape().Height);
    try
    {
      // Figer is paired with Defiger in the finally block, so the spreadsheet is released even if
      // resizing or export throws. A resizable range is scaled to the shape's height and width
      // only during the export.
      tableur.Figer();
      //en fonction du redimensionnement
      if (shape.IsResizable())
        range.RedimensionnerEtDo(exportPpt, shape.GetShape().Height, shape.GetShape().Width);
      else
        exportPpt.Invoke();
    }
    finally
    {
      tableur.Defiger();
    }
    return RetourAvecErreur.OperationReussie;
  }
  private static RetourAvecErreur RecopierDepuisTableurGraphe(TableurBase tableur, ShapePpt shape)
  {
    IMyGraphe graphe = tableur.GetGraphique(shape.Adresse);
    if (graphe == null)
      return new RetourAvecErreur(
        false,
        false,
        string.Format(Traduction.rs_Graphique0Introuvable, shape.Adresse));
    double height = 0, width = 0;
    if (shape.IsResizable())
    {
      // The chart's current size is saved first so the finally block can restore it after
      // exporting at slide size.
      tableur.RecupererDimensionGraphique(
        graphe,
        out height,
        out width);
      tableur.Figer();
      tableur.RedimensionnerGraphique(
        graphe,
        shape.GetShape().Width,
        shape.GetShape().Height);
    }
    try
    {
      using RetourAvecErreurDisposable<FichierTemporaire> exportGraphe = tableur.ExporterLeGraphique(graphe);
      // On a failed export the shape is left untouched and the error is returned; the using
      // declaration disposes the export result either way.
      if (!exportGraphe.IsOperationReussie)
        return exportGraphe.ToRetourAvecErreur();
      CollerDepuisTableurGraphe(shape, exportGraphe.Retour.Fichier);
    }
    finally
    {
      if (shape.IsResizable())
      {
        tableur.Figer();
        tableur.RedimensionnerGraphique(graphe, height, width);
      }
    }
    return RetourAvecErreur.OperationReussie;
  }
  /// <summary>
  /// Replaces a chart picture. Its geometry and link tag are copied before the shape is deleted,
  /// and the new picture is inserted with resizing on so it takes the old width and height.
  /// </summary>
  private static void CollerDepuisTableurGraphe(ShapePpt shape, string image)
  {
    PositionShape position = new PositionShape();
    position.SetPositionFound(true);
    position.SetTop(shape.GetShape().Top);
    position.SetLeft(shape.GetShape().Left);
    position.SetHeight(shape.GetShape().Height);
    position.SetWidth(shape.GetShape().Width);
    string chemin = shape.GetShape().Tags[TableurExportBase.TagLiaisonOffice];
    shape.GetShape().Delete();
    InsererNouvelleShape(shape.GetSlide(), image, chemin, true, position);
  }
  public override void SetFocus()
  {
    Powerpoint.ActiveWindow.Activate();
  }
  /// <summary>
  /// Debloquer runs before the reference is dropped because it reads the window handle from the
  /// application.
  /// </summary>
  public override void Dispose()
  {
    GarbageCollectorHelper.Collecter();
    if (Powerpoint != null)
    {
      Debloquer();
      try
      {
        Powerpoint = null;
      }
      catch (Exception e)
      {
        Journal.EcrireException(e);
      }
    }
    GarbageCollectorHelper.Collecter();
  }
  public override RetourAvecErreur CollerDepuisExcel(string lien, bool isRedimensionnerDansExcel, PositionShape position, string cheminImage)
  {
    InsererNouvelleShape(Powerpoint.ActivePresentation.Slides[Powerpoint.ActiveWindow.Selection.SlideRange.SlideIndex], cheminImage, lien, isRedimensionnerDansExcel, position);
    return RetourAvecErreur.OperationReussie;
  }
  /// <summary>
  /// Inserts the image as an embedded, unlinked copy at its natural size, tags it with the link
  /// text so GetSlideDatas can find it later, and then moves and optionally sizes it.
  /// </summary>
  private static Shape AddShape(_Slide slide, string image, string chemin, bool isRedimensionnerDansExcel, PositionShape position)
  {
    // ajout de l'image
    Shape shape = slide.Shapes.AddPicture(
      image,
      MsoTriState.msoFalse, MsoTriState.msoCTrue,
      0.0f, 0.0f,
      -1, -1);
    // ajout du tag
    shape.Tags.Add(TableurExportBase.TagLiaisonOffice, chemin);
    // positionnement automatique
    if ((position != null) && position.IsPositionTrouved)
    {
      shape.Top = position.GetTop();
      shape.Left = position.GetLeft();
      if (isRedimensionnerDansExcel)
      {
        // Aspect locking is lifted so both width and height apply as given, then restored to its
        // previous state.
        MsoTriState lockAspectRatio = shape.LockAspectRatio;
        shape.LockAspectRatio = MsoTriState.msoFalse;
        shape.Width = position.Width;
        shape.Height = position.Height;
        shape.LockAspectRatio = lockAspectRatio;
      }
    }
    return shape;
  }
  /// <summary>
  /// Returns the 1-based index of the first shape whose top, left, width and height each lie within
  /// 0.001 of the given shape's, or 0 when none matches. Among shapes with identical geometry, the
  /// earliest wins.
  /// </summary>
  private static int GetShapeIndex(_Slide slide, Shape positionShape)
  {
    // on parcourt toutes les formes pour chercher celle de la bonne position
    for (int i1 = 1; i1 <= slide.Shapes.Count; i1++)
    {
      Shape shape = slide.Shapes[i1];
      if ((Math.Abs(shape.Top - positionShape.Top) < 0.001)
        && (Math.Abs(shape.Left - positionShape.Left) < 0.001)
        && (Math.Abs(shape.Width - positionShape.Width) < 0.001)
        && (Math.Abs(shape.Height - positionShape.Height) < 0.001))
        return i1;
    }
    return 0;
  }
  private static void InsererNouvelleShape(_Slide slide, string image, string chemin, bool isRedimensionnerDansExcel, PositionShape position)
  {
    int shapeIndex = 0;
    // cas normal: on veut coller dans une shape
    try
    {
      shapeIndex = GetShapeIndex(slide, slide.Application.ActiveWindow.Selection.ShapeRange[1]);
    }
    catch { }
    // No matching selection, or a selected first shape, leads to one plain insert.
    if ((shapeIndex == 0) || (shapeIndex == 1))
    {
      AddShape(slide, image, chemin, isRedimensionnerDansExcel, position);
      return;
    }
    // cas particulier: on veut coller dans le textarea: reshapecollage
    int shapeIndex2;
    List<int> indexShapeASupprimer = [];
    // Each pass adds a picture and finds it by geometry. While the index found is below the
    // selected shape's index, that index is recorded and another copy is added. For example, with
    // the selection at 3, copies found at 2 and then 4 stop the loop, and shape 2 is deleted.
    do
    { // on colle
      Shape shape = AddShape(slide, image, chemin, isRedimensionnerDansExcel, position);
      shapeIndex2 = GetShapeIndex(slide, shape);
      if (shapeIndex2 < shapeIndex)
        // a supprimer ultérieurement: sinon le shapeIndex2 ne correspond plus
        indexShapeASupprimer.Add(shapeIndex2);
    } while (shapeIndex2 < shapeIndex);
    // suppression des shapes inutiles en allant du bas vers le haut
    foreach (int index in indexShapeASupprimer.OrderByDescending(a => a))
      slide.Shapes[index].Delete();
  }
  /// <summary>
  /// Tries the selected shapes, then TextRange, then TextRange2, keeping the first that succeeds
  /// and swallowing each failure. Width and height are recorded only when resizing is requested. If
  /// all three fail, IsPositionTrouved stays false and the picture lands at 0,0.
  /// </summary>
  public override PositionShape TrouverPosition(bool isRedimensionnerDansExcel)
  {
    // on trouve le slideviewer
    Powerpoint.ActiveWindow.Panes[2].Activate();
    // on récupère la position
    PositionShape result = new PositionShape();
    // essai1: on a collé dans une shape
    try
    {
      ShapeRange shapeRange = Powerpoint.ActiveWindow.Selection.ShapeRange;
      if (shapeRange != null)
      {
        result.SetTop(shapeRange.Top);
        result.SetLeft(shapeRange.Left);
        if (isRedimensionnerDansExcel)
        {
          result.SetWidth(shapeRange.Width);
          result.SetHeight(shapeRange.Height);
        }
        result.SetPositionFound(true);
      }
    }
    catch (Exception) { }
    // essai2: on a collé dans un textbox
    if (!result.IsPositionTrouved)
    {
      try
      {
        TextRange textRange = Powerpoint.ActiveWindow.Selection.TextRange;
        if (textRange != null)
        {
          result.SetTop(textRange.BoundTop);
          result.SetLeft(textRange.BoundLeft);
          if (isRedimensionnerDansExcel)
          {
            result.SetWidth(textRange.BoundWidth);
            result.SetHeight(textRange.BoundHeight);
          }
          result.SetPositionFound(true);
        }
      }
      catch (Exception) { }
    }
    // essai3: on a collé dans un textbox à 
    if (!result.IsPositionTrouved)
    {
      try
      {
        TextRange2 textRange2 = Powerpoint.ActiveWindow.Selection.TextRange2;
        if (textRange2 != null)
        {
          result.SetTop(textRange2.BoundTop);
          result.SetLeft(textRange2.BoundLeft);
          if (isRedimensionnerDansExcel)
          {
            result.SetWidth(textRange2.BoundWidth);
            result.SetHeight(textRange2.BoundHeight);
          }
          result.SetPositionFound(true);
        }
      }
      catch (Exception) { }
    }
    return result;
  }
  public string GetTagSelectedShape()
  {
    return Powerpoint.ActiveWindow.Selection.ShapeRange.Tags[TableurExportBase.TagLiaisonOffice];
  }
  #endregion
  #region Methodes privées
  /// <summary>
  /// Attaches to an already running PowerPoint through its program id. On any failure the error is
  /// logged and Powerpoint stays null, which SeConnecter reports.
  /// </summary>
  private TableurPpt(bool isVerrouiller)
  {
    try
    {
      MethodesNatives.CLSIDFromProgID(TableurPpt.EditeurLancableParCode, out Guid guid);
      MethodesNatives.GetActiveObject(ref guid, (nint)0, out object editeur);
      Powerpoint = (Application)editeur;
      if (isVerrouiller)
        Bloquer();
    }
    catch (Exception e)
    {
      Journal.EcrireException(e);
    }
  }
  /// <summary>
  /// Lazily yields every shape that has at least one tag. The result of ParserLien is ignored, so a
  /// shape whose tag does not parse still appears, with an empty sheet and address and a false
  /// chart flag.
  /// </summary>
  private static IEnumerable<ShapePpt> GetSlideDatas(_Slide slide)
  {
    // on récupère les liaisons
    foreach (Shape shape in slide.Shapes)
    {
      if (shape.Tags.Count > 0)
      {
        TableurExportBase.ParserLien(shape.Tags[TableurExportBase.TagLiaisonOffice],
           out string chemin,
           out string nomFeuille,
           out string adresse,
           out bool isGraphe,
           out bool isRedimensionnerDansExcel);
        yield return new ShapePpt(
          slide,
          shape,
          shape.Tags[TableurExportBase.TagLiaisonOffice],
          isGraphe,
          isRedimensionnerDansExcel,
          nomFeuille,
          adresse);
      }
    }
  }
  /// <summary>
  /// The instance is wrapped even when no PowerPoint was found, so the caller disposes it the same
  /// way in both cases.
  /// </summary>
  public static RetourAvecErreurDisposable<TableurExportBase> SeConnecter()
  {
    TableurPpt result = new TableurPpt(true);
    if (result.Powerpoint == null)
      return new RetourAvecErreurDisposable<TableurExportBase>(
        result,
        false,
        Traduction.rs_VeuillezOuvrirPptAvantApplication);
    return new RetourAvecErreurDisposable<TableurExportBase>(result);
  }
  #endregion
  #region Methodes privées
  /// <summary>
  /// LockWindowUpdate suspends redrawing of the PowerPoint window; only one window can be locked at
  /// a time.
  /// </summary>
  private void Bloquer()
  {
    // ecran
    MethodesNatives.LockWindowUpdate(new nint((int)Powerpoint.HWND));
  }
  private void Debloquer()
  {
    MethodesNatives.LockWindowUpdate(new nint(value: 0));
    MethodesNatives.UpdateWindow(new nint((int)Powerpoint.HWND));
  }
  private static IEnumerable<ShapePpt> GetActiveSlideDatas(_Slide slide)
  {
    return GetSlideDatas(slide);
  }
  #endregion
}
