using MyCore.FW.Helper;
using MyKernel.BI.BI.MyEnum;

namespace MyBuilder.BI.BI.Classe
{
    public partial class ChampReport
    {
        /// <summary>
        /// Le champ se place sur la carte de France : communes, départements ou régions.
        /// </summary>
        public bool IsCarteFrance => ReferentielLocalisation.IsIn(EnumGeolocalisation.FranceCommune, EnumGeolocalisation.Departement, EnumGeolocalisation.CodeDepartement,
            EnumGeolocalisation.NomDepartement, EnumGeolocalisation.NumeroDepartement, EnumGeolocalisation.Region, EnumGeolocalisation.RegionADepartement);
    }
}
