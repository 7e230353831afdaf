/*
 * A filter for execution that is also a group of child filters, exposed as a read-only list and
 * joined by one logical operator.
 */
using GalroVik.FW.Interface;
using MyKernel.BI.BI.MyEnum;
using System.Collections.Generic;


namespace MyKernel.BI.BI.Interface
{
    public interface IFiltreGroupeExecution : IFiltreExecutionBase, IMyComposite<IFiltreExecutionBase, IFiltreGroupeExecution, IReadOnlyList<IFiltreExecutionBase>>, IMyGroupe<IFiltreExecutionBase, IFiltreGroupeExecution, IReadOnlyList<IFiltreExecutionBase>>
    {
        /// <summary>
        /// The logical operator of the group, taken from EnumOperateurLogique: Or, And or Et.
        /// </summary>
        EnumOperateurLogique Operateur { get; }
    }

}
