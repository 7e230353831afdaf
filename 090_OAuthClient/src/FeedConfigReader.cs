/*
 * Walks content loaded into one StreamClient and turns it into records that map names to a value
 * or a list of values, driven by inputs read from a MIRORELContext. Every accessor at the end of
 * the class forwards to the StreamClient kept in Config, so each read depends on the position last
 * set by Navigate. That is why methods navigate again right before reading: nested calls move the
 * shared position. ExpandPath turns a slash path into concrete indexed paths through ExpandStep.
 * SelectNodes lists indexed child paths. ReadRecords combines these with ReadAttribute and
 * CollectChildren, and MapName renames the keys.
 */
using System;
using MelmeTro;

namespace OAuthClient
{
	internal class FeedConfigReader
	{

		public static  string RootPath = "/";

		protected internal  MelmeTro.MIRORELContext Context;
		/// <summary>
		/// The constructor stores a StreamClient here, and every accessor casts this field to
		/// StreamClient.
		/// </summary>
		protected internal  Object Config;
		/// <summary>
		/// Names of context inputs matching "attr#". When this is null or empty, ReadRecords walks
		/// the children instead, and IsOutputAll can become true.
		/// </summary>
		private String[] attributePaths;
		/// <summary>
		/// Changed only by SetOption with the key "defaultoutputall"; a value that fails to parse
		/// leaves it false.
		/// </summary>
		private  bool outputAll;
		
		/// <summary>
		/// Base for generated namespace URIs. An attribute whose AttributeValue is v and whose
		/// AttributePrefix passes StringUtil2.Tk registers v mapped to this base followed by v.
		/// </summary>
		private String namespaceBase = "http://www.w3.org/XML/melmetro/namespace/";

		/// <summary>
		/// Leaves Config null, so the accessors cannot work until a subclass sets Config or
		/// overrides them.
		/// </summary>
		protected internal FeedConfigReader()
		{
		}

        /// <summary>
        /// Order matters here. Config must exist before Navigate("//") because Navigate casts it.
        /// The content d is appended with blocking on and "CacheContent=true", and the attr# names
        /// are read only when a context is given.
        /// </summary>
        public FeedConfigReader(MIRORELContext b, string d)
		{
			Context = b;
			Config = new StreamClient();
			((StreamClient)Config).SetBlocking(true);
			((StreamClient)Config).Resolve("CacheContent=true");
			((StreamClient)Config).Append(d);
			Navigate("//");
			if(Context != null){
				attributePaths = Context.GetInputItem().ListAttrs("attr#");
			}
		}
		
		
		/// <summary>
		/// Expands every path in b by one step named d, returning a new list. An indexed step such
		/// as "entry[2]" is appended to each path as is. A plain step yields one indexed path per
		/// matching name under each path. For example, "/feed/" with three names equal to "entry"
		/// gives "/feed/entry[1]", "/feed/entry[2]" and "/feed/entry[3]".
		/// </summary>
		private ItemList2 ExpandStep(ItemList2 b, String d)
		{
			// An empty step leaves the path list as it is.
			if (d.Equals(""))
				return b;
			// Records whether any name under any of the paths equals d exactly. If so, the
			// prefix-stripping fallback below is disabled.
			bool e = false;
			
			for (int l = 0; l < b.D(); l++)
			{
				String n = (String) b.i(l);
				Navigate(n);
				for (int p = this.AttributeCount(), r = 0; r < p; r++)
				{
					String s = AttributeValue(r);
					String w = AttributePrefix(r);
					String x = this.AttributeName(r);
					// Side effect: each such attribute registers a CustomNamespace option through
					// SetOption, so later reads can resolve that prefix.
					if (!StringUtil2.Tk(s) && StringUtil2.Tk(w))
					{
						SetOption("CustomNamespace=" + s + ":" + namespaceBase + s);
                    }
					if (x.Equals(d))
						e = true;
                }
            }

            ItemList2 j = new ItemList2();

            if (IsIndexedPath(d))
			{
				for (int y = 0; y < b.D(); y++)
				{
					String z = (String) b.i(y);
					// Adds '/' only when the path does not already end with one, so "/a/" and "/a"
					// both give "/a/entry[2]".
					j.Add(z + (z.EndsWith("/")?"":"/") + d);
                }
            }
			else
			{
                for (int aa = 0; aa < b.D(); aa++)
				{
					String ab = (string) b.i(aa);
					// The root path returns at once with a single entry, ignoring any other paths
					// in b. For example, "/" with step "feed" gives "/feed/".
					if (ab.Equals("/"))
					{
						ab = ab + d + "/";
						j.Add(ab);
						return j;
					}
					Navigate(ab);
					int af = this.AttributeCount();
					int ag = 0;
					for (int ai = 0; ai < af; ai++)
					{
						String aj = this.AttributeName(ai);
						String ak = AttributeValue(ai);
						String al = AttributePrefix(ai);
						// When no exact name matched, a name whose AttributePrefix equals
						// namespaceBase plus its AttributeValue is compared from just past its
						// first ':'. When there is no ':', IndexOf gives -1, so the offset is 0.
						if (!e && !StringUtil2.Tk(ak) && al.Equals(namespaceBase + ak))
                        {
							aj = StringHelper.S(aj, aj.IndexOf(':') + 1);
						}
						if (aj.Equals(d))
                        {
							// The counter restarts for each path, so indexes count matches under
							// their own parent.
							ag++;
							String am = ab + (ab.EndsWith("/")?"":"/") + d + "[" + ag + "]";
							j.Add(am);
						}
                    }
                }
            }
            return j;
		}
		
