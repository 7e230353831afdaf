using MyKernel.RUI.UndoRedo;
using System;
using System.Collections.Generic;
using MyBuilder.RUI.VueModele;
using MyBuilder.Engine.MyEnum;
using MyTranslation.FW;
using MyBuilder.RUI.VueModele.MyEnum;
using MyKernel.RUI.VueModele;
using MyCore.FW.Helper;


namespace MyBuilder.RUI.UndoRedo
{
    /// <summary>
    /// Classe d'action de déplacement d'un champ d'un report.
    /// </summary>
    public partial class DeplacerChampReport : UndoRedoBase
    {
        private readonly ReportVM _ReportVM;
        private readonly EnumFonction _NewFonction;
        private readonly EnumFonction _OldFonction;
        protected readonly ChampReportVM _ChampSource;
        private readonly MyObservableChampReportCollection _OldListeChampReport;
        private readonly MyObservableChampReportCollection _NewListeChampReport;
        /// <summary>
        /// Captured at construction; -1 means the source was not found, and then do and undo do
        /// nothing.
        /// </summary>
        private readonly int _IndexSource;
        /// <summary>
        /// Not readonly: do rewrites it to the real landing index so that undo can take the field
        /// back out from there.
        /// </summary>
        private int _IndexDestination;
        private readonly int _OldChampSelectionneIndex;
        private readonly bool _OldIsSelected;
        private readonly ChampGroupeComplementVM _ChampGroupeComplementVM;
        private readonly ChampComplementVM _ChampComplementVM;

        private void Action_Move_SousReport_MiseAJourComplementGraphique()
        {
            // Mise A Jour des ComplementGraphique
            if (_ReportVM.IsSousReport && !_ReportVM.IsSousReportKPI)
            {
                // Removed first, then put back at the field's current position, so the graphic
                // complements follow the report's field order after both do and undo.
                _ChampGroupeComplementVM.Liste.Remove(_ChampComplementVM);

                // On le fait aussi dans son ordre réel.
                int index = _ReportVM.GetChampsReport(true, false, true).MyIndexOf(_ChampSource);
                // If the field is no longer among the report fields, its complement stays removed.
                if (index != -1)
                    _ChampGroupeComplementVM.Liste.Insert(index, _ChampComplementVM);
            }
        }
        
        protected override void InternalDo()
        {
            // Si la source est inexistante on quitte.
            if (_IndexSource == -1)
                return;
            
            // Si les listes sont les mêmes on réarrange la liste.
            if (this._NewListeChampReport == this._OldListeChampReport)
            {
                // In a reorder the field is read at the source index rather than taken from
                // _ChampSource, so the item that moves is the one actually at that position.
                var champReportVM = this._OldListeChampReport[_IndexSource];
                champReportVM.IsSelected = false;
                this._OldListeChampReport.RemoveAt(_IndexSource);
                
                // With -1 the field goes to the end, and the stored index becomes its real
                // position, for example 4 in a list of 5.
                if (_IndexDestination == -1)
                {
                    // Si destination -1 alors on ajoute à la liste.
                    this._NewListeChampReport.Add(_ChampSource);
                    _IndexDestination = this._NewListeChampReport.Count - 1;
                }
                else
                {
                    // Il faut corriger l'index de destination si la liste était arrangée correctement sinon le champ sera inséré avant son origine.
                    if (_IndexDestination > _IndexSource)
                        _IndexDestination--;
                    
                    // Sinon on insert le champ là où il faut.
                    if(_IndexDestination > this._OldListeChampReport.Count || _IndexDestination < 0)
                    {
                        this._OldListeChampReport.Add(champReportVM);
                        _IndexDestination = this._NewListeChampReport.Count - 1;
                    }
                    else
                        this._OldListeChampReport.Insert(_IndexDestination, champReportVM);
                }
            }
            else
            {
                // Sinon on déplace d'une liste à une autre.
                _ChampSource.IsSelected = false;
                this._OldListeChampReport.Remove(this._ChampSource);

                // Moving to another list: an index beyond the end or -1 appends, and the stored
                // index is set to the final position.
                if (_IndexDestination > this._NewListeChampReport.Count || _IndexDestination == -1)
                {
                    this._NewListeChampReport.Add(this._ChampSource);
                    _IndexDestination = this._NewListeChampReport.Count - 1;
                }
                else
                    // Puis on l'insert à l'endroit voulu.
                    this._NewListeChampReport.Insert(_IndexDestination, this._ChampSource);
            }

            // Selection is cleared before the move and set again after it, so the selection change
            // fires once the field is in its new list.
            this._ChampSource.IsSelected = true;

            this._ReportVM.GetReportRules()?.Verifier();

            // Mise A Jour de la fonction
            _ChampSource.Fonction = _NewFonction;
            _ReportVM.NotifyFonctionChanged(_OldFonction);
            _ReportVM.NotifyFonctionChanged(_NewFonction);
            
            // On passe les bordures des Zone en mode sélection
            _ReportVM.MettreAJourBordureZoneSelection();

            // Mise A Jour des ComplementGraphique
            Action_Move_SousReport_MiseAJourComplementGraphique();
        }
        
