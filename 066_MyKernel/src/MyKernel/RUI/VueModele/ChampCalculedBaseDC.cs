/*
 * Base edit context for a calculated field that keeps a working copy of the field name, validates
 * it with a name rule, and defers formula checks to a formula interpreter supplied by derived
 * classes. Validation runs the name rule, then the interpreter, then the base checks. A
 * modification is recorded as a ChampModificationUndoRedo over this context and the field view
 * model.
 */
using System;
using System.Linq.Expressions;
using MyCore.FW.Helper;
using MyCore.FW.Utils;
using MyException.FW.Classe;
using MyKernel.BI.BI.Classe;
using MyKernel.RUI.Commun.Regle;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.VueModele.Interface;

namespace MyKernel.RUI.VueModele
{
  /// <summary>
  /// Classe de base des DC Champ calculé avec formule et Champ Calculé avec Action
  /// </summary>
  public abstract class ChampCalculedBaseDC : ProprieteVueModeleDCBase
  {
    private readonly RegleNomChampValide _regleNomChampValide;
    /// <summary>
    /// Not set here; derived classes assign it, and IsValide dereferences it, so it must be set
    /// before validation.
    /// </summary>
    protected InterpreteurFormuleChampBaseDC _InterpreteurFormuleChampDC;
    private readonly IProprieteChampCalculedVM<Champ> _champ;
    private string _nom;

    #region Noms des propriétés pour appel du OnPropertyChange
    private static readonly string _nomPropertyNom;
    #endregion

    protected ChampCalculedBaseDC(IProprieteChampCalculedVM<Champ> champ,bool isModeCreation, UndoRedoManager undoRedoManager, bool isAjouterDansUndoRedoManagerManager = true)
      : base(isModeCreation, undoRedoManager, isAjouterDansUndoRedoManagerManager)
    {
      _champ = champ;
      // Working copy taken once from the field; later edits through Nom change only this copy.
      _nom = _champ.Nom;


      // The rule reads _nom through the lambda each time it runs, so it checks the current edited
      // value rather than the one at construction.
      _regleNomChampValide = new RegleNomChampValide(() => _nom);
      Regles.Add(GetNomValidationRule());
    }

    static ChampCalculedBaseDC()
    {
      Expression<Func<ChampCalculedBaseDC, string>> experssionGetNomNom = NumClient => NumClient.Nom;
      _nomPropertyNom = ReflexionHelper<ChampCalculedBaseDC>.GetNomMembreAvecAjout(experssionGetNomNom);

    }

    #region Proprietés

    internal RegleNomChampValide GetNomValidationRule() => _regleNomChampValide;

    protected IProprieteChampCalculedVM<Champ> ChampVM => _champ;

    public InterpreteurFormuleChampBaseDC InterpreteurFormuleChampDC => _InterpreteurFormuleChampDC;

    public string Nom
    {
      get => _nom;
      set
      {
        _nom = value;
        OnPropertyChanged(_nomPropertyNom);
      }
    }
    #endregion

    public override RetourAvecErreur IsValide()
    {
      // The name rule runs first; the returned result comes only from the formula interpreter and
      // the base validation.
      GetNomValidationRule().Verifier();

      RetourAvecErreur retourChampFormule = InterpreteurFormuleChampDC.IsValide();

      // A formula failure is returned as is and the base checks are skipped.
      if (!retourChampFormule.IsOperationReussie)
      {
        return retourChampFormule;
      }

      return base.IsValide();
    }

    public override UndoRedoBase CreerUndoRedoPourModification()
    {
      // The creation flag is passed so the undo entry can tell a new field from an edited one.
      return new ChampModificationUndoRedo(this, ChampVM, _IsModeCreation);
    }
  }
}