		/// <summary>
		/// Starts from the single path "/" and feeds each piece of b through ExpandStep. For
		/// example, "feed/entry" goes from "/" to "/feed/", then to "/feed/entry[1]",
		/// "/feed/entry[2]" and so on.
		/// </summary>
		private ItemList2 ExpandPath(String b)
		{
			String[] d = StringHelper.H(b, "/");
			ItemList2 e = new ItemList2();
			e.Add("/");
			for (int j = 0; j < d.Length; j++)
			{
				e = ExpandStep(e, d[j]);
			}
			return e;
		}
		
		/// <summary>
		/// Lists indexed child paths under every path that b expands to. If d is indexed, it is
		/// appended to each path without checking. Otherwise each child name is kept when d passes
		/// StringUtil2.Tk or StringHelper.i(d, name) holds. For example, children title, link, link
		/// under "/feed/entry[1]" give ".../title[1]", ".../link[1]" and ".../link[2]".
		/// </summary>
		public ItemList2 SelectNodes(String b, String d)
		{
			HeaderCollection e = new HeaderCollection();
			ItemList2 j = new ItemList2();
			String l = b;
			// The root is answered with CurrentUri after navigating there, without expansion.
			if (b.Equals("/"))
			{
				Navigate(b);
				j.Add(this.CurrentUri());
				return j;
			}
			if (l == null)
				l = "";
			int n;
			ItemList2 p = ExpandPath(l);
			for (int r = 0; r < p.D(); r++)
			{
				// Per-name counters are cleared for each expanded path, so numbering restarts
				// under each parent.
				e.Clear();
				l = (String) p.i(r);
				Navigate(l);
				if (IsIndexedPath(d))
				{
					j.Add(l + "/" + d);
				}
				else
				{
					bool s = l.EndsWith("/");
					for (int w = this.AttributeCount(), x = 0; x < w; x++)
					{
						String y = AttributeValue(x);
						String z = AttributePrefix(x);
						if (!StringUtil2.Tk(y) && StringUtil2.Tk(z))
                        {
							SetOption("CustomNamespace=" + y + ":" + namespaceBase + y);
						}
						String aa = this.AttributeName(x);
                        if (StringUtil2.Tk(d) || StringHelper.i(d, aa))
						{
							// Counters are kept as strings in e and parsed back with int.Parse to
							// be incremented.
							if (!e.ContainsKey(aa))
								e.t(aa, "" + 1);
							else
                            {
								n = int.Parse((String) e.k(aa));
								n++;
                                e.t(aa, "" + n);
                            }

                            n = int.Parse((String) e.k(aa));
							String ab = l;
							if(!s)
								ab += "/";
							j.Add(ab + aa + "[" + n + "]");
						}
                    }
                }
            }
            return j;
        }
		
