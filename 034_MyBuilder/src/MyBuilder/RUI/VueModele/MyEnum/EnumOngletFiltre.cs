/*
 * Filter tab choice: the model tab or the report tab.
 */
namespace MyBuilder.RUI.VueModele.MyEnum
{
    public enum EnumOngletFiltre
    {
        Modele,
        Report
    }
}
