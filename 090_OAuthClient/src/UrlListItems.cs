using System;
using MelmeTro;


namespace OAuthClient
{
	/// <summary>
	/// Returns files for all items in the specified list.
	/// </summary>
	internal class UrlListItems : ListItemsBase, MIRORELOperation {     
		/// <summary>
		/// Called to return default set of fields in web service request.
		/// 
		/// Overrides this method to suppress return of all data fields.
		/// </summary>
		/// <returns></returns>
             protected internal override string GetSelectPrefix() {
                return "";
        }

	/// <summary>
	/// Special list fields to return in the web method request.
	/// </summary>
	/// <returns></returns>
            protected internal override String GetExtraSelectFields() {
                    // The leading comma separates URL from the base field list.
                    return 	",URL";
            }

	/// <summary>
	/// Renames output attributes from the webmethod query.
	/// </summary>
	/// <param name="context"></param>
	public override void ApplyCommonAttributes(MIRORELContext context) {
		// First build item from base class elements.
		base.ApplyCommonAttributes(context);
	} // End of ApplyCommonAttributes()
	} // End of class

} // End of namespace
