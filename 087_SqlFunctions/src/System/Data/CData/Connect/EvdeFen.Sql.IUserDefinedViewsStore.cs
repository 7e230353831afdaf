using System.Collections.Generic;
namespace System.Data.CData.Connect
{
	/// <summary>
	/// Provides user defined views by name.
	/// </summary>
	public interface IUserDefinedViewsStore
	{
		/// <summary>
		/// Lists the names of the available views.
		/// </summary>
		List<string> ListViews();
		/// <summary>
		/// Gets the definition of the named view.
		/// </summary>
		/// <param name="name">Name of the view</param>
		string GetView(string name);
	}
}
