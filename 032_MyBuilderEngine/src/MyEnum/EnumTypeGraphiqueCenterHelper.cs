/*
 * Collapses the many spreadsheet chart variants into the smaller set of chart families used by the
 * command center. A single switch groups the variants by family. 3D, cone, tube, superposed and
 * with-line forms fall into their base family, while stacked and 100% stacked forms stay separate.
 * Several groups outside the plain column family also resolve to Histogramme. Any chart type that
 * is not listed throws ArgumentOutOfRangeException.
 */
using System;
using MyBuilder.Engine.MyEnum;

namespace MyBuilder.Engine.MyEnum;

public static class EnumTypeGraphiqueCenterHelper
{
    /// <summary>Retourne le type graphique Center.</summary>
    /// <param name="pTypeBuilder"> Le type builder. </param>
    /// <exception cref="ArgumentOutOfRangeException"> Type builder inconnu. </exception>
    public static EnumTypeGraphiqueCenter ToTypeGraphiqueCenter(this MyTableur.FW.FW.MyEnum.EnumTypeGraphique pTypeBuilder)
    {
        switch (pTypeBuilder)
        {
            // Plain column charts in every rendering (flat, 3D, cone, tube, with a line or
            // superposed) give Histogramme; for example, HistogrammeConeAvecLigne returns
            // Histogramme.
            case MyTableur.FW.FW.MyEnum.EnumTypeGraphique.Histogramme:
            case MyTableur.FW.FW.MyEnum.EnumTypeGraphique.Histogramme3D:
            case MyTableur.FW.FW.MyEnum.EnumTypeGraphique.HistogrammeCone:
            case MyTableur.FW.FW.MyEnum.EnumTypeGraphique.HistogrammeTube:
            case MyTableur.FW.FW.MyEnum.EnumTypeGraphique.HistogrammeAvecLigne:
            case MyTableur.FW.FW.MyEnum.EnumTypeGraphique.HistogrammeAvecLigne3D:
            case MyTableur.FW.FW.MyEnum.EnumTypeGraphique.HistogrammeConeAvecLigne:
            case MyTableur.FW.FW.MyEnum.EnumTypeGraphique.HistogrammeTubeAvecLigne:
            case MyTableur.FW.FW.MyEnum.EnumTypeGraphique.HistogrammeSuperpose:
            {
                return EnumTypeGraphiqueCenter.Histogramme;
            }

            // Stacked column variants keep their stacking but lose their 3D, cone, tube or
            // superposed form, so HistogrammeEmpileTube returns HistogrammeEmpile.
            case MyTableur.FW.FW.MyEnum.EnumTypeGraphique.HistogrammeEmpile:
            case MyTableur.FW.FW.MyEnum.EnumTypeGraphique.HistogrammeEmpile3D:
            case MyTableur.FW.FW.MyEnum.EnumTypeGraphique.HistogrammeEmpileCone:
            case MyTableur.FW.FW.MyEnum.EnumTypeGraphique.HistogrammeEmpileTube:
            case MyTableur.FW.FW.MyEnum.EnumTypeGraphique.HistogrammeEmpileSuperpose:
            {
                return EnumTypeGraphiqueCenter.HistogrammeEmpile;
            }

            // 100% stacked columns stay distinct from plain stacked ones, so
            // HistogrammeEmpile1003D returns HistogrammeEmpile100, not HistogrammeEmpile.
            case MyTableur.FW.FW.MyEnum.EnumTypeGraphique.HistogrammeEmpile100:
            case MyTableur.FW.FW.MyEnum.EnumTypeGraphique.HistogrammeEmpile1003D:
            case MyTableur.FW.FW.MyEnum.EnumTypeGraphique.HistogrammeEmpile100Cone:
            case MyTableur.FW.FW.MyEnum.EnumTypeGraphique.HistogrammeEmpile100Tube:
            case MyTableur.FW.FW.MyEnum.EnumTypeGraphique.HistogrammeEmpile100Superpose:
            {
                return EnumTypeGraphiqueCenter.HistogrammeEmpile100;
            }

            // Horizontal bar variants follow the same rule as columns: the 3D, cone and tube Reel
            // forms and the superposed form all give Barre.
            case MyTableur.FW.FW.MyEnum.EnumTypeGraphique.Barre:
            case MyTableur.FW.FW.MyEnum.EnumTypeGraphique.Barre3DReel:
            case MyTableur.FW.FW.MyEnum.EnumTypeGraphique.BarreConeReel:
            case MyTableur.FW.FW.MyEnum.EnumTypeGraphique.BarreTubeReel:
            case MyTableur.FW.FW.MyEnum.EnumTypeGraphique.BarreSuperpose:
            {
                return EnumTypeGraphiqueCenter.Barre;
            }

            // Stacked bars of any rendering give BarreEmpile.
            case MyTableur.FW.FW.MyEnum.EnumTypeGraphique.BarreEmpile:
            case MyTableur.FW.FW.MyEnum.EnumTypeGraphique.BarreEmpile3DReel:
            case MyTableur.FW.FW.MyEnum.EnumTypeGraphique.BarreEmpileConeReel:
            case MyTableur.FW.FW.MyEnum.EnumTypeGraphique.BarreEmpileTubeReel:
            case MyTableur.FW.FW.MyEnum.EnumTypeGraphique.BarreEmpileSuperpose:
            {
                return EnumTypeGraphiqueCenter.BarreEmpile;
            }

            // 100% stacked bars give BarreEmpile100, kept separate from BarreEmpile.
            case MyTableur.FW.FW.MyEnum.EnumTypeGraphique.BarreEmpile100:
            case MyTableur.FW.FW.MyEnum.EnumTypeGraphique.BarreEmpile1003DReel:
            case MyTableur.FW.FW.MyEnum.EnumTypeGraphique.BarreEmpile100ConeReel:
            case MyTableur.FW.FW.MyEnum.EnumTypeGraphique.BarreEmpile100TubeReel:
            case MyTableur.FW.FW.MyEnum.EnumTypeGraphique.BarreEmpile100Superpose:
            {
                return EnumTypeGraphiqueCenter.BarreEmpile100;
            }

            // Line charts and the dotted form give Courbe, and so do Mysterie, Puissance,
            // CourbeLissee, Logarithmique, Exponentielle and Polynomiale.
            case MyTableur.FW.FW.MyEnum.EnumTypeGraphique.Courbe:
            case MyTableur.FW.FW.MyEnum.EnumTypeGraphique.CourbePointee:
            case MyTableur.FW.FW.MyEnum.EnumTypeGraphique.Mysterie:
            case MyTableur.FW.FW.MyEnum.EnumTypeGraphique.Puissance:
            case MyTableur.FW.FW.MyEnum.EnumTypeGraphique.CourbeLissee:
            case MyTableur.FW.FW.MyEnum.EnumTypeGraphique.Logarithmique:
            case MyTableur.FW.FW.MyEnum.EnumTypeGraphique.Exponentielle:
            case MyTableur.FW.FW.MyEnum.EnumTypeGraphique.Polynomiale:
            {
                return EnumTypeGraphiqueCenter.Courbe;
            }

            // Only the two stacked line variants give CourbeEmpile; their 100% forms are handled
            // in the next group.
            case MyTableur.FW.FW.MyEnum.EnumTypeGraphique.CourbeEmpile:
            case MyTableur.FW.FW.MyEnum.EnumTypeGraphique.CourbePointeeEmpile:
            {
                return EnumTypeGraphiqueCenter.CourbeEmpile;
            }

            case MyTableur.FW.FW.MyEnum.EnumTypeGraphique.CourbeEmpile100:
            case MyTableur.FW.FW.MyEnum.EnumTypeGraphique.CourbePointeeEmpile100:
            {
                return EnumTypeGraphiqueCenter.CourbeEmpile100;
            }

            // Aire and AireCapitonnee give Aire, while their stacked and 100% stacked forms go to
            // AireEmpile and AireEmpile100 below.
            case MyTableur.FW.FW.MyEnum.EnumTypeGraphique.Aire:
            case MyTableur.FW.FW.MyEnum.EnumTypeGraphique.AireCapitonnee:
            {
                return EnumTypeGraphiqueCenter.Aire;
            }

            case MyTableur.FW.FW.MyEnum.EnumTypeGraphique.AireEmpile:
            case MyTableur.FW.FW.MyEnum.EnumTypeGraphique.AireCapitonneEmpile:
            {
                return EnumTypeGraphiqueCenter.AireEmpile;
            }

            case MyTableur.FW.FW.MyEnum.EnumTypeGraphique.AireEmpile100:
            case MyTableur.FW.FW.MyEnum.EnumTypeGraphique.AireCapitonneEmpile100:
            {
                return EnumTypeGraphiqueCenter.AireEmpile100;
            }

            // Every pie variant, flat or 3D, exploded or cut, gives Camembert.
            case MyTableur.FW.FW.MyEnum.EnumTypeGraphique.Camembert:
            case MyTableur.FW.FW.MyEnum.EnumTypeGraphique.Camembert3D:
            case MyTableur.FW.FW.MyEnum.EnumTypeGraphique.CamembertExplose:
            case MyTableur.FW.FW.MyEnum.EnumTypeGraphique.Camembert3DExplose:
            case MyTableur.FW.FW.MyEnum.EnumTypeGraphique.CamembertDecoupe:
            case MyTableur.FW.FW.MyEnum.EnumTypeGraphique.Camembert3DDecoupe:
            {
                return EnumTypeGraphiqueCenter.Camembert;
            }

            // Ring charts, exploded or not, map to Anneau, a family separate from Camembert.
            case MyTableur.FW.FW.MyEnum.EnumTypeGraphique.Anneau:
            case MyTableur.FW.FW.MyEnum.EnumTypeGraphique.AnneauExplose:
            {
                return EnumTypeGraphiqueCenter.Anneau;
            }

            // Bubble charts have no family of their own, and all four bubble variants return
            // Histogramme.
            case
                MyTableur.FW.FW.MyEnum.EnumTypeGraphique.BulleReel: // Histogramme voisins car l'axe des X correspond a la fonction Dimension 1
            case MyTableur.FW.FW.MyEnum.EnumTypeGraphique.BulleReelDegrade: // Histogramme voisins
            case MyTableur.FW.FW.MyEnum.EnumTypeGraphique.BulleContourReel: // Histogramme voisins
            case MyTableur.FW.FW.MyEnum.EnumTypeGraphique.BulleContourReelDegrade: // Histogramme voisins
            {
                return EnumTypeGraphiqueCenter.Histogramme;
            }

            // Cylinder columns map to Histogramme like the other column renderings.
            case MyTableur.FW.FW.MyEnum.EnumTypeGraphique.HistogrammeCylindre:
            case MyTableur.FW.FW.MyEnum.EnumTypeGraphique.HistogrammeCylindreAvecLigne:
            {
                return EnumTypeGraphiqueCenter.Histogramme;
            }

            // Unlike stacked cone or tube columns, the stacked cylinder variants return
            // Histogramme rather than HistogrammeEmpile.
            case MyTableur.FW.FW.MyEnum.EnumTypeGraphique.HistogrammeCylindreEmpile:
            case MyTableur.FW.FW.MyEnum.EnumTypeGraphique.HistogrammeCylindreEmpileSuperpose:
            {
                return EnumTypeGraphiqueCenter.Histogramme;
            }

            // The 100% stacked cylinder variants likewise return Histogramme rather than
            // HistogrammeEmpile100.
            case MyTableur.FW.FW.MyEnum.EnumTypeGraphique.HistogrammeCylindreEmpile100:
            case MyTableur.FW.FW.MyEnum.EnumTypeGraphique.HistogrammeCylindreEmpile100Superpose:
            {
                return EnumTypeGraphiqueCenter.Histogramme;
            }

            // Brochette and Brochette3D share the Radar family with Radar itself.
            case MyTableur.FW.FW.MyEnum.EnumTypeGraphique.Brochette:
            case MyTableur.FW.FW.MyEnum.EnumTypeGraphique.Brochette3D:
            case MyTableur.FW.FW.MyEnum.EnumTypeGraphique.Radar:
            {
                return EnumTypeGraphiqueCenter.Radar;
            }

            // Waterfall maps one to one onto its own family.
            case MyTableur.FW.FW.MyEnum.EnumTypeGraphique.Waterfall:
            {
                return EnumTypeGraphiqueCenter.Waterfall;
            }

            // Any chart type with no case here throws ArgumentOutOfRangeException with the value
            // attached, including members added to the source enum later.
            default:
            {
                throw new ArgumentOutOfRangeException(nameof(pTypeBuilder), pTypeBuilder, null);
            }
        }
    }
}
