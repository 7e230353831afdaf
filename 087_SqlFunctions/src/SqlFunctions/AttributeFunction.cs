using System;

namespace SqlFunctions
{
	/// <summary> A function extractor that get the VALUE of a specific ATTRIBUTE from an item.
	/// 
	/// </summary>
    /// <info title="[item.attr]" descr="Gets the value of the attribute specified." /> 
	internal sealed class AttributeFunction :TableLoader
	{
		/// <summary> Evaluates the function for a particular evaluation context.</summary>
		public System.String Evaluate(System.String[] values, System.String[] parameters)
		{
			// Several values mean an array was used where one value was expected; the caller must
			// ask for name# or name#1.
			if (values.Length > 1)
			{
                //Adding this feature creates ambiguity at evaluation time when you use the "#"
                //if the attribute name contains the "#" since its used to & attain you can get a name
                //value pair
                throw ErrorFactory3.L("mirorel:evaluation", "An array was accessed as a value. Use name# to get the count, or name#1 to reference a value.");
			}
			else if (values.Length == 0 || values[0] == null)
			{
				// A null single value counts as a missing attribute, not an empty one.
				throw ErrorFactory3.L("mirorel:evaluation", "The value of the attribute could not be accessed: The attribute does not exist.");
			}
			else
			{
				return values[0];
			}
		}
		
		/// <summary> Returns an info string, the info should be a built in formatting xml function.</summary>
		public System.String GetInfoXml()
		{
			return "<mirorel:info title='[item.attr]' descr='Gets the value of the attribute specified.'/>";
		}
	}
}
