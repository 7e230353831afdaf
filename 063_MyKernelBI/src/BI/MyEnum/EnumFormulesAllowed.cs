using System;
using MyKernel.BI.Execution;


namespace MyKernel.BI.BI.MyEnum
{
    // This is a flags enum
    [Flags] 
    public enum  EnumFormulesAllowed
    {
        /// <summary>
        /// Each value is a separate bit, so several can be combined, for example SQL | Excel = 5.
        /// </summary>
        SQL = 1,
        Interne = 2,
        Excel = 4,
        RestreindreAuxFormulesCalculees = 8
    }
}
