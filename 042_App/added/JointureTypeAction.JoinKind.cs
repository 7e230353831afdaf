using System.Collections.Generic;
using System.Linq;
using MyData.RUI.VueModele;
using MyKernel.BI.BI.Classe;
using MyKernel.RUI.UndoRedo;
using MyTranslation.FW;

internal sealed partial class JointureTypeAction
{
    /// <summary>The join takes the snapshot's type and extra filters, and the editor reads its joins again.</summary>
    private void AppliquerJointure(bool isActif, Jointure jointure)
    {
        _JointureVM.Type = jointure.Type;
        _JointureVM.CopierFiltres(jointure.FiltresSupp);
        _ConstructionModeleVM.ItemModeleDataVM.IsModified = true;
        _ConstructionModeleVM.ActualiserJointures();
    }

    /// <summary>
    /// The selected joins of the other kind become virtual links (isLienVirtuel) or joins: each is removed and added
    /// back as the other kind between the same tables, in one undoable step.
    /// </summary>
    internal static UndoRedoComposite OperationConvertirLienVirtuel(ConstructionModeleVM constructionModeleVM, bool isLienVirtuel)
    {
        List<JointureVM> aConvertir = constructionModeleVM.GetSelecteurJointures().SelectedItems.Where(j => j.IsLienVirtuel != isLienVirtuel).ToList();
        List<UndoRedoBase> undos = [isLienVirtuel ? new DeleteTablesAction(constructionModeleVM, null, aConvertir, null) : new DeleteTablesAction(constructionModeleVM, null, null, aConvertir)];
        foreach (JointureVM jointure in aConvertir)
        {
            JointureVM convertie = new JointureVM(jointure.ObjetBinded, jointure.Table1, jointure.Table2, constructionModeleVM, constructionModeleVM.GetSelecteurJointures(), isLienVirtuel);
            undos.Add(new AddJointureUndoRedo(convertie, constructionModeleVM));
        }
        return new UndoRedoComposite(undos, isLienVirtuel ? Traduction.rs_ConvertirLienVirtuel : Traduction.rs_ConvertirJointure);
    }
}
