/*
 * Extension predicates on EnumTypeExecution: previous-record access is allowed only for ETL, and
 * stopping a select on error applies only to Report.
 */
namespace MyKernel.BI.Moteur.MyEnum
{
    public static class TypeExecutionHelper
    {
        public static bool IsAutorisePreviousRecord(this EnumTypeExecution execution)
        {
            return execution == EnumTypeExecution.ETL;
        }

        public static bool IsArreterSelectSiErreur(this EnumTypeExecution execution)
        {
            return execution == EnumTypeExecution.Report;
        }
    }
}
