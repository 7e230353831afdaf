/*
 * A linked inline picture in a Word document. It always passes false for the resize flag, so
 * IsResizable returns false for it.
 */
using Microsoft.Office.Interop.Word;
namespace MyOffice.FW.FW.Classe;
public sealed class ShapeWord : ShapeBase
{
  #region Methodes internes
  internal InlineShape GetInlineShape()
  {
    return WordInlineShape;
  }
  #endregion
  #region Constructeurs
  internal ShapeWord(InlineShape wordInlineShape, string rangeParam, bool isGraphique, string nomFeuille, string adresse)
    : base(rangeParam, isGraphique, false, nomFeuille, adresse)
  {
    WordInlineShape = wordInlineShape;
  }
  #endregion
  #region Proprietes privees
  private readonly InlineShape WordInlineShape;
  /// <summary>
  /// Returns the raw link text that was given as rangeParam.
  /// </summary>
  public string NomClasseur => GetKey();
  #endregion
}
