/*
 * Plain bag of feed settings in public fields: Offset, Limit, MaxItems and Depth start at -1,
 * CacheMinutes at 60, Timeout at zero, strings at null.
 */
using System;

namespace SqlFunctions
{

	internal sealed class FeedOptions
	{
		public System.String Source;
		public int Offset=- 1;
		public System.String Format;
		public System.String Filter;
		public int Limit=- 1;
		public System.String Prefix;
		public System.String Template;
		public int MaxItems=- 1;
		public int CacheMinutes=60;
		public System.String Encoding;
		public System.String Separator;
		public int Depth=- 1;
		public int Timeout;
		public System.String Description;
		public System.String Path;

		public FeedOptions()
		{
		}
	}
}
