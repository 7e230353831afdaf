/*
 * Collects JsonElement items and writes them in order into one buffer, passing IncludeEmptyRoot to
 * each; output that is exactly "[]" or "{}" becomes an empty string.
 */
using System;

namespace DataAccess
{
		internal class JsonTextBuilder
		{
			private ObjectList items;
			public JsonTextBuilder()
			{
				items = new ObjectList();
			}
			protected internal bool IncludeEmptyRoot = true;
			public override string ToString()
			{
				TextBuffer a = new TextBuffer();
				for (int b = 0; b < items.f(); b++)
				{
					((JsonElement) items.f(b)).WriteTo("", a, IncludeEmptyRoot);
				}
				return ((a.ToString().Equals("[]") || a.ToString().Equals("{}")) ? "" : a.ToString());
			}
		}
}
