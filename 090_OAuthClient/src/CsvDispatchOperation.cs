/*
 * Routes a CSV operation. In AggregateFiles mode only SELECT is allowed and it goes to
 * AggregateFileReader; otherwise the call goes by name to MELMETRO.CSVPROVIDEROPS. followed by the
 * item's Operation attribute.
 */
using System.Data;
using System.Web;
using System.IO;
using EvdeFen;
using MelmeTro;
namespace OAuthClient
{
	internal class CsvDispatchOperation : CsvOperationBase, MelmeTro.MIRORELOperation
	{
		public void Exec(MelmeTro.MIRORELContext context)
		{
			this.Initialize(context);
			if (CsvSettings.Create(context, this.Item, this.Connection.gH()).AggregateFiles)
			{
				if (this.Statement.GetStatementType() != EvdeFen.Sql.StatementType.SELECT)
				{
					throw ErrorMessages2.CreateException("500", "Invalid Query type with AggregateFile mode, only SELECT queries are supported.", new object[0]);
				}
				context.Call(new AggregateFileReader(), this.Item);
			}
			else
			{
				context.Call("MELMETRO.CSVPROVIDEROPS." + this.Item.GetAttr("Operation"), this.Item);
			}
		}
		public string Info()
		{
			return null;
		}
	}
}
