/*
 * Reads an error code and message out of a service's error response and offers read accessors over
 * a ComponentWrapper held in Source. ApplyFilters chooses JSON or XML reading by content type. It
 * then runs three passes over the response: the first matching FilterRule, then the code paths,
 * then the message paths. Codes are prefixed in brackets and message texts are appended without
 * repeats. The result is returned as a string, or thrown as a FilterRule when a rule matched. The
 * instance accessors all cast Source to ComponentWrapper and forward one call each.
 */
using System;

namespace ODataProvider
{
    internal class XmlNavigator
    {
        /// <summary>
        /// Every accessor casts this to ComponentWrapper, so it must hold one before any of them is
        /// called; an object of another type fails the cast.
        /// </summary>
        protected internal object Source;
        private string namespaceUri = "http://www.w3.org/XML/melmetro/namespace/";

        public static string RootSeparator = "/";

        /// <summary>
        /// Protected internal: instances can only be created inside the assembly or by derived
        /// types.
        /// </summary>
        protected internal XmlNavigator()
        {
        }

        /// <summary>
        /// Returns defaultMessage, or the message built from messagePaths and codePaths when any
        /// text was found. When one of rules matches the response, it throws a FilterRule carrying
        /// the final code and message instead.
        /// </summary>
        public static string ApplyFilters(string response, string contentType, string defaultCode, string defaultMessage, ItemList<string> messagePaths, ItemList<string> codePaths, ItemList<FilterRule> rules)
        {
            // Each non-empty code found replaces this value, so the last code path that yields
            // text decides the code.
            string code = defaultCode;
            SqlStringBuilder message = new SqlStringBuilder();
            FilterRule matchedRule = null;
            // Message texts already added; the same text found at two paths appears only once.
            ItemList<string> seen = new ItemList<string>();
            try
            {
                // Parsing is skipped when contentType is null or StringUtil.Nm rejects the
                // response; the method then returns defaultMessage, or the collected message if
                // one exists.
                if (!StringUtil.Nm(response) && contentType != null)
                {
                    // The content type is matched by lower-cased substring, and "json" is tested
                    // first, so a type naming both formats is read as JSON.
                    contentType = contentType.ToLower();
                    if (contentType.IndexOf("json") > -1)
                    {
                        JsonReader jsonReader = new JsonReader();
                        jsonReader.d(response);
                        if (rules != null)
                        {
                            // Rules are tried in list order and the first match ends the loop. A
                            // rule matches when the text at rule.A() contains rule.E() (if
                            // StringUtil.TL accepts rule.H() against "CONTAINS") or equals it
                            // (otherwise).
                            for (int i = 0; i < rules.y(); i++)
                            {
                                FilterRule rule = rules.C(i);
                                if (jsonReader.W(rule.A()))
                                {
                                    jsonReader.S(rule.A());
                                    string value = StringUtil.Nd(jsonReader.A(), true);
                                    if (StringUtil.TL(rule.H(), "CONTAINS"))
                                    {
                                        if (!value.Contains(rule.E()))
                                        {
                                            // A failed CONTAINS test moves on to the next rule
                                            // instead of falling through to the equality test.
                                            continue;
                                        }
                                        matchedRule = rule;
                                        break;
                                    }
                                    else if (value.Equals(rule.E()))
                                    {
                                        matchedRule = rule;
                                        break;
                                    }
                                }
                            }
                        }
                        // Each code found becomes "[code] ", for example "[404] ". It is appended
                        // when the message is still empty and otherwise passed to message.nz at
                        // index 0.
                        if (codePaths != null)
                        {
                            foreach (string codePath in codePaths)
                            {
                                if (jsonReader.W(codePath))
                                {
                                    jsonReader.S(codePath);
                                    string codeValue;
                                    if (jsonReader.d() != 5)
                                    {
                                        codeValue = StringUtil.Nd(jsonReader.A(), true);
                                    }
                                    else
                                    {
                                        codeValue = null;
                                    }
                                    if (!StringUtil.Nm(codeValue))
                                    {
                                        if (message.W() > 0)
                                        {
                                            message.nz(0, "[" + codeValue + "] ");
                                        }
                                        else
                                        {
                                            message.OGI("[" + codeValue + "] ");
                                        }
                                        code = codeValue;
                                    }
                                }
                            }
                        }
                        // Message texts are processed after codes. Each new non-empty text gets ".
                        // " added, or just " " when it already ends in a period: "Not found"
                        // becomes "Not found. " and "Bad input." becomes "Bad input. ".
                        if (messagePaths != null)
                        {
                            foreach (string messagePath in messagePaths)
                            {
                                if (jsonReader.W(messagePath))
                                {
                                    jsonReader.S(messagePath);
                                    string messageValue = StringUtil.Nd(jsonReader.A(), true);
                                    if (!StringUtil.Nm(messageValue) && !seen.Contains(messageValue))
                                    {
                                        message.OGI(messageValue + (messageValue.EndsWith(".") ? " " : ". "));
                                        seen.Add(messageValue);
                                    }
                                }
                            }
                        }
                    }
                    else if (contentType.IndexOf("xml") > -1)
                    {
                        // XML responses are loaded into a separate ComponentWrapper and read
                        // through TryParseValue, SetEndpoint, GetServerName and ResolveValue.
                        ComponentWrapper reader = new ComponentWrapper();
                        reader.SetValue(response);
                        if (codePaths != null)
                        {
                            if (rules != null)
                            {
                                for (int i = 0; i < rules.y(); i++)
                                {
                                    FilterRule rule = rules.C(i);
                                    if (reader.TryParseValue(rule.A()))
                                    {
                                        reader.SetEndpoint(rule.A());
                                        string value = StringUtil.Nd(reader.GetServerName(), true);
                                        if (StringUtil.TL(rule.H(), "CONTAINS"))
                                        {
                                            if (!value.Contains(rule.E()))
                                            {
                                                continue;
                                            }
                                            matchedRule = rule;
                                            break;
                                        }
                                        else if (value.Equals(rule.E()))
                                        {
                                            matchedRule = rule;
                                            break;
                                        }
                                    }
                                }
                            }
                            if (codePaths != null)
                            {
                                foreach (string codePath in codePaths)
                                {
                                    string elementPath = codePath;
                                    string attributeName = null;
                                    // A path such as "/error/code@id" is split at '@' into an
                                    // element path and an attribute name. A path whose only '@' is
                                    // its last character is used whole as an element path.
                                    if (codePath.IndexOf('@') > -1 && codePath.IndexOf('@') < codePath.Length - 1)
                                    {
                                        elementPath = StringUtil2.d(codePath, 0, codePath.IndexOf('@'));
                                        attributeName = StringUtil2.d(codePath, codePath.IndexOf('@') + 1);
                                    }
                                    if (reader.TryParseValue(elementPath))
                                    {
                                        reader.SetEndpoint(elementPath);
                                        string codeValue = "";
                                        if (attributeName != null)
                                        {
                                            // Attribute values come from ResolveValue and element
                                            // values from GetServerName; both pass through
                                            // StringUtil.rN before the emptiness test.
                                            codeValue = StringUtil.rN(reader.ResolveValue(attributeName));
                                        }
                                        else
                                        {
                                            codeValue = StringUtil.rN(reader.GetServerName());
                                        }
                                        if (!StringUtil.Nm(codeValue))
                                        {
                                            if (message.W() > 0)
                                            {
                                                message.nz(0, "[" + codeValue + "] ");
                                            }
                                            else
                                            {
                                                message.OGI("[" + codeValue + "] ");
                                            }
                                            code = codeValue;
                                        }
                                    }
                                }
                            }
                        }
                        if (messagePaths != null)
                        {
                            foreach (string messagePath in messagePaths)
                            {
                                // Here the full path, including any '@' part, must pass
                                // TryParseValue before it is split, and the element path is tested
                                // again afterwards.
                                if (reader.TryParseValue(messagePath))
                                {
                                    string elementPath = messagePath;
                                    string attributeName = null;
                                    if (messagePath.IndexOf('@') > -1 && messagePath.IndexOf('@') < messagePath.Length - 1)
                                    {
                                        elementPath = StringUtil2.d(messagePath, 0, messagePath.IndexOf('@'));
                                        attributeName = StringUtil2.d(messagePath, messagePath.IndexOf('@') + 1);
                                    }
                                    if (reader.TryParseValue(elementPath))
                                    {
                                        reader.SetEndpoint(elementPath);
                                        string messageValue = "";
                                        if (attributeName != null)
                                        {
                                            messageValue = StringUtil.rN(reader.ResolveValue(attributeName));
                                        }
                                        else
                                        {
                                            messageValue = StringUtil.rN(reader.GetServerName());
                                        }
                                        if (!StringUtil.Nm(messageValue) && !seen.Contains(messageValue))
                                        {
                                            message.OGI(messageValue + (messageValue.EndsWith(".") ? " " : ". "));
                                            seen.Add(messageValue);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            // Failures inside the try block are swallowed, so the result is built from whatever
            // code, message and matched rule had been collected before the failure.
            string result = defaultMessage;
            if (message.W() > 0)
            {
                result = message.ToString();
            }
            // The thrown FilterRule is given the matched rule through error.i before it leaves the
            // method.
            if (matchedRule != null)
            {
                FilterRule error = new FilterRule(code, result);
                error.i(matchedRule);
                throw error;
            }
            return result;
        }

        /// <summary>
        /// Forwards to ComponentWrapper.H() on Source; each accessor below follows the same
        /// cast-and-forward pattern, with no checks of its own.
        /// </summary>
        public virtual int GetHeaderCount()
        {
            return ((ComponentWrapper)Source).H();
        }

        public virtual string GetHeaderName(int index)
        {
            return ((ComponentWrapper)Source).GetHeaderName(index);
        }

        public virtual string GetHeaderValue(int index)
        {
            return ((ComponentWrapper)Source).GetHeaderValue(index);
        }

        public virtual string GetHeaderField(int index)
        {
            return ((ComponentWrapper)Source).H(index);
        }

        public virtual string GetHeaderOwner(int index)
        {
            return ((ComponentWrapper)Source).GetHeaderOwner(index);
        }

        public virtual int GetFieldCount()
        {
            return ((ComponentWrapper)Source).GetFieldCount();
        }

        public virtual string GetFieldName(int index)
        {
            return ((ComponentWrapper)Source).g(index);
        }

        public virtual string GetFieldText(int index)
        {
            return ((ComponentWrapper)Source).Q(index);
        }

        public virtual string GetFieldValue(int index)
        {
            return ((ComponentWrapper)Source).S(index);
        }

        public virtual string GetFieldSize(int index)
        {
            return ((ComponentWrapper)Source).GetFieldSize(index);
        }

        public virtual string GetText()
        {
            return ((ComponentWrapper)Source).g();
        }

        public virtual string GetLocalAddress()
        {
            return ((ComponentWrapper)Source).GetLocalAddress();
        }

        public virtual string GetQualifiedName()
        {
            return ((ComponentWrapper)Source).Q();
        }

        public virtual string GetHostName()
        {
            return ((ComponentWrapper)Source).GetHostName();
        }

        public virtual void SetEndpoint(string path)
        {
            ((ComponentWrapper)Source).SetEndpoint(path);
        }

        /// <summary>
        /// Sends a "HasXPath=" query through FindValue and converts the reply with StringUtil.Tx,
        /// passing false as its second argument.
        /// </summary>
        public virtual bool HasXPath(string path)
        {
            return StringUtil.Tx(((ComponentWrapper)Source).FindValue("HasXPath=" + path), false);
        }

        public virtual string GetPath()
        {
            return ((ComponentWrapper)Source).R();
        }

        public virtual string GetDisplayName()
        {
            return ((ComponentWrapper)Source).GetDisplayName();
        }

        public virtual string GetServerName()
        {
            return ((ComponentWrapper)Source).GetServerName();
        }

        public virtual string GetLogLevel(int index)
        {
            return ((ComponentWrapper)Source).GetLogLevel(index);
        }

        public virtual int GetChildCount()
        {
            return ((ComponentWrapper)Source).S();
        }

        public virtual string GetLogMessage(int index)
        {
            return ((ComponentWrapper)Source).GetLogMessage(index);
        }
    }
}
