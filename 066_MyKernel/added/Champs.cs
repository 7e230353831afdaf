using System.Collections.ObjectModel;
using GalroVik.RUI.Composant.Interface;
using GalroVik.RUI.VueModele.Interface;
using MyKernel.BI.BI.Classe;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.VueModele.Interface;
using MyTranslation.FW;

namespace MyKernel.RUI.VueModele.Helper
{
    /// <summary>
    /// Marks a member that scripts may not call.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Property)]
    public sealed class NoScriptAttribute : Attribute
    {
    }
}

namespace MyKernel.RUI.VueModele.Helper
{
    /// <summary>
    /// Builds the selectable tree of a model's fields.
    /// </summary>
    public static class SelectedChampBaseVMHelper
    {
        /// <summary>
        /// A group becomes a group node with its children; a field becomes a leaf, unless the filter refuses it (null).
        /// </summary>
        public static SelectedChampBaseVM? ConvertirChampBaseVM(ChampBase champ, ISelecteur selecteur, SelectedChampGroupeVM parent, IElementBringIntoView parentBringIntoView, Func<Champ, bool> filtreChamp)
        {
            if (champ is ChampGroupe groupe)
                return new SelectedChampGroupeVM(groupe, selecteur, parent, parentBringIntoView, filtreChamp);
            if (champ is Champ feuille && (filtreChamp == null || filtreChamp(feuille)))
                return new SelectedChampVM(feuille, selecteur, parent, parentBringIntoView);
            return null;
        }

        /// <summary>
        /// The selectable tree of the given fields, in their order; fields that the filter refuses are left out.
        /// </summary>
        public static ObservableCollection<SelectedChampBaseVM> ConvertirToSelectedChampBaseVMCollection(this IEnumerable<ChampBase> champs, ISelecteur selecteur = null, IElementBringIntoView parentBringIntoView = null, Func<Champ, bool> filtreChamp = null)
            => new ObservableCollection<SelectedChampBaseVM>(champs.Select(c => ConvertirChampBaseVM(c, selecteur, null, parentBringIntoView, filtreChamp)).Where(c => c != null));
    }
}

namespace MyKernel.RUI.VueModele.Regle
{
    /// <summary>
    /// Broken while the field is marked obsolete.
    /// </summary>
    public sealed class RegleChampObsolete : RegleBase
    {
        private readonly Champ _Champ;
        private readonly IElementObsoleteRemplacable? _ElementRemplacable;
        private readonly UndoRedoManager? _UndoRedoManager;

        public RegleChampObsolete(Champ champ, IElementObsoleteRemplacable? elementRemplacable, UndoRedoManager? undoRedoManager)
        {
            _Champ = champ;
            _ElementRemplacable = elementRemplacable;
            _UndoRedoManager = undoRedoManager;
        }

        protected override void InternalVerifier()
        {
            IsRespected = !_Champ.Obsolescence.IsObsolete;
            Description = IsRespected ? string.Empty : Traduction.rs_CeChampEstObsolete;
        }
    }
}
