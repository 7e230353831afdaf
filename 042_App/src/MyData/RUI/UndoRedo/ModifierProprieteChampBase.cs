using MyData.RUI.VueModele;
using GalroVik.FW.Classe;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.Moteur.MyEnum;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.Interface;
using System;
using System.Linq;
using System.Windows;

namespace MyData.RUI.UndoRedo
{
  /// <summary>
  /// Modification d'une propriété d'un champ.
  /// </summary>
  public abstract class ModifierProprieteChampBase<T> : UndoRedoBase
  {
    /// <summary>
    /// Champ sur lequel on effectue la modification.
    /// </summary>
    protected readonly IChampModeleVM _Champ;

    /// <summary>
    /// Ancienne valeur de la propriété.
    /// </summary>
    protected readonly T _OldValue;

    /// <summary>
    /// Nouvelle valeur de la propriété.
    /// </summary>
    protected T _NewValue;

    /// <summary>
    /// Description de l'action.
    /// </summary>
    private readonly string _Libelle;

    /// <summary>
    /// Constructeur de modèle.
    /// </summary>
    protected readonly ConstructionModeleVM _ConstructionModeleVM;

    /// <summary>
    /// Projet data.
    /// </summary>
    protected readonly ProjetDataDC _ProjetData;

    /// <summary>
    /// Attribue la propriété.
    /// </summary>
    protected abstract void SetPropriete(T valeur);

    /// <summary>
    /// Retourne la propriété.
    /// </summary>
    /// <returns>
    /// Propriété.
    /// </returns>
    protected abstract T GetPropriete();

    /// <summary>
    /// Retourne une action de modification de la propriété du champ.
    /// </summary>
    /// <param name="champTableFils">Champ.</param>
    /// <param name="oldValue">Ancienne valeur.</param>
    /// <param name="newValue">Nouvelle valeur.</param>
    /// <param name="texte">Libellé de l'action.</param>
    /// <param name="constructionModeleVM">Modèle.</param>
    /// <param name="isChampTable">
    /// Est-ce le champ table sur lequel on est déjà en train d'effectuer une action?
    /// </param>
    protected abstract ModifierProprieteChampBase<T> GetActionModifierProprieteChampData(
      IChampModeleVM champTableFils,
      T oldValue,
      T newValue,
      string texte,
      ConstructionModeleVM constructionModeleVM,
      bool isChampTable);

    /// <summary>
    /// Constructeur.
    /// </summary>
    /// <param name="champ">Champ sur lequel on effectue la modification.</param>
    /// <param name="oldValue">Ancienne valeur de la propriété.</param>
    /// <param name="newValue">Nouvelle valeur de la propriété.</param>
    /// <param name="libelle">Libellé de l'action.</param>
    internal ModifierProprieteChampBase(IChampModeleVM champ, T oldValue, T newValue, string libelle, ConstructionModeleVM constructionModeleVM)
    {
      _Champ = champ;
      _OldValue = oldValue;
      _NewValue = newValue;
      _Libelle = libelle;
      _ConstructionModeleVM = constructionModeleVM;
      _ProjetData = constructionModeleVM.ProjetDataDC;
    }