		/// <summary>
		/// Tests only the text after the last '/' when b starts with '/' and is longer than one
		/// character. That text must contain '[', end with ']', be longer than two characters, and
		/// its bracketed part must parse as an int. For example, "/a/item[3]" is true, while
		/// "item[x]" and "[]" are false.
		/// </summary>
		public bool IsIndexedPath(String b)
		{
			bool d = false;
			String e = b;
			if (b.StartsWith("/") && b.Length > 1)
            {
				e = StringHelper.S(b, b.LastIndexOf('/') + 1);
			}
			int j = e.IndexOf('[');
			if (j > - 1 && e.EndsWith("]") && e.Length > 2)
            {
				String l = StringHelper.S(e, j + 1, e.Length - 1);
                bool n = true;
                try {
                    int.Parse(l);
                } catch(System.FormatException) {
                    n = false;
                }
				if (n)
					d = true;
            }
			return d;
		}
		
		/// <summary>
		/// Builds one HeaderCollection per path that b expands to, filled from attr# inputs, from
		/// the output-all read, from rawxml# inputs, and, when there is no attr# configuration,
		/// from the children. A record is kept only when n.c() is positive. Any exception ends the
		/// loop, and the records collected so far are returned.
		/// </summary>
		public ItemList2 ReadRecords(String b)
		{
			ItemList2 d = new ItemList2();

            try
			{
				
				ItemList2 e = ExpandPath(b);
				for (int j = 0; j < e.D(); j++)
				{
					String l = (String) e.i(j);
					HeaderCollection n = new HeaderCollection();
					
					// get attrs
					if (attributePaths != null)
					{
						for (int r = 0; r < attributePaths.Length; r++)
						{
							Navigate(l);
							// The index r travels with the input so ReadAttribute can look up the
							// matching "attrname" input by the same index.
							ReadAttribute(l, Context.GetInput(attributePaths[r]), false, r, n);
						}
					}
					
					// get the attrs when outputxml is true, and there is no attr config
					if (IsOutputAll())
					{
						Navigate(((String) e.i(j)));
						ReadAttribute(l, "@", false, 0, n);
					}

                    // Get the raw xml.
                    String[] p = Context.GetInputItem().ListAttrs("rawxml#");
					for (int s = 0; s < p.Length; s++)
					{
						// rawxml# inputs are read in raw mode, so their values come out as
						// name="value" text.
						ReadAttribute(((String) e.i(j)), Context.GetInput(p[s]), true, s, n);
                    }

                    // To get the columns.

                    if (attributePaths == null || attributePaths.Length == 0)
					{
						Navigate(((String) e.i(j)));
						ItemList2 w = this.SelectNodes(((String) e.i(j)), "");
						if (w.D() > 0)
						{
							for (int x = 0; x < w.D(); x++)
							{
								Navigate(((String) w.i(x)));
								if (this.AttributeCount() > 0)
								{
									// A child that has its own children is flattened by
									// CollectChildren, with the child's name as the key prefix.
									CollectChildren(this.SelectNodes((String) w.i(x), ""), CurrentName(), attributePaths, n);
								}
								else
								{
									if (IsOutputAll())
									{
										ReadAttribute((String) w.i(x), "@" + CurrentName() + "_", false, 0, n);
									}
									String y = MapName(Context, CurrentName());
									String z = CurrentText();
									if (z != null)
									{
										// Merging rule shared by every reader here. The first
										// value for a key is stored as a string. A second value
										// replaces it with an ItemList2 holding both, and later
										// values are added to that list.
										if (n.k(y) != null)
										{
											if (n.k(y) is String) 
											{
												ItemList2 aa = new ItemList2();
												aa.Add(n.k(y));
												aa.Add(z);
												n.t(y, aa);
											}
											else if (n.k(y) is ItemList2) 
											{
												((ItemList2) n.k(y)).Add(z);
											}
										}
										else
										{
											n.t(y, z);
										}
									}
								}
							}
						}
						else
						{
							// With no children, the current node's own text is stored under its
							// name when StringUtil2.Tk rejects it.
							if (!StringUtil2.Tk(CurrentText()))
								n.t(CurrentName(), CurrentText());
						}
					}
					
					if (n.c() > 0)
                    {
                        // Each kept record also carries its source path under "rss:title", set
                        // last so it replaces any value read under that key.
                        n.t("rss:title", (string) e.i(j));
						d.Add(n);
					}
				}
				
			}
			catch (System.Exception)
			{
				
			}
			
			return d;
		}
		
