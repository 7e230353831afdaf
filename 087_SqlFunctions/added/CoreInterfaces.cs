namespace SqlFunctions
{
	internal interface IComparableValue
	{
	}

	internal interface IQuerySettings
	{
	}

	internal interface IRow
	{
	}

	internal interface ICondition
	{
	}

	internal interface ChildNode
	{
	}

	internal interface IAliasable
	{
	}

	internal interface ColumnNode
	{
	}

	internal interface DataRow2
	{
	}

	internal interface ConnectionProperties
	{
	}

	internal interface OperationBase
	{
	}

	internal interface FunctionLoader
	{
	}

	internal interface Formatter
	{
	}

	internal interface ContextLoader
	{
	}

	internal interface ICallbackInvoker
	{
	}

	internal interface IProviderHost
	{
	}

	internal interface IStatementContext
	{
	}

	internal interface IJoinCursor
	{
	}

	internal interface SourceNode
	{
	}

	internal interface CacheConnection
	{
	}
}
