/*
 * Undoable edit of a filter from a property panel. The constructor clones the bound filter before
 * any change and translates the panel formula from names to identifiers once. Do copies the panel
 * values into the filter; InternalPostDo sets the header values and then refreshes headers, rules,
 * parent checks and callbacks. Undo and InternalPostUnDo restore the same values from the clone.
 * In both directions the impact callback gets Suppression before the change and Modification after
 * it.
 */
using MyException.FW.Helper;
using GalroVik.FW.Helper;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Moteur;
using MyKernel.BI.Securite.Classe;
using MyKernel.RUI.VueModele;
using MyTranslation.FW;
using System;

namespace MyKernel.RUI.UndoRedo
{
  public sealed class ModifierFiltreVM : UndoRedoBase
  {
    #region Fields

    private readonly FiltreVM _FiltreVM;
    private readonly Filtre _OldFiltre;
    private readonly ProprieteFiltreBaseVM _ProprieteFiltre;
    private readonly string _NomChamp;
    private readonly Action? _UpdateNbreFiltres;
    private readonly Action<FiltreBase, EnumActionDeMiseAJour>? _UpdateImpactEtDependance;
    private readonly string _FormuleIdentifie;

    #endregion Fields

    #region Constructeurs

    public ModifierFiltreVM(FiltreVM filtreVM, ProprieteFiltreBaseVM proprieteFiltre, string nomChamp,
      Action? updateNbreFiltres, Action<FiltreBase, EnumActionDeMiseAJour>? updateImpactEtDependance)
    {
      _FiltreVM = filtreVM;
      _ProprieteFiltre = proprieteFiltre;
      _NomChamp = nomChamp;
      _UpdateNbreFiltres = updateNbreFiltres;
      _UpdateImpactEtDependance = updateImpactEtDependance;
      // The clone must be taken now, while the filter still holds its prior state, because Undo
      // restores every field from it.
      _OldFiltre = Cloneur.Cloner(_FiltreVM.ObjetBinded);
      // If the translation below throws, the exception is logged, the field stays empty and Do
      // writes an empty formula.
      _FormuleIdentifie = string.Empty;
      try
      {
        // The project comes from the panel's model only when it is an ItemProjetBase; otherwise
        // null is passed.
        _FormuleIdentifie = MoteurTraductionChampFormule.TraduireIdentifiantEtNom(new TexteFormule( _ProprieteFiltre.Formule, _ProprieteFiltre.Langue),
          _ProprieteFiltre.GenerateurIdentifiant, EnumSensTraductionChamp.NomVersIdentifiant, (_ProprieteFiltre.GetModele() as ItemProjetBase)?.GetProjet());
      }
      catch (Exception ex)
      {
        Journal.EcrireException(ex);
      }
    }

    #endregion Constructeurs

    #region Methods

    protected override void InternalDo()
    {
      var filtre = _FiltreVM.ObjetBinded;
      // The callback receives the filter while it still holds its previous field, operator and
      // formula.
      _UpdateImpactEtDependance?.Invoke(filtre, EnumActionDeMiseAJour.Suppression);

      filtre.Champ = _ProprieteFiltre.SelectedChamp;
      filtre.Operateur = _ProprieteFiltre.SelectedNommableOperateur.Valeur;

      // The formula is stored in identifier form and tied to the current owner, before any owner
      // change below.
      filtre.TexteFormuleTelbeZa.SetTexte( _FormuleIdentifie,_ProprieteFiltre.Langue,filtre.Owner);

      filtre.IsTexteDynamique = _ProprieteFiltre.IsFormuleDynamique;

      // The owner changes only for a user filter with a model, while Undo always restores the
      // cloned owner.
      if (_ProprieteFiltre.GetModele() != null && filtre is FiltreUtilisateur)
      {
        filtre.ChangerOwner(_ProprieteFiltre.GetModele()!);
      }

      filtre.FiltreType = _ProprieteFiltre.SelectedTypeFiltre;

      filtre.IsToujoursAppliqued = _ProprieteFiltre.IsToujoursAppliqued;
      filtre.IsAfficher = _ProprieteFiltre.IsAfficher;
      // A missing aggregation selection becomes Aucune.
      filtre.Agregation = _ProprieteFiltre.AgregationNommable?.Valeur ?? EnumAgregation.Aucune;

    }

