namespace DataAccess
{
	/// <summary>The resolver of an operation's type by its name that the script engine is made with (CoreOperationResolver, the
	/// core operations, or the connection's MIRORELKnownOperations type; 087's DataSource) and that a queued event carries as its
	/// callback; the files in the build name no member of it.</summary>
	internal interface ITypeResolver
	{
	}
}
