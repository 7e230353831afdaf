/*
 * Adds constructor-call output to CodeBuilderBase. DeclareNew reserves a numbered variable whose
 * base is StringUtil2.nx(typeName) and writes "Type name = ". WriteConstructorCall then renders
 * each argument by its runtime type. Neither method writes a semicolon.
 */
using System;
using MelmeTro;

namespace OAuthClient
{
	internal sealed class DefaultCodeBuilder : CodeBuilderBase
	{
		public string DeclareNew(string typeName, params object[] args)
		{
			string variable = DeclareVariable(StringUtil2.nx(typeName));
			this.Builder.nwd(typeName).nwd(" ").nwd(variable).nwd(" = ");
			WriteConstructorCall(typeName, args);
			return variable;
		}

		public CodeBuilderBase WriteConstructorCall(string typeName, params object[] args)
		{
			// "this" and "super" are written as plain calls without new, for example this(...).
			if (!typeName.Equals("this") && !typeName.Equals("super"))
			{
				this.Builder.nwd("new ");
			}

			this.Builder.nwd(typeName).nwd("(");
			if (args != null && args.Length > 0)
			{
				for (int i = 0; i < args.Length; i++)
				{
					if (i > 0)
					{
						this.Builder.nwd(", ");
					}

					object arg = args[i];
					if (arg == null)
					{
						this.Builder.nwd("null");
					}
					else if (arg is string || arg is ValueExpression)
					{
						string text = arg.ToString();
						// These two exact texts are written as raw calls. Every other string or
						// ValueExpression is quoted, so "x" is written as "\"x\"".
						if (text.Equals("getFileBeingParsed()") || text.Equals("getWorkingDirectory()"))
						{
							Write(arg.ToString());
						}
						else
						{
							WriteQuoted(arg.ToString());
						}
					}
					else if (arg is bool)
					{
						// Writes true or false in lower case, because bool.ToString gives "True"
						// or "False".
						Write(arg.ToString().ToLower());
					}
					else if (arg is ParameterValue)
					{
						Write(((ParameterValue)arg).v);
					}
					else
					{
						this.Builder.nwd(arg);
					}
				}
			}
			this.Builder.nwd(")");
			return this;
		}

		public override string GetLanguageName()
		{
			return "Default Code Builder";
		}
	}
}
