namespace MyTableur.FW.FW.MyEnum
{
    public static partial class EnumTypeGraphiqueHelper
    {
        /// <summary>
        /// The label of a chart type (its caller is the Builder's chart type converter): its member name, as the
        /// other chart settings are labelled.
        /// </summary>
        public static string GetLibelle(EnumTypeGraphique type) => type.ToString();
    }
}
