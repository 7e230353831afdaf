// This file contains subroutines for parsing the Oracle parameter string.

namespace ODataProvider
{
    /// <summary>
    /// Parses strings of the form (KEY=value)... into named parameters whose values are text or
    /// nested lists; keys are upper-cased when stored.
    /// </summary>
    internal sealed class OracleParametersParser
    {
        /**
         * Tokenizes a parameter string on-demand.
         * 
         * Syntax is:
         *     (ATTRIBUTE_NAME=value)*
         *     1. case insensitive for parameter names
         *     2. whitespace between tokens is dropped
         *     3. values are simple tokens, quoted strings or nested
         *        lists of (ATTRIBUTE_NAME=value) pairs.
         */
        internal sealed class Tokenizer
        {
            private readonly string value;

            private int position;

            private SqlStringBuilder builder;

            public Tokenizer(string input)
            {
                this.value = input;
                this.position = 0;
                this.builder = new SqlStringBuilder();
            }

            /// <summary>
            /// Reads a token and restores the position, so the next NextToken call returns the same
            /// token again.
            /// </summary>
            public string PeekToken() {
                int mark = position;
                string ret = NextToken();
                position = mark;
                return ret;
            }

            /// <summary>
            /// Returns null once the input is used up; otherwise returns the text up to the next
            /// delimiter, or the delimiter itself as a one-character token.
            /// </summary>
            public string NextToken()
            {
                if (position >= value.Length)
                {
                    return null;
                }

                // Grab the next token, filtering out the whitespace characters
                // that delimit tokens.
                for (; position < value.Length; position++)
                {
                    char currentCharacter = value[position];
                    switch (currentCharacter)
                    {
                        case ' ':
                        case '\r':
                        case '\n':
                        case '\t':
                            // Drop the whitespace.  Its just filler.
                            break;
                        case '=':
                        case '(':
                        case ')':
                        case '\"':
                            // When text has already been collected, the delimiter is left
                            // unconsumed so it becomes the next token; for example "KEY=" yields
                            // "KEY", then "=".
                            if (builder.W() != 0)
                            {
                                goto doneandGoodParsing;
                            }
                            builder.OGI(currentCharacter);
                            position++;
                            goto doneandGoodParsing;
                        default:
                            builder.OGI(currentCharacter);
                            break;
                    }
                }

                doneandGoodParsing:
                string ret = builder.ToString();
                // The shared builder is cleared for the next call, because each token is taken
                // from it with ToString.
                builder.C(0);
                return ret;
            }

            public int GetPosition()
            {
                return position;
            }
        }

        private string rawParametersString;

        private ItemList2<string> keys;

        /** Maps each key -> Value. */
        private KeyValueMap<string, Parameter3> parameters;

        /// <summary>
        /// Each call replaces the earlier keys and parameters. Parsing stops early when a key is
        /// empty or has no value, and a missing "=" throws.
        /// </summary>
        public void Parse(string parametersString)
        {
            this.rawParametersString = parametersString;
            this.keys = new ItemList2<string>();
            this.parameters = new KeyValueMap<string, Parameter3>();

            Tokenizer tokenizer = new Tokenizer(parametersString);

            string keyCandidate;
            while ((keyCandidate = tokenizer.NextToken()) != null)
            {
                // Syntax is (key=value)+

                if (keyCandidate.Length <= 0)
                {
                    break;
                }

                // Key validation
                Expect(tokenizer, "=");

                object value = GetValue(tokenizer);

                if (value == null)
                {
                    break;
                }

                // Keys are upper-cased here, so Get only finds a key passed in upper case.
                Parameter3 pair = new Parameter3(keyCandidate.ToUpper(), value);
                keys.Add(pair.GetName());
                this.parameters.N(pair.GetName(), pair);
            }
        }

        public Parameter3 Get(string key)
        {
            return this.parameters.N(key);
        }

