using VelmeRex.BI.Classe.Theme;

namespace Dialogs;

/// <summary>
/// A colour scale step's states that follow the scale (automatic, percentage, graded), whether its value
/// can be typed, and its colour.
/// </summary>
internal sealed partial class ColorThreshold
{
	private bool isSeuilAuto;
	private bool isSeuilPourcent;
	private bool isDegraded;

	public bool IsSeuilAuto
	{
		get => isSeuilAuto;
		set
		{
			isSeuilAuto = value;
			OnPropertyChanged(nameof(IsSeuilModifiable));
		}
	}

	public bool IsSeuilPourcent
	{
		get => isSeuilPourcent;
		set
		{
			isSeuilPourcent = value;
			OnPropertyChanged(prop_SeuilString);
			OnPropertyChanged(prop_SeuilPourcent);
		}
	}

	public bool IsDegraded
	{
		get => isDegraded;
		set
		{
			isDegraded = value;
			NotifyIsShowColorChoice();
		}
	}

	/// <summary>Only a manual step before the last one takes a typed value.</summary>
	public bool IsSeuilModifiable => !isSeuilAuto && IsAfficherSeuil;

	/// <summary>The step's entry is open: its typed value is not taken yet.</summary>
	public bool IsEditable => IsOuvert;

	public CouleurNuancier CouleurNuancierItem => NuancierVM.ObjetBinded;

	public CouleurNuancier Couleur
	{
		get => NuancierVM.ObjetBinded;
		set
		{
			NuancierVM.ObjetBinded.Identifiant = value.Identifiant;
			NuancierVM.ObjetBinded.Opacite = value.Opacite;
			OnPropertyChanged(prop_NuancierVM);
		}
	}

	/// <summary>The scale's colour count changed: the step may have become or stopped being the last.</summary>
	internal void AjusterSeuil()
	{
		NotifyIsShowThreshold();
		OnPropertyChanged(nameof(IsSeuilModifiable));
		NotifyThresholdChanged();
		RegleSeuil.Verifier();
	}

	internal void OnLargeurTotaleChanged() => OnPropertyChanged(prop_LargeurSeuilVue);
}
