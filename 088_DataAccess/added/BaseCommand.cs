using System;

namespace DataAccess
{
	/// <summary>
	/// Base of the value objects that are copied (key states, delimiters, EDI rules, packets):
	/// Clone is a memberwise copy that a subclass may replace; the base holds no state of its own,
	/// so CopyFrom has nothing to copy at this level.
	/// </summary>
	internal abstract class BaseCommand : ICloneable
	{
		public virtual object Clone() { return MemberwiseClone(); }

		protected void CopyFrom(BaseCommand other) { }

		/// <summary>The character set of the value's text; the base has none.</summary>
		public virtual string LN() { return null; }
	}
}
