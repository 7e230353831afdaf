/*
 * Named read-only tree node whose children use the same interface, so a walk can recurse through
 * GetEnfants.
 */
using MyKernel.BI.BI.Interface;
using System.Collections.Generic;

namespace MyBuilder.Engine.Interface;

public interface IReadOnlyNoeudFixerExecution: INom
{
    IReadOnlyList<IReadOnlyNoeudFixerExecution> GetEnfants { get; }
    int Profondeur { get;}
}
