using MelmeTro;


namespace OAuthClient
{
	/// <summary>
	/// Retrieve the file name, file size, file type, checkin comment, and the name of the person 
	/// who checked out the item for file attachments to list items.
	/// </summary>
	internal class GetAttachmentFiles : ListItemsBase, MIRORELOperation {   
    
    /// <summary>
        /// Called to return default set of fields in web service request.
        /// 
        /// Overrides this method to suppress return of all data fields.
        /// </summary>
        /// <returns></returns>
        protected internal override string GetSelectPrefix() {
                // An empty prefix stops the default field set from being requested, leaving only
                // the extra fields below.
                return "";
        }

	/// <summary>
	/// Special list fields to return in the web method request.
	/// </summary>
	/// <returns></returns>
	protected internal override string GetExtraSelectFields() {
		// The leading comma separates these names from the base field list, and _x0020_ stands for
		// a space in an internal field name.
		return 	",File_x0020_Size,File_x0020_Type,CheckoutUser,_CheckinComment";
    }
    
	/// <summary>
	/// Renames output attributes from the webmethod query.
	/// </summary>
	/// <param name="context"></param>
	public override void ApplyCommonAttributes(MIRORELContext context) {
		// First build item from base class elements.
		base.ApplyCommonAttributes(context);

        MIRORELItem output = context.GetOutputItem();
        // StripVersionPrefix keeps only the text after the first ";#", so "12;#report.docx"
        // becomes "report.docx".
        output.SetAttr("filename", ListItemsBase.StripVersionPrefix(output.GetAttr("ows_fileleafref")));
        output.SetAttr("filesize", ListItemsBase.StripVersionPrefix(output.GetAttr("ows_file_x0020_size")));
        output.SetAttr("filetype", output.GetAttr("ows_file_x0020_type"));
        output.SetAttr("checkincomment", ListItemsBase.StripVersionPrefix(output.GetAttr("ows__checkincomment")));
        output.SetAttr("checkedoutto", ListItemsBase.StripVersionPrefix(output.GetAttr("ows_checkoutuser")));

        // The row is pushed only after the renamed attributes are set on it.
        context.PushItem();
	} // End of ApplyCommonAttributes()
	} // End of class

} // End of namespace
