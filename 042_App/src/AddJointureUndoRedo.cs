/*
 * Undoable command that adds a join to the model under construction, or a virtual link when the
 * join view model is flagged virtual. For a real join in tables mode whose index rule is not
 * respected, the constructor shows an edit window; if the user confirms, the editor's creation
 * command is attached as a sub-action. Do and Undo each clear the selection across joins and
 * virtual links, then update both the bound model object and the matching view-model list. They
 * then refresh dependent models, re-test join indexing and refresh command availability.
 * Dependency tracking hears of the addition at the end of Do and of the removal at the start of
 * Undo.
 */
using System.Collections.Generic;
using System.Linq;
using App.Views;
using GalroVik.RUI.VueModele.Interface;
using GalroVik.RUI.Vue;
using MyKernel.RUI.UndoRedo;
using MyKernel.BI.BI.Interface;
using MyTranslation.FW;
using MyData.RUI.VueModele;
using GalroVik.RUI.Helper;


internal sealed class AddJointureUndoRedo : UndoRedoBase
{
    private readonly ConstructionModeleVM _Constructeur;
    private readonly bool _IsVirtuel;
    private readonly JointureVM _Jointure; 

    internal AddJointureUndoRedo(JointureVM jointure, ConstructionModeleVM constructeur)
    {
        _Constructeur = constructeur;
        // The virtual flag is captured once here and selects the list, the model calls and the
        // label text everywhere below.
        _IsVirtuel = jointure.IsLienVirtuel;
        _Jointure = jointure;

        if (!_IsVirtuel)
        {
            if (_Constructeur.IsModeTables())
            {
                if (_Jointure.RegleIndexJointure.IsRespected == false)
                {
                    // Ajouter la jointure sur des colonnes non keyed ?
                    var modificationVerrouillage = new JointureEditVM(_Jointure, true, _Constructeur);
                    // The window is shown from the constructor. When it returns false, no
                    // sub-action is attached, but the join itself is still added by Do.
                    bool result = WindowManager.ShowWindow(
                        new CloseOrCancelWindow(modificationVerrouillage), modificationVerrouillage, true, true);
                    if (result)
                    {
                        AddSousAction(modificationVerrouillage.CreerUndoRedoPourCreation());
                    }
                }
            }
        }
    }

    protected override void InternalDo()
    {
        _Constructeur.ItemModeleDataVM.IsModified = true;
        // aucun champ sélectionné
        foreach (JointureVM jointure in _Constructeur.Jointures.Concat(_Constructeur.LiensVirtuels))
        {
            jointure.IsSelected = false;
        }

        if (_IsVirtuel)
        {
            // The bound model and the view-model collection are updated together so they stay
            // matched; Undo reverses both, view model first.
            _Constructeur.ObjetBinded.AjouterLienVirtuel(_Jointure.ObjetBinded);
            _Constructeur.LiensVirtuels.Add(_Jointure);
        }
        else
        {
            _Constructeur.ObjetBinded.AjouterJointure(_Jointure.ObjetBinded);
            _Constructeur.Jointures.Add(_Jointure);
        }

		// When ModelePilote is null, no dependent models are refreshed and the remaining steps
		// still run.
		_Constructeur.ModelePilote?.RafraichirModeleDependants(true);
        _Constructeur.TestIndexationJointures();
        CommandHelper.MettreAJourCanExecute();
        _Constructeur.ItemModeleDataVM.DependanceChecker.SignalerAjoutableDependant(_Constructeur.ItemModeleDataVM,
                                                                                    _Jointure.ObjetBinded);
    }

    protected override void InternalPostDo()
    {
        base.InternalPostDo();
        // Selection is applied after the base post-do step, once Do has cleared every other join
        // and link selection.
        _Jointure.IsSelected = true;
    }

    protected override void InternalUnDo()
    {
        // Dependency tracking is notified first on Undo, while the join is still in the model, the
        // reverse of Do where the signal is sent last.
        _Constructeur.ItemModeleDataVM.DependanceChecker.SignalerSupprimableDependant(_Constructeur.ItemModeleDataVM,
                                                                                      _Jointure.ObjetBinded);

        _Constructeur.ItemModeleDataVM.IsModified = true;
        // aucun champ sélectionné
        foreach (JointureVM jointure in _Constructeur.Jointures.Concat(_Constructeur.LiensVirtuels))
        {
            jointure.IsSelected = false;
        }
        if (_IsVirtuel)
        {
            _Constructeur.LiensVirtuels.Remove(_Jointure);
            _Constructeur.ObjetBinded.RetirerLienVirtuel(_Jointure.ObjetBinded);
        }
        else
        {
            _Constructeur.Jointures.Remove(_Jointure);
            _Constructeur.ObjetBinded.RetirerJointure(_Jointure.ObjetBinded);
        }
		_Constructeur.ModelePilote?.RafraichirModeleDependants(true);
        _Constructeur.TestIndexationJointures();
        CommandHelper.MettreAJourCanExecute();
    }

    protected override bool InternalIsUtile()
    {
        return true;
    }

    public override string GetLibelle()
    {
        // Both field names fill the label in order. For example, a join between fields A and B
        // passes A as the first format argument and B as the second.
        return
            string.Format(
                _IsVirtuel
                    ? Traduction.rs_AjoutDuLienVirtuelEntreXEtY
                    : Traduction.rs_AjoutDeLaJointureEntreXEtY, _Jointure.Champ1.Nom, _Jointure.Champ2.Nom);
    }
}
