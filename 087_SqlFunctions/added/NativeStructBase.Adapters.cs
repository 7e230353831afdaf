using System;

namespace SqlFunctions
{
	internal abstract partial class NativeStructBase
	{
		/// <summary>The adapter record that the pointer points to, or null.</summary>
		protected AdapterAddresses n(IntPtr pointer)
		{
			return pointer == IntPtr.Zero ? null : new AdapterAddresses(false, pointer);
		}
	}
}
