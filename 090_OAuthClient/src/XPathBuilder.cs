/*
 * Builds slash-separated paths in one reusable TextBuilder2. Each append first hands the builder
 * position to the separators stack, which RollbackSeparator and ResetBuilder work from. With
 * escaping on, '/', '[' and '\' inside names get a leading backslash, and every scanning helper
 * skips the character after a backslash. Static helpers compare paths, build a parent path ending
 * in JsonStreamCore.PercentMarker, and compare slash depth. ToString returns the text through the
 * StringInterner given to the constructor.
 */
namespace OAuthClient
{
	/// <summary> class to handle XPath building.</summary>
	internal partial class XPathBuilder
	{
		
		private StringInterner interner;
		private bool escape;
		private TextBuilder2 builder = new TextBuilder2(1024);
		private IntStack separators = new IntStack();

        public XPathBuilder(StringInterner b)
		{
			interner = b;
		}
		
		public void SetEscape(bool b)
		{
			escape = b;
		}
		
		public TextBuilder2 GetBuilder()
		{
			return builder;
		}
		
		public void AppendName(string b)
		{
			separators.E(builder.t());
			// Names are escaped only when SetEscape(true) was called before appending.
			builder.nwd("/").nwd(EscapeName(b, escape));
		}
		
		public void AppendIndex(int b)
		{
			separators.E(builder.t());
			builder.nwd("[").nwd(b).nwd("]");
		}
		
		public void AppendAttribute(string b)
		{
			separators.E(builder.t());
			builder.nwd("@").nwd(b);
		}
		
		public void AppendRaw(string b)
		{
			separators.E(builder.t());
			builder.nwd(b);
		}
		
		public void MarkSeparator()
		{
			separators.E(builder.t());
		}
		
		public void RollbackSeparator()
		{
			if (separators.V())
				return ;
			
			builder.t(separators.E());
		}
		
		public void ResetBuilder()
		{
			separators.k();
			builder.t(0);
		}
		
		public int Length()
		{
            return builder.t();
		}
		
		public int SeparatorCount()
		{
			return separators.j();
		}

        public  override string ToString()
		{
			return interner.Intern(builder);
		}

        /// <summary>
        /// Replaces the content with b and hands each unescaped '/' position to separators. For
        /// example, with escaping on, "/a\/b/c" records positions 0 and 5 but not the escaped slash
        /// at 3.
        /// </summary>
        public void SetPath(string b)
		{
			ResetBuilder();
			builder.nwd(b);
			
			bool c = false;
            for (int d = 0; d < b.Length; d++)
            {
                char e = b[d];
                
                if(c)
                {
                    c = false;
                }
                else
                if(escape && e == '\\')
                {
                    c = true;
                }
                else
                if(e == '/')
				{
					separators.E(d);
                }
            }
		}

		/// <summary>
		/// True at the first '[' that does not follow an escaping backslash.
		/// </summary>
		public bool HasIndex()
		{
			bool b = false;
            for (int c = 0; c < builder.t(); c++)
            {
                char d = builder.D(c);
                if (b)
                {
                    b = false;
                }
                else
                if (escape && d == '\\')
                {
                    b = true;
                }
                else
                if (d == '[')
                {
                    return true;
                }
            }

            return false;
		}
		
		/// <summary>
		/// True only when the whole builder text equals b, not merely its end.
		/// </summary>
		public bool EndsWithPath(string b)
		{
            return BuilderEquals(builder, b);
		}
		
		public bool HasAttributeMark()
		{
			return builder.M(JsonStreamCore.PercentMarker) > 0;
		}
		
