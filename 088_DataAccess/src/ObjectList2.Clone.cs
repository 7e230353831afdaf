namespace DataAccess
{
	internal partial class ObjectList2
	{
		// A copy of the same type (SshTransport.SetAdditionalKeys casts keys.Clone() back to ObjectList3; ArrayList's Clone
		// makes a plain ArrayList, so the cast failed on each new SSH server connection).
		public override object Clone() { return new ObjectList2(this); }
	}
}
