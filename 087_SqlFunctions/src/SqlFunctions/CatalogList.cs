/*
 * Keeps catalog descriptions in a ComparableList, adds lookup by position and by name, and exposes
 * each catalog's name as both its item name and its only field value.
 */
using System;

namespace SqlFunctions
{
	internal class CatalogList: ComparableList<EvdeFen.Sql.CatalogInfo>
	{
        public CatalogList(EvdeFen.Sql.CatalogInfo[] items) : base(items)
        {
        }

        public CatalogList() : base(new EvdeFen.Sql.CatalogInfo[0])
        {
        }

        public EvdeFen.Sql.CatalogInfo GetCatalog(int index)
        {
            return Y(index);
        }

        public EvdeFen.Sql.CatalogInfo[] ToArray()
        {
            return this.items.ToArray();
        }

        /// <summary>
        /// Returns the first index whose catalog name matches through StringUtil2.ch, or -1; an
        /// exception while reading an entry skips that entry rather than ending the scan.
        /// </summary>
        public int IndexOfCatalog(string name)
        {
            int count = a();
            for (int index = 0; index < count; index++)
            {
                try
                {
                    EvdeFen.Sql.CatalogInfo catalog = GetCatalog(index);
                    if (StringUtil2.ch(name, catalog.GetCatalogName()))
                    {
                        return index;
                    }
                }
                catch (Exception)
                { }
            }

            return -1;
        }

         override public int CompareItems(EvdeFen.Sql.CatalogInfo first, EvdeFen.Sql.CatalogInfo second)
        {
            // If either side is null, the pair compares as equal.
            if (first != null && second != null)
            {
                return r(first.GetCatalogName(), second.GetCatalogName());
            }
            else
            {
                return 0;
            }
        }

        protected override internal string GetItemName(EvdeFen.Sql.CatalogInfo item)
        {
            return item.GetCatalogName();
        }

        protected override internal string GetItemValue(EvdeFen.Sql.CatalogInfo item, string field) { return GetItemField(item, field); }
        /// <summary>
        /// Only a field matching "CatalogName" yields a value; any other field gives an empty
        /// string.
        /// </summary>
        protected internal string GetItemField(EvdeFen.Sql.CatalogInfo item, string field)
        {
            if (StringUtil2.ch("CatalogName", field))
            {
                return item.GetCatalogName();
            }
            else
            {
                return "";
            }
        }
    }
}
