/*
 * A typed identifier wrapping a string Value; each implementing type must define == and !=
 * statically.
 */
namespace Extension.Domain.Commun
{
    public interface IEntityId<T> where T: IEntityId<T>
    {
        string Value { get; }

        static abstract bool operator == (T x, T y);
        static abstract bool operator != (T x, T y);
    }
}
