/*
 * A mutable position and size record that the PowerPoint code fills through its internal setters
 * and reads back when placing a pasted picture.
 */
namespace MyOffice.FW.FW.Classe;

public sealed class PositionShape
{
  internal float GetLeft()
  {
    return Left;
  }
  internal void SetLeft(float value)
  {
    Left = value;
  }
  internal float GetTop()
  {
    return Top;
  }
  internal void SetTop(float value)
  {
    Top = value;
  }
  internal void SetWidth(float value)
  {
    Width = value;
  }
  internal void SetHeight(float value)
  {
    Height = value;
  }
  internal void SetPositionFound(bool value)
  {
    IsPositionTrouved = value;
  }
  #region Constructeurs
  public PositionShape()
  {
  }
  #endregion
  #region Proprietes publiques
  private float Left;
  private float Top;
  public float Width { get; private set; }
  public float Height { get; private set; }
  /// <summary>
  /// Top and Left are applied to a new picture only when this is true; Width and Height stay 0
  /// unless they are set.
  /// </summary>
  public bool IsPositionTrouved { get; private set; }
  #endregion
}
