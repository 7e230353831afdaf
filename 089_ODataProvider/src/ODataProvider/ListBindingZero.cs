namespace ODataProvider
{
	internal sealed class ListBindingZero : EdiInterchangeWriter
	{
		//------------------------------------------------------------------------------

		////  <summary> *
		////  * Constructor </summary>
		////  * <param name="key">       the object identifying the value to be returned </param>
		////  * <param name="defaultValue">  the value to be returned if no value is </param>
		////  *                   associated with the key 
		////  * </param>
		public ListBindingZero(object key, object defaultValue)
				: base(key, defaultValue)
		{
				// Passes 0 to na after the base constructor has run.
				na(0);
		}
	}
}
