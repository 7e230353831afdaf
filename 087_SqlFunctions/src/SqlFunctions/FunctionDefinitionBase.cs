/*
 * Empty base class with only a public parameterless constructor.
 */
namespace SqlFunctions
{
	internal class FunctionDefinitionBase
	{
		public FunctionDefinitionBase()
		{
		}
	}

}
