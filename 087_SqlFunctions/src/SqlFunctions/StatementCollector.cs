/*
 * Collects the rows handed to it as statements, making each row writable as it is added.
 */
using EvdeFen.Sql;

namespace SqlFunctions
{
	internal class StatementCollector : FeedSink
	{
        public void AddStatement(DataRow2 row)
        {
            ((MirorelItemAdapter)row).SetWritable(true);
            statements.Add(row);
            count++;
        }
        
        /* package internal */ internal ItemList<DataRow2> GetStatements()
        {
            return statements;
        }
        
        /* package internal */ internal ItemList<DataRow2> TakeStatements()
        {
            // Hands the current list to the caller and starts an empty one, whereas GetStatements
            // returns the live list.
            ItemList<DataRow2> fs = statements;
            statements = new ItemList<DataRow2>();
            return fs;
        }

        private ItemList<DataRow2> statements = new ItemList<DataRow2>();

		private int count = 0;
	}
}
