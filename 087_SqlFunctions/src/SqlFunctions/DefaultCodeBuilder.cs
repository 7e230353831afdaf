/*
 * Adds to the base builder the writing of constructor calls and declarations of the form Type name
 * = new Type(args), with each argument rendered according to its runtime type.
 */
using System;
using System.Data.Common;
using System.Security;

namespace SqlFunctions
{
    internal sealed class DefaultCodeBuilder : CodeBuilder
    {
        /// <summary>
        /// The name comes from CreateVariable on StringUtil2.gI(typeName), so it stays live until
        /// released; later code should use the returned name.
        /// </summary>
        public string DeclareVariable(string typeName, params object[] args)
        {
            string variable = this.CreateVariable(StringUtil2.gI(typeName));
            this.Output.oS(typeName).oS(" ").oS(variable).oS(" = ");
            this.WriteConstructor(typeName, args);
            return variable;
        }

        /// <summary>
        /// "this" and "super" get no new prefix. A null argument becomes null, strings and
        /// FormatTemplate are quoted except the two exact call texts, which are written raw, bools
        /// are lower-cased, and SessionState writes its Text. Example: ("Foo", "a", true, null)
        /// gives new Foo("a", true, null).
        /// </summary>
        public CodeBuilder WriteConstructor(string typeName, params object[] args)
        {
            if (!typeName.Equals("this") && !typeName.Equals("super"))
                this.Output.oS("new ");
            this.Output.oS(typeName).oS("(");
            if (args != null && args.Length != 0)
            {
                for (int index = 0; index < args.Length; ++index)
                {
                    if (index > 0)
                        this.Output.oS(", ");
                    object obj = args[index];
                    if (obj == null)
                        this.Output.oS("null");
                    else if (obj is string || obj is FormatTemplate)
                    {
                        string s = obj.ToString();
                        if (s.Equals("getFileBeingParsed()") || s.Equals("getWorkingDirectory()"))
                            this.Write(obj.ToString());
                        else
                            this.WriteQuoted(obj.ToString());
                    }
                    else if (obj is bool)
                        this.Write(obj.ToString().ToLower());
                    else if (obj is SessionState)
                        this.Write(((SessionState)obj).Text);
                    else
                        this.Output.oS(obj);
                }
            }
            this.Output.oS(")");
            return this;
        }

        public override string GetLanguageName()
        {
            return "Default Code Builder";
        }
    }

}