		/// <summary>
		/// Recursively flattens the nodes in b into keys joined with '_'. For example, prefix
		/// "author" and child "name" give "author_name", which then passes through MapName. Leaf
		/// text is merged with the same string-then-list rule as ReadRecords, and a text that is
		/// null is skipped.
		/// </summary>
		private void CollectChildren(ItemList2 b, String d, String[] e, HeaderCollection j)
		{
			String l = "";
            if (!StringUtil2.Tk(d))
            {
				l = d + "_";
			}
			for (int n = 0; n < b.D(); n++)
			{
				Navigate((string)b.i(n));
				if (IsOutputAll())
				{
					ReadAttribute((string)b.i(n), "@" + l + CurrentName() + "_", false, 0, j);
				}
				if (AttributeCount() > 0)
				{
					CollectChildren(SelectNodes((String) b.i(n), ""), l + CurrentName(), e, j);
				}
				else
				{
					String p = MapName(Context, l + CurrentName());
					String r = CurrentText();
					if (r != null)
					{
                        if (j.ContainsKey(p)) 
						{
							if (j.k(p) is String) 
							{
								ItemList2 s = new ItemList2();
                                s.Add(j.k(p));
								s.Add(r);
								j.t(p, s);
							}
							else
							{
                                ((ItemList2) j.k(p)).Add(r);
							}
                        } 
						else 
						{
							j.t(p, r);
						}
                    }
                }
            }
        }
		
