/*
 * Models one threshold in the ordered list colorScale.SeuilsCouleurs, and its place in that list,
 * found each time with IndexOf, drives most of its behavior. Text typed into SeuilString is
 * checked by a rule built on VerifierSeuil, which parses it into Seuil and requires values that do
 * not go down from one entry to the next. The last entry needs no value. Each change raises the
 * bound properties and tells the next entry to refresh its previous-value label and check its rule
 * again. SeuilRelatif and LargeurSeuilVue turn the gap from the previous threshold into a display
 * width.
 */
using MyBuilder.BI.Classe.Couleur;
using MyException.FW;
using MyException.FW.Classe;
using MyException.FW.Interface;
using GalroVik.RUI.VueModele;
using MyKernel.RUI.LdT;
using MyKernel.RUI.VueModele;
using MyPage.RUI.VueModele;
using MyTranslation.FW;
using System;
using System.Globalization;
using MyCore.FW.Helper;
using System.Linq;

namespace Dialogs;

internal sealed partial class ColorThreshold : SelectedEnabledBaseVM
{
	/// <summary>
	/// The validation rule is built here, and the entry expects to be found in
	/// colorScale.SeuilsCouleurs for its index-based members to work.
	/// </summary>
	internal ColorThreshold(ColorScaleViewModel colorScale, GalroVik.RUI.VueModele.Interface.ISelecteur selecteur)
		: base(selecteur)
	{
		this.colorScale = colorScale;
		regleSeuil = new RegleLambda(VerifierSeuil, MyKernel.RUI.VueModele.MyEnum.EnumRegleIcone.Aucun);
	}

	public RegleLambda RegleSeuil => regleSeuil;

	/// <summary>
	/// An empty list position is not an error for the last entry, so the last entry passes once its
	/// text parses. Equal neighbours pass too, because only a previous value strictly greater
	/// fails: 0.4 then 0.4 is accepted, and 0.5 then 0.4 is rejected.
	/// </summary>
	private IRetourAvecErreur VerifierSeuil()
	{
        // The prefix numbers entries from one, so the entry at index 2 reports as step 3.
        var msg = $"{MyTranslation.FW.Traduction.rs_Palier}{(colorScale.SeuilsCouleurs.IndexOf(this) + 1)} : ";

		// TryParse and Parse run with the current culture; the setter has already turned dots into
		// the culture's decimal separator, so "0.5" is read as one half.
		if (SeuilString != null && !double.TryParse(SeuilString, out _))
		{
			return new RetourAvecErreur(false, msg + MyTranslation.FW.Traduction.rs_SeuilValeurNonAutorise);
		}
		if (SeuilString != null)
		{
			// Seuil is only updated here, during validation. Unparsable text returns early and
			// leaves the old Seuil in place.
			this.Seuil = double.Parse(SeuilString);
		}
		int index = this.GetIndex();
		if (index < colorScale.SeuilsCouleurs.Count - 1)
		{
			if (!Seuil.HasValue)
			{
				return new RetourAvecErreur(false, msg + MyTranslation.FW.Traduction.rs_ValeurDoitEtreRenseigned);
			}
			// The first entry has no predecessor, so it only needs a value.
			if (index > 0)
			{
				double? value = GetSeuilPrecedent(index);
				if (value.HasValue && Seuil.HasValue && (value.Value > Seuil.Value))
				{
					return new RetourAvecErreur(false, msg + MyTranslation.FW.Traduction.rs_ValeursRenseignedOrdreCroissant);
				}
			}
		}
		return RetourAvecErreur.OperationReussie;
	}

	public double? Seuil
	{
		get
		{
			return seuil;
		}
		set
		{
			seuil = value;
		}
	}

	public string SeuilString
	{
		get
		{
			return seuilString;
		}
		set
		{
            seuilString = value.Remplacer(".", CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator, StringComparison.OrdinalIgnoreCase);
			// The rule is checked before the notifications because VerifierSeuil is where Seuil is
			// refreshed from the text. The width and percent bindings then read the new value.
			RegleSeuil.Verifier();
			NotifyThresholdChanged();
		}
	}

	/// <summary>
	/// The getter returns the gap from the previous threshold, or zero when a value is missing or
	/// the gap is negative. With a previous of 0.2 and this of 0.5 it gives 0.3, and with a
	/// previous of 0.6 it gives 0. The setter adds the previous value back, so setting 0.3 after
	/// 0.2 stores 0.5, and it raises no notification itself.
	/// </summary>
	public double SeuilRelatif
	{
		get
		{
			double? num = Seuil;
			int num2 = GetIndex();
			if (num2 > 0)
			{
				double? num3 = num;
				double? seuil = colorScale.SeuilsCouleurs.ElementAt(num2 - 1).Seuil;
				num = ((num3 != null && seuil.HasValue) ? new double?(num3.GetValueOrDefault() - seuil.GetValueOrDefault()) : null);
			}
			double? num4 = num;
			double num5 = 0.0;
			if (!(num4.GetValueOrDefault() >= num5 & num4.HasValue))
			{
				return 0.0;
			}
			return num.Value;
		}
		set
		{
			double num = value;
			int num2 = GetIndex();
			if (num2 > 0)
			{
				double? seuil = colorScale.SeuilsCouleurs.ElementAt(num2 - 1).Seuil;
				if (seuil.HasValue)
				{
					num += seuil.Value;
				}
			}
			Seuil = num;
		}
	}

