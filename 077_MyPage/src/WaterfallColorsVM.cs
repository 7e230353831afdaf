/*
 * View model for the three colours of a waterfall theme: total, rise and fall. The constructor
 * passes each colour of the original theme through Cloneur.Cloner and wraps it in a NuancierVM.
 * All three share one NuancierWaterfall built on the parent theme, call MarquerCouleursModifiees
 * as their callback and get their own label. The edit reaches the original theme through the
 * undo/redo step that CreerUndoRedoPourModification builds from this view model and that theme.
 */
using VelmeRex.BI.Classe.Theme;
using VelmeRex.BI.Classe.Theme.Nuancier;
using VelmeRex.BI.Interface.Theme;
using MyKernel.BI.BI.Helper;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.VueModele;
using MyPage.RUI.VueModele;
using MyTranslation.FW;

/// <summary>
/// Vue-modèle des couleurs d'un thème waterfall (total, hausse, baisse).
/// </summary>
internal sealed partial class WaterfallColorsVM : ProprieteVueModeleDCBase
{
	#region Attributes
	/// <summary>
	/// Theme the colours are read from, and the one handed to the modification undo step.
	/// </summary>
	private readonly ThemeWaterfall _ThemeWaterfallOrigine;
	private readonly IThemeDashboard _ThemeParent;
	/// <summary>
	/// One instance shared by the three colour editors.
	/// </summary>
	private readonly NuancierWaterfall _NuancierWaterfallForWaterfallVM;
	#endregion

	#region Constructor
	internal WaterfallColorsVM(ThemeWaterfall themeWaterfallOrigine, IThemeDashboard themeParent, UndoRedoManager undoRedoManager)
		: base(false, undoRedoManager, true)
	{
		_ThemeWaterfallOrigine = themeWaterfallOrigine;
		_ThemeParent = themeParent;
		_NuancierWaterfallForWaterfallVM = new NuancierWaterfall(_ThemeParent);
		// The colour goes through Cloneur.Cloner before the editor gets it, not the theme's own
		// instance.
		var nuancierWaterfallVMTotal = new NuancierVM(
							Cloneur.Cloner<CouleurNuancier>(_ThemeWaterfallOrigine.CouleurTotal),
							_NuancierWaterfallForWaterfallVM,
							null,
							MarquerCouleursModifiees,
							_ => Traduction.rs_CouleurTotal);

		var nuancierWaterfallItemVMHausse = new NuancierVM(
							Cloneur.Cloner<CouleurNuancier>(_ThemeWaterfallOrigine.CouleurHausse),
							_NuancierWaterfallForWaterfallVM,
							null,
							MarquerCouleursModifiees,
							_ => Traduction.rs_CouleurHausse);

		var nuancierWaterfallItemVMBaisse = new NuancierVM(
							Cloneur.Cloner<CouleurNuancier>(this._ThemeWaterfallOrigine.CouleurBaisse),
							_NuancierWaterfallForWaterfallVM,
							null,
							MarquerCouleursModifiees,
							_ => Traduction.rs_CouleurBaisse);

		// The order is fixed as total, rise, then fall, matching the labels given above.
		this._CouleursWaterfall = new MyObservableCollectionSimple<NuancierVM>
		{
			nuancierWaterfallVMTotal,
			nuancierWaterfallItemVMHausse,
			nuancierWaterfallItemVMBaisse
		};
	}
	#endregion

	#region Properties

	private readonly MyObservableCollectionSimple<NuancierVM> _CouleursWaterfall;

	public MyObservableCollectionSimple<NuancierVM> CouleursWaterfall
		=> this._CouleursWaterfall;

	/// <summary>
	/// Plain flag: its setter raises no change notification.
	/// </summary>
	private bool _IsCouleursModified;

	public bool IsCouleursModified
	{
		get
		{ return _IsCouleursModified; }
		set { _IsCouleursModified = value; }
	}

	#endregion

	#region Methods
	public override UndoRedoBase CreerUndoRedoPourCreation()
	{
		throw new System.NotImplementedException();
	}

	/// <summary>
	/// Each call builds a new step from this view model and the original theme.
	/// </summary>
	public override UndoRedoBase CreerUndoRedoPourModification()
		=> new WaterfallColorsUndoRedo(this, this._ThemeWaterfallOrigine);
	#endregion

	#region Commands

	private System.Windows.Input.ICommand _ReinitialiserCouleursCommand;
	public System.Windows.Input.ICommand ReinitialiserCouleursCommand
	{
		get
		{
			// The command is created on first read and the same instance is returned afterwards.
			return _ReinitialiserCouleursCommand
			   ?? (_ReinitialiserCouleursCommand = new GalroVik.RUI.VueModele.DelegateCommand(ReinitialiserCouleurs));
		}
	}
	#endregion
}