		/// <summary>
		/// Reads the value named by spec d relative to path b into l. A spec without '/' (after the
		/// step below) matches nodes at b itself. A spec with '/' reads element text, or an '@'
		/// attribute, from every instance it expands to. Flag e switches to raw output, and j
		/// selects the "attrname" input. The result is true only when a node scan found a match.
		/// </summary>
		private bool ReadAttribute(String b, String d, bool e, int j, HeaderCollection l)
		{
			ItemList2 n = null;
			String p = d;
			String r = null;
			bool s = false;
            string w = "";
            string x = "";
			// A spec without '@' gets a leading '/', so "title" becomes "/title" and takes the
			// path branch.
			if (d.IndexOf('@') == -1)
                d = (d.StartsWith("/") ? "" : "/") + d;
            Navigate(b);
			if (d.IndexOf('/') == -1)
			{
				// this is the attribute
				// e.g. attr1
				int y = d.IndexOf('@');
				d = StringHelper.S(d, y + 1);
                // e.g. attrname=prefix:attr1, nsxxx
                var ss1 = StringUtil2.LP(d, ':');
                if(ss1.Length > 1)
                {
                    w = ss1[0];
                    x = ss1[1];
                }
                else
                {
                    w = "";
                    x = ss1[0];
                }

                // In output-all mode every node matches, and the spec's remaining text becomes a
                // key prefix. For example, "@author_" stores a node named id under "author_" plus
                // MapName("id").
                if (IsOutputAll())
                {
                    w = x;
                }
                

                for (int z = 0; z < NodeCount(); z++)
				{
                    string ns1 = NodeName(z);
					if ((NodePrefix(z).Equals(w) && NodeName(z).Equals(x)) || IsOutputAll())
					{
						r = NodeText(z);
						x = ns1;
						s = true;
						// Outside raw mode the key goes through MapName, and a non-empty
						// "attrname" input at index j replaces it.
						if (!e)
						{
							if (Context != null)
							{
								x = MapName(Context, x);
								if (! StringUtil2.Tk(Context.GetInput("attrname", j)))
								   x = Context.GetInput("attrname", j);
							}
                        }
						if (IsOutputAll())
						{
						    x = w + x;
						}
						// Raw mode keys by StringUtil2.Ed of the name and stores name="value"
						// text.
						if (e)
						{
							x = StringUtil2.Ed(x);
							r = x + "=\"" + r + "\"";
						}
						if (l.k(x) != null)
						{
							if (l.k(x) is String) 
							{
								ItemList2 aa = new ItemList2();
								aa.Add(l.k(x));
								aa.Add(r);
								l.t(x, aa);
							}
							else if (l.k(x) is ItemList2) 
							{
								((ItemList2) l.k(x)).Add(r);
							}
                        } 
						else 
						{
							l.t(x, r);
						}
						// Without output-all, only the first matching node is read.
						if(! IsOutputAll())
						   break;
					}
				}
			}
			else
			{
				// this is inner xml value
				// e.g. /scheme/author, attr1
                String ab = StringHelper.S(d, d.LastIndexOf('/') + 1);
                bool af = true;
                // output the attribute else the inner xml
                int ag = ab.IndexOf('@');
				if (ag > - 1)
				{
					x = StringHelper.S(ab, ag + 1);
					// For an attribute spec, p is cut at its last '/', so navigation targets the
					// element that holds the attribute.
					p = StringHelper.S(p, 0, p.LastIndexOf('/'));
                    // e.g. attrname=prefix:attr1, nsxxx
                    var ss1 = StringUtil2.LP(x, ':');
                    if (ss1.Length > 1)
                    {
                        w = ss1[0];
                        x = ss1[1];
                    }
                    else
                    {
                        w = "";
                        x = ss1[0];
                    }
                }
                else
                    af = false;


                String[] ai = StringHelper.H(p, "/");
				String aj = "";
				for (int ak = 0; ak < ai.Length - 1; ak++)
                {
					aj = aj + StringUtil2.Ed(ai[ak]) + "_";
				}


                // Joins b and p with exactly one '/'. For example, "/feed/entry[1]/" and
                // "/author/name" give "/feed/entry[1]/author/name", which is then expanded to
                // every instance.
                if (b.EndsWith("/"))
                    b = StringHelper.S(b, 0, b.Length - 1);

                if (p.StartsWith("/"))
                    p = StringHelper.S(p, 1);
                p = b + "/" + p;
                
                n = ExpandPath(p);

                bool al = false;
				String am = "";
                // The key override is decided once: a mapped name that differs from x, or else a
                // non-empty "attrname" input, which wins when both are present.
                if (!e && Context != null)
                {
                    string x1 = MapName(Context, x);
                    if (!x1.Equals(x))
                    {
                        am = x1;
                        al = true;
                    }
                    string x2 = Context.GetInput("attrname", j);
                    if(!StringUtil2.Tk(x2))
                    {
                        am = x2;
                        al = true;
                    }
                }
                for (int an = 0; an < n.D(); an++)
				{
					Navigate((string)n.i(an));
                    String ao;
					if (af)
					{
						for (int ar = 0; ar < NodeCount(); ++ar)
						{
							if (NodePrefix(ar).Equals(w) && NodeName(ar).Equals(x))
							{
								r = NodeText(ar);
								s = true;
								if (!e)
								{
                                    break;
								}
								x = StringUtil2.Ed(x);
								r = x + "=\"" + r + "\"";
								break;
							}
						}
					}
					else
					{
						r = CurrentText();
						if (e)
						{
							// Raw mode reads CurrentRawValue instead of CurrentText.
							r = CurrentRawValue();
						}
					}

					// Without an override, the key is the spec minus one leading '@' or '/',
					// passed through StringUtil2.Ed.
					ao = StringUtil2.Ed(TrimMarker(d));
					if (al)
					{
						ao = am;
					}
					if (l.k(ao) != null)
					{
						if (l.k(ao) is String) 
						{
							ItemList2 bl = new ItemList2();
							bl.Add(l.k(ao));
							bl.Add(r);
							l.t(ao, bl);
						}
						else if (l.k(ao) is ItemList2) 
						{
							((ItemList2) l.k(ao)).Add(r);
						}
                    } 
					else 
					{
						l.t(ao, r);
					}
				}
			}
			return s;
		}

