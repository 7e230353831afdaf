using System.Collections.Generic;
using System.Linq;
using MyKernel.RUI.UndoRedo;
using MyTranslation.FW;

namespace MyAdministrator.RUI.VueModele
{
    /// <summary>
    /// Replaces the rights tab's tags by the given ones; undo puts the former tags back.
    /// </summary>
    internal class SelectedTagsUndoRedo : UndoRedoBase
    {
        private readonly ProjetAdministratorDC _projetAdministratorDC;
        private readonly List<TagUtilisateurAutorisationVM> _tagsAvant;
        private readonly List<TagUtilisateurAutorisationVM> _tagsApres;

        internal SelectedTagsUndoRedo(ProjetAdministratorDC projetAdministratorDC, IEnumerable<TagUtilisateurAutorisationVM> tags)
        {
            _projetAdministratorDC = projetAdministratorDC;
            _tagsAvant = projetAdministratorDC.SelectedUtilisateursAutorisationsTags.ToList();
            _tagsApres = tags.ToList();
        }

        private void Appliquer(List<TagUtilisateurAutorisationVM> tags)
        {
            _projetAdministratorDC.SelectedUtilisateursAutorisationsTags.Clear();
            tags.ForEach(_projetAdministratorDC.SelectedUtilisateursAutorisationsTags.Add);
        }

        protected override void InternalDo() => Appliquer(_tagsApres);

        protected override void InternalUnDo() => Appliquer(_tagsAvant);

        protected override bool InternalIsUtile() => !_tagsAvant.SequenceEqual(_tagsApres);

        public override string GetLibelle() => Traduction.rs_Selection;
    }

    /// <summary>
    /// Takes a removed user's or group's tag out of the rights tab, keeping the other tags.
    /// </summary>
    internal sealed class TagUtilisateurAutorisationRemoveUndoRedo(ProjetAdministratorDC projetAdministratorDC, IEnumerable<TagUtilisateurAutorisationVM> tagsRestants) : SelectedTagsUndoRedo(projetAdministratorDC, tagsRestants);
}
