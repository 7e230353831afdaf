/*
 * Covariant keyed item exposing a wrapped element and its integer position.
 */
using MyCore.FW.Interface;

namespace GalroVik.FW.Interface
{
    public interface IMyIndex<out T> : IMyKeyedItem<T>
    {
        T Element { get; }
        int Index { get; }
    }
}
