/*
 * Chart types numbered 0 to 19 in declaration order, from Histogramme at 0 to Waterfall at 19.
 * Each of Histogramme, Barre, Courbe and Aire is directly followed by its Empile and Empile100
 * variants.
 */
namespace MyBuilder.Engine.MyEnum;

public enum EnumTypeGraphiqueCenter : int
{
    Histogramme,
    HistogrammeEmpile,
    HistogrammeEmpile100,
    Barre,
    BarreEmpile,
    BarreEmpile100,
    Courbe,
    CourbeEmpile,
    CourbeEmpile100,
    Aire,
    AireEmpile,
    AireEmpile100,
    Camembert,
    Anneau,
    Radar,
    Compartimente,
    Pyramide,
    Bulle,
    Point,
    Waterfall
}
