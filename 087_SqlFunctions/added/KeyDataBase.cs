namespace SqlFunctions
{
	/// <summary>The key material of an asymmetric algorithm (RsaKeyData): each kind keeps its components and copies itself.</summary>
	internal abstract class KeyDataBase
	{
		public abstract object Clone();
	}
}