    /// <summary>
    /// Header values are applied after the base post step, then headers are rebuilt and the rule
    /// and warning lists are checked again.
    /// </summary>
    protected override void InternalPostDo()
    {
      base.InternalPostDo();

      var filtre = _FiltreVM.ObjetBinded;
      filtre.IsEnteteLibelleDynamique = _ProprieteFiltre.IsEnteteLibelleDynamique;
      filtre.EnteteLibelle = _ProprieteFiltre.Libelle;
      filtre.IsEnteteValeurDynamique = _ProprieteFiltre.IsEnteteValeurDynamique;
      filtre.EnteteValeur = _ProprieteFiltre.ValeurAffichage;

      _FiltreVM.MettreAJoutEntete();

      RegleHelper.Verifier(_FiltreVM.Regles);
      RegleHelper.Verifier(_FiltreVM.Avertissements);

      // A filter with no parent skips the group compatibility check and the parent notification.
      if (_FiltreVM.Parent != null)
      {
        _FiltreVM.Parent.RegleCompatiblitesFiltres?.Verifier();
        _FiltreVM.Parent.NotifyParentChanged();
      }

      _UpdateImpactEtDependance?.Invoke(filtre, EnumActionDeMiseAJour.Modification);
      _UpdateNbreFiltres?.Invoke();
    }

    protected override void InternalUnDo()
    {
      var filtre = _FiltreVM.ObjetBinded;
      _UpdateImpactEtDependance?.Invoke(filtre, EnumActionDeMiseAJour.Suppression);

      filtre.Champ = _OldFiltre.Champ;
      filtre.Operateur = _OldFiltre.Operateur;
      // The original text and language are taken from the clone.
      filtre.TexteFormuleTelbeZa.SetTexte( _OldFiltre.TexteFormuleTelbeZa.TexteOrigine,_OldFiltre.TexteFormuleTelbeZa.Langue,filtre.Owner);
      filtre.IsTexteDynamique = _OldFiltre.IsTexteDynamique;
      filtre.FiltreType = _OldFiltre.FiltreType;
      filtre.ChangerOwner(_OldFiltre.Owner);

      filtre.IsToujoursAppliqued = _OldFiltre.IsToujoursAppliqued;
      filtre.IsAfficher = _OldFiltre.IsAfficher;
      filtre.Agregation = _OldFiltre.Agregation;
    }

    /// <summary>
    /// Restores the cloned header values and repeats the refresh steps of the post step, except the
    /// group compatibility check.
    /// </summary>
    protected override void InternalPostUnDo()
    {
      base.InternalPostUnDo();

      _FiltreVM.ObjetBinded.IsEnteteLibelleDynamique = _OldFiltre.IsEnteteLibelleDynamique;
      _FiltreVM.ObjetBinded.EnteteLibelle = _OldFiltre.EnteteLibelle;
      _FiltreVM.ObjetBinded.IsEnteteValeurDynamique = _OldFiltre.IsEnteteValeurDynamique;
      _FiltreVM.ObjetBinded.EnteteValeur = _OldFiltre.EnteteValeur;

      _FiltreVM.MettreAJoutEntete();
      RegleHelper.Verifier(_FiltreVM.Regles);
      RegleHelper.Verifier(_FiltreVM.Avertissements);

      _FiltreVM.Parent?.NotifyParentChanged();

      _UpdateImpactEtDependance?.Invoke(_FiltreVM.ObjetBinded, EnumActionDeMiseAJour.Modification);
      _UpdateNbreFiltres?.Invoke();
    }

    protected override bool InternalIsUtile()
    {
      return true;
    }

    public override string GetLibelle()
    {
      return string.Format(Traduction.rs_ModifierFiltre0, _NomChamp);
    }

    #endregion Methods
  }
}
