/*
 * Exposes the indicator sort items as a read-only list property.
 */
using System.Collections.Generic;

namespace MyBuilder.Engine.Interface
{
    public interface ITriSurIndicateur
    {
        IReadOnlyList<IItemTriIndicateur> GetIndicateurs { get; }
    }
}