        /// <summary>
        /// Throws ArgumentException unless StringUtil2.LP(b, '=') gives exactly two parts. The key
        /// "defaultoutputall", in any letter case, is handled here; every other option is passed to
        /// the StreamClient through Resolve.
        /// </summary>
        public void SetOption(String b)
		{
			String[] d = StringUtil2.LP(b, '=');
			if (d.Length != 2)
			{
				throw new System.ArgumentException("The config must be a key-value pair.");
			}
			if (d[0].ToLower().Equals("defaultoutputall"))
			{
				try
				{
					outputAll = MelmeTro.MIRORELUtils.GetAsBool(d[1]);
				}
				catch (MIRORELException)
				{
					outputAll = false;
				}
			}
			else
			{
				((StreamClient) Config).Resolve(b);
			}
		}
		
		/// <summary>
		/// Output-all applies only when it was switched on and no attr# inputs exist.
		/// </summary>
		public bool IsOutputAll()
		{
			return outputAll && (attributePaths == null || attributePaths.Length == 0);
		}

        /// <summary>
        /// Removes one leading '@' or '/', and only one.
        /// </summary>
        private String TrimMarker(String b)
		{
			if (!b.StartsWith("@") && !b.StartsWith("/"))
			{
				return b;
			}
			return StringHelper.S(b, 1);
		}
		
		/// <summary>
		/// Without a context, d is returned unchanged. Otherwise the default result is built from
		/// the '_'-separated pieces of d, keeping the last ':'-separated piece of each. A "map:*"
		/// input whose name, compared case-insensitively from its fifth character, equals d
		/// replaces that result with the input's value.
		/// </summary>
		public String MapName(MelmeTro.MIRORELContext b, String d)
		{
			if (Context == null)
			{
				return d;
			}
            String e = "";
            String[] j = StringUtil2.LP(d, '_');
			for (int l = 0; l < j.Length; l++)
			{
                String[] n = StringUtil2.LP(j[l], ':');
				if (l > 0)
				{
					e += "_";
				}
				e += n[n.Length - 1];
			}
			String[] p = new String[]{"map:*"};
			HeaderCollection r = CollectInputs(b, p);
			AttributeEnumerator s = r.E();
			while (s.nwb())
			{
				String w = (String) s.nwm();
				if (d != null && w != null && d.ToLower().Equals(StringHelper.S(w, 4).ToLower()))
				{
					e = (String) r.k(w);
					break;
				}
			}
			return e;
		}
		
		/// <summary>
		/// Collects every input whose name matches one of the patterns in d into a new
		/// HeaderCollection, keyed by the input name.
		/// </summary>
		public static HeaderCollection CollectInputs(MelmeTro.MIRORELContext b, String[] d)
		{
			HeaderCollection e = new HeaderCollection();
			for (int j = 0; j < d.Length; j++)
			{
				String[] l = b.GetInputItem().ListAttrs(d[j]);
				for (int n = 0; n < l.Length; n++)
				{
					String p = l[n];
					String r = b.GetInput(p);
					e.t(p, r);
				}
			}
			return e;
		}

