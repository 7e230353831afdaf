/*
 * Gives the XML sinks their shared state and helpers. ParseError holds the first callback failure
 * and ThrowIfError raises it; SetMarkup and ValidateMarkup run a one-time check on markup supplied
 * beforehand. NormalizePath turns user paths into the canonical form used as map keys and compared
 * against parser paths, and ConvertMap rebuilds a mapping table with normalized keys. PathStack
 * follows the open elements with per-sibling occurrence counts, and AttributeConditions remembers
 * an element's attribute conditions between its start and end.
 */
using System;

namespace ODataProvider
{
    internal class XmlStreamBase
    {
        /// <summary>
        /// Markup supplied through SetMarkup; ValidateMarkup checks it once and then clears it.
        /// </summary>
        protected internal string PendingMarkup;
        /// <summary>
        /// First exception caught inside a parser callback; the callbacks stop working once it is
        /// set.
        /// </summary>
        public Exception ParseError;

        public void SetMarkup(string markup)
        {
            PendingMarkup = StringUtil.NU(markup);
        }

        public void ThrowIfError()
        {
            if (ParseError != null)
            {
                // ConnectorExceptions are rethrown as they are; any other failure is wrapped with
                // the "XML parsing error." code and its message text.
                if (ParseError is ConnectorException)
                {
                    throw (ConnectorException)ParseError;
                }
                throw new ConnectorException("XML parsing error.", StringUtil.CJ(ParseError));
            }
        }

        public static string NormalizePath(string path, bool stripIndex)
        {
            if (StringUtil.Nm(path))
            {
                return "";
            }
            path = path.Replace("\\", "/");
            path = path.Replace("*", WildcardSubstitute);
            if (!path.StartsWith("/"))
            {
                path = "/" + path;
            }
            if (path.EndsWith("/"))
            {
                // A lone "/" is returned at once and is never stripped to an empty string.
                if (path.Length == 1)
                {
                    return path;
                }
                path = StringUtil2.d(path, 0, path.Length - 1);
            }
            if (stripIndex)
            {
                // Every "[0]" is removed, so a first-index reference and the plain name normalize
                // alike.
                path = path.Replace("[0]", "");
            }
            string[] parts = StringUtil.NU(path, "/");
            path = "";
            for (int i = 0; i < parts.Length; i++)
            {
                // Empty segments add nothing to the rebuilt path.
                if (!StringUtil.Nm(parts[i]))
                {
                    int bracket = parts[i].IndexOf('[');
                    // The colon is searched only before any bracket, so a colon inside a condition
                    // is not taken as a namespace prefix.
                    int colon = bracket >= 0 ? parts[i].IndexOf(':', 0, bracket) : parts[i].IndexOf(':');
                    string part = parts[i];
                    // Only the last segment keeps a bracket condition, with whitespace and &quot;
                    // removed. Example: "b[@t = &quot;x&quot;]" becomes "/b[@t=x]".
                    if (i == parts.Length - 1 && bracket > 0)
                    {
                        path = path + "/" + StringUtil2.d(part, colon + 1, bracket);
                        string condition = StringUtil.Tb(StringUtil2.d(part, bracket), "\\s+|&quot;", "");
                        path += condition;
                    }
                    else
                    {
                        path = path + "/" + StringUtil2.d(part, colon + 1, part.Length);
                    }
                }
            }
            return path;
        }

        public ArgumentList ConvertNames(ArgumentList map)
        {
            // Uses this sink's LowerCaseNames setting and always strips "[0]" indexes.
            return ConvertMap(map, LowerCaseNames, true);
        }

        public ArgumentList ConvertMap(ArgumentList map, bool lowerCase, bool stripIndex)
        {
            // A null map yields an empty list rather than null, so callers can look keys up
            // without a null check.
            if (map == null)
            {
                return new ArgumentList(1);
            }
            // The capacity is twice the size from map.W(), raised to the first larger entry of
            // PrimeSizes. Example: 10 entries give 20, which becomes 23; above 401 the doubled
            // size is kept.
            int size = map.W() * 2;
            for (int i = 0; i < PrimeSizes.Length; i++)
            {
                if (PrimeSizes[i] > size)
                {
                    size = PrimeSizes[i];
                    break;
                }
            }
            ArgumentList result = new ArgumentList(size);
            KeyEnumerator enumerator = map.m();
            while (enumerator.OUI())
            {
                string key = (string)enumerator.OUL();
                string value = (string)map.B(key);
                string path = NormalizePath(key, stripIndex);
                // Keys are normalized with NormalizePath, and values are lower-cased when
                // lowerCase is set.
                result.S(path, lowerCase ? value.ToLower() : value);
            }
            return result;
        }

