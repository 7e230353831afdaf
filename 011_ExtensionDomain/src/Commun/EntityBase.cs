/*
 * Base for entities keyed by a read-only Id; hash codes come only from that Id.
 */
namespace Extension.Domain.Commun;

public abstract class EntityBase<T> where T : IEntityId<T>
{
	public EntityBase(T id)
	{
		Id = id;
	}

	public T Id { get; }

	public override int GetHashCode()
	{
		return Id.GetHashCode();
	}
}
