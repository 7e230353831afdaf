using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using MyKernel.BI.BI.MyEnum;
using MyKernel.RUI.VueModele;

namespace MyKernel.RUI.Helper
{
    public static partial class AgregationVMHelper
    {
        /// <summary>
        /// The aggregations of a total over a continuous value, by group: continuAvecMixte keeps each field's own
        /// aggregation (Aucune), continuSansMixte gives all fields one aggregation (sum and average for numbers, minimum
        /// and maximum for numbers and dates, count; a field of type other or none takes them all), continuAvecDistinct
        /// adds the distinct count, isDefaut the default total. The field's type is nullable so that this form stands
        /// beside the one of the same argument types.
        /// </summary>
        public static ObservableCollection<NommableValeurTraduisibleVM<EnumAgregation>> AgregationsPossibles(EnumQualification typeQualification, EnumChamp? typeChamp,
            bool continuAvecDistinct, bool continuAvecMixte, bool continuSansMixte, bool isDefaut)
        {
            bool isTousTypes = typeChamp is null or EnumChamp.other;
            bool isContinu = typeQualification == EnumQualification.Continue;
            var agregations = new List<EnumAgregation>();
            if (continuAvecMixte)
                agregations.Add(EnumAgregation.Aucune);
            if (continuSansMixte && isContinu && (isTousTypes || typeChamp.Value.IsNumerique()))
                agregations.AddRange(new[] { EnumAgregation.Somme, EnumAgregation.Moyenne });
            if (continuSansMixte && isContinu && (isTousTypes || typeChamp.Value.IsNumerique() || typeChamp.Value.IsDateOuHeure()))
                agregations.AddRange(new[] { EnumAgregation.Maximum, EnumAgregation.Minimum });
            if (continuSansMixte)
                agregations.Add(EnumAgregation.NombreDe);
            if (continuAvecDistinct)
                agregations.Add(EnumAgregation.NombreDeSansDoublon);
            if (isDefaut)
                agregations.Add(EnumAgregation.Defaut);
            return new ObservableCollection<NommableValeurTraduisibleVM<EnumAgregation>>(
                agregations.Select(agregation => new NommableValeurTraduisibleVM<EnumAgregation>(agregation, valeur => valeur.GetLibelle())));
        }
    }
}