        protected internal void ValidateMarkup()
        {
            // Fails when markup is pending and lacks the text StringUtil.Tf builds from XmlPrefix
            // and "xml"; otherwise the pending markup is cleared, so the check runs once per
            // SetMarkup.
            if (PendingMarkup != null && !PendingMarkup.Contains(StringUtil.Tf(XmlPrefix, "xml")))
            {
                throw LocalizedErrors.CreateError("500", "Invalid XML markup. Expected xml, but instead found [{0}].", new object[] { PendingMarkup });
            }
            if (PendingMarkup != null)
            {
                PendingMarkup = null;
            }
        }

        protected internal string Encoding = "utf-8";
        protected internal bool LowerCaseNames = true;
        protected internal string XmlPrefix = "";
        /// <summary>
        /// Character that stands in for '*' in normalized paths.
        /// </summary>
        public static string WildcardSubstitute = "%";
        /// <summary>
        /// Capacity choices for ConvertMap.
        /// </summary>
        internal static int[] PrimeSizes = new int[]
        {
            11,
            23,
            31,
            43,
            61,
            83,
            101,
            127,
            149,
            163,
            181,
            211,
            233,
            251,
            271,
            293,
            313,
            347,
            373,
            401
        };

        /// <summary>
        /// Stack of open element names. For each name it also records how many earlier siblings
        /// with the same name the same parent had, counting from 0.
        /// </summary>
        public sealed class PathStack
        {
            private string[] names = new string[16];
            private int[] counts = new int[16];
            private ItemList3[] siblingNames = new ItemList3[16];
            private ItemList3[] siblingCounts = new ItemList3[16];
            private int capacity = 16;
            private int size = 0;

            public void Push(string name)
            {
                // A full stack doubles its capacity, for example from 16 to 32, and reallocates
                // all four arrays at that length.
                if (size == capacity)
                {
                    capacity *= 2;
                    string[] newNames = new string[capacity];
                    Clock.g(names, 0, newNames, 0, size);
                    names = newNames;
                    int[] newCounts = new int[capacity];
                    Clock.g(counts, 0, newCounts, 0, size);
                    counts = newCounts;
                    ItemList3[] newSiblingNames = new ItemList3[capacity];
                    Clock.g(siblingNames, 0, newSiblingNames, 0, size);
                    siblingNames = newSiblingNames;
                    ItemList3[] newSiblingCounts = new ItemList3[capacity];
                    Clock.g(siblingCounts, 0, newSiblingCounts, 0, size);
                    siblingCounts = newSiblingCounts;
                }
                // The sibling lists for a depth are created on first use and survive pushes at
                // that depth until the parent is popped.
                if (siblingNames[size] == null)
                {
                    siblingNames[size] = new ItemList3();
                    siblingCounts[size] = new ItemList3();
                }
                // Example: in <a><b/><b/></a>, the first b gets count 0 and the second gets 1,
                // because both share the list at depth 1.
                int count = 0;
                int index = siblingNames[size].IndexOf(name);
                if (index >= 0)
                {
                    count = (int)siblingCounts[size].N(index);
                    count++;
                    siblingCounts[size][index] = count;
                }
                else
                {
                    siblingNames[size].Add(name);
                    siblingCounts[size].Add(count);
                }
                names[size] = name;
                counts[size] = count;
                size++;
            }

            public void Pop()
            {
                if (size <= 0)
                {
                    return;
                }
                // Clears the children lists of the element being popped, so its siblings restart
                // counting from 0; the bound check keeps the index valid when the stack is full.
                if (size < siblingNames.Length)
                {
                    siblingNames[size] = null;
                    siblingCounts[size] = null;
                }
                size--;
            }

            public string NameAt(int index)
            {
                return names[index];
            }

            public int TopCount()
            {
                // An empty stack reports -1 rather than a count.
                if (size == 0)
                {
                    return -1;
                }
                return counts[size - 1];
            }

            public int CountAt(int index)
            {
                return counts[index];
            }

            public int Depth()
            {
                return size;
            }
        }

        public sealed class AttributeConditions
        {
            private KeyValueMap<string, string[]> conditions = new KeyValueMap<string, string[]>();

            public void AddConditions(string path, ComponentWrapper reader)
            {
                int count = reader.H();
                // Nothing is stored for an element without attributes, so GetConditions returns
                // null for it.
                if (count == 0)
                {
                    return;
                }
                string[] array = new string[count];
                for (int i = 0; i < count; i++)
                {
                    array[i] = "[@" + reader.GetHeaderName(i) + "=" + reader.GetHeaderOwner(i) + "]";
                }
                conditions.N(path, array);
            }

            public void RemoveConditions(string path)
            {
                conditions.C(path);
            }

            public string[] GetConditions(string path)
            {
                if (!conditions.ContainsKey(path))
                {
                    return null;
                }
                string[] suffixes = (string[])conditions.N(path);
                string[] result = new string[suffixes.Length];
                for (int i = 0; i < suffixes.Length; i++)
                {
                    result[i] = path + suffixes[i];
                }
                return result;
            }
        }
    }
}