        protected override void InternalUnDo()
        {
            if (_IndexSource == -1)
                return;

            // Si les listes sont égales on effectue un simple R2A
            if (this._NewListeChampReport == this._OldListeChampReport)
            {
                // Undo of a reorder takes the field back out at the landing index stored by do,
                // then reinserts it at the source index.
                var champReportVM = this._OldListeChampReport[_IndexDestination];
                this._OldListeChampReport.RemoveAt(_IndexDestination);
                this._OldListeChampReport.Insert(_IndexSource, champReportVM);
                // The destination is reset to the previously selected index, so a redo starts from
                // that value and not from the last landing index.
                _IndexDestination = _OldChampSelectionneIndex;
            }
            else
            {
                // Sinon on remet l'objet à son endroit.
                this._OldListeChampReport.Insert(_IndexSource, this._ChampSource);
                // On le retire de l'autre liste.
                _NewListeChampReport.Remove(this._ChampSource);
            }

            // Forcing true before restoring the old value makes the selection change notify even
            // when the old value is also true.
            this._ChampSource.IsSelected = true;
            this._ChampSource.IsSelected = _OldIsSelected;

            this._ReportVM.GetReportRules()?.Verifier();

            // Mise A Jour de la fonction
            _ChampSource.Fonction = _OldFonction;
            _ReportVM.NotifyFonctionChanged(_OldFonction);
            _ReportVM.NotifyFonctionChanged(_NewFonction);
            
            // On passe les bordures des Zone en mode sélection
            _ReportVM.MettreAJourBordureZoneSelection();

            // Mise A Jour des ComplementGraphique
            Action_Move_SousReport_MiseAJourComplementGraphique();
        }

        /// <summary>
        /// The post steps run after the main step in both directions, so the required-field and
        /// uniqueness rules check the final layout.
        /// </summary>
        protected override void InternalPostDo()
        {
            base.InternalPostDo();
            PostFonction();
            this._ReportVM.MettreAJourProprietesCarteCenter();
        }
        protected override void InternalPostUnDo()
        {
            base.InternalPostUnDo();
            PostFonction();
            this._ReportVM.MettreAJourProprietesCarteCenter();
        }
        private void PostFonction()
        {
            this._ReportVM.RegleChampsNecessaires.Verifier();
            this._ReportVM.AjouterEnleverFonctionUnicite();
        }

        // Si source et destination sont les méme pas la peine d'agir.
        protected override bool InternalIsUtile()
        {
            // A move within one list onto its own position is not recorded; any move between lists
            // is.
            return this._NewListeChampReport != this._OldListeChampReport || _IndexDestination != _IndexSource;
        }

        public override string GetLibelle()
        {
            return String.Format(Traduction.rs_DeplacerChamp, this._ChampSource.Nom);
        }
    }
}