    /// <summary>
    /// Appel la gestion spécifique du modèle DW.
    /// </summary>
    /// <param name="isChampTable">Est-ce un champ table?</param>
    /// <param name="isGestionChampDestDuModeleDW">Doit-on gérer les champs destinations du modèle lui-même?</param>
    protected void GestionDW(bool isChampTable, bool isGestionChampDestDuModeleDW)
    {
      // A table field is already a propagated copy; stopping here keeps propagation one level deep
      // and prevents recursion back into the DW model.
      if (isChampTable)
        return;

      // The cast assumes the field's bound object is a ChampBase owned by a Modele; any other
      // owner throws here.
      var modeleSource = (Modele)((ChampBase)_Champ.ObjetBinded).Owner;

      // On parcours les modèles, on ne peut pas se contenter de ceux ouverts
      // Parce que dans le cas d'un modèle Dw, si le modèle conso BI cible n'est pas ouvert, il faut l'ouvrir
      foreach (ItemModeleDataVM itemModele in ItemProjetHelper2.EnumererItems(_ProjetData.Liste).OfType<ItemModeleDataVM>().ToList())
      {
        // On vérifie que le modèle en cours utilise le modèle DW dans lequel le champ mondifié est.
        if (itemModele.ObjetBinded.ModelesUtilised.Where(e => e != null).Select(e => e.Identifiant).Contains(modeleSource.Identifiant))
        {
          // Loading is done before reading the construction view of the reusing model, since its
          // tables and destination fields are only reachable once the model and its connection are
          // loaded.
          var retour =
            ((SourceProjetBase)_ProjetData.SourceProjetDataDC).ChargerModeleEtConnexion(
              itemModele.ObjetBinded, false);

          // A failed or refused load marks the whole action as aborted and stops at once, so
          // models after this one get no sub-actions.
          if (!retour.IsOperationReussie)
          {
            Prompt.ShowRetourAvecErreur(retour);
            //On sort car quelque chose c'est mal passé (souvent réponse [non] de l'utilisateur)
            IsAborted = true;
            return;
          }

          var constructionModeleVM = itemModele.GetOrCreateConstructionModele(false);

          //On récupère les tables
          var tables =
            constructionModeleVM.Tables.Where(e => ((TableDW)e.ObjetBinded).ModeleSource == modeleSource)
              .SelectMany(t => ChampTableFilters.CreateChampVM(t.Champs, true)).OfType<ChampTableVM>().Where(
                champTable =>
                champTable.ObjetBinded.GetNomSourceSQL(EnumTypeExecution.Simulation) ==
                _Champ.ObjetBinded.NomSQL).ToList();

          // Only table fields whose SQL source name in simulation mode equals the modified field's
          // SQL name are followed, so a model may yield zero or several matches.
          foreach (var champTableFils in tables)
          {
             //On crée une action de la même classe passer en SetPropriété on set la sélection, comme je conserve l'ancienne valeur je peux le faire
            var action = GetActionModifierProprieteChampData(champTableFils, _OldValue, _NewValue, _Libelle, _ConstructionModeleVM, true);

            // A child is only changed when it still holds the old value, so a value the user set
            // apart from the source is left as is.
            if (object.Equals(action.GetPropriete(), _OldValue))
              AddSousAction(action);
          }

          if (isGestionChampDestDuModeleDW)
          {
            var champsDestinations = ChampVMHelper.EnumererArbreChamp(constructionModeleVM.ChampsDestinations).OfType<ChampDestinationVM>();

            if (itemModele.ObjetBinded is ModeleConso)
              foreach (var champDestinationVM in champsDestinations)
              {
                var champConso = champDestinationVM.ObjetBinded as ChampConso;

                // A consolidation field is followed only when it has exactly one source, unless
                // the change is a size or type change, which is passed on even for fields with
                // several sources.
                if (champConso != null && (champConso.ChampSources.Count == 1 || this is ModifierTailleChampAction || this is ChampTypeChangeAction))
                {
                  if (tables.Any(e => champConso.ChampSources.Contains(e.ObjetBinded)))
                  {
                    // Here the current value is not compared with the old one, so this destination
                    // is overwritten whatever it holds.
                    var action = GetActionModifierProprieteChampData(champDestinationVM, _OldValue, _NewValue, _Libelle, _ConstructionModeleVM, false);
                    AddSousAction(action);
                  }
                }
              }
            else
            {
              // Non-consolidation models link a destination to one source field; only destinations
              // whose source is one of the matched table fields are followed.
              foreach (var champDestinationVM in champsDestinations.Where(e => e.ObjetBinded.ChampSource != null && tables.Select(e => e.ObjetBinded).Contains(e.ObjetBinded.ChampSource)))
              {
                var action = GetActionModifierProprieteChampData(champDestinationVM, _OldValue, _NewValue, _Libelle,
                  _ConstructionModeleVM, false);

                if (object.Equals(action.GetPropriete(), _OldValue))
                  AddSousAction(action);
              }
            }
          }

          // The reusing model is flagged as modified even when no sub-action was added for it.
          itemModele.IsModified = true;
          itemModele.MettreAJourIconeModele();
        }
      }
    }

    /// <summary>
    /// Exécute l'action.
    /// </summary>
    protected override void InternalDo()
    {
      // Rules are checked again after each assignment so field validation follows the current
      // value, both on do and on undo.
      SetPropriete(_NewValue);
      RegleHelper.Verifier(_Champ.Regles);
    }

    /// <summary>
    /// Annule l'action.
    /// </summary>
    protected override void InternalUnDo()
    {
      SetPropriete(_OldValue);
      RegleHelper.Verifier(_Champ.Regles);
    }
    
    protected override void InternalPostUnDo()
    {
      DefinirValidationSurModele();

      base.InternalPostUnDo();
    }

    protected override void InternalPostDo()
    {
      DefinirValidationSurModele();

      base.InternalPostDo();
    }

    private void DefinirValidationSurModele()
    {
      // An owner that is not a Modele, or a model missing from the project list, gives no item and
      // model validation is skipped.
      var owner = ((ChampBase)_Champ.ObjetBinded).Owner as Modele;

      var item = ItemProjetHelper2.EnumererItems(_ProjetData.Liste).OfType<ItemModeleDataVM>().FirstOrDefault(e => e.ObjetBinded == owner);

      if (item == null)
        return;

      RegleHelper.Verifier(item.Regles);
    }

    /// <summary>
    /// Indique si l'action est utile.
    /// </summary>
    /// <returns>
    /// Retourne-vrai si l'action est utile.
    /// </returns>
    protected override bool InternalIsUtile()
    {
      // Equal old and new values, including two nulls, make the action useless so it is not
      // recorded.
      return !object.Equals(_OldValue, _NewValue);
    }

    /// <summary>
    /// Retourne le libellé de l'action.
    /// </summary>
    /// <returns>
    /// Le libellé de l'action.
    /// </returns>
    public override string GetLibelle()
    {
      return _Libelle;
    }
  }
}
