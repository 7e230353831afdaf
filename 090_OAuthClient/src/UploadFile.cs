/*
 * Uploads a file to a document library and returns the stored document's metadata. Exec resolves
 * the target server URL, folder and file name from siteurl, library and name. It takes the content
 * from an upload stream, a filecontent string or a local file path, in that order, and puts the
 * document. It then looks the document up again and copies every metadata key into the output row.
 * A failure in that lookup is only recorded, while a failure during the upload skips the Success
 * row.
 */
using System;

using MelmeTro;

namespace OAuthClient
{
	internal class UploadFile: MelmeTro.MIRORELOperation
	{
    public void  Exec(MelmeTro.MIRORELContext oCtx) {
        SharePointClient soapLib = new SharePointClient(this);

        RequestDispatcher.setLibProperties(oCtx, soapLib);
        if(StringUtil2.UseNative())
        {
          StringUtil2.useWebRequest(oCtx, null);
          soapLib.GetPropertyValue("UsePlatformHTTPClient=true");
        }
        RequestDispatcher.checkRequiredInputParameter("library", oCtx);
        string inputFileName = oCtx.GetInput("file");
        string fileContent = oCtx.GetInput("filecontent");
        //This is a performance fix for large file transfers
        Object inStream = oCtx.GetObject("FileUploadStream");            
        // As used below, wsr.name is the server URL, wsr.folder the library folder and wsr.kind
        // the target file name.
        XmlAttributeInfo wsr = RequestDispatcher.loadAttachmentSettings(oCtx.GetInput("siteurl"), oCtx.GetInput("library"), oCtx.GetInput("name"));
        // With no resolved file name, it is taken from the file input through the file provider;
        // an IOException there is rethrown wrapped in TimeParseException.
        if(StringUtil2.nullOrEmptyString(wsr.kind))
        {
            MelmeTro.MIRORELFileService fileProvider = StringUtil2.getFileProvider(oCtx);
            try
            {
                wsr.kind = fileProvider.GetFileName(inputFileName);
            }
            catch(System.IO.IOException e)
            {
                throw new TimeParseException(e);
            }
        }

        try
        {
            ((SharePointOnlineClient)soapLib).SetServerUrl(wsr.name);
            soapLib.ChangeLibrary(wsr.folder);
            // The stream object wins, then non-empty filecontent converted to bytes; otherwise the
            // input file path is given to the client.
            if(inStream is BinaryValue)
            {
              soapLib.SetRequestState((BinaryValue)inStream);
            }
            else if(!StringUtil2.nullOrEmptyString(fileContent))
            {
              BinaryValue content = new System.IO.MemoryStream(StringUtil2.toBytes(fileContent));
              soapLib.SetRequestState(content);
            }
            else
                soapLib.SetServerUrl2(inputFileName);
            soapLib.SetVectorOutput(true);
            soapLib.PutDocument(wsr.kind);
            // The client is released after the upload and again after the metadata lookup.
            RequestDispatcher.releaseWebServiceObj(oCtx, soapLib);

            try
            {
                // The metadata lookup uses the library input, and falls back to the
                // uploaded file name when name is empty.
                XmlAttributeInfo newWsr = RequestDispatcher.loadAttachmentSettings(oCtx.GetInput("siteurl"), oCtx.GetInput("library"), StringUtil2.nullOrEmptyString(oCtx.GetInput("name")) ? wsr.kind : oCtx.GetInput("name"));
                soapLib.SetLibrary(newWsr.folder);
                soapLib.ClearPaths();
                VariableDictionary<string, string> returnMetadata = soapLib.GetDocumentInfo(newWsr.kind);
                
                // Clears the row's key index and attributes so it holds only the returned
                // metadata.
                oCtx.GetOutputItem().GetKeyIndex().Clear();
                oCtx.GetOutputItem().ClearAttrs("*");

                AttributeEnumerator eachAttrName = returnMetadata.GetKeys();
                while(eachAttrName.MoveNext())
                {
                  string attrName = (string) eachAttrName.GetCurrent();
                  oCtx.SetOutput(attrName, returnMetadata.getString(attrName));
                }
            }
            catch (System.Exception ex)
            {
                // A metadata failure is recorded but does not stop the Success row.
                RequestDispatcher.processWebServiceError(oCtx, soapLib, ex);
            }

            RequestDispatcher.releaseWebServiceObj(oCtx, soapLib);
            oCtx.SetOutput("Success", "true"); 
            oCtx.PushItem();
        }
        catch (System.Exception ex)
        {
            // An upload failure is recorded and reported as affected rows, and no Success row is
            // pushed.
            RequestDispatcher.processWebServiceError(oCtx, soapLib, ex);
            RequestDispatcher.returnAffectedRows(oCtx, ex);
        }
    }

    public string Info() {
        return "";
    }
  }
}
