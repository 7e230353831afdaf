using EvdeFen.Sql;

namespace DataAccess
{
    /// <summary>
    /// sys_connection_props and sys_connection_properties (MetadataDataAccess.cs's system table lookup makes them as SEI): the
    /// connection properties of a platform's catalog (ProviderSettings.GetStoreHandle, "ado" by default) with their values,
    /// sensitive ones masked. It follows 087's ConnectionPropertiesTable (engine_metadata_tables.cs) under 088's names:
    /// IsLicenseProperty is IsInternalProperty (rtk, oemkey), the sensitive and masked lists are IsMaskedConnectionProperty's
    /// secret keys and IsEncryptedProperty's password keys, GetInValues is GetFilterValues.
    /// </summary>
    internal sealed class SEI : MetadataTable
    {
        public static readonly int NameOrdinal = 0;
        public static readonly int ShortDescriptionOrdinal = 1;
        public static readonly int TypeOrdinal = 2;
        public static readonly int ValuesOrdinal = 3;
        public static readonly int DefaultOrdinal = 4;
        public static readonly int CategoryOrdinal = 5;
        public static readonly int RequiredOrdinal = 6;
        public static readonly int ValueOrdinal = 7;
        public static readonly int IsSessionPropertyOrdinal = 8;
        public static readonly int SensitivityOrdinal = 9;
        public static readonly int PropertyNameOrdinal = 10;
        public static readonly int OrdinalPositionOrdinal = 11;
        public static readonly int CatalogOrdinalPositionOrdinal = 12;
        public static readonly int HierarchyOrdinal = 13;
        public static readonly int VisibleOrdinal = 14;
        public static readonly int EtcOrdinal = 15;
        public static readonly int PlatformOrdinal = 16;
        public static readonly int AliasOrdinal = 17;
        public static readonly int UserCredentialOrdinal = 18;

        public SEI() : base("sys_connection_props") { }

        public override void InitializeColumns()
        {
            ColumnOffset = 19;
            ExtraColumns = new ColumnDefinition[0];

            Columns = new ColumnInfo[ColumnOffset + ExtraColumns.Length];

            Columns[  NameOrdinal] = CreateStringColumn(  NameOrdinal, "Name", 255);
            Columns[  ShortDescriptionOrdinal] = CreateStringColumn(  ShortDescriptionOrdinal, "ShortDescription", 2000);
            Columns[  TypeOrdinal] = CreateStringColumn(  TypeOrdinal, "Type", 255);
            Columns[  ValuesOrdinal] = CreateStringColumn(  ValuesOrdinal, "Values", 2000);
            Columns[  DefaultOrdinal] = CreateStringColumn(  DefaultOrdinal, "Default", 2000);
            Columns[  CategoryOrdinal] = CreateStringColumn(  CategoryOrdinal, "Category", 255);
            Columns[  RequiredOrdinal] = CreateColumn(  RequiredOrdinal, "Required", false);
            Columns[  ValueOrdinal] = CreateStringColumn(  ValueOrdinal, "Value", 2000);
            Columns[  IsSessionPropertyOrdinal] = CreateStringColumn(  IsSessionPropertyOrdinal, "IsSessionProperty", 255);
            Columns[  SensitivityOrdinal] = CreateStringColumn(  SensitivityOrdinal, "Sensitivity", 255);
            Columns[  PropertyNameOrdinal] = CreateStringColumn(  PropertyNameOrdinal, "PropertyName", 255);
            Columns[  OrdinalPositionOrdinal] = CreateIntegerColumn(  OrdinalPositionOrdinal, "Ordinal");
            Columns[  CatalogOrdinalPositionOrdinal] = CreateIntegerColumn(  CatalogOrdinalPositionOrdinal, "CatOrdinal");
            Columns[  HierarchyOrdinal] = CreateStringColumn(  HierarchyOrdinal, "Hierarchy", 255);
            Columns[  VisibleOrdinal] = CreateColumn(  VisibleOrdinal, "Visible", false);
            Columns[  EtcOrdinal] = CreateStringColumn(  EtcOrdinal, "ETC", 2000);
            Columns[  PlatformOrdinal] = CreatePseudoColumn(  PlatformOrdinal, "platform", 20);
            Columns[  AliasOrdinal] = CreateStringColumn(  AliasOrdinal, "alias", 2000);
            Columns[  UserCredentialOrdinal] = CreateColumn(  UserCredentialOrdinal, "usercredential", false);

            base.InitializeColumns();
        }

