using MelmeTro;


namespace OAuthClient
{
	/// <summary>
	/// Returns a collection of graphic files in the specified list.
	/// </summary>
	internal class GetDocumentLibraryItems : ListItemsBase, MIRORELOperation {     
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
           protected internal override string GetExtraSelectFields() {
                // The requested fields are the source URL, size, type and check-in comment.
                return   "_SourceUrl,File_x0020_Size,File_x0020_Type,_CheckinComment";
            }

	/// <summary>
	/// Renames output attributes from the webmethod query.
	/// </summary>
	/// <param name="context"></param>
	public override void ApplyCommonAttributes(MIRORELContext context) {
		// First build item from base class elements.
		base.ApplyCommonAttributes(context);

		MIRORELItem item = context.GetOutputItem();
		
		// webimageurl repeats the encoded absolute URL of the item.
		item.SetAttr("webimageurl", item.GetAttr("ows_encodedabsurl"));
		item.SetAttr("sourceurl", item.GetAttr("ows__sourceurl"));
		item.SetAttr("filesize", ListItemsBase.StripVersionPrefix(item.GetAttr("ows_file_x0020_size")));
		item.SetAttr("filetype", item.GetAttr("ows_file_x0020_type"));
		item.SetAttr("checkincomment", ListItemsBase.StripVersionPrefix(item.GetAttr("ows__checkincomment")));

		// The row is pushed only after these attributes are set.
		context.PushItem();
	} // End of ApplyCommonAttributes()
	} // End of class

} // End of namespace
