using System;
using System.Collections;
using MelmeTro;
namespace OAuthClient
{
    /************************************************************************
    * This can be used to write rows to a table.  It can be subclassed to *
    * provide a filter to add/delete/change values in the output. *
    ************************************************************************/
    internal class ContextRowWriter : IMessageSink
    {

        private string columnPrefix;

        /// <summary>
        /// Context the rows are pushed to.
        /// </summary>
        protected internal MelmeTro.MIRORELContext Context;

        /// <summary>
        /// hashtable indexing the columns for each row.
        /// This is only necessary/written out with the first row.
        /// </summary>
        protected internal HeaderCollection KeyIndex;

        /// <summary>
        /// Current row being built.
        /// </summary>
        protected internal ItemList2 Values;

        private bool includeRowIndex;

        private bool noNameColumns;

        private int rowCount;

        /// <summary>
        /// A replacement mapping for column names.
        /// </summary>
        private ITextTransform transform;

        /// <summary>
        /// Any exception that occurred while pushing an item
        /// out to the context.
        /// </summary>
        public MIRORELException LastError;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="context">Context.</param>
        public ContextRowWriter(MIRORELContext context) : this(context, false)
        {
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="context">Context.</param>
        /// <param name="includeVIndex">True to include a column in the table
        /// that will contain the vector value.</param>
        public ContextRowWriter(MIRORELContext context, bool includeVIndex) : this(context, includeVIndex, false, null)
        {
        }

        protected internal bool LowercaseNames = true;

        public ContextRowWriter(MIRORELContext param, bool includeVIndex, bool nonameColumns, string columnPrefix)
        {
            Context = param;
            Values = new ItemList2();
            rowCount = 0;
            includeRowIndex = includeVIndex;
            noNameColumns = nonameColumns;
            this.columnPrefix = columnPrefix;
        }

        /// <summary>
        /// Adds a column to be written out with the row.
        /// The row is written by ClearMessages() when it is complete.
        /// </summary>
        /// <param name="s">Column value being added.</param>
        public virtual void SinkMessage(string s)
        {
            Values.Add(s);
        }

        /// <summary>
        /// Called to write out an entire row.
        /// </summary>
        public virtual void ClearMessages()
        {
            if (!EnsureKeyIndex())
            {
                if (includeRowIndex)
                {
                    Values.Add("" + ++rowCount);
                }
                // Write out the row.
                try
                {
                    MIRORELItem item = Context.GetOutputItem();
                    item.UseVectorItem(true);
                    item.SetKeyIndex((Hashtable)KeyIndex);
                    item.SetValues(Values);
                    Context.PushItem();
                }
                catch (MIRORELException e)
                {
                    LastError = e;
                }
            }
            Values = new ItemList2();
        }

        /// <summary>
        /// Checks if the row is the first row, and if so, builds the hashtable
        /// of the column values.
        /// </summary>
        /// <returns>True if the row was used as the header row.</returns>
        protected internal bool EnsureKeyIndex()
        {
            if (KeyIndex == null)
            {
                KeyIndex = new HeaderCollection();
                int colIdx = 0;
                foreach (object o in Values)
                {
                    string colName = o.ToString();
                    if (LowercaseNames)
                    {
                        colName = colName.ToLower();
                    }
                    if (transform != null)
                    {
                        colName = transform.TransformText(colName);
                    }
                    if (noNameColumns)
                    {
                        colName = "Col" + (colIdx);
                    }

                    if (columnPrefix != null)
                    {
                        colName = columnPrefix + colName;
                    }
                    KeyIndex.t(colName, colIdx++);
                }

                if (includeRowIndex)
                {
                    KeyIndex.t("rows@next", colIdx);
                }
                return !noNameColumns;
            }
            return false;
        }
    }
}
