using System;
using System.Collections.Generic;
using System.Globalization;
using MyException.FW.Classe;
using MyKernel.BI.BI.MyEnum;
using MyTranslation.FW;

namespace MyKernel.BI.Execution.Formule
{
    /// <summary>
    /// Formule à un paramètre (négation Not).
    /// </summary>
    public sealed class Formule1Parametre : FormuleBase
    {
        private readonly FormuleBase parametre1;
        private readonly NumberFormatInfo formatNumerique;
        private readonly DateTimeFormatInfo formatDate;

        internal Formule1Parametre(EnumFormule typeFormule, FormuleBase parametre1, NumberFormatInfo formatNumerique, DateTimeFormatInfo formatDate) : base(typeFormule)
        {
            this.parametre1 = parametre1;
            this.formatNumerique = formatNumerique;
            this.formatDate = formatDate;
        }

        /// <summary>
        /// Obtient le paramètre.
        /// </summary>
        public FormuleBase Parametre1 => parametre1;

        internal override EnumChamp GetChampType() => Formule == EnumFormule.Not ? EnumChamp.Booleen : parametre1.GetChampType();

        internal override RetourAvecErreur<bool?> ParseBoolean(IChampResolver resolver)
        {
            var retour = parametre1.ParseBoolean(resolver);
            if (!retour.IsOperationReussie || Formule != EnumFormule.Not)
            {
                return retour;
            }

            return RetourAvecErreurHelper.Create<bool?>(retour.Retour.HasValue ? !retour.Retour.Value : null);
        }

        internal override RetourAvecErreur<string> GetStringValue(IChampResolver resolver)
        {
            if (Formule != EnumFormule.Not)
            {
                return new RetourAvecErreur<string>(Traduction.rs_CasNonPrevu, string.Empty);
            }

            var retour = ParseBoolean(resolver);
            return retour.IsOperationReussie ? new RetourAvecErreur<string>(retour.Retour?.ToString()) : new RetourAvecErreur<string>(retour.MessageErreur, retour.DetailErreur);
        }

        internal override RetourAvecErreur<int?> ParseInteger(IChampResolver resolver) => new RetourAvecErreur<int?>(Traduction.rs_CasNonPrevu, (string)null);

        internal override RetourAvecErreur<decimal?> ParseDecimal(IChampResolver resolver) => new RetourAvecErreur<decimal?>(Traduction.rs_CasNonPrevu, (string)null);

        internal override RetourAvecErreur<DateTime?> ParseDateTime(IChampResolver resolver) => new RetourAvecErreur<DateTime?>(Traduction.rs_CasNonPrevu, (string)null);

        internal override RetourAvecErreur<TimeSpan?> ParseTimeSpan(IChampResolver resolver) => new RetourAvecErreur<TimeSpan?>(Traduction.rs_CasNonPrevu, (string)null);

        internal override IEnumerable<FormuleBase> EnumerateFormulas(EnumFormule? formuleExclue)
        {
            if (Formule != formuleExclue)
            {
                yield return this;

                foreach (var item in parametre1.EnumerateFormulas(formuleExclue))
                    yield return item;
            }
        }
    }
}
