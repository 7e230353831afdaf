/*
 * Turns a palette index and shade into a drawing colour by picking the palette entry and passing
 * its shade and complement to GetNuanceCouleur.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using VelmeRex.BI.Classe;
using GalroVik.FW.Helper;

namespace VelmeRex.BI.Helper
{
	public static class CouleurCenterHelper
	{
		public static Color ToDrawingColor(this CouleurCenter couleurCenter, List<Color> palette)
		{
				// An index past the end falls back to the first entry, so index 5 in a
				// three-colour palette uses palette[0].
				Color couleur = palette.Count > couleurCenter.IndexCouleur ? palette[couleurCenter.IndexCouleur] : palette.First();
			return TraitementCouleursHelper.GetNuanceCouleur(couleur, couleurCenter.Nuance, TraitementCouleursHelper.GetCouleurComplementaire(couleur));
		}
	}
}
