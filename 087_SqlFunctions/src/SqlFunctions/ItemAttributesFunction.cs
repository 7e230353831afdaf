using System;
using System.Text;

namespace SqlFunctions
{
	/// <summary> A formatter for formatting an item as name/value pairs into an HTML table.
	/// The formatter converts each attribute name to a row with name/value columns.
	/// </summary>
    /// <info title="[item.*]" descr="Formats the attributes of an item as a HTML table." /> 
    internal sealed class ItemAttributesFunction : FunctionLoader
    {
        /// <summary>* Returns an HTML string that formats the columns and rows of an item. </summary>
        public System.String FormatAttributes(DataRow2 row, System.String[] parameters)
        {
            // Save the output in a string buffer for returning.
            System.String html = "<table>";

            // Get the entire collection of attributes in the item.
            AttributeItem item = ((MirorelItemAdapter)row).GetRecord();
            ObjectList keys = item.MatchKeys("*", false);

            System.String[] names = new System.String[keys.GetCount()];
            for (var g = 0; g < keys.GetCount(); g++)
            {
                names[g] = ((System.String)keys.GetAt(g));
            }
            System.Array.Sort(names);

            // Iterate all the attribute names.
            for (var h = 0; h < names.Length; h++)
            {
                System.String value= "";
                ObjectList values= item.FindValues(names[h], false);
                // One or no value falls back to the row's single string, and a missing one yields
                // an empty cell.
                if (values != null && values.GetCount() > 1)
                {
                    value += "<table>";
                    for (var l = 0; l < values.GetCount(); l++)
                    {
                        value = value + "<tr><td>" + MirorelUtils.EscapeXml((System.String)values.GetAt(l)) + "</td></tr>";
                    }
                    value += "</table>";
                }
                else
                {
                    System.String single = row.GetString(names[h]);
                    value = single == null ? "" : MirorelUtils.EscapeXml(single);    
                }
                html = html + "<tr><td>" + MirorelUtils.EscapeXml(names[h]) + "</td><td>" + value + "</td></tr>";
            }
            html += "</table>";
            return html;
        }
		
		/// <summary>Returns a info string, the info MUST be a valid built in formatting xml function </summary>
		public System.String GetInfoXml()
		{
			return "<mirorel:info title='[item.*]' descr='Formats the attributes of an item as a HTML table.'/>";
		}
	}
}
