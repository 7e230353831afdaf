/*
 * Base for relative date ranges: subclasses give a name and start and end values, formatted
 * through Context and scaled by Amount where used.
 */
using EvdeFen.Sql;

namespace SqlFunctions
{
	//基类
	internal abstract class DateLiteral
	{
		protected internal DateLiteral(IDataContext a)
		{
			Context = a;
		}

		public abstract string LiteralName();

		public abstract SqlValueExpression StartValue();

		public abstract SqlValueExpression EndValue();

		protected internal void SetAmount(int a)
		{
			Amount = a;
		}

		protected internal IDataContext Context;

		protected internal int Amount;
	}
}
