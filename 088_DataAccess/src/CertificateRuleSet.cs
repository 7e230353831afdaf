/*
 * Collects values reported through the IFieldSetter callbacks into codes, ignoredCodes and
 * messages, and Build turns them into a ProviderException. SetField opens a capture window at the
 * first path that starts with rootPrefix, or at any path when rootPrefix is null. SetFieldValue
 * passes each non-null value to CollectValue until a value arrives for that same root path.
 * CollectValue files each value by its field name against the name and pattern lists, and can
 * record a keyed rule from matchRules, which Build then returns ahead of anything built from the
 * lists.
 */
using System;

namespace DataAccess
{
	internal class CertificateRuleSet : IFieldSetter
	{
		/// <summary>
		/// Set by CollectValue when a keyed rule matches; a later match overwrites it, and once it
		/// is set Build ignores the collected lists.
		/// </summary>
		private FilterException matchedRule;

		/// <summary>
		/// True from SetField accepting a root path until SetFieldValue reports that same path.
		/// </summary>
		private bool capturing;

		/// <summary>
		/// Selects StringUtil.aZ instead of StringUtil.aU for every value stored in codes,
		/// ignoredCodes and messages.
		/// </summary>
		private bool useAltFormat;

		private string rootPrefix;

		private string rootTag;

		/// <summary>
		/// Read in step with messages by Build, so entry i of each list forms one bracketed pair.
		/// </summary>
		private readonly ItemList<string> codes;

		private readonly ItemList<string> ignoredCodes;

		private readonly ItemList<string> messages;

		protected internal ItemList<string> excludedNames;

		protected internal ItemList<string> allowedNames;

		protected internal ItemList<string> allowedValues;

		protected internal ItemList<string> excludedValues;

		protected internal ItemList<string> ignoredNames;

		protected internal ItemList<string> ignoredValues;

		protected internal ItemList<string> matchKeys;

		protected internal ItemList<FilterException> matchRules;

		/// <summary>
		/// Becomes the exception's first argument when no code was collected.
		/// </summary>
		protected internal static readonly string DefaultStatus = "500";

		private static readonly string DefaultFormat = "json";

		/// <summary>
		/// Returns null when no message was collected, or when the chosen code matches an
		/// ignoredCodes entry under StringUtil.Iq.
		/// </summary>
		public virtual ProviderException Build()
		{
			if (this.matchedRule != null)
			{
				return this.matchedRule;
			}
			ProviderException result = null;
			if (this.messages.Y() > 0)
			{
				string text = CertificateRuleSet.DefaultStatus;
				TextBuffer builder = new TextBuffer();
				if (this.codes.Y() > 0)
				{
					// The first collected code becomes the exception's first argument, whatever
					// order the messages arrived in.
					text = this.codes.S(0);
					// Only as many pairs as the shorter list holds; for example codes ["E1","E2"]
					// and messages ["Bad key","Done."] give "[E1] Bad key. [E2] Done. ", and any
					// unpaired extras are dropped.
					int count = Math.Min(this.messages.Y(), this.codes.Y());
					for (int i = 0; i < count; i++)
					{
						string code = this.codes.S(i);
						string message = this.messages.S(i);
						builder.Append("[").Append(code).Append("] ").Append(message).Append(message.EndsWith(".") ? " " : ". ");
					}
				}
				else
				{
					// Without codes, each message is joined with the same trailing-period rule,
					// and DefaultStatus stays the first argument.
					foreach (string message in this.messages)
					{
						builder.Append(message).Append(message.EndsWith(".") ? " " : ". ");
					}
				}
				// Checked after the text is built, so an ignored code, DefaultStatus included,
				// discards the whole result.
				foreach (string ignored in this.ignoredCodes)
				{
					if (StringUtil.Iq(text, ignored))
					{
						return null;
					}
				}
				result = new ProviderException(text, builder.ToString());
			}
			return result;
		}

		public void SetField(TextBuffer path)
		{
			string text = path.ToString();
			// Only the first accepted path is kept, so paths reported during capture don't move
			// the closing point.
			if (!this.capturing && (this.rootPrefix == null || text.StartsWith(this.rootPrefix)))
			{
				this.capturing = true;
				this.rootTag = text;
			}
		}

		public void SetFieldValue(TextBuffer path, string value)
		{
			// Values reported outside a capture window are dropped.
			if (this.capturing)
			{
				string text = path.ToString();
				if (value != null)
				{
					this.CollectValue(text, value);
				}
				// The root path's own value is collected before capture closes.
				if (text.Equals(this.rootTag))
				{
					this.capturing = false;
				}
			}
		}

		private void CollectValue(string name, string value)
		{
			// Relies on matchRules holding each rule at the same index as its name in matchKeys.
			if (this.matchKeys != null && this.matchKeys.Contains(name))
			{
				FilterException rule = this.matchRules.S(this.matchKeys.IndexOf(name));
				// A rule whose GetMessageText is CONTAINS under StringUtil.Iq matches when the
				// value contains its GetColumnName; any other rule needs an exact Equals.
				if (StringUtil.Iq(rule.GetMessageText(), "CONTAINS"))
				{
					if (value.Contains(rule.GetColumnName()))
					{
						this.matchedRule = rule;
					}
				}
				else if (value.Equals(rule.GetColumnName()))
				{
					this.matchedRule = rule;
				}
			}
			// Empty values can still hit a keyed rule, but they are never added to the lists.
			if (value.Length > 0)
			{
				// The three checks are independent, so one value can land in several lists.
				if (!StringUtil.IsNullOrEmpty(CertificateRuleSet.FindMatch(name, this.allowedNames, this.ignoredNames)))
				{
					if (this.useAltFormat)
					{
						this.codes.Add(StringUtil.aZ(value));
					}
					else
					{
						this.codes.Add(StringUtil.aU(value));
					}
				}
				if (!StringUtil.IsNullOrEmpty(CertificateRuleSet.FindMatch(name, this.excludedNames, this.excludedValues)))
				{
					if (this.useAltFormat)
					{
						this.ignoredCodes.Add(StringUtil.aZ(value));
					}
					else
					{
						this.ignoredCodes.Add(StringUtil.aU(value));
					}
				}
				if (!StringUtil.IsNullOrEmpty(CertificateRuleSet.FindMatch(name, this.allowedValues, this.ignoredValues)))
				{
					if (this.useAltFormat)
					{
						this.messages.Add(StringUtil.aZ(value));
						return;
					}
					this.messages.Add(StringUtil.aU(value));
				}
			}
		}

		/// <summary>
		/// Exact names are tried with StringUtil.Iq before patterns are tried with StringUtil.aj,
		/// and the first hit is returned. Callers treat a null or empty result as no match.
		/// </summary>
		private static string FindMatch(string name, ItemList<string> exactNames, ItemList<string> patterns)
		{
			foreach (string text in exactNames)
			{
				if (StringUtil.Iq(text, name))
				{
					return text;
				}
			}
			foreach (string pattern in patterns)
			{
				if (StringUtil.aj(pattern, name))
				{
					return pattern;
				}
			}
			return null;
		}
	}
}
