/*
 * A monthly recurrence set either by days of the month or by days of the week.
 */
namespace MyKernel.BI.BI.MyEnum
{
    public enum EnumRecurrenceMensuelle
    {
        JoursDuMois,
        JoursDeLaSemaine
    }
}
