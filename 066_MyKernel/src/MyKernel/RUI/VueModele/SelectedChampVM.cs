/*
 * Leaf node of the field tree wrapping a Champ. It exposes the field's type, qualification,
 * description, and index and primary-key flags for display, plus two obsolescence rules built once
 * at construction. Apart from IsDansListingZoom, which code in the same assembly sets, every value
 * is read from the bound Champ on each access and raises no change notification of its own.
 */
using System;
using MyCore.FW.Helper;
using GalroVik.FW.Interface;
using GalroVik.RUI.VueModele;
using GalroVik.RUI.VueModele.Interface;
using MyKernel.BI.BI.Classe;
using MyKernel.RUI.VueModele.MyEnum;
using MyKernel.RUI.VueModele.Regle;
using MyKernel.RUI.VueModele.Helper;

namespace MyKernel.RUI.VueModele
{
	public sealed class SelectedChampVM : SelectedChampBaseVM, IMyFeuille
	{
		#region Fields
		private readonly RegleChampObsolete fRegleChampObsolete;
		private readonly RegleUtiliseChampObsolete fRegleUtiliseChampObsolete;
		#endregion Fields

		#region Constructeurs

		public SelectedChampVM(MyKernel.BI.BI.Classe.Champ champ, GalroVik.RUI.VueModele.Interface.ISelecteur selecteur, SelectedChampGroupeVM parent, GalroVik.RUI.Composant.Interface.IElementBringIntoView parentBringIntoView) : base(champ, selecteur, parent, parentBringIntoView)
        {
            // Each rule is built from the champ with null for the remaining arguments, and its
            // field is assigned before the Verifier call that follows it.
            fRegleChampObsolete = new RegleChampObsolete(champ, null,null);
            RegleChampObsolete.Verifier();
            this.fRegleUtiliseChampObsolete = new RegleUtiliseChampObsolete(champ, null,null, false);
            RegleUtiliseChampObsolete.Verifier();
        }
        #endregion Constructeurs

        #region Propriétés
        /// <summary>
        /// The constructor accepts only a Champ, so this cast of the base object holds for the
        /// object that was passed in.
        /// </summary>
        public override MyKernel.BI.BI.Classe.Champ ObjetBinded => (MyKernel.BI.BI.Classe.Champ)base.ObjetBinded;

        public RegleChampObsolete RegleChampObsolete => this.fRegleChampObsolete;

        public RegleUtiliseChampObsolete RegleUtiliseChampObsolete => this.fRegleUtiliseChampObsolete;

        /// <summary>
        /// Both type properties convert on every read through TypeComposeChampVMHelper, using the
        /// field's ReferentielLocalisation. TypeAvecAgregation starts from the aggregated type and
        /// Type from the plain one.
        /// </summary>
        public EnumTypeComposeChampVM TypeAvecAgregation => TypeComposeChampVMHelper.ConvertTypeToVM(this.ObjetBinded.TypeAvecAgregation, this.ObjetBinded.ReferentielLocalisation);

        public EnumTypeComposeChampVM Type => TypeComposeChampVMHelper.ConvertTypeToVM(this.ObjetBinded.Type, this.ObjetBinded.ReferentielLocalisation);
        public MyKernel.BI.BI.MyEnum.EnumQualification Qualification => this.ObjetBinded.Qualification;
        public string Description => this.ObjetBinded.Description;
        /// <summary>
        /// Reads the field's own IsVisible through the ChampBase view of the bound object.
        /// </summary>
        public bool IsChampVisible => base.ObjetBinded.IsVisible;

		public bool IsIndex => this.ObjetBinded.IsIndex;

        public bool IsClePrimaire => this.ObjetBinded.IsClePrimaire;

		private bool fIsDansListingZoom;
        /// <summary>
        /// Internal so that other code in this assembly can raise the notification by name. The
        /// setter is internal too and raises the notification on every assignment, whether or not
        /// the value changed.
        /// </summary>
        internal static readonly string isDansListingZoomName = ReflexionHelper<SelectedChampVM>.GetNomMembreAvecAjout(_ => _.IsDansListingZoom);
        public bool IsDansListingZoom
        {
			get => this.fIsDansListingZoom;
			internal set 
            {
				this.fIsDansListingZoom = value;
				this.OnPropertyChanged(isDansListingZoomName);
			}
		}

        #endregion Propriétés



    }
}
