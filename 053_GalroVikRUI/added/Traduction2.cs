namespace GalroVik.Traduction2
{
    // The numbered messages of the view's internal errors (ConverterRangGridViewColumnToVisibility).
    // Their texts are in no part: a message reads as its category and number.
    public enum EnumCat
    {
        Exception
    }

    public enum EnumNumException
    {
        VUE_CONVERTER_INVISIBLE_COLUMN,
        VUE_CONVERTER_ERROR_COLUMN
    }

    public sealed class ConstanteTrad
    {
        public string Traduire(EnumCat categorie, int numero) => $"{categorie} {(EnumNumException)numero}";
    }

    public static class Resx
    {
        public static ConstanteTrad ConstanteTrad { get; } = new ConstanteTrad();
    }
}
