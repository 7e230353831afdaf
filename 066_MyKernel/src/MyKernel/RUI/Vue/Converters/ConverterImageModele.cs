/*
 * Turns an EnumTypeModele value into a vector picture from
 * ResourceImagesVectorielles.DictionaryVectoriels. GetTypeModelePictoKey maps each model type to a
 * picto key taken from GalroVik.FW.Traduction, and Convert looks that key up, returning null when
 * the dictionary lacks it.
 */
namespace MyKernel.RUI.Vue.Converters
{
    using System;
    using System.Windows;
    using System.Windows.Data;
    using MyKernel.BI.BI.MyEnum;
    using MyCore.FW.Classe;
    using GalroVik.RUI.Vue.Resources;

    [ComplexType]
    public sealed class ConverterImageModele : IValueConverter
    {
        #region Methods

        public Object Convert(Object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
        {
            // An unset binding value returns null before the enum cast, which that marker object
            // would not survive.
            if (value == DependencyProperty.UnsetValue)
            {
                return null;
            }
            String pictoKey = ConverterImageModele.GetTypeModelePictoKey((EnumTypeModele)value);
            // Checking Contains first turns an absent key into null instead of relying on the
            // indexer.
            if (ResourceImagesVectorielles.DictionaryVectoriels.Contains(pictoKey))
            {
                return ResourceImagesVectorielles.DictionaryVectoriels[pictoKey];
            }
            return null;
        }

        /// <summary>
        /// Being public and static, it can be called without a converter instance.
        /// </summary>
        public static String GetTypeModelePictoKey(EnumTypeModele type)
        {
            switch (type)
            {
                case EnumTypeModele.Modele: return GalroVik.FW.Traduction.Picto_LayoutComponent;
                case EnumTypeModele.Source: return GalroVik.FW.Traduction.Picto_DataSources;
                case EnumTypeModele.Cible: return GalroVik.FW.Traduction.Picto_BlockDevice;
                case EnumTypeModele.Vue: return GalroVik.FW.Traduction.Picto_Examine;
                case EnumTypeModele.Table: return GalroVik.FW.Traduction.Picto_Table_01;
                // TableLie reuses the Table key by calling itself once, so both types show the
                // same picture.
                case EnumTypeModele.TableLie: return ConverterImageModele.GetTypeModelePictoKey(EnumTypeModele.Table);
                // Any other member returns String.Empty as its key.
                default: return String.Empty;
            }
        }

        [NotLocalizable("NIE => Rien")]
        public Object ConvertBack(Object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion
    }
}