		/// <summary>
		/// Returns b itself when nothing needs escaping. The copy is started only at the first '/',
		/// '[' or '\'. For example, "a/b" becomes "a\/b".
		/// </summary>
		public static string EscapeName(string b, bool c)
		{
			if (!c)
				return b;
			TextBuilder2 d = null;
			bool e = false;
            for (int n = 0; n < b.Length; n++)
            {
                char p = b[n];
                switch (p)
                {
                    case '/':
                    case '[':
                    case '\\':
                        {
                            if (!e)
                            {
                                e = true;
                                d = new TextBuilder2();
                                d.nwd(StringHelper.S(b, 0, n));
                            }
                            d.nwd("\\").nwd(p);
                            break;
                        }

                    default:
                        {
                            if (e)
                                d.nwd(p);
                            break;
                        }
                }
            }

            if (!e)
				return b;
			
			return d.ToString();
		}
		
		public static string ParentMarkerPath(string b, bool c)
		{
			string d;
            if (!c)
            {
                d = StringHelper.S(b, 0, b.LastIndexOf("/"));
            }
            else
            {
                // Finds the last '/' that does not come right after a backslash. For example,
                // "/x/a\/b" gives parent "/x".
                int e = -1;
                for (int n = b.Length - 1; n >= 0; n--)
                {
                    bool p = (n > 0 && b[n - 1] == '\\');
                    if (b[n] == '/' && !p)
                    {
                        e = n;
                        break;
                    }

                }

                if (e == - 1)
                {
                    d = "";
                }
                else
                {
                    d = StringHelper.S(b, 0, e);
                }
            }

            // A path with no usable '/' gives an empty parent, so the result is just "/" plus the
            // marker.
            return d + "/" + JsonStreamCore.PercentMarker;
		}

		public static string ReplaceLast(string b, string c, bool d)
		{
			return StringHelper.S(b, 0, b.Length - 1) + EscapeName(c, d);
		}
		
		public static bool EndsWithMarker(string b, bool c)
		{
			if (!c)
				return b.EndsWith("/" + JsonStreamCore.PercentMarker);
			
			if (b.Equals("/" + JsonStreamCore.PercentMarker))
				return true;
			
			int d = b.Length;
			if (d < 3)
				return false;

			// Checks only the marker's first character. The final "/" plus marker must not follow
			// a backslash, and paths shorter than three characters fail unless they are exactly
			// "/" plus the marker.
			return b[d-3] != '\\' && b[d - 2] == '/' && b[d - 1] == JsonStreamCore.PercentMarker[0];
		}
		
		/// <summary>
		/// Compares lengths first, then characters ordinally from the end.
		/// </summary>
		public static bool PathEquals(string b, string c)
		{
            if (b.Length != c.Length)
            {
                return false;
            }

            for (int d = b.Length - 1; d >= 0; d--)
            {
                if (b[d] != c[d])
                {
                    return false;
                }
            }

            return true;
        }
		
		/// <summary>
		/// A null list gives false; otherwise each element is cast to string and compared with
		/// PathEquals.
		/// </summary>
		public static bool ContainsPath(PathList b, string c)
		{
			if (b == null)
				return false;

            foreach (object p in b)
			{
				if (PathEquals((string) p, c))
					return true;
			}
			
			return false;
		}
		
		public static bool BuilderEquals(TextBuilder2 b, string c)
		{
			if (b.t() != c.Length)
            {
				return false;
			}

            for (int d = b.t() - 1; d >= 0; d--)
            {
                if (b.D(d) != c[d])
                {
                    return false;
                }
            }
            return true;
		}
		
		/// <summary>
		/// Counts the '/' characters in each path that do not follow an escaping backslash, and
		/// compares the counts. For example, "/a/b" and "/c\/d/e" both count 2.
		/// </summary>
		public static bool SameDepth(string b, string c, bool d)
		{
			int e = -1;
			int n = -1;
			
			bool p = false;
            for (int s = 0; s < b.Length; s++)
            {
                char t = b[s];
                
                if(p)
                {
                    p = false;
                }
                else
                if(d && t == '\\')
                {
                    p = true;
                }
                else
                if(t == '/')
					e++;
            }
			
			for (int u = 0; u < c.Length; u++)
            {
                char x = c[u];
                if(p)
                {
                    p = false;
                }
                else
					if(d && x == '\\')
						p = true;
					else
						if(x == '/')
							n++;
            }
			
			return e == n;
		}

    }
}
