using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using MyKernel.BI.BI.MyEnum;
using MyKernel.RUI.VueModele;

namespace MyKernel.RUI.Helper
{
    /// <summary>
    /// The aggregations that a field of a given kind and type can take, as the filter editor offers them.
    /// </summary>
    public static class AgregationQualificationHelper
    {
        /// <summary>
        /// Counts apply to every type, minimum and maximum to numbers and dates, sum and average to numbers only.
        /// isAvecAgregationAucune puts "none" first, isDefaut adds the default aggregation; isListing and isWaterfall
        /// change nothing for the kernel's aggregations.
        /// </summary>
        public static ObservableCollection<NommableValeurTraduisibleVM<EnumAgregation>> AgregationsPossibles(this EnumQualification qualification, EnumChamp type,
            bool isAvecAgregationAucune, bool isDefaut, bool isListing = false, bool isWaterfall = false)
        {
            List<EnumAgregation> agregations = new List<EnumAgregation>();
            if (isAvecAgregationAucune)
                agregations.Add(EnumAgregation.Aucune);
            if (type == EnumChamp.Entier || type == EnumChamp.Decimal)
                agregations.AddRange(new[] { EnumAgregation.Somme, EnumAgregation.Moyenne });
            if (type == EnumChamp.Entier || type == EnumChamp.Decimal || type == EnumChamp.Date || type == EnumChamp.Heure || type == EnumChamp.DateHeure)
                agregations.AddRange(new[] { EnumAgregation.Maximum, EnumAgregation.Minimum });
            agregations.AddRange(new[] { EnumAgregation.NombreDe, EnumAgregation.NombreDeSansDoublon });
            if (isDefaut)
                agregations.Add(EnumAgregation.Defaut);

            return new ObservableCollection<NommableValeurTraduisibleVM<EnumAgregation>>(
                agregations.Select(agregation => new NommableValeurTraduisibleVM<EnumAgregation>(agregation, valeur => valeur.GetLibelle())));
        }
    }
}
