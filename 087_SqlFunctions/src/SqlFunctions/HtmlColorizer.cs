/*
 * Colorizes tag-shaped markup by wrapping each part of every tag in a colored span. The
 * constructor fills the shared colorstyles table and builds both regexes. Format runs TagsRegex
 * over the value, and CET rebuilds each tag, calling CAV through QuotedRegex for every quoted
 * argument value. Colors are looked up by role name, so a key renamed in the constructor must also
 * be renamed where it is read.
 */
using System;
using System.Text.RegularExpressions;
using System.Collections.Specialized;

namespace SqlFunctions {
	class HtmlColorizer : AttributeFormatterBase, TableLoader {

		//style strings
		NameValueCollection colorstyles;
		Regex TagsRegex;
		Regex QuotedRegex;

		public string DescribeXml() {
			return "<mirorel:info title='[rss:attr | " + StringUtil2.GetFormatterName(this) + "()]' desc='Colorizes MIRORELScript for easier viewing.'><ns prefix=HTML             name=http://www.melmetro.com/formatters/html /><output desc='The colorized HTML string.' /></mirorel:info>";
		}

		public override string Format(string attrval, string[] secondaryAttrVals) {
      // Only the tag regex runs here, so text between tags is returned as it was, without HTML
      // encoding.
      string result = attrval;

      //format attributes
      result = TagsRegex.Replace(result, new MatchEvaluator(CET));

			return result;
		}

    //*********************************************************************
    //Start additional functions
    //*********************************************************************
    public HtmlColorizer() {
    	//setup styles for different parts
			colorstyles = new NameValueCollection();

			colorstyles.Add("tag", "#0000FF");
			colorstyles.Add("element", "#0000FF");
			colorstyles.Add("args", "#0000A0");
			colorstyles.Add("arg value", "#FF0080");
			colorstyles.Add("comment", "#008000");
			colorstyles.Add("equals", "#000000");


			// A tag splits into four groups: a start (< plus any / and ?), an element name (up to
			// whitespace, ? or >), lazily matched arguments, and an end (/, ?, - then >). For <a
			// href='x'/> this gives <, a, href='x' and />.
			TagsRegex  = new Regex(@"(?<starttag></*\?*)(?<element>[^\s?>]+)(?<args>\s*[^>]*?)(?<endtag>/*\?*-*>)", RegexOptions.Singleline);
			QuotedRegex = new Regex(@"=\s*[""|'].*?[""|']", RegexOptions.Compiled|RegexOptions.Singleline);
    }

		//colorizes tags
		private string CET(Match m) {

			string decodedStr = "";
			//the tag, say </rsform>, would be divided into <, then an element, then optional arguments, then /> at the end.
			string StartTag = m.Groups["starttag"].Value;
			string Element = m.Groups["element"].Value;
			string Args = m.Groups["args"].Value;
			string EndTag = m.Groups["endtag"].Value;

			// Element !-- arises only when whitespace follows <!--. A tag like <!--x--> yields
			// element !--x-- and is colored as an ordinary tag. A comment is rendered as &lt;--
			// args --&gt; with a trailing space.
			if (Element == "!--" && EndTag == "-->") {  //full comment
				decodedStr = decodedStr + "<span style='color:" + colorstyles["comment"] + "'>&lt;--" + Args + "--&gt; </span>";
			}
			else {
				decodedStr = decodedStr + "<span style='color:" + colorstyles["tag"] + "'>" + StartTag.Replace("<", "&lt;").Replace(">", "&gt;") + "</span>";
				decodedStr = decodedStr + "<span style='color:" + colorstyles["element"] + "'>" + Element + "</span>";

				if (Args != "") {
					decodedStr = decodedStr + "<span style='color:" + colorstyles["args"] + "'>" + QuotedRegex.Replace(Args, new MatchEvaluator(CAV)) + "</span>";
				}
				decodedStr = decodedStr + "<span style='color:" + colorstyles["tag"] + "'>" + EndTag.Replace("<", "&lt;").Replace(">", "&gt;") + "</span>";
			}

			return decodedStr;
		}

    //colorizes arg values
		private string CAV(Match qm) {
			// Substring(1) drops the matched = so it can get its own black span before the quoted
			// value.
			return "<span style='color:" + colorstyles["equals"] + "'>=</span><span style='color:" + colorstyles["arg value"] + "'>" + qm.Value.Substring(1) + "</span>";
		}
		//*********************************************************************
		//end additional functions
		//*********************************************************************
  }
}
