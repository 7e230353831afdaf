/*
 * Records the gauge preferences before and after a gauge-properties dialog and applies or reverts
 * them. Each "before" value is read from the stored preferences and each "after" value from the
 * dialog, both at construction. Edits made in the dialog later are therefore not captured. Colour
 * formatting goes through a sub-action. InternalIsUtile compares every pair, so an unchanged
 * dialog produces no undo entry.
 */
using MyBuilder.BI.MyPreference.Classe;
using MyBuilder.RUI;
using MyBuilder.RUI.Extension;
using MyBuilder.RUI.UndoRedo;
using MyBuilder.RUI.VueModele;
using GalroVik.FW.Helper;
using MyTranslation.FW;
using MyTableur.FW.FW.MyEnum;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.Window;
using System;
using System.Runtime.CompilerServices;

internal sealed class GaugePreferenceUndoRedo : UndoRedoBase
	{
		private readonly PreferenceBuilder _preferenceBuilder;

		private readonly bool _isExecuterAvecGrapheAvant;

		private readonly bool _isExecuterAvecGrapheApres;

		private readonly MyTableur.FW.FW.MyEnum.EnumPositionGraphique _positionGrapheAvant;

		private readonly MyTableur.FW.FW.MyEnum.EnumPositionGraphique _positionGrapheApres;

		private readonly MyTableur.FW.FW.MyEnum.EnumPositionTitreGraphique _positionTitreGrapheAvant;

		private readonly MyTableur.FW.FW.MyEnum.EnumPositionTitreGraphique _positionTitreGrapheApres;

		private readonly int _hauteurGrapheAvant;

		private readonly int _hauteurGrapheApres;

		private readonly int _largeurGrapheAvant;

		private readonly int _largeurGrapheApres;

		private readonly bool _isAjusterTailleAvant;

		private readonly bool _isAjusterTailleApres;

		private readonly bool _isConserverProportionAvant;

		private readonly bool _isConserverProportionApres;

		private readonly double _proportionAvant;

		private readonly double _proportionApres;

		private readonly MyTableur.FW.FW.MyEnum.EnumTypeJauge _typeJaugeAvant;

		private readonly MyTableur.FW.FW.MyEnum.EnumTypeJauge _typeJaugeApres;

		private readonly MyTableur.FW.FW.MyEnum.EnumAffichageJauge _affichageValeurAvant;

		private readonly MyTableur.FW.FW.MyEnum.EnumAffichageJauge _affichageValeurApres;

		public GaugePreferenceUndoRedo(ProprieteJaugeDC proprieteJaugeDC, PreferenceBuilder preferenceBuilder)
			: base()
		{
			_preferenceBuilder = preferenceBuilder;
			_isExecuterAvecGrapheAvant = preferenceBuilder.ProprieteJauge.IsExecuterAvecGraphe;
			// After-values come from the dialog as it stands when this object is built.
			_isExecuterAvecGrapheApres = proprieteJaugeDC.GetExecutesWithGraph();
			_positionGrapheAvant = preferenceBuilder.ProprieteJauge.PositionGraphe;
			_positionGrapheApres = proprieteJaugeDC.SelectedPosition.Valeur;
			_positionTitreGrapheAvant = preferenceBuilder.ProprieteJauge.PositionTitreGraphe;
			_positionTitreGrapheApres = proprieteJaugeDC.SelectedNommablePositionTitre.Valeur;
			_hauteurGrapheAvant = preferenceBuilder.ProprieteJauge.HauteurGraphe;
			_hauteurGrapheApres = proprieteJaugeDC.Hauteur;
			_largeurGrapheAvant = preferenceBuilder.ProprieteJauge.LargeurGraphe;
			_largeurGrapheApres = proprieteJaugeDC.Largeur;
			_isAjusterTailleAvant = preferenceBuilder.ProprieteJauge.IsAjusterTaille;
			_isAjusterTailleApres = proprieteJaugeDC.IsAjusterTaille;
			_isConserverProportionAvant = preferenceBuilder.ProprieteJauge.IsConserverProportion;
			_isConserverProportionApres = proprieteJaugeDC.IsConserverProportion;
			_proportionAvant = preferenceBuilder.ProprieteJauge.Proportion;
			_proportionApres = proprieteJaugeDC.GetProportion();
			_typeJaugeAvant = preferenceBuilder.ProprieteJauge.TypeJauge;
			_typeJaugeApres = proprieteJaugeDC.GetTypeJauge();
			_affichageValeurAvant = preferenceBuilder.ProprieteJauge.AffichageValeur;
			_affichageValeurApres = proprieteJaugeDC.SelectedAffichage.Valeur;
			// The dialog's format is handled by its own sub-action rather than by this class's
			// fields.
			AddSousAction(new ColorConverter(proprieteJaugeDC.Format, preferenceBuilder.ProprieteJauge));
		}

		protected override void InternalDo()
		{
			_preferenceBuilder.ProprieteJauge.IsExecuterAvecGraphe = _isExecuterAvecGrapheApres;
			_preferenceBuilder.ProprieteJauge.TypeJauge = _typeJaugeApres;
			_preferenceBuilder.ProprieteJauge.PositionGraphe = _positionGrapheApres;
			_preferenceBuilder.ProprieteJauge.PositionTitreGraphe = _positionTitreGrapheApres;
			_preferenceBuilder.ProprieteJauge.AffichageValeur = _affichageValeurApres;
			// The proportion flag is forced false while height and width are written. It receives
			// its final value only after those two assignments. Keep the size writes between the
			// two flag assignments.
			_preferenceBuilder.ProprieteJauge.IsConserverProportion = false;
			_preferenceBuilder.ProprieteJauge.HauteurGraphe = _hauteurGrapheApres;
			_preferenceBuilder.ProprieteJauge.LargeurGraphe = _largeurGrapheApres;
			_preferenceBuilder.ProprieteJauge.IsAjusterTaille = _isAjusterTailleApres;
			_preferenceBuilder.ProprieteJauge.IsConserverProportion = _isConserverProportionApres;
			_preferenceBuilder.ProprieteJauge.Proportion = _proportionApres;
		}

		protected override void InternalUnDo()
		{
			_preferenceBuilder.ProprieteJauge.IsExecuterAvecGraphe = _isExecuterAvecGrapheAvant;
			_preferenceBuilder.ProprieteJauge.TypeJauge = _typeJaugeAvant;
			_preferenceBuilder.ProprieteJauge.PositionGraphe = _positionGrapheAvant;
			_preferenceBuilder.ProprieteJauge.PositionTitreGraphe = _positionTitreGrapheAvant;
			_preferenceBuilder.ProprieteJauge.AffichageValeur = _affichageValeurAvant;
			// Undo uses the same order as InternalDo: clear the flag, write the sizes, then
			// restore the flag and the proportion.
			_preferenceBuilder.ProprieteJauge.IsConserverProportion = false;
			_preferenceBuilder.ProprieteJauge.HauteurGraphe = _hauteurGrapheAvant;
			_preferenceBuilder.ProprieteJauge.LargeurGraphe = _largeurGrapheAvant;
			_preferenceBuilder.ProprieteJauge.IsAjusterTaille = _isAjusterTailleAvant;
			_preferenceBuilder.ProprieteJauge.IsConserverProportion = _isConserverProportionAvant;
			_preferenceBuilder.ProprieteJauge.Proportion = _proportionAvant;
		}

		/// <summary>
		/// Returns true as soon as any recorded pair differs.
		/// </summary>
		protected override bool InternalIsUtile()
		{
			if (_isExecuterAvecGrapheAvant != _isExecuterAvecGrapheApres)
			{
				return true;
			}
			if (_typeJaugeAvant != _typeJaugeApres)
			{
				return true;
			}
			if (_positionGrapheAvant != _positionGrapheApres)
			{
				return true;
			}
			if (_positionTitreGrapheAvant != _positionTitreGrapheApres)
			{
				return true;
			}
			if (_affichageValeurAvant != _affichageValeurApres)
			{
				return true;
			}
			if (_hauteurGrapheAvant != _hauteurGrapheApres)
			{
				return true;
			}
			if (_largeurGrapheAvant != _largeurGrapheApres)
			{
				return true;
			}
			if (_isAjusterTailleAvant != _isAjusterTailleApres)
			{
				return true;
			}
			if (_isConserverProportionAvant != _isConserverProportionApres)
			{
				return true;
			}
			// Proportions are compared with a 0.001 tolerance. For example, 1.5 and 1.5004 differ
			// by 0.0004, which alone does not make the action useful.
			if (Math.Abs(_proportionAvant - _proportionApres) > 1E-3)
			{
				return true;
			}
			return false;
		}

		public override string GetLibelle()
		{
			// The label is empty.
			return string.Empty;
		}
	}
