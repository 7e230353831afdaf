/*
 * Builds a request that removes the navigation link between two entities and hands it to the
 * stream context. After Initialize, RemoveAssociation checks two provider features. It scans the
 * from-table's columns for its key type and for the referenced table and collection flag of the
 * requested navigation property, then reads the referenced table's key type. It fills Payload with
 * the version, format header, source id and a destination id that depends on the collection flag
 * and version. It passes Payload to context.ML with an ODataLinkCreator and itself as listener.
 */
using System;
using System.Resources;
using EvdeFen.Sql;

namespace ODataProvider {
  internal class RemoveAssociationOperation : ODataRequestBuilder, CommandBase, IOperationListener {
    #region Protected Instance Fields

    protected internal bool useLegacyPaths;

    #endregion

    #region Public Instance Methods

    public String GetDescription() {
      return "";
    }

    public void Execute(IStreamContext context) {
      Initialize(context);
      RemoveAssociation(context);
    }

    public void RemoveAssociation(IStreamContext context) {
      bool canRemove = Connection.HasPermission(ProviderFeature.S);
      bool canModify = Connection.HasPermission(ProviderFeature.m);
      if (!canRemove || !canModify) {
        throw ErrorFactory.N("RemoveAssociation", "The provider does not allow the \"{0}\" operation.", "RemoveAssociation");
      }
      String fromTable = Session.pp("fromtable");
      ColumnInfo[] columns = HashUtil.o(Connection, fromTable);
      String fromKeyType = "";
      String toKeyType = "";
      String refTable = "";
      String navProperty = context.pp("tonavigationproperty");
      bool isCollection = false;
      String refPath, fromPath;
      bool convertToGmt;
      double version;
      // Key columns are never tested as navigation columns. If several key columns exist, the last
      // one's type is kept.
      for (int i = 0; i < columns.Length; i++) {
        if (columns[i].GetIsKey()) {
          fromKeyType = columns[i].GetExtraInfo("other:internaldatatype");
        }
        else if (StringUtil.Tx(columns[i].GetExtraInfo("other:isnavigation"), false) && StringUtil.TL(columns[i].GetExtraInfo("other:internalcolumnname"), navProperty)) {
          refTable = columns[i].GetExtraInfo("other:navgationreftable");
          isCollection = StringUtil.Tx(columns[i].GetExtraInfo("other:naviscollection"), false);
        }
      }
      // Fails when no navigation column matched tonavigationproperty, because the reference table
      // is then unknown.
      if (StringUtil.Nm(refTable)) {
        throw new ConnectorException("500", "Unable to remove an association on [" + navProperty + "]. Could not identify a matching EntitySet to reference the existing entity from.");
      }
      if (StringUtil.Nm(Url)) {
        Url = Payload.Dq("url");
      }
      refPath = ODataRequestBuilder.BuildResourcePath(Url, refTable, context, useLegacyPaths);
      fromPath = ODataRequestBuilder.BuildResourcePath(Url, fromTable, context, useLegacyPaths);
      if (!(StringUtil.Nm(refTable))) {
        columns = HashUtil.o(Connection, refTable);
        // Unlike the from-table scan, the first key column found here wins.
        for (int j = 0; j < columns.Length; j++) {
          if (columns[j].GetIsKey()) {
            toKeyType = columns[j].GetExtraInfo("other:internaldatatype");
            break;
          }
        }
      }
      // Equivalent to an OR: convertdatetimetogmt true wins, otherwise ConvertToGMT decides.
      convertToGmt = Connection.GetBoolProperty("convertdatetimetogmt", false) ? Connection.GetBoolProperty("convertdatetimetogmt", false) : Connection.GetBoolProperty("ConvertToGMT", false);
      version = GetODataVersionNumber();
      // The version is turned into text and any ',' is replaced with '.'. For example, 4.01
      // formatted as "4,01" is sent as "4.01".
      Payload.Lc("odataversion", (GetODataVersionNumber() + "").Replace(',', '.'));
      this.SetFormatHeader(Payload, HashUtil.N(context, fromTable, false));
      // An explicit UrlId replaces the computed form, fromPath(key)/.
      if (!(StringUtil.Nm(context.pp("UrlId")))) {
        Payload.Lc("sourceid", context.pp("UrlId"));
      }
      else {
        Payload.Lc("sourceid", fromPath + "(" + FormatEntityKey(fromKeyType, context.pp("fromid"), version, "", convertToGmt, GetDateFormat(), GetDateTimeFormat(), this.GetDateTimeOffsetFormat(), "", true) + ")/");
      }
      Payload.Lc("destinationentityset", navProperty);
      // ToUrlId wins. Otherwise a collection below 4 gives navProperty(key) and a collection at 4
      // or above gives refPath(key)/. A single-valued property at 3 or below gives navProperty
      // alone. A single-valued property above 3, for example 4.0, sets no destinationid.
      if (!(StringUtil.Nm(context.pp("ToUrlId")))) {
        Payload.Lc("destinationid", context.pp("ToUrlId"));
      }
      else if (isCollection && version < 4) {
        Payload.Lc("destinationid", navProperty + "(" + FormatEntityKey(toKeyType, context.pp("toid"), version, "", convertToGmt, GetDateFormat(), GetDateTimeFormat(), this.GetDateTimeOffsetFormat(), "", true) + ")");
      }
      else if (isCollection && version >= 4) {
        Payload.Lc("destinationid", refPath + "(" + FormatEntityKey(toKeyType, context.pp("toid"), version, "", convertToGmt, GetDateFormat(), GetDateTimeFormat(), this.GetDateTimeOffsetFormat(), "", true) + ")/");
      }
      else if (!isCollection && version <= 3) {
        Payload.Lc("destinationid", navProperty);
      }
      context.ML(new ODataLinkCreator(), Payload, this);
    }

    /**
     * Converts a given 'id' to a valid odata id string as per the odata spec.
     */
    public String FormatEntityKey(String dataType, String value, double version, String format, bool convertToGmt, String dateFormat, String dateTimeFormat, String dateTimeOffsetFormat, String extra, bool flag) {
      return ODataFormatter.FormatLiteralWithFormats(dataType, value, version, format, convertToGmt, dateFormat, dateTimeFormat, dateTimeOffsetFormat, extra, flag);
    }

    /// <summary>
    /// The row's content is ignored; each callback only calls Session.pY.
    /// </summary>
    public void ProcessEntry(DataRow2 row) {
      Session.pY();
    }

    #endregion
  }
}
