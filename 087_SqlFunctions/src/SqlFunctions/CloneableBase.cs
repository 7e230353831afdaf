/*
 * Gives CommonBase subclasses a shallow memberwise Clone through ICloneable. Equals and
 * GetHashCode keep the inherited reference-based behaviour, which NamespaceEntry refines for
 * strings.
 */
using SqlFunctions;
using System;

namespace SqlFunctions {
internal abstract class CloneableBase : CommonBase, System.ICloneable {
	public virtual object Clone() {
		return this.MemberwiseClone();
	}

	public override bool Equals(object o) {
		return base.Equals(o);
	}

	public override int GetHashCode() {
		return base.GetHashCode();
	}

	protected CloneableBase() {
	}
}
}
