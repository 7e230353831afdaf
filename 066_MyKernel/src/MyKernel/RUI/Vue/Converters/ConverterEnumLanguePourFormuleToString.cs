/*
 * Gives the display text of an EnumLanguePourFormule choice from Traduction resources: Auto shows
 * the current product language text, Francais and Anglais their language names.
 */
namespace MyKernel.RUI.Vue.Converters
{
    using System;
    using System.Windows.Data;
    using MyCore.FW.Classe;
    using MyTranslation.FW.MyEnum;
    using MyTranslation.FW;

    [ComplexType]
    public sealed class ConverterEnumLanguePourFormuleToString : IValueConverter
    {
        public Object Convert(Object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
        {
            // Only a boxed EnumLanguePourFormule is translated; null and values of other types
            // skip to the fixed string returned at the end.
            if(value is EnumLanguePourFormule)
            {
                switch ((EnumLanguePourFormule)value)
                {
                    case EnumLanguePourFormule.Auto:
                        return Traduction.rs_LangueEnCoursProduit;
                    case EnumLanguePourFormule.Francais:
                        return Traduction.rs_Francais;
                    case EnumLanguePourFormule.Anglais:
                        return Traduction.rs_English;
                    // An enum value outside the three handled members throws an InterneException
                    // instead of returning text.
                    default:
                        throw new InterneException("EnumLangue non traité");
                }
            }

            return "string.Empty";
        }

        [NotLocalizable("NIE => Rien")]
        public Object ConvertBack(Object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
