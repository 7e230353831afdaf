using MyKernel.BI.BI.Interface;
using MyKernel.RUI.UndoRedo;

namespace MyData.RUI.VueModele
{
    public partial class ConstructionModeleVM
    {
        /// <summary>
        /// The project tree's item of the edited model.
        /// </summary>
        public ItemModeleDataVM ItemModeleDataVM => itemModeleData;

        /// <summary>
        /// The model can't be edited while its item is locked (imported or taken by another user).
        /// </summary>
        public bool IsVerrouilled => itemModeleData.IsVerrouilled;

        /// <summary>
        /// The undo manager that the editor's changes go through.
        /// </summary>
        public UndoRedoManager GetGestionnaireUndoRedo() => _UndoRedoManagerData;

        /// <summary>
        /// The model itself owns the destination fields that the editor adds, moves and removes.
        /// </summary>
        public IModeleEtTableDW GetModeleEtTableDW() => ObjetBinded;

        /// <summary>
        /// The joins and virtual links selected in the diagram, that the join commands act on.
        /// </summary>
        private System.Collections.Generic.IEnumerable<JointureVM> JointuresVM => jointureSelector.SelectedItems;

        /// <summary>
        /// The tables selected in the diagram, that the anchoring commands act on.
        /// </summary>
        private System.Collections.Generic.IEnumerable<TableVM> TablesVMSelected => tableSelector.SelectedItems;

        /// <summary>
        /// A virtual link when isLienVirtuel is set, a join otherwise.
        /// </summary>
        private static bool IsLienVirtuelOuJointureSimple(JointureVM jointure, bool isLienVirtuel) => jointure.IsLienVirtuel == isLienVirtuel;
    }
}
