/*
 * Undo/redo step for the project options: SVN support, CSV BOM and the list of non-system
 * attributes. The constructor saves the project's current values and registers sub-actions for
 * each node map entry and for the translation languages. InternalIsUtile compares the saved values
 * with the editor once, sets a flag for each changed option and caches the answer. InternalDo and
 * InternalUnDo write only the flagged options, so unless InternalIsUtile has run first none of the
 * three is written. Both directions end by refreshing the window.
 */
namespace MyData.RUI
{
    using System.Linq;

    using MyKernel.BI;
    using MyKernel.BI.BI.Classe;
    using MyTranslation.FW;
    using MyData.RUI.UndoRedo;
    using MyData.RUI.VueModele;
    using MyKernel.RUI.VueModele;
    using MyKernel.RUI.UndoRedo;

    internal sealed class ProjetOptionsUndoRedo : UndoRedoBase
    {
        private readonly ProjetEditeurVM _ProprietesIHM;
        private readonly ProjetDataDC _ProjetDataDC;
        /// <summary>
        /// These three flags start false and are set only inside InternalIsUtile.
        /// </summary>
        private bool _IsModifierOptionSVN;
        private bool _isModifierOptionBOM;
        private bool _isModifierAttributs;
        private readonly bool _isSupportSVN;
        private readonly bool _isCSVBOM;

        private readonly System.Collections.Generic.List<Attribut> _DefaultListeAttributs;
        /// <summary>
        /// Null until InternalIsUtile first runs; after that, the cached answer is returned even if
        /// the editor changes.
        /// </summary>
        private bool? _IsUtile;

        public ProjetOptionsUndoRedo(ProjetEditeurVM proprietesIHM, ProjetDataDC projetDataDC)
        {
            this._ProprietesIHM = proprietesIHM;
            this._ProjetDataDC = projetDataDC;

            this._isSupportSVN = ((Projet)this._ProjetDataDC.ObjetBinded).IsSupportSVN;
            this._isCSVBOM = ((Projet)this._ProjetDataDC.ObjetBinded).IsCSVBOM;

            // Each node map entry adds its own sub-action, created here before any change is
            // applied.
            foreach (var actionIciEtAilleurs in proprietesIHM.nodeMap)
            {
                base.AddSousAction(actionIciEtAilleurs.Value.CreerUndoRedoPourModification());
            }

            // Copied so that the later Clear on the project's list does not empty the saved
            // default.
            this._DefaultListeAttributs = ((Projet)this._ProjetDataDC.ObjetBinded).Attributs.ToList();
            base.AddSousAction(new InternationalisationChangeAction(this._ProjetDataDC, proprietesIHM.DictionnaireLanguesDC.TraductionLangues.ToList()));
        }

        protected override void InternalDo()
        {
            if (this._IsModifierOptionSVN)
            {
                ((Projet)this._ProjetDataDC.ObjetBinded).IsSupportSVN = this._ProprietesIHM.IsSupportSVN;
            }

            if (this._isModifierOptionBOM)
            {
                ((Projet)this._ProjetDataDC.ObjetBinded).IsCSVBOM = this._ProprietesIHM.IsCSVBOM;
            }

            if (this._isModifierAttributs)
            {
                ((Projet)this._ProjetDataDC.ObjetBinded).Attributs.Clear();
                ((Projet)this._ProjetDataDC.ObjetBinded).Attributs.AddRange(this._ProprietesIHM.Attributs
                    .Where(a => !a.AttributValeur.IsSystemAttribut)
                    .Select(a => a.ObjetBinded));
            }

            // The window is refreshed even when none of the three flags is set.
            this._ProjetDataDC.MiseAJourFenetre(true);
        }

        protected override void InternalUnDo()
        {
            if (this._IsModifierOptionSVN)
            {
                ((Projet)this._ProjetDataDC.ObjetBinded).IsSupportSVN = this._isSupportSVN; ;
            }

            if (this._isModifierOptionBOM)
            {
                ((Projet)this._ProjetDataDC.ObjetBinded).IsCSVBOM = this._isCSVBOM;
            }

            if (this._isModifierAttributs)
            {
                ((Projet)this._ProjetDataDC.ObjetBinded).Attributs.Clear();
                ((Projet)this._ProjetDataDC.ObjetBinded).Attributs.AddRange(this._DefaultListeAttributs);
            }

            this._ProjetDataDC.MiseAJourFenetre(true);
        }

        protected override bool InternalIsUtile()
        {
            if (!this._IsUtile.HasValue)
            {
                //On ajuste le flag
                if (this._isSupportSVN != this._ProprietesIHM.IsSupportSVN)
                {
                    this._IsModifierOptionSVN = true;
                }

                if (this._isCSVBOM != this._ProprietesIHM.IsCSVBOM)
                {
                    this._isModifierOptionBOM = true;
                }

                // Builds the editor's current non-system attributes, which are then compared with
                // the saved list.
                var listeAttributsNow = this._ProprietesIHM.Attributs.Where(a => !a.AttributValeur.IsSystemAttribut).Select(a => a.ObjetBinded).ToList();

                if (listeAttributsNow.Count != this._DefaultListeAttributs.Count)
                {
                    this._isModifierAttributs = true;
                }

                // Counts are checked first; this test catches equal counts with a different
                // member, such as [A,B] against [A,C]. Order is ignored, so [A,B] against [B,A] is
                // not flagged.
                if (this._DefaultListeAttributs.Any(a => !listeAttributsNow.Any(a2 => a2.Equals(a))))
                {
                    this._isModifierAttributs = true;
                }

                // The result is cached, so later calls skip the comparison and return this value.
                this._IsUtile = this._IsModifierOptionSVN || this._isModifierOptionBOM || this._isModifierAttributs;
            }

            return this._IsUtile.Value;
        }

        public override string GetLibelle()
        {
            return Traduction.rs_ModificationOptionsProjet;
        }
    }
}