        public override ItemList2<ConnectionProperties2> QueryRows(IDataAccess da, SqlQueryStatement request, QueryParameterCollection parms)
        {
            ProviderConnection conn = (ProviderConnection)((MetadataDataAccess)da).GetConnection();
            ItemList2<ConnectionProperties2> qvd = new ItemList2<ConnectionProperties2>();

            ConnectionProperties2 dataRow;
            // The platform filter defaults to "ado" when absent, and it selects which property
            // list ProviderSettings.GetStoreHandle supplies.
            string lp = StringUtil.IsNullOrEmpty(GetFilterValue(request, "platform", parms)) ? "ado" : GetFilterValue(request, "platform", parms);

            bool sessionProps = StringUtil.ToBool(GetFilterValue(request, "IsSessionProperty", parms), false);
            // With IsSessionProperty true, only entries whose field 13 parses as true are listed,
            // each with a fixed description, type String and Visible false; the Visible filter is
            // ignored on this path.
            if (sessionProps)
            {
                RowReader iter = ProviderSettings.GetStoreHandle(lp);
                if (iter == null) return new ItemList2<ConnectionProperties2>();

                while (iter.Advance())
                {
                    if (StringUtil.ToBool(iter.GetValue(13), false))
                    {
                        string name = iter.GetValue(0);
                        // Session property values are returned unmasked.
                        string val = conn.GetConnectionProperty(name);

                        ObjectList metadataRow = new ObjectList(Columns.Length);
                        metadataRow.D(Columns.Length);

                        metadataRow.S(NameOrdinal, name);
                        metadataRow.S(ShortDescriptionOrdinal, "This is a session property, used to save information about this connection.");
                        metadataRow.S(TypeOrdinal, "String");
                        metadataRow.S(ValuesOrdinal, "");
                        metadataRow.S(DefaultOrdinal, "");
                        metadataRow.S(CategoryOrdinal, "");
                        metadataRow.S(RequiredOrdinal, "false");
                        metadataRow.S(ValueOrdinal, val);
                        metadataRow.S(IsSessionPropertyOrdinal, "true");
                        metadataRow.S(SensitivityOrdinal, null);
                        metadataRow.S(PropertyNameOrdinal, name);
                        metadataRow.S(OrdinalPositionOrdinal, null);
                        metadataRow.S(CatalogOrdinalPositionOrdinal, null);
                        metadataRow.S(HierarchyOrdinal, null);
                        metadataRow.S(VisibleOrdinal, "false");
                        metadataRow.S(EtcOrdinal, null);
                        metadataRow.S(AliasOrdinal, "");
                        metadataRow.S(UserCredentialOrdinal, "false");

                        dataRow = new MirorelItemView(new DataItem("", new MirorelItem(false, ColumnIndex, metadataRow, null)), true);
                        qvd.Add(dataRow);
                    }
                }
            }
            else
            {
                string[] visibilities = GetFilterValues(request, "Visible", parms);

                RowReader iter = ProviderSettings.GetStoreHandle(lp);
                if (iter == null) return new ItemList2<ConnectionProperties2>();
                
                string[] iswlist = null;
                // For the apiserver platform the "RTK" property is listed even if it is a license
                // property and regardless of the Visible filter.
                if (StringUtil.Iq("apiserver", lp))
                {
                    iswlist = new string[] { "RTK" };
                }
                while (iter.Advance())
                {
                    string name = iter.GetValue(0);
                    bool isSP = StringUtil.ToBool(iter.GetValue(13), false);
                    // License properties are hidden unless they are on the apiserver list above.
                    if (!conn.IsInternalProperty(name) || (iswlist != null && StringUtil.IG(iswlist, name) != -1))
                    {
                        string val;
                        // Session properties always show their real value; other properties show
                        // it only when neither sensitive nor masked-value, otherwise "*****" is
                        // returned instead.
                        if (isSP || !conn.IsMaskedConnectionProperty(name) && !conn.IsEncryptedProperty(name))     //  a session property or a non-sensitive one
                        {
                            val = conn.GetConnectionProperty(name);
                        }
                        else
                        {
                            val = "*****";
                        }

                        // With no Visible filter every row passes; otherwise the entry's
                        // visibility flag, as "true" or "false", must be among the filter's IN
                        // values.
                        if (visibilities == null || StringUtil.IG(visibilities, iter.ReadFlag() ? "true" : "false") != -1 || (iswlist != null && StringUtil.IG(iswlist, name) != -1))
                        {
                            ObjectList metadataRow = new ObjectList(Columns.Length);
                            metadataRow.D(Columns.Length);

                            // The Name column takes field 1 of the entry while PropertyName takes
                            // field 0, so the two can differ.
                            metadataRow.S(NameOrdinal, iter.GetValue(1));
                            metadataRow.S(ShortDescriptionOrdinal, iter.GetValue(5));
                            metadataRow.S(TypeOrdinal, iter.GetValue(2));
                            metadataRow.S(ValuesOrdinal, iter.GetValue(4));
                            metadataRow.S(DefaultOrdinal, iter.GetValue(3));
                            metadataRow.S(CategoryOrdinal, iter.GetValue(7));
                            metadataRow.S(RequiredOrdinal, iter.GetValue(6));
                            metadataRow.S(ValueOrdinal, val);
                            metadataRow.S(IsSessionPropertyOrdinal, iter.GetValue(13));
                            metadataRow.S(SensitivityOrdinal, iter.GetValue(9));
                            metadataRow.S(PropertyNameOrdinal, name);
                            string ratk = iter.GetValue(10);
                            // Empty ordinal fields become null so the integer columns are not
                            // given empty text.
                            metadataRow.S(OrdinalPositionOrdinal, StringUtil.IsNullOrEmpty(ratk)? null : ratk);
                            string batk = iter.GetValue(11);
                            metadataRow.S(CatalogOrdinalPositionOrdinal, StringUtil.IsNullOrEmpty(batk)? null : batk);
                            metadataRow.S(HierarchyOrdinal, iter.GetValue(12));
                            metadataRow.S(VisibleOrdinal, iter.GetValue(8));
                            metadataRow.S(EtcOrdinal, iter.GetValue(14));
                            metadataRow.S(AliasOrdinal, iter.GetValue(15));
                            metadataRow.S(UserCredentialOrdinal, iter.GetValue(18));

                            dataRow = new MirorelItemView(new DataItem("", new MirorelItem(false, ColumnIndex, metadataRow, null)), true);
                            qvd.Add(dataRow);
                        }
                    }
                }
            }

            return qvd;
        }
    }

}
