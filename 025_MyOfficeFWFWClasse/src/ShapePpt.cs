/*
 * A linked picture on a PowerPoint slide that keeps the slide and shape objects beside the link
 * data, so the export code can read the shape's geometry and replace it.
 */
using Microsoft.Office.Interop.PowerPoint;
namespace MyOffice.FW.FW.Classe;
public sealed class ShapePpt : ShapeBase
{
  #region Methodes internes
  internal _Slide GetSlide()
  {
    return PowerpointSlide;
  }
  internal Shape GetShape()
  {
    return PowerpointShape;
  }
  #endregion
  #region Constructeurs
  internal ShapePpt(_Slide powerpointSlide, Shape powerpointShape, string rangeParam, bool isGraphique, bool isRedimensionnerDansOffice, string nomFeuille, string adresse)
    : base(rangeParam, isGraphique, isRedimensionnerDansOffice, nomFeuille, adresse)
  {
    PowerpointSlide = powerpointSlide;
    PowerpointShape = powerpointShape;
    // Read once here. GetReports groups shapes by this name, and it is null when no slide is
    // given.
    this.NomSlide = powerpointSlide?.Name;
  }
  #endregion
  #region Proprietes publiques
  private readonly _Slide PowerpointSlide;
  private readonly Shape PowerpointShape;
  public string NomSlide { get; }
  #endregion
}
