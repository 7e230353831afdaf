/*
 * Accumulates, for one SQL text, the number of executions and a text fragment of JSON parameter
 * objects. BatchDataAccess places that fragment inside the batch request's parameters array. Each
 * AddParameters call appends one object and counts one execution, while IncrementCount counts an
 * execution that has no parameters.
 */
using EvdeFen.Sql;

namespace SqlFunctions
{
    internal sealed class BatchEntry
    {
        public BatchEntry(SqlParser ast)
        {
            this.parser = ast;
            this.parameters = new TextBuilder();
        }

        /// <summary>
        /// The count rises even when the collection is null or empty and nothing is appended, so
        /// the count can exceed the number of objects.
        /// </summary>
        public void AddParameters(QueryParameterCollection p)
        {
            BatchEntry.AppendParameters(this.parameters, p);
            this.count++;
        }

        public TextBuilder GetParameters()
        {
            return this.parameters;
        }

        public void IncrementCount()
        {
            this.count++;
        }

        public int GetCount()
        {
            return this.count;
        }

        private static void AppendParameters(TextBuilder b, QueryParameterCollection p)
        {
            if (p == null || p.Size() == 0)
            {
                return;
            }
            if (b.P() != 0)
            {
                b.oS(",");
                b.oS("\n    ");
            }
            b.oS("{\n    ");
            for (int i = 0; i < p.Size(); i++)
            {
                b.oS("  ");
                QueryParameter queryParameter = p.Get(i);
                string name = queryParameter.GetName();
                if (!StringUtil2.ge(name) && name[0] != '@')
                {
                    name = "@" + name;
                }
                // Values of types accepted by IsQuotedType are written without surrounding quotes;
                // all other values are wrapped in quotes.
                if (ResultReader.IsQuotedType(queryParameter.GetDataType()))
                {
                    b.oS(StringUtil2.om("\"{0}\": {{ \"dataType\": {1}, \"value\": {2} }}", new string[]
					{
						name,
						ResultReader.ToTypeCode(queryParameter.GetDataType()),
						StringUtil2.ce(queryParameter.GetValueAsString(), false)
					}, false));
                }
                else
                {
                    b.oS(StringUtil2.om("\"{0}\": {{ \"dataType\": {1}, \"value\": \"{2}\" }}", new string[]
					{
						name,
						ResultReader.ToTypeCode(queryParameter.GetDataType()),
						StringUtil2.ce(queryParameter.GetValueAsString(), false)
					}, false));
                }
                // A comma separates the entries but none follows the last one, so the object stays
                // valid JSON.
                if (i != p.Size() - 1)
                {
                    b.oS(",");
                }
                b.oS("\n    ");
            }
            b.oS("}");
        }

        private SqlParser parser;

        private TextBuilder parameters;

        private int count;
    }
}
