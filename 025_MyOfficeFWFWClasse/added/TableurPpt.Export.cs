using GalroVik.FW.Classe;
using MyException.FW.Classe;
using MyTableur.FW.FW.Classe;
using MyTableur.FW.FW.Interface;

namespace MyOffice.FW.FW.Classe;

public sealed partial class TableurPpt
{
  /// <summary>The program identifier under which the running PowerPoint is found.</summary>
  public const string EditeurLancableParCode = "PowerPoint.Application";

  /// <summary>
  /// Exports the range as a picture and puts it in place of the shape's picture, at the shape's
  /// position and at the given size, keeping its link tag.
  /// </summary>
  private static RetourAvecErreur ExporterPpt(TableurBase tableur, ShapePpt shape, IMyRange range, float width, float height)
  {
    using RetourAvecErreurDisposable<FichierTemporaire> export = tableur.ExporterLaRange(range);
    if (!export.IsOperationReussie)
      return export.ToRetourAvecErreur();
    PositionShape position = new PositionShape();
    position.SetPositionFound(true);
    position.SetTop(shape.GetShape().Top);
    position.SetLeft(shape.GetShape().Left);
    position.SetWidth(width);
    position.SetHeight(height);
    string chemin = shape.GetShape().Tags[TableurExportBase.TagLiaisonOffice];
    shape.GetShape().Delete();
    InsererNouvelleShape(shape.GetSlide(), export.Retour.Fichier, chemin, true, position);
    return RetourAvecErreur.OperationReussie;
  }
}
