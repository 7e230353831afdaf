namespace DataAccess
{
	/// <summary>
	/// A variable of the generated code handed to a keyword's constructor call (SetElement2.WriteSet: the text its children
	/// printed, "streamVal"): 087's SessionState (its Text, written as the variable's name where a text would be quoted).
	/// CodeEmitter2.a writes an argument that is no text, flag or null by ToString, so the name is written as is.
	/// </summary>
	internal sealed class StreamValueHolder
	{
		/// <summary>The variable's name.</summary>
		internal string E = "";

		public override string ToString()
		{
			return this.E;
		}
	}
}