        /// <summary>
        /// Concatenates the raw value of each child of b, each preceded by a space. For example,
        /// children "a" and "b" give " a b". With no children, the result is CurrentText at the
        /// position SelectNodes last navigated to.
        /// </summary>
        public String ReadText(String b)
		{
			String d = "";
			ItemList2 e = this.SelectNodes(b, "");
			if (e.D() == 0)
				d = CurrentText();
			for (int j = 0; j < e.D(); j++)
			{
				String l = (String) e.q(j);
				Navigate(l);
				String n = CurrentRawValue();
				d = d + " " + n;
			}
			return d;
		}
		
		/// <summary>
		/// These accessors do not map name for name onto StreamClient calls. For example,
		/// AttributeValue calls GetAttributeType and AttributePrefix calls GetAttributeValue, so
		/// check the target call before reusing one.
		/// </summary>
		public virtual int NodeCount()
		{
			return ((StreamClient)Config).GetHeaderCount();
		}
		
		public virtual String NodeName(int b)
		{
			return ((StreamClient)Config).GetHeaderName(b);
		}
		
		public virtual String NodeType(int b)
		{
			return ((StreamClient)Config).GetHeaderType(b);
		}
		
		public virtual String NodePrefix(int b)
		{
			return ((StreamClient)Config).GetHeaderValue(b);
		}
		
		public virtual String NodeText(int b)
		{
			return ((StreamClient)Config).GetHeaderData(b);
		}
		
		public virtual int AttributeCount()
		{
			return ((StreamClient)Config).GetAttributeCount();
		}
		
		public virtual String AttributeName(int b)
		{
			return ((StreamClient)Config).GetAttributeName(b);
		}
		
		public virtual String AttributePrefix(int b)
		{
			return ((StreamClient)Config).GetAttributeValue(b);
		}
		
		public virtual String AttributeValue(int b)
		{
			return ((StreamClient)Config).GetAttributeType(b);
		}
		
		public virtual String AttributeUri(int b)
		{
			return ((StreamClient)Config).GetAttributeFlag(b);
		}
		
		public virtual String CurrentName()
		{
			return ((StreamClient)Config).GetTitle();
		}
		
		public virtual String CurrentPrefix()
		{
			return ((StreamClient)Config).GetSubject();
		}

        public virtual String CurrentValue()
		{
			return ((StreamClient)Config).GetBody();
		}
		
		public virtual String CurrentUri()
		{
			return ((StreamClient)Config).GetSender();
		}

        /// <summary>
        /// Sets the position that every other accessor reads from.
        /// </summary>
        public virtual void Navigate(String b)
		{
			((StreamClient)Config).SetTitle(b);
		}
		
		public virtual bool HasXPath(String b)
		{
			// Passes "HasXPath=" plus b to Resolve, then passes the reply to StringUtil2.kd with
			// false.
			return StringUtil2.kd(((StreamClient)Config).Resolve("HasXPath=" + b), false);
		}
		
		public virtual String CurrentLocalName()
		{
			return ((StreamClient)Config).GetLabel();
		}
		
		public virtual String CurrentRawValue()
		{
			return ((StreamClient)Config).GetNote();
		}
		
		public virtual String CurrentText()
		{
			return ((StreamClient)Config).GetHint();
		}

        public virtual String AttributeLocalName(int b)
		{
			return ((StreamClient)Config).GetRecordName(b);
		}
		
		public virtual int CurrentDepth()
		{
			return ((StreamClient)Config).GetRecordCount();
		}
		
		public virtual String NodeValue(int b)
		{
			return ((StreamClient)Config).GetRecordValue(b);
		}
	} //class FeedConfigReader
}
