namespace MyTableur.FW.FW.MyEnum
{
    public static class EnumAlerteAvancedLibelleHelper
    {
        /// <summary>
        /// Le libellé d'un type d'alerte avancée dans le nom d'une alerte (its caller, 030's Alerte.GetLibelle,
        /// which joins it to the alert word and the field name): the member's name.
        /// </summary>
        public static string GetLibelle(this EnumAlerteAvanced typeAlerte) => typeAlerte.ToString();
    }
}
