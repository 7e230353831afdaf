/*
 * Common data for a linked picture found in a document: the raw link text, whether it is a chart,
 * whether it may be resized, and the sheet name and address it refers to.
 */
namespace MyOffice.FW.FW.Classe;
public class ShapeBase
{
  internal string GetKey()
  {
    return RangeParam;
  }
  internal bool IsResizable()
  {
    return IsRedimensionnerDansOffice;
  }
  #region Constructeurs
  internal ShapeBase(string rangeParam, bool isGraphique, bool isRedimensionnerDansOffice, string nomFeuille, string adresse)
  {
    RangeParam = rangeParam;
    IsGraphique = isGraphique;
    IsRedimensionnerDansOffice = isRedimensionnerDansOffice;
    NomFeuille = nomFeuille;
    Adresse = adresse;
  }
  #endregion
  #region Proprietes publiques
  private readonly string RangeParam;
  public bool IsGraphique { get; }
  private readonly bool IsRedimensionnerDansOffice;
  public string NomFeuille { get; }
  public string Adresse { get; }
  #endregion
}
