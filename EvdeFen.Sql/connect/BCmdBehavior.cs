namespace EvdeFen.Sql
{
	/// <summary>
	/// The behaviours of a command as the engine passes them around as an int (the execution mode): the values
	/// of System.Data.CommandBehavior, which the provider's commands hand over as they are.
	/// </summary>
	public enum BCmdBehavior
	{
		DEFAULT = (int)System.Data.CommandBehavior.Default,
		SCHEMA_ONLY = (int)System.Data.CommandBehavior.SchemaOnly
	}
}
