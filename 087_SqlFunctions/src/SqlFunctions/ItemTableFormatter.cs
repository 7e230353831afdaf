using System;
using System.Text;

namespace SqlFunctions
{ 
	/// <summary> A formatter for formatting an item as name/value pairs into an HTML table.
	/// The formatter converts each attribute name to a row with name/value columns.
	/// </summary>
    /// <info title="[item.table]" descr="Formats the attributes of an item as a HTML table."/>
	internal sealed class ItemTableFormatter : Formatter
    {

       /// <summary>* Returns the stuff to stick after an item </summary>
        public System.String GetFooter()
        {
            return "</body></html>";
        }

		/// <summary>* Returns the stuff to stick before an item </summary>
		public System.String GetHeader(DataRow2 a, System.String[] b)
        {
            return "<html><body>";
		}

		
		/// <summary>* Returns an HTML string that formats the columns and rows of an item. </summary>
		public System.String FormatTable(DataRow2 row)
		{
            // Save the output in a string buffer for returning.

            System.String html = "<table>";

           // Iterate all the attribute names.
            String[] names = row.GetNames();
            // Names are sorted so rows come out in a stable order whatever order the item stores
            // them in.
            System.Array.Sort(names);
            for (var d = 0; d < names.Length; d++)
            {
                // Only the first value of each attribute is shown; a missing value gives an empty
                // cell.
                System.String value = row.GetString(names[d] + "#1");
                value = value == null ? "" : MirorelUtils.EscapeXml(value);
                // Both name and value are XML-escaped, so attribute text cannot add markup.
                html = html + "<tr><td>" + MirorelUtils.EscapeXml(names[d]) + "</td><td>" + value + "</td></tr>";
            }
            html += "</table>";
            return html;
        }

		/// <summary> Returns an info string, the info should be a built in formatting xml function.</summary>
		public System.String GetInfoXml()
		{
			return "<mirorel:info title='[item.*]' descr='Formats the attributes of an item as a HTML table.'/>";
		}

  }
}