        /// <summary>
        /// Reads one or more consecutive "(KEY=value)" groups and stops when the next token is not
        /// "(".
        /// </summary>
        private ObjectList CreateParameterValues(Tokenizer tokenizer) {
            ObjectList parameters = new ObjectList();

            string parameterToken;
            do {
                Expect(tokenizer, "(");

                string key = tokenizer.NextToken();

                Expect(tokenizer, "=");

                object value = GetValue(tokenizer);

                Expect(tokenizer, ")");

                Parameter3 pair = new Parameter3(key.ToUpper(), value);
                parameters.Add((object)pair);

                parameterToken = tokenizer.PeekToken();
            } while (parameterToken != null && parameterToken.Equals("("));

            return parameters;
        }

        /// <summary>
        /// Peeks first so that a "(" is left in place for CreateParameterValues, which expects to
        /// consume it itself.
        /// </summary>
        private object GetValue(Tokenizer tokenizer) {

            string token = tokenizer.PeekToken();

            if (StringUtil.Nm(token))
            {
                return null;
            }
            else if (token.Equals("\""))
            {
                SqlStringBuilder raw = new SqlStringBuilder();
                // GetValue should return a string
                tokenizer.NextToken(); // Drop the leading "
                // Joins the tokens inside the quotes; whitespace is removed by the tokenizer, so a
                // quoted value like "a b" comes back as "ab".
                for (; ; )
                {
                    token = tokenizer.PeekToken();

                    if (StringUtil.Nm(token))
                    {
                        // Running out of input inside quotes reaches Expect, which throws for the
                        // missing closing quote.
                        Expect(tokenizer, "\"");
                    }

                    if (token.Equals("\""))
                    {
                        tokenizer.NextToken(); // Drop the trailing "
                        return raw.ToString();
                    }
                    
                    tokenizer.NextToken();
                    raw.OGI(token);
                }
            }
            else if (token.Equals("("))
            {
                // Embedded list of parameters
                return CreateParameterValues(tokenizer);
            }
            else
            {
                return tokenizer.NextToken();
            }
        }

        /// <summary>
        /// Consumes one token and throws a malformed-string error that includes the position when
        /// it does not equal the expected text.
        /// </summary>
        private void Expect(Tokenizer tokenizer, string value)
        {
            string tokenized = tokenizer.NextToken();
            if (tokenized == null || !tokenized.Equals(value))
            {
                Malformed(StringUtil.rd("Expected {0} but found {1} instead at position {2}.",
                    new string[] { value, tokenized, "" + tokenizer.GetPosition() }));
            }
        }

        /** Throw a parser exception with the particular message. Message should
         * include position. */
        private void Malformed(string message)
        {
            throw new System.Exception("Malformed Oracle Parameters: " + this.rawParametersString + "\r\n " + message);
        }
    }

    /**
     * Value of our key-value pair.
     * 
     * Represents a string or a list of nested key-value pairs,
     * depending on the value's definition.
     * use IsText() to determine if this is a value or a set.
     */
    internal sealed class Parameter3
    {

        private readonly string key;

        private readonly object value;

        public Parameter3(string key, object value) {
            this.key = key;
            this.value = value;
        }

        /** Get the key associated with this value. */
        public string GetName()
        {
            return key;
        }

        /** Is the value a string, or a set of keyvalue pairs?
         * 
         * @return true if it is a string. False otherwise.
         */
        public bool IsText() {
            return value is string;
        }

        /** How many parameters are contained in this value?
         * 
         * @return the count of parameter sets in this value.
         */
        public int Count() {
            // A text value has no children, so it counts as zero.
            if (value is ObjectList)
            {
                return ((ObjectList)value).W();
            }
            else
            {
                return 0;
            }
        }

        /** Return a parameter for this value.
         * 
         * @param index
         *            the zero-based index of the embedded parameter.
         * @return the embedded parameter at that index.
         */
        public Parameter3 GetChild(int index)
        {
            // Only valid when the value is a list; on a text value the cast throws.
            return (Parameter3)((ObjectList)value).W(index);
        }

        /** Return this value as a string.
         * 
         * If the value is not a string, result is null.
         * 
         * @return the value of this key, as a string.
         */
        public string GetText()
        {
            if (value is string)
            {
                return (string)value;
            }
            return null;
        }

    }
}
