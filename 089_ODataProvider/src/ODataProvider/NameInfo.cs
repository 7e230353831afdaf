/*
 * Holds one resolved markup name: its local part, prefix, namespace URI and the name as written.
 * Its helpers join the URI with the local name and compare a given name against all three forms.
 */
using System;

namespace ODataProvider
{
    internal sealed class NameInfo
    {
	public NameInfo()
	{
            localName = "";
            prefix = "";
            namespaceUri = "";
            this.rawName = "";
        }

        public NameInfo(string localname)
	{
            localName = localname;
            prefix = "";
            namespaceUri = "";
            this.rawName = localname;
        }

        public NameInfo(string ns, string name, string defNS, string qname)
	{
            localName = name;
            prefix = ns;
            namespaceUri = defNS;
            this.rawName = qname;
        }

        /// <summary>
        /// Joins with '/' unless the URI is empty or already ends in one: "urn:x" and "b" give
        /// "urn:x/b", and an empty URI gives just "b".
        /// </summary>
        public string GetQualifiedName()
	{
            string str = localName;
            if (namespaceUri.Length > 0 && !namespaceUri.EndsWith("/"))
            {
                str = "/" + str;
            }
            str = namespaceUri + str;
            return str;
        }

        public bool MatchesName(string matchingName)
	{
            return (StringUtil2.f(this.rawName, matchingName)) || (StringUtil2.f(localName, matchingName)) || (StringUtil2.f(matchingName, GetQualifiedName()));
        }


        public string localName;

        public string prefix;

        public string namespaceUri;

        public string rawName;
    }

}
