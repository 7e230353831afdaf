/*
 * A base type whose virtual methods return null unless a subclass overrides them.
 */
using EvdeFen;

namespace DataAccess {
	internal class ValueProvider {
	  public virtual object[] GetValues() {
		return null;
	  }

	  public virtual ValueProvider WithName(string name) {
		return null;
	  }
	}
}
