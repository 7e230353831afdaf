/*
 * Rule that asks the interpreter whether a field's formula text is valid in its language, against
 * the model's project and field-identifier container. The container, project and translation flag
 * are set once from the model. The field is read through the getter at each check, and the
 * interpreter's message becomes the description on failure.
 */
using System;
using MyException.FW.Interface;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Execution;
using MyKernel.BI.Moteur.MyEnum;
using MyKernel.RUI.VueModele;

namespace MyKernel.RUI.Commun.Regle;

/// <summary>
///     Règle vérifiant que le texte f(x) du champ est valide.
/// </summary>
public sealed class RegleFormuleChampValide : RegleBase
{
    #region Fields

    private readonly Func<Champ> _getFunctionQuery;
    private readonly EnumTypeExecution _typeExecution;
  private readonly ContainerGenerateurIdentifiantChamp _container;
  private readonly Projet _projet;
  private readonly bool _doitPermettreLaTraductionZql;
  #endregion

  #region Constructors

  public RegleFormuleChampValide(Func<Champ> champFunc, Modele modele)
  {
    _getFunctionQuery = champFunc;
    var container = modele;
    _container = new ContainerGenerateurIdentifiantChamp(container);
    _projet = container.GetProjet();
    _doitPermettreLaTraductionZql = container.IsTraductionSQLPossible(_typeExecution);
  }

  #endregion

  #region Methods

  protected override void InternalVerifier()
  {
    // The rule starts as respected; only a failed interpreter result changes it.
    IsRespected = true;
    Description = string.Empty;

    var champ = _getFunctionQuery();

    var retourIsFormule = Interpreteur.IsFormuleValide(champ.TexteFormule.TexteOrigine, champ.TexteFormule.Langue, _projet, _container, _doitPermettreLaTraductionZql, _typeExecution);
    if (!retourIsFormule.IsOperationReussie)
    {
      IsRespected = false;
      Description = retourIsFormule.MessageErreur;
    }
  }

  #endregion
}
