// Stand-in for a Win32 certificate structure of nsoftware.Sys.Internal.Public (wincrypt.h: CRYPT_ALGORITHM_IDENTIFIER,
// an algorithm's object identifier and its parameters), which 088's native signing buffer (DataAccess.StructsAndInterfaces.cs) embeds;
// the fields in the native order, as Wincrypt.cs's.
using System;

namespace nsoftware.Sys.Internal.Public
{
	public struct CRYPT_ALGORITHM_IDENTIFIER
	{
		public IntPtr pszObjId;
		public CRYPT_BLOB Parameters;
	}
}
