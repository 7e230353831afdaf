/*
 * Abstract base for exporting spreadsheet content into another Office application. It parses the
 * XML link text stored on a pasted shape and declares what a concrete exporter implements: finding
 * the paste position, pasting an image, listing linked shapes grouped by key, and refreshing them
 * from a spreadsheet.
 */
using MyException.FW.Classe;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.Xml.XPath;
using MyTableur.FW.FW.Classe;
namespace MyOffice.FW.FW.Classe;
public abstract partial class TableurExportBase : IDisposable
{
  #region Methodes publiques statiques
  public static bool ParserLien(string lien,
    out string chemin,
    out string nomFeuille,
    out string adresse,
    out bool isGraphe,
    out bool isRedimensionnerDansExcel)
  {
    XElement liaisonOffice = null;
    try
    {
      // Any parse failure is swallowed, which leaves liaisonOffice null so the method returns
      // false. Only a LiaisonOffice element directly under the root is read.
      liaisonOffice = XDocument.Parse(lien).Root?.Element(nameof(LiaisonOffice));
    }
    catch { }
    if (liaisonOffice != null)
    {
      XAttribute attributeChemin = liaisonOffice.Attribute(nameof(LiaisonOffice.Chemin));
      if (attributeChemin != null)
        chemin = attributeChemin.Value;
      else
        chemin = null;
      attributeChemin = liaisonOffice.Attribute(nameof(LiaisonOffice.IsGraphe));
      if (attributeChemin != null)
        isGraphe = bool.Parse(attributeChemin.Value);
      else
        isGraphe = false;
      // A chart link never reports a sheet name, even when that attribute is present.
      if (isGraphe)
        nomFeuille = null;
      else
      {
        attributeChemin = liaisonOffice.Attribute(nameof(LiaisonOffice.NomFeuille));
        if (attributeChemin != null)
          nomFeuille = attributeChemin.Value;
        else
          nomFeuille = null;
      }
      attributeChemin = liaisonOffice.Attribute(nameof(LiaisonOffice.Adresse));
      if (attributeChemin != null)
        adresse = attributeChemin.Value;
      else
        adresse = null;
      attributeChemin = liaisonOffice.Attribute(nameof(LiaisonOffice.IsRedimensionnerDansExcel));
      if (attributeChemin != null)
        isRedimensionnerDansExcel = bool.Parse(attributeChemin.Value);
      else
        isRedimensionnerDansExcel = false;
      return true;
    }
    // Text that cannot be parsed yields empty strings, whereas a parsed link with a missing
    // attribute yields null for that attribute.
    chemin = string.Empty;
    nomFeuille = string.Empty;
    adresse = string.Empty;
    isGraphe = false;
    isRedimensionnerDansExcel = false;
    return false;
  }
  #endregion
  #region Methodes publiques
  public abstract void Dispose();
  #endregion
  #region Methodes publiques abstraites
  public abstract PositionShape TrouverPosition(bool isRedimensionnerDansExcel);
  public abstract RetourAvecErreur CollerDepuisExcel(string lien, bool isRedimensionnerDansExcel, PositionShape position, string cheminImage);
  public abstract void SetFocus();
  public abstract RetourAvecErreur<IEnumerable<IGrouping<string, ShapeBase>>> GetReports(bool isMajComplete);

  public abstract RetourAvecListErreur ActualiserShapes(TableurBase tableur, IEnumerable<ShapeBase> groupe);
  #endregion
  #region constructeurs
  protected TableurExportBase() { }
  #endregion
}
