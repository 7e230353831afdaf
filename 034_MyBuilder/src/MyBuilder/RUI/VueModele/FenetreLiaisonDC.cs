/*
 * Backs the window that creates or edits a link field in a multi-report. It holds the editable
 * name and one LiaisonDetailDC for each detail of the link, each paired with its sub-report. Two
 * rules guard the window, one on the name and one on the details, and both are verified as soon as
 * it is built. For undo, creation returns a LiaisonAddUndo that carries the edit action as a
 * sub-action, so both modes run the same edit work.
 */
using System;
using System.Linq;
using MyBuilder.BI.BI.Classe;
using MyKernel.RUI.VueModele;
using MyBuilder.RUI.VueModele.Interface;
using MyTranslation.FW;
namespace MyBuilder.RUI.VueModele
{
    public sealed class FenetreLiaisonDC : ProprieteVueModeleDCBase
    {
        readonly LiaisonNameRule _regleLiaisonhasDestination;
        readonly LiaisonVM _liaison;
        readonly MultiReportDC _multiReport;
        static readonly string TitreFenetreName = MyCore.FW.Helper.ReflexionHelper<FenetreLiaisonDC>.GetNomMembreAvecAjout(m => m.TitreFenetre);
        readonly LiaisonFieldsRule _isAutoriserCreerFenetreLiaison;
        static readonly string NomLiaisonName = MyCore.FW.Helper.ReflexionHelper<FenetreLiaisonDC>.GetNomMembreAvecAjout(m => m.NomLiaison);
        string _nomLiaison;
        System.Collections.ObjectModel.ObservableCollection<LiaisonDetailDC> _liaisonsDetails;


        static readonly string LiaisonsDetailsName = MyCore.FW.Helper.ReflexionHelper<FenetreLiaisonDC>.GetNomMembreAvecAjout(m => m.LiaisonsDetails);



        internal FenetreLiaisonDC(MultiReportDC multi, bool isModeCreation, MyKernel.RUI.UndoRedo.UndoRedoManager undomanager, LiaisonVM liaison) : base(isModeCreation, undomanager, true)
        {
            _multiReport = multi;
            _liaison = liaison;
            _nomLiaison = liaison.Nom;
            _regleLiaisonhasDestination = new LiaisonNameRule(this);
            Regles.Add(_regleLiaisonhasDestination);
            _liaisonsDetails = new System.Collections.ObjectModel.ObservableCollection<LiaisonDetailDC>();
            foreach (var liaisonDetail in liaison.ObjetBinded.LiaisonDetails)
            {
                // The sub-report is matched on the wrapped report object; if none matches, the
                // detail receives null.
                var visuaReport = multi.SousReports.FirstOrDefault(report => report.ObjetBinded == liaisonDetail.Report);
                LiaisonsDetails.Add(new LiaisonDetailDC(liaisonDetail, visuaReport, this));
            }

            _regleLiaisonhasDestination.Verifier();
            // This rule is created only after LiaisonsDetails has been filled. It must be assigned
            // before GetLiaisonDetailsRule is called on the next line, or a null rule would be
            // added to Regles.
            _isAutoriserCreerFenetreLiaison = new LiaisonFieldsRule(this);
            Regles.Add(GetLiaisonDetailsRule());
            GetLiaisonDetailsRule().Verifier();
        }
        internal LiaisonVM GetLiaison()
        {
            return _liaison;
        }



        internal MultiReportDC GetMultiReport()
        {
            return _multiReport;
        }

        /// <summary>
        /// Caps the layout at four columns: 6 details give 4 columns, and 2 details give 2.
        /// </summary>
        public int NombreColonnes => Math.Min(LiaisonsDetails.Count, 4);

        public string TitreFenetre
        {
            get
            {
                // In edit mode the title includes the current name, which is why the NomLiaison
                // setter also raises TitreFenetre.
                if (_IsModeCreation == false) return Traduction.rs_ParametresChampLiaison + " : " + NomLiaison;
                else return Traduction.rs_AjoutChampLiaison;
            }
        }

        internal LiaisonFieldsRule GetLiaisonDetailsRule()
        {
            return _isAutoriserCreerFenetreLiaison;
        }

        public string NomLiaison
        {
            get => _nomLiaison;
            set
            {
                _nomLiaison = value;
                // Each name change re-verifies the name rule before the change notifications are
                // raised.
                _regleLiaisonhasDestination?.Verifier();
                OnPropertyChanged(NomLiaisonName);
                OnPropertyChanged(TitreFenetreName);
            }
        }

        internal bool HasNomLiaison()
        {
            // Returns true when the name is null or empty.
            return string.IsNullOrEmpty(NomLiaison);
        }

        public System.Collections.ObjectModel.ObservableCollection<LiaisonDetailDC> LiaisonsDetails
        {
            get => _liaisonsDetails;
            set
            {
                _liaisonsDetails = value;
                OnPropertyChanged(LiaisonsDetailsName);
            }
        }


        public override MyKernel.RUI.UndoRedo.UndoRedoBase CreerUndoRedoPourCreation()
        {
            // The edit action is attached as a sub-action, so a creation also carries out the same
            // action as a modification.
            LiaisonAddUndo undo = new LiaisonAddUndo(GetLiaison(), GetMultiReport());
            undo.AddSousAction(CreerUndoRedoPourModification());
            return undo;
        }

        public override MyKernel.RUI.UndoRedo.UndoRedoBase CreerUndoRedoPourModification()
        {
            return new LiaisonEditAction(this, GetMultiReport());
        }
    }
}
