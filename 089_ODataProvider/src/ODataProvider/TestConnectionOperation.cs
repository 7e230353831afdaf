/*
 * Tests a connection in one of two ways. If the Url ends in "$metadata", it reads that response
 * directly; otherwise it sends an ODataReset request and inspects the listener rows. The test
 * fails unless one of these paths sets metadataFound.
 */
using System;
using System.Resources;
using EvdeFen.Sql;
using System.Security;

namespace ODataProvider {
  internal class TestConnectionOperation : ODataRequestBuilder, CommandBase, IOperationListener {
    #region Protected Instance Fields

    protected internal bool metadataFound;

    #endregion

    #region Public Instance Methods

    public String GetDescription() {
      return "";
    }

    public void Execute(IStreamContext context) {
      Initialize(context);
      TestConnection(context);
    }

    #endregion

    #region Private Instance Methods

    public void TestConnection(IStreamContext context) {
      Payload.Lc("addHeadersToOutput", "true");
      // The suffix check is case-insensitive because the Url is lowercased first.
      if (!(StringUtil.Nm(Connection.GetConnectionProperty("Url"))) && Connection.GetConnectionProperty("Url").ToLower().EndsWith("$metadata")) {
        ContentItem content = ODataRequestBuilder.ReadResponse(context, Payload);
        if (content != null && content.Entries.y() > 0) {
          for (int i = 0; i < content.Entries.y(); i++) {
            // metadataFound is set when any entry's V.y() is above zero.
            if (content.Entries.C(i).V.y() > 0) {
              metadataFound = true;
            }
          }
        }
        // A detected version is stored only when none is already recorded.
        if (StringUtil.Nm(Connection.GetConnectionProperty("_DetectedODataVersion"))) {
          Connection.SetConnectionProperty("_DetectedODataVersion", content.Score + "");
        }
      }
      else {
        // The CSRF fetch header is added only when tokens are in use and none is stored yet.
        if (UseCsrfToken && StringUtil.Nm(Connection.GetConnectionProperty("_sapcsrftoken"))) {
          Payload.Le("header:name", "X-CSRF-Token");
          Payload.Le("header:value", "Fetch");
        }
        context.ML(new ODataReset(), Payload, this);
      }
      if (!metadataFound) {
        throw LocalizedMessages.CreateError("Test Connection", "Unrecognized response from the server.");
      }
    }

    public virtual void ProcessEntry(DataRow2 row) {
      // The first row must give a nonzero Dc("href") result. Once metadataFound is set, later rows
      // pass, and every accepted row goes to UpdateCsrfHeaders.
      if (row.Dc("href") == 0 && !metadataFound) {
        throw LocalizedMessages.CreateError("Test Connection", "The server did not return any tables.");
      }
      metadataFound = true;
      ODataRequestBuilder.UpdateCsrfHeaders(UseCsrfToken, Connection, row);
    }

    #endregion
  }
}
