/*
 * Turns markup-like script text into HTML in which tags, element names, arguments, attribute
 * values and comments are wrapped in coloured spans. The constructor fills a colour table and
 * builds two regexes. Format runs the tag regex over the input and hands each match to
 * ColorizeTag, which escapes angle brackets and runs the attribute regex over the argument text
 * with ColorizeAttributeValue as the evaluator.
 */
using System;
using System.Collections.Specialized;
using System.Text.RegularExpressions;
namespace DataAccess {
	internal class MirorelScriptColorizer : FormatterBase, IFormatter {
		private Regex tagRegex;
		private Regex attributeValueRegex;
		/// <summary>
		/// Keys are role names read in ColorizeTag and ColorizeAttributeValue; a key missing here
		/// gives null from the indexer, which concatenates as an empty colour.
		/// </summary>
		private NameValueCollection colors;
		public new string Describe() {
			return "<mirorel:info title='[rss:attr | " + StringUtil.GetFormatterName(this) + "()]' desc='Colorizes MIRORELScript for easier viewing.'>" + "<ns prefix=HTML             name=" + "http://www.formatters.example/formatters/html" + " />" + "<output desc='The colorized HTML string.' />" + "</mirorel:info>";
		}
		public override string Format(string value, string[] parameters) {
			string result = value;
			// Only regex matches are replaced, so text outside tags passes through unchanged and
			// unescaped.
			result = tagRegex.Replace(result, new MatchEvaluator(this.ColorizeTag));
			return result;
		}
		public MirorelScriptColorizer() {
			colors = new NameValueCollection();
			colors.Add("tag", "#0000FF");
			colors.Add("element", "#0000FF");
			colors.Add("args", "#0000A0");
			colors.Add("arg value", "#FF0080");
			colors.Add("comment", "#008000");
			colors.Add("equals", "#000000");
			// The groups split a tag into its opening bracket (with optional slashes or question
			// marks), the element name up to white space, '?' or '>', the lazily matched argument
			// text, and a closing part that may hold slashes, question marks or dashes before '>'.
			tagRegex = new Regex("(?<starttag></*\\?*)(?<element>[^\\s?>]+)(?<args>\\s*[^>]*?)(?<endtag>/*\\?*-*>)", RegexOptions.Singleline);
			this.attributeValueRegex = new Regex("=\\s*[\"|'].*?[\"|']", RegexOptions.Compiled | RegexOptions.Singleline);
		}

		private string ColorizeTag(Match match) {
			var html = "";
			var startTag = match.Groups["starttag"].Value;
			var element = match.Groups["element"].Value;
			var args = match.Groups["args"].Value;
			var endTag = match.Groups["endtag"].Value;
			// A match counts as a comment only when the element group is exactly "!--" and the end
			// is "-->"; its argument text is escaped and shown in one comment-coloured span.
			if (element == "!--" && endTag == "-->") {
				html = html + "<span style='color:" + colors["comment"] + "'>&lt;--" + args.Replace("<", "&lt;").Replace(">", "&gt;") + "--&gt; </span>";
			}else {
				html = html + "<span style='color:" + colors["tag"] + "'>" + startTag.Replace("<", "&lt;").Replace(">", "&gt;") + "</span>";
				html = html + "<span style='color:" + colors["element"] + "'>" + element.Replace("<", "&lt;").Replace(">", "&gt;") + "</span>";
				// The argument text is escaped first, so the attribute regex then runs on text
				// that contains &lt; and &gt; instead of angle brackets.
				if (args != "") {
					html = html + "<span style='color:" + colors["args"] + "'>" + this.attributeValueRegex.Replace(args.Replace("<", "&lt;").Replace(">", "&gt;"), new MatchEvaluator(ColorizeAttributeValue)) + "</span>";
				}
				html = html + "<span style='color:" + colors["tag"] + "'>" + endTag.Replace("<", "&lt;").Replace(">", "&gt;") + "</span>";
			}
			return html;
		}

		/// <summary>
		/// match.Value starts with '=', which Substring(1) drops so that the equals sign gets its
		/// own colour, while the rest, including spaces and quotes, takes the value colour.
		/// </summary>
		private string ColorizeAttributeValue(Match match) {
			return "<span style='color:" + colors["equals"] + "'>=</span>" + "<span style='color:" + colors["arg value"] + "'>" + match.Value.Substring(1) + "</span>";
		}
	}
}
