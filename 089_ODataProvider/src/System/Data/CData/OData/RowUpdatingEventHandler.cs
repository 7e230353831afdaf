using System;
using System.Data.Common;

namespace System.Data.CData.OData {
    ///<summary>
    ///Represents the method that handles the RowUpdatingEvent of a JSONDataAdapter.
    ///@param sender
    ///@param e
    ///@since 8.0.3
    ///</summary>
    public delegate void RowUpdatingEventHandler(Object sender, RowUpdatingEventArgs e);
}
