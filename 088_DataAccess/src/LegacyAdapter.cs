/*
 * Obsolete-marked LegacyBase subclass that passes its host to the base as ILegacyOptions.
 */
using System;

namespace DataAccess
{
	[Obsolete]
	internal class LegacyAdapter : LegacyBase
	{
		[Obsolete]
		public LegacyAdapter()
		{
		}

		[Obsolete]
		public LegacyAdapter(ILegacyHost host) : base((ILegacyOptions)host)
		{
		}
	}
}
