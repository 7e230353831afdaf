using System.Collections.Generic;

namespace System.Data.CData.OData {
    /// <summary>
    /// Names from ListViews are the ones GetView accepts. The view comes back as SQL text that
    /// still has to be parsed.
    /// </summary>
    public interface IUserDefinedViewsStore {
        /// <summary>
        /// Return the list of views
        /// </summary>
        /// <returns> the list of views.</returns>
        List<string> ListViews();
        /// <summary>
        /// Return the string defining the view in SQL
        /// </summary>
        /// <param name="name">the name of the view</param>
        /// <returns>the string defining the view in SQL</returns>
        /// <since>9.0.3</since>
        string GetView(string name);
    }
}
