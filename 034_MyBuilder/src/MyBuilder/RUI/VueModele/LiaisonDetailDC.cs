/*
 * Builds the field choices that one link detail can point to, taken from a single report's bound
 * object, and keeps one selection over them. The constructor keeps only report fields whose fill
 * mode is not Saisie. It adds a leading empty choice when the parent window's multi-report has
 * more than two sub-reports. It then preselects the field already stored on the detail, and only
 * after that attaches the selection handler. Each later selection change re-checks the window's
 * detail rule and, when the window has a link name, copies the chosen choice's name into it.
 */
using MyBuilder.BI.BI.Classe;
using MyBuilder.BI.Interface;
using MyCore.FW.Exceptions;
using GalroVik.RUI.VueModele;
using GalroVik.RUI.VueModele.Interface;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.MyEnum;
using MyKernel.RUI.VueModele;
using System.Collections.Generic;
using System.Linq;
using Champ = MyKernel.BI.BI.Classe.Champ;

namespace MyBuilder.RUI.VueModele
{
    public sealed class LiaisonDetailDC : VueModeleBase
    {
        #region Fields

        private readonly FenetreLiaisonDC          fenetreLiaisonDC;
        private readonly LiaisonDetail             liaisonDetail;
        private readonly SelecteurUnique<NommableChampVM> _champs;
        private readonly IEnumerable<NommableChampVM> champs;
        private readonly ReportVM reportVM;

        #endregion Fields

        #region Constructors

        internal LiaisonDetailDC(LiaisonDetail liaisonDetail, ReportVM reportVM, FenetreLiaisonDC fenetreLiaisonDC)
        {
            this.liaisonDetail   = liaisonDetail;
            this.fenetreLiaisonDC = fenetreLiaisonDC;
            this.reportVM = reportVM;
            // Must be assigned before the list is built, because every choice receives
            // GetSelecteur(), which returns this field.
            _champs              = new SelecteurUnique<NommableChampVM>(string.Empty);

            // Each choice is labelled object name + "." + field identifier; for an object Ventes
            // and field Total the label is Ventes.Total.
            List<NommableChampVM> list = new List<NommableChampVM>(reportVM.ObjetBinded.GetChampsReport(true, true, false).Where(r=>r.ModeRemplissageQualification != EnumModeRemplissageQualification.Saisie).Select(c=>new NommableChampVM(c,r=>reportVM.ObjetBinded.Nom + "." + r.Identifiant, GetSelecteur())));
            // The empty choice has a null value and an empty name and starts selected; it appears
            // with three sub-reports but not with two.
            if(fenetreLiaisonDC != null && fenetreLiaisonDC.GetMultiReport().SousReports.Count > 2)
                list.Insert(0,new NommableChampVM(null, champ => string.Empty, GetSelecteur())
                {
                    IsSelected = true
                });

            champs = list;

            // The stored field is matched with == against each choice's value; with no stored
            // field, nothing more is selected.
            var champtmp = GetLiaisonDetail().Champ == null ? null : champs.FirstOrDefault(c => c.Valeur == GetLiaisonDetail().Champ);

            if(champtmp!=null)
                champtmp.IsSelected = true;

            // Attached after the initial selections above, so those selections cannot reach the
            // handler.
            _champs.SelectionChanged += Champs_SelectionChanged;
        }

        #endregion Constructors

        #region Properties

        public IEnumerable<NommableChampVM> Champs => champs;

        public ReportVM ReportVM => reportVM;

        /// <summary>A field is chosen for this detail.</summary>
        internal bool IsChecked => _champs.SelectedItem?.Valeur != null;

        #endregion Properties

        #region Methods

        internal LiaisonDetail GetLiaisonDetail()
        {
            return liaisonDetail;
        }

        internal SelecteurUnique<NommableChampVM> GetSelecteur()
        {
            return _champs;
        }

        private void Champs_SelectionChanged(object sender, SelectionEventArgs e)
        {
            fenetreLiaisonDC?.GetLiaisonDetailsRule().Verifier();
            if (fenetreLiaisonDC != null && fenetreLiaisonDC.HasNomLiaison() && _champs.SelectedItem != null)
            {
                fenetreLiaisonDC.NomLiaison = _champs.SelectedItem.Nom;
            }
        }

        #endregion Methods
    }
}
