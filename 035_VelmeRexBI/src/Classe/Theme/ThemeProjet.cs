using KellermanSoftware.CompareNetObjects;
using VelmeRex.BI.Attribut.Enregistrement;
using VelmeRex.BI.BI;
using VelmeRex.BI.Classe.Projet;
// using VelmeRex.BI.Classe.Theme.Palette; (a namespace of another version, where Palette is now a class)
using VelmeRex.BI.Interface.Theme;
using MyCore.FW.Classe;
using MyException.FW.Classe;
using MyFile.Data.Nuget.Classe;
using GalroVik.FW.Dico;
using MyKernel.BI.Attribut;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.DefinitionDynamique;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;
using MyPersistanceCenter.Interface;
using System.Collections.Generic;
using System.Linq;
using e = VelmeRex.BI.Resources.Erreurs;

namespace VelmeRex.BI.Classe.Theme
{
	[ClasseAutomatized(Cle = "ThemeProject", HasPreEnregistrer = true)]
	public partial class ThemeProjet 
		: IThemeSelectionnable,
		  ICopyable,
		  IEnregistrable
	{
		private ThemeProjet()
		{
			Initialiser();
		}

		/// <summary>
		/// A new theme starts on the manager's default palette; the identifier is only set when a
		/// palette is chosen or before saving.
		/// </summary>
		public ThemeProjet(PalettesManager palettesManager):
			this()
		{
			PaletteSelectionnee = palettesManager.PaletteParDefaut;
		}

		private string _paletteId;
		private IPalette _paletteSelectionnee;

		[ProprieteAutomatized(Cle = "PaletteId", ValeurParDefaut = "PaletteTelbeZa")]
		private string PaletteId
		{
			get { return _paletteId; }
			set { _paletteId = value; }
		}

		[ProprieteAutomatized(IsPersistant = false)]
		private IPalette PaletteSelectionnee
		{
			get { return _paletteSelectionnee; }
			set { _paletteSelectionnee = value; }
		}

		 
		public IEnumerable<CouleurTheme> GetCouleurs()
		{
			return PaletteSelectionnee.GetCouleurs();
		}

		 
		public IEnumerable<CouleurTheme> GetCouleursTendances()
		{
			return PaletteSelectionnee.GetCouleursTendances();
		}

		 
		public void SetPaletteSelectionned(IPalette palette)
		{

			PaletteSelectionnee = palette;
			PaletteId = palette.Identifiant;
		}

		 
		/// <summary>
		/// Only the stored identifier is reset; the selected palette object stays as it is until
		/// the next load completes.
		/// </summary>
		public void ResetPaletteSelectionned()
		{
			PaletteId = "PaletteTelbeZa";
		}

		public bool IsPaletteSelectionned()
		{
			return true;
		}

		 
		public IPalette GetPaletteSelectionned()
		{
			return PaletteSelectionnee;
		}

		public IPalette GetPaletteProjet()
		{ 
			return GetPaletteSelectionned();
		}

		 
		/// <summary>
		/// Called once the owner has loaded, to turn the stored identifier back into a palette
		/// object.
		/// </summary>
		public void OwnerChargementFini(PalettesManager manager)
		{
			var palettes = manager.GetPalettes()
				.Select(p => p.gradient)
				.ToList();
			var palette = IdentifiableHelper.GetByIdentifiant(palettes, PaletteId);
			if (palette == null)
			{
				// If palette with passed id isn't found, use first palette
#if AUTRE_VERSION_PALETTE
				palette = palettes.First(p => !(p is DefaultPaletteTelbeZaEntity));
#else
				palette = palettes.First();
#endif
			}

			PaletteSelectionnee = palette;
		}

		/// <summary>
		/// Keeps the saved identifier in line with the selected palette.
		/// </summary>
		private void SetPaletteId()
		{
			PaletteId = PaletteSelectionnee.Identifiant;
		}
	}
}
