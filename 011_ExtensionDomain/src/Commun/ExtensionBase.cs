/*
 * Abstract extension entity keyed by ExtensionId with properties fixed at construction; each
 * subclass must supply its type name and whether it is configured.
 */
namespace Extension.Domain.Commun;

public abstract class ExtensionBase : EntityBase<ExtensionId>
{
	public abstract string Type { get; }

	public abstract bool IsConfigured { get; }

	protected ExtensionBase(ExtensionId id, ExtensionProprietes extensionProprietes)
		: base(id)
	{
		ExtensionProprietes = extensionProprietes;
	}

	public ExtensionProprietes ExtensionProprietes { get; }
}
