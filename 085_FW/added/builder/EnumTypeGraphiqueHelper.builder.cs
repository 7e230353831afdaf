namespace MyTableur.FW.FW.MyEnum
{
    /// <summary>
    /// Règles sur les types de graphique (written from its callers in 030).
    /// </summary>
    public static class EnumTypeGraphiqueHelper
    {
        /// <summary>
        /// Vrai pour les variantes en relief (Pie3D, Barre3DReel, Camembert3DExplose, ...).
        /// </summary>
        public static bool IsTypeEn3D(this EnumTypeGraphique type) => type.ToString().Contains("3D");
    }
}
