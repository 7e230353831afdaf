using System;
using System.Collections.Generic;
using System.Linq;
using Dialogs;
using MyPage.RUI.VueModele;
using VelmeRex.BI.Classe.Theme;
using VelmeRex.BI.Interface.Theme;
using MyKernel.BI.BI.Classe;
using MyKernel.RUI.UndoRedo;
using MyPage.RUI.VueModele.MyDashboardVM;
using MyCore.FW.Helper;

/// <summary>
/// Action d'undo/redo sur un changement de theme, par selection de theme ou selection; de palette.
/// </summary>
internal sealed partial class PaletteChangeUndoRedo : UndoRedoBase
{
	#region Attributes
	/// <summary>
	/// Theme-default palettes taken at construction. They form the state that InternalDo applies.
	/// </summary>
	private readonly IReadOnlyList<VelmeRex.BI.Interface.Theme.IPalette> _NewPalettes;
	private readonly VelmeRex.BI.Interface.Theme.IPalette _NewPaletteSelected;
	private readonly VelmeRex.BI.Interface.Theme.IPalette _PreviousPaletteSelected;
	private readonly PalettesManager _PalettesManager;
	private readonly IThemeSelectionnable _SelectionnableTheme;
	private readonly IReadOnlyList<PaletteEditorVM> _OldPalettes;
	private readonly IEnumerable<DashboardVM> _DashboardsVMs;
	private readonly IEnumerable<VelmeRex.BI.Classe.Dashboard> _Dashboards;

	private readonly PersistanceProjetClient _Persistance;
	private readonly Action _AfterDo;

	#endregion

	#region Constructor
	internal PaletteChangeUndoRedo(PaletteSelectionVM themeSection, PalettesManager allPalettes, VelmeRex.BI.Interface.Theme.IPalette pPreviousPaletteSelected
		, VelmeRex.BI.Interface.Theme.IPalette newPaletteSelected, IThemeSelectionnable selectionnableTheme, IEnumerable<DashboardVM> dashboardsVMs, PersistanceProjetClient persistance, Action afterUnDoDo
		, bool isFromProjet)
	{
		_PalettesManager = allPalettes;
		_SelectionnableTheme = selectionnableTheme;
		_AfterDo = afterUnDoDo;
		// Only the manager's own palettes are kept (not those it inherits), and Item1 is the palette itself.
		_NewPalettes = _PalettesManager.GetPalettes().Where(t => t.isProjet).Select(t => t.Item1).ToList();
		IReadOnlyList<PaletteEditorVM> oldPalettes;
		// Outside a project, the dashboard list is filtered to theme defaults. For a project, the
		// whole project list is used.
		if (!isFromProjet)
			oldPalettes = themeSection.ListePaletteDashboard.Where(t => t.IsDefaultFromTheme).ToList();
		else
			oldPalettes = themeSection.ListePaletteProjet;
		_OldPalettes = oldPalettes;

		_NewPaletteSelected = newPaletteSelected;
		_PreviousPaletteSelected = pPreviousPaletteSelected;

		_DashboardsVMs = dashboardsVMs;
		// The dashboards are captured once. A null dashboardsVMs leaves this null, and Do and UnDo
		// then skip the dashboard refresh.
		_Dashboards = dashboardsVMs?.Select(t => t.ObjetBinded).ToList();
		_Persistance = persistance;
	}
	#endregion

	#region Events
	protected override void InternalPostDo()
	{
		base.InternalPostDo();
		// The callback runs after the base step, on both do and undo, and is skipped when null.
		_AfterDo?.Invoke();
	}
	protected override void InternalPostUnDo()
	{
		base.InternalPostUnDo();
		_AfterDo?.Invoke();
	}
	#endregion

	#region Methods
	protected override void InternalDo()
	{
		// Names found only in the new list are applied first. For example, new {A, B, C} and old
		// {A, B} apply only C. Except also drops duplicate names.
		this._NewPalettes.Select(t => t.Nom).Except(_OldPalettes.Select(t => t.ObjetBinded.Nom)).ToList().ForEach(this.AppliquerCouleursIUD);

		_OldPalettes.ForEach(this.AppliquerCouleursIUD);

		_SelectionnableTheme.SetPaletteSelectionned(_NewPaletteSelected);

		if (_DashboardsVMs != null)
		{
			ApplyColorToAllDashboards();
		}
	}
	protected override void InternalUnDo()
	{
		this._OldPalettes.ForEach(this.AppliquerAncienneCouleursIUD);
		// The snapshot is compared with the manager's current defaults. Except here compares
		// palette objects, not names as InternalDo does.
		var newPaletes = _PalettesManager.GetPalettes().Where(t => t.isProjet).ToList();
		this._NewPalettes.Except(newPaletes.Select(t => t.Item1)).ForEach(this.AppliquerCouleursDeleteItemIDU);

		_SelectionnableTheme.SetPaletteSelectionned(_PreviousPaletteSelected);
		if (_DashboardsVMs != null)
		{
			ApplyColorToAllDashboards();
		}
	}

	/// <summary>
	/// The action is useful when the selection changed, the counts differ, or any old editor
	/// differs from the new list. The count check comes before the per-item check.
	/// </summary>
	protected override bool InternalIsUtile()
	{
		if (!PaletteHelper.IsEqual(_NewPaletteSelected, _PreviousPaletteSelected))
		{
			return true;
		}
		if (_OldPalettes.Count != _NewPalettes.Count)
		{
			return true;
		}
		if (_OldPalettes.Any(p => !p.IsEqual(_NewPalettes)))
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// A palette of the manager that no editor holds any more was removed in the window: it leaves the manager.
	/// </summary>
	private void AppliquerCouleursIUD(string nom)
	{
		IPalette palette = _NewPalettes.First(p => p.Nom == nom);
		_PalettesManager.RemovePalette(palette);
	}

	/// <summary>
	/// Insert or update: a new palette joins the manager with its edits, any other takes the edits.
	/// </summary>
	private void AppliquerCouleursIUD(PaletteEditorVM editeur)
	{
		editeur.AppliquerSurPalette();
		if (editeur.IsNouvelle && !_PalettesManager.GetPalettes().Any(p => p.gradient == editeur.ObjetBinded))
		{
			_PalettesManager.AddPalette(editeur.ObjetBinded);
		}
	}

	/// <summary>
	/// Undoes AppliquerCouleursIUD: a new palette leaves the manager, any other gets back what it held when the window
	/// opened.
	/// </summary>
	private void AppliquerAncienneCouleursIUD(PaletteEditorVM editeur)
	{
		if (editeur.IsNouvelle)
		{
			_PalettesManager.RemovePalette(editeur.ObjetBinded);
			return;
		}

		editeur.RestaurerPalette();
	}

	/// <summary>
	/// A palette that the manager held before and that Do removed comes back.
	/// </summary>
	private void AppliquerCouleursDeleteItemIDU(IPalette palette)
	{
		_PalettesManager.AddPalette(palette);
	}

	/// <summary>
	/// The dashboards show the colours of their palette again (their icon; their blocks follow on redraw).
	/// </summary>
	private void ApplyColorToAllDashboards()
	{
		foreach (DashboardVM dashboardVM in _DashboardsVMs)
		{
			dashboardVM.UpdateCouleurIconeDashboard();
		}
	}

	public override string GetLibelle()
		=> MyTranslation.FW.Traduction.rs_ModificationPaletteCouleurs;
	#endregion
}
