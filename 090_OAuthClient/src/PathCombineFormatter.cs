/*
 * Joins the attribute value, used as a base path, with the path in the first parameter. A second
 * path starting with '/' replaces the base outright. A base starting with '~' is extended element
 * by element with '..' handling. Any other base is joined through StringUtil2.V and then made
 * absolute by Path.GetFullPath.
 */
using System;
using MelmeTro;


namespace OAuthClient
{
    class PathCombineFormatter : NonNullFormatterBase, MIRORELFormatter
    {
        public string Info()
        {
            return "<mirorel:info title='[rss:attr | pathcombine(path)]' desc='Combines two path strings.'><ns prefix='Path'           name='http://www.melmetro.com/formatters/path' /><input name='path' desc='The path to be combined with the path represented by the attribute value.' required='true'/><output desc='The combined path.' /></mirorel:info>";
        }

        public override string Format(string dValA, string[] lObjA)
        {
            if (lObjA.Length < 1)
            {
                throw new MIRORELException(StringUtil2.Iq(this), "You must set one parameter.");
            }

            string originalPath = dValA;
            string secondPath = lObjA[0];

            if (secondPath.StartsWith("/"))
            {
                return secondPath;
            }
            else if (originalPath.StartsWith("~"))
            {
                // Trailing '/' characters are dropped from the base first, before a '/' is added
                // ahead of each appended element.
                originalPath = trimRight(originalPath, '/');
                string[] attributes = StringHelper.H(secondPath, "/");

                for (int i = 0; i < attributes.Length; i++)
                {
                    // A '..' element passes the base and the position of its last '/' to
                    // StringHelper.S. Any other element is appended after a '/', so base '~/a'
                    // with element 'b' becomes '~/a/b'.
                    if (attributes[i].Equals(".."))
                    {
                        originalPath = StringHelper.S(originalPath, 0, originalPath.LastIndexOf('/'));
                    }
                    else
                    {
                        originalPath = originalPath + "/" + attributes[i];
                    }
                }

                if (secondPath.EndsWith("/") && !originalPath.EndsWith("/"))
                {
                    originalPath += "/";
                }
            }
            else
            {
                originalPath = StringUtil2.V(originalPath, secondPath);
                // GetFullPath resolves a relative path against the process's current directory and
                // normalizes '.' and '..' segments.
                originalPath = System.IO.Path.GetFullPath(originalPath);
            }

            return originalPath;
        }

        /// <summary>
        /// Walks backward from the end while characters equal toRemove, each time passing the copy
        /// and a length one shorter to StringHelper.S. The first different character stops the
        /// loop.
        /// </summary>
        private string trimRight(string hexString, char toRemove)
        {
            string zStrC = hexString;
            for (int i = (hexString.Length - 1); i >= 0; i--)
            {
                if (hexString[i] != toRemove)
                {
                    break;
                }

                zStrC = StringHelper.S(zStrC, 0, zStrC.Length - 1);
            }

            return zStrC;
        }
    }
}
