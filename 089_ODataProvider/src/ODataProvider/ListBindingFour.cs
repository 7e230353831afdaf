namespace ODataProvider
{
	internal sealed class ListBindingFour : EdiInterchangeWriter
	{
		//------------------------------------------------------------------------------

		////  <summary> *
		////  * Constructor </summary>
		////  * <param name="key">        the object identifying the value to be returned </param>
		////  * <param name="defaultValue">   the value to be returned if no value is </param>
		////  *                    associated with the key 
		////  * </param>
		public ListBindingFour(object key, object defaultValue)
				: base(key, defaultValue)
		{
				// Passes 4 to na after the base constructor has run. The other ListBinding classes
				// differ only in this argument.
				na(4);
		}
	}
}
