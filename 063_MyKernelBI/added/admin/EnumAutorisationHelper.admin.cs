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
    }
}
