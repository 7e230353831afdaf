namespace MyKernel.BI.Securite.Enum
{
    public static partial class EnumAutorisationHelper
    {
        /// <summary>A right read as yes or no: allowed or forbidden; no answer leaves it inherited.</summary>
        public static EnumAutorisation Converter(this bool? isAutorise) => isAutorise switch
        {
            true => EnumAutorisation.Autorised,
            false => EnumAutorisation.Interdit,
            null => EnumAutorisation.Herited
        };

        /// <summary>The yes or no that a right stores: only Autorised reads as allowed.</summary>
        public static bool ConverterBack(this EnumAutorisation autorisation) => autorisation == EnumAutorisation.Autorised;
    }
}
