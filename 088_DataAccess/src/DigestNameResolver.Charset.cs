namespace DataAccess
{
	internal partial class DigestNameResolver
	{
		/// <summary>The charset SignatureProcessor.Reset hands SignatureState.w (the processor's charset, TextEncoder.U's role), which an XmlTextParser keeps as its EmptyBytes encoding (a/LX).</summary>
		public string U() { return LX(); }
	}
}
