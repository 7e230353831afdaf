/*
 * Base for context-aware completion in the formula editor: a subclass decides whether completion
 * applies at the cursor, recording the span of text to replace in DebutChaine and FinChaine, then
 * supplies the items.
 */
using ICSharpCode.AvalonEdit.CodeCompletion;
using System.Collections.Generic;

namespace MyKernel.RUI.VueModele;

public abstract class CompletionContextuelBase
{
  #region Variables
  private int _debutChaine;
  private int _finChaine;
  #endregion

  #region Propriétés
  public int DebutChaine
  {
    get
    {
      return this._debutChaine;
    }
    protected set
    {
      this._debutChaine = value;
    }
  }

  public int FinChaine
  {
    get
    {
      return this._finChaine;
    }
    protected set
    {
      this._finChaine = value;
    }
  }
  #endregion

  #region Méthodes
  public abstract bool IsCasDeCompletion(string formule, int positionCurseur);

  public abstract List<ICompletionData> GetCompletionDatas(string elementEnCours);
  #endregion
}
