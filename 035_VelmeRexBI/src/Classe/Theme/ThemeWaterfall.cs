using KellermanSoftware.CompareNetObjects;
using VelmeRex.BI.Attribut.Enregistrement;
using VelmeRex.BI.BI;
using VelmeRex.BI.MyEnum.Define;
using VelmeRex.BI.MyEnum.Theme;
using MyCore.FW.Helper;
using MyException.FW.Classe;
using MyKernel.BI.Attribut;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.Interface;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;
using System;
using VelmeRex.BI.Classe.Theme.Nuancier;
using e = VelmeRex.BI.Resources.Erreurs;

namespace VelmeRex.BI.Classe.Theme
{
	[ClasseAutomatized(Cle = "WaterfallTheme", HasPostCharger = true)]
	public partial class ThemeWaterfall
		: ICopyable,
		  IEnregistrable
	{
		internal ThemeWaterfall()
		{
			Initialiser();
		}

		/// <summary>
		/// Each access builds a new instance, so callers may change the result without affecting
		/// the defaults.
		/// </summary>
		public static CouleurNuancier CouleurTotalDefaut => new CouleurNuancier(EnumTypeCouleur.Palette, 0, 100);
		public static CouleurNuancier CouleurHausseDefaut => new CouleurNuancier(EnumTypeCouleur.Tendance, 0, 100);
		public static CouleurNuancier CouleurBaisseDefaut => new CouleurNuancier(EnumTypeCouleur.Tendance, 2, 100);

		private CouleurNuancier couleurTotal;
		private CouleurNuancier couleurHausse;
		private CouleurNuancier couleurBaisse;

		[ProprieteAutomatized(Cle = "TotalColor", ValeurParDefaut = "$CouleurTotalDefaut.Cloner()$", TypeDeCopie = EnumCasDeCopie.TypeDObjet)]
		public CouleurNuancier CouleurTotal
		{
			get { return couleurTotal; }
			set { couleurTotal = value; }
		}

		[ProprieteAutomatized(Cle = "IncreaseColor", ValeurParDefaut = "$CouleurHausseDefaut.Cloner()$", TypeDeCopie = EnumCasDeCopie.TypeDObjet)]
		public CouleurNuancier CouleurHausse
		{
			get { return couleurHausse; }
			set { couleurHausse = value; }
		}

		[ProprieteAutomatized(Cle = "LoweringColor", ValeurParDefaut = "$CouleurBaisseDefaut.Cloner()$", TypeDeCopie = EnumCasDeCopie.TypeDObjet)]
		public CouleurNuancier CouleurBaisse
		{
			get { return couleurBaisse; }
			set { couleurBaisse = value; }
		}

#if MIGRATION_COULEURS_V5 // reads the V5 colours through GetCouleurThemeFromRGBProprietes and MigrationCouleursHelper, in no part
		public void MigrerCouleursV5VersV6(GroupePersistantDico groupe)
		{
			var listCustomColorMap = groupe.GetGroupeListAndRemove("ListCustomColorMap");
			if (listCustomColorMap == null) return;

			// The old map has to hold total, increase and lowering in that order; with fewer than
			// three entries, all three colours keep their current values.
			if (listCustomColorMap.Count < 3) { return; }

			const int totalIndex = 0;
			const int increaseIndex = 1;
			const int loweringIndex = 2;

			// The cast throws if an entry is not a group, unlike the skip used for chart themes.
			var totalCustomColor = (GroupePersistantDico)listCustomColorMap[totalIndex];
			// The default is passed to the conversion, which receives it alongside the palette
			// identifier mapping.
			CouleurTotal = totalCustomColor.GetCouleurThemeFromRGBProprietes(CouleurTotalDefaut, MigrationCouleursHelper.GetIdentifiantCouleurPalette);

			var increaseCustomColor = (GroupePersistantDico)listCustomColorMap[increaseIndex];
			CouleurHausse = increaseCustomColor.GetCouleurThemeFromRGBProprietes(CouleurHausseDefaut, MigrationCouleursHelper.GetIdentifiantCouleurPalette);

			var loweringCustomColor = (GroupePersistantDico)listCustomColorMap[loweringIndex];
			CouleurBaisse = loweringCustomColor.GetCouleurThemeFromRGBProprietes(CouleurBaisseDefaut, MigrationCouleursHelper.GetIdentifiantCouleurPalette);

		}
#endif

		 
		/// <summary>
		/// The total colour may not be complementary; such a value becomes palette colour 0 and
		/// keeps its other settings.
		/// </summary>
		private RetourAvecListErreur VerifierCouleurTotalSelonPalette(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool isChargerDepuisGray)
		{
			var retour = new RetourAvecListErreur();

			if (CouleurTotal.Identifiant.TypeCouleur == EnumTypeCouleur.Complementaire)
			{ // Migration de complémentaire vers palette
                CouleurTotal.Identifiant = new IdentifiantCouleur(EnumTypeCouleur.Palette, 0);
			}

			return retour;
		}
	}
}
