/*
 * Adds a condition to a diffusion under construction as an undoable step. The constructor copies
 * the condition view model's name, its workbook, sheet and cell names, and the cell label into its
 * bound object once. InternalDo then puts that object into the construction's Conditions list and
 * the view model into ConditionsVM. InternalUnDo removes both. Each direction then re-runs the
 * condition's rules and calls NotifierHeaderCondition.
 */
using System.Collections.Generic;
using MyCore.FW.Helper;
using GalroVik.FW;
using GalroVik.FW.Helper;
using GalroVik.FW.Interface;
using GalroVik.RUI.Attributes;
using GalroVik.RUI.VueModele.Interface;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.MyEnum;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.VueModele.Interface;
using MyMessenger.BI.BI.Classe;
using MyMessenger.BI.BI.Interface;
using MyMessenger.BI.Service.Interface;
using MyMessenger.RUI.VueModele;
using MyMessenger.RUI.VueModele.Interface;
using MyPersistanceCenter.Interface.Classes.DTO;
using MyPersistanceCenter.Interface.Constante;
using MyPersistanceCenter.Interface.MyEnum;
using MyTableur.FW;
using MyTableur.FW.RUI.VueModele.MyEnum;
using MyTableur.FW.FW.Classe;
using MyTableur.FW.FW.Interface;
using MyTranslation.FW;

internal sealed class AddConditionAction : UndoRedoBase
{
    private readonly ConstructionDiffusionVM m_ConstructionDiffusionVM;
    private readonly ConditionMessengerVM m_ConditionMessengerVM;

    internal AddConditionAction(ConstructionDiffusionVM constructionDiffusionVM,
                                          ConditionMessengerVM conditionAjoutee)
        : base()
    {
        this.m_ConstructionDiffusionVM = constructionDiffusionVM;
        this.m_ConditionMessengerVM = conditionAjoutee;

        // These values are copied once, at construction, so every later redo adds the same filled
        // object. Classeur, Feuille and Cellule are dereferenced here, so a null one throws before
        // the action exists.
        this.m_ConditionMessengerVM.ObjetBinded.Nom = this.m_ConditionMessengerVM.Nom;
        this.m_ConditionMessengerVM.ObjetBinded.Classeur = this.m_ConditionMessengerVM.Classeur.Nom;
        this.m_ConditionMessengerVM.ObjetBinded.Feuille = this.m_ConditionMessengerVM.Feuille.Nom;
        this.m_ConditionMessengerVM.ObjetBinded.Cellule = this.m_ConditionMessengerVM.Cellule.GetNom();
        this.m_ConditionMessengerVM.ObjetBinded.LibelleCellule = this.m_ConditionMessengerVM.Cellule.Libelle;
    }

    protected override void InternalDo()
    {
        // The model list and the view-model list change together in both directions. This keeps
        // Conditions and ConditionsVM the same length.
        this.m_ConstructionDiffusionVM.ObjetBinded.Conditions.Add(this.m_ConditionMessengerVM.ObjetBinded);
        this.m_ConstructionDiffusionVM.ConditionsVM.Add(this.m_ConditionMessengerVM);

        // Rules are verified only after both lists hold the condition, and the header is notified
        // last.
        this.m_ConditionMessengerVM.Regles.ForEach(x => x.Verifier());
        this.m_ConstructionDiffusionVM.NotifierHeaderCondition();
    }


    protected override void InternalUnDo()
    {
        this.m_ConstructionDiffusionVM.ObjetBinded.Conditions.Remove(this.m_ConditionMessengerVM.ObjetBinded);
        this.m_ConstructionDiffusionVM.ConditionsVM.Remove(this.m_ConditionMessengerVM);

        this.m_ConditionMessengerVM.Regles.ForEach(x => x.Verifier());
        this.m_ConstructionDiffusionVM.NotifierHeaderCondition();
    }

    /// <summary>
    /// This returns true unconditionally, so adding a condition is never dropped as a no-op.
    /// </summary>
    protected override bool InternalIsUtile()
    {
        return true;
    }

    public override string GetLibelle()
    {
        return Traduction.rs_Ajouter;
    }
}