	/// <summary>
	/// Math.Round uses banker's rounding here, so 0.456 gives 46 and 0.125 gives 12.
	/// </summary>
	public double SeuilPourcent
	{
		get
		{
			double? seuil = Seuil;
			if (!seuil.HasValue)
			{
				return 0.0;
			}
			return Math.Round(seuil.Value * 100.0);
		}
	}

	/// <summary>
	/// This scales the relative gap by the scale's total width, so a gap of 0.3 on a width of 200
	/// gives 60. The setter divides back.
	/// </summary>
	public double LargeurSeuilVue
	{
		get
		{
			return SeuilRelatif * colorScale.LargeurTotale;
		}
		set
		{
			SeuilRelatif = value / colorScale.LargeurTotale;
		}
	}

	internal void NotifyThresholdChanged()
	{
		OnPropertyChanged(prop_LargeurSeuilVue);
		OnPropertyChanged(prop_SeuilPourcent);
		OnPropertyChanged(prop_SeuilString);
		this.NotifierSeuilSuivant();
		colorScale.ox();
	}

	public string SeuilPrecedent
	{
		get
		{
			int num = GetIndex();
			if (num == 0)
			{
				return MyTranslation.FW.Traduction.rs_Min;
			}
			double? num2 = GetSeuilPrecedent(num);

			if (num2.HasValue)
			{
				// The invariant culture always shows the previous value with a dot, whatever the
				// current culture is.
				return num2.Value.ToString(CultureInfo.InvariantCulture);
			}

			return MyTranslation.FW.Traduction.rs_De.ToLower(CultureInfo.CurrentCulture);
		}
	}

	private double? GetSeuilPrecedent(int index)
	{
		return colorScale.SeuilsCouleurs.ElementAt(index - 1).Seuil;
	}

	private void RafraichirSeuilPrecedent()
	{
		OnPropertyChanged(prop_SeuilPrecedent);
		RegleSeuil.Verifier();
	}

	/// <summary>
	/// This lets the following entry re-read its previous-value label and check its order rule
	/// again against the changed value.
	/// </summary>
	private void NotifierSeuilSuivant()
	{
		int num = GetIndex();
		if (num < colorScale.SeuilsCouleurs.Count - 1)
		{
			colorScale.SeuilsCouleurs.ElementAt(num + 1)?.RafraichirSeuilPrecedent();
		}
	}

	public NuancierVM NuancierVM
	{
		get
		{
			return nuancierVM;
		}
		set
		{
			nuancierVM = value;
			OnPropertyChanged(prop_NuancierVM);
		}
	}

	/// <summary>
	/// Only the last entry hides its threshold, since it needs no value.
	/// </summary>
	public bool IsAfficherSeuil
	{
		get
		{
			int num = GetIndex();
			return num < colorScale.SeuilsCouleurs.Count - 1;
		}
	}

	internal void NotifyIsShowThreshold()
	{
		OnPropertyChanged(prop_IsAfficherSeuil);
	}

	public bool IsAfficherChoixCouleur
	{
		get
		{
			return !colorScale.IsCouleurDegraded;
		}
	}

	internal void NotifyIsShowColorChoice()
	{
		OnPropertyChanged(prop_IsAfficherChoixCouleur);
	}

	private int GetIndex()
	{
		return colorScale.SeuilsCouleurs.IndexOf(this);
	}

	private readonly ColorScaleViewModel colorScale;
	private readonly RegleLambda regleSeuil;
	private double? seuil;
	private string seuilString;
    private static readonly string prop_SeuilString = ReflexionHelper<ColorThreshold>.GetNomMembreAvecAjout(x => x.SeuilString);
	private static readonly string prop_SeuilPourcent = ReflexionHelper<ColorThreshold>.GetNomMembreAvecAjout(x => x.SeuilPourcent);
	private static readonly string prop_LargeurSeuilVue = ReflexionHelper<ColorThreshold>.GetNomMembreAvecAjout(x => x.LargeurSeuilVue);
	private static readonly string prop_SeuilPrecedent = ReflexionHelper<ColorThreshold>.GetNomMembreAvecAjout(x => x.SeuilPrecedent);
	private NuancierVM nuancierVM;
	private static readonly string prop_NuancierVM = ReflexionHelper<ColorThreshold>.GetNomMembreAvecAjout(x => x.NuancierVM);
	private static readonly string prop_IsAfficherSeuil = ReflexionHelper<ColorThreshold>.GetNomMembreAvecAjout(x => x.IsAfficherSeuil);
	private static readonly string prop_IsAfficherChoixCouleur = ReflexionHelper<ColorThreshold>.GetNomMembreAvecAjout(x => x.IsAfficherChoixCouleur);
}
