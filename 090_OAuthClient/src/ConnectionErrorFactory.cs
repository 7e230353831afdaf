/*
 * Builds MIRORELExceptions by passing a code, a message and format arguments to
 * Messages.CreateException, with the shared Instance as the ITextMatcher. Messages can then call
 * MatchText, which swaps in override text only for the alternate culture.
 */
using System;
using EvdeFen.Sql;
using MelmeTro;

namespace OAuthClient
{
	/// <summary>
	/// Builds MIRORELExceptions through Messages, with this instance supplying the message text.
	/// </summary>
	partial class ConnectionErrorFactory : ITextMatcher
	{

		/// <summary>
		/// Every static factory method passes this one instance, so its messageOverrides apply to
		/// all of them.
		/// </summary>
		public static ConnectionErrorFactory Instance = new ConnectionErrorFactory();

		private VariableDictionary<string, string> messageOverrides;

		protected internal ConnectionErrorFactory() : base()
		{
			this.messageOverrides = new VariableDictionary<string, string>();
		}

		public static MelmeTro.MIRORELException CreateException(string a, string b)
		{
			return CreateFormatted(a, b, new object[0]);
		}

		public static MelmeTro.MIRORELException CreateFormatted(string a, string b, object[] c)
		{
			return Messages.CreateException(Instance, a, b, c);
		}

		public static MelmeTro.MIRORELException CreateWithArgs(string a, params object[] b)
		{
			return Messages.CreateException(Instance, "500", a, b);
		}

		/// <summary>
		/// Returns b unchanged unless a equals Messages.AlternateCulture and StringUtil2.Tk is
		/// false for the value looked up for b in messageOverrides.
		/// </summary>
		public string MatchText(string a, string b)
		{
			string text = b;
			if (a.Equals(Messages.AlternateCulture))
			{
				string text2 = this.messageOverrides.N(b);
				if (!StringUtil2.Tk(text2))
				{
					text = text2;
				}
			}
			return text;
		}
	}
}
