/*
 * Offers workbook zone names as completions inside a zone formula. IsCasDeCompletion parses the
 * formula at the cursor, and for a zone formula finds where the typed name begins, which sets the
 * replace span. GetCompletionDatas then turns every zone name into a FormuleVM item.
 */
using ICSharpCode.AvalonEdit.CodeCompletion;
using MyKernel.BI.Execution.Formule.Helper;
using MyKernel.RUI.VueModele.Interface;
using System.Collections.Generic;
using System.Linq;

namespace MyKernel.RUI.VueModele;

public sealed class CompletionContextuelZone : CompletionContextuelBase
{
  #region Variables
  private readonly IFormuleModifierDC _iDocumentCalcul;
  private readonly List<string> _listeZonesClasseur;
  #endregion

  #region Constructeur
  internal CompletionContextuelZone(IFormuleModifierDC iDocumentCalcul, List<string> listeZonesClasseur)
  {
    this._iDocumentCalcul = iDocumentCalcul;
    this._listeZonesClasseur = listeZonesClasseur;
  }
  #endregion

  #region Propriétés
  public List<string> ListeZonesClasseur
  {
    get
    {
      return this._listeZonesClasseur;
    }
  }
  #endregion

  #region Méthodes
  public override bool IsCasDeCompletion(string formule, int positionCurseur)
  {
    var providerParametreFormuleVM = new ProviderParametreFormuleVM(formule: formule, langue: this._iDocumentCalcul.Langue, index: positionCurseur);
    // Returns false when the text is not a zone formula or no zone list was supplied.
    if (providerParametreFormuleVM.Formule.HasValue && FormuleBIHelper.IsFormuleZone(formule: providerParametreFormuleVM.Formule.Value) && this._listeZonesClasseur != null)
    {
      var positionDebutDelimiteur = -1;
      var positionDebutParenthese = -1;
      // Scans backward from the character before the cursor and stops at the first quote or
      // opening parenthesis. If neither is found, DebutChaine keeps its previous value.
      for (var position = positionCurseur - 1; position >= 0; position--)
      {

        if (formule[position] == '"')
        {
          // Example: quote at index 5, cursor at 8 gives DebutChaine 6 and FinChaine 8.
          positionDebutDelimiteur = position;
          break;
        }
        if (formule[position] == '(')
        {
          positionDebutParenthese = position;
          break;
        }
      }
      if (positionDebutDelimiteur != -1)
      {
        this.DebutChaine = positionDebutDelimiteur + 1;
      }
      if (positionDebutParenthese != -1)
      {
        // Skips spaces after the parenthesis but never past the cursor: parenthesis at 3, spaces
        // at 4 and 5, cursor at 7 gives DebutChaine 6.
        do
        {
          positionDebutParenthese++;
        }
        while (positionDebutParenthese < positionCurseur && formule[positionDebutParenthese] == ' ');
        this.DebutChaine = positionDebutParenthese;
      }
      this.FinChaine = positionCurseur;
      return true;
    }
    return false;
  }

  public override List<ICompletionData> GetCompletionDatas(string elementEnCours)
  {
    // An exact zone name yields null, so no list is shown; otherwise all zones are returned,
    // unfiltered by the typed text.
    if (this._listeZonesClasseur.Contains(item: elementEnCours))
    {
      return null;
    }
    return this._listeZonesClasseur.Select(selector: nom => new FormuleVM(MyKernel.BI.BI.MyEnum.EnumFormule.ZoneString, nom, null)).ToList<ICompletionData>();
  }
  #endregion
}
