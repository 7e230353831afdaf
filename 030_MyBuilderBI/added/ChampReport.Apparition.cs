using MyBuilder.Engine.MyEnum;
using MyKernel.BI.BI.MyEnum;

namespace MyBuilder.BI.BI.Classe
{
    public partial class ChampReport
    {
        /// <summary>
        /// The field's role in its report's chart, read from its zone: a pie's or treemap's line and a waterfall's
        /// column are categories, any other field is a main value (an indicator's axis refines it in a dashboard report).
        /// </summary>
        public virtual EnumApparitionIndicateur ApparitionIndicateur => (Fonction, _ReportOwner?.TypeReport) switch
        {
            (EnumFonction.Ligne, EnumTypeReport.Camembert) or (EnumFonction.Colonne, EnumTypeReport.Waterfall) => EnumApparitionIndicateur.Categorie,
            _ => EnumApparitionIndicateur.Indicateur
        };

        /// <summary>A line field that locates the map's values (it has a geographic reference).</summary>
        public bool ApparitionLocalisation => Fonction == EnumFonction.Ligne && ReferentielLocalisation != EnumGeolocalisation.Aucune;
    }
}
