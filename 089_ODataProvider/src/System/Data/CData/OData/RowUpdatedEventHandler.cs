using System;
using System.Data.Common;

namespace System.Data.CData.OData {
    ///<summary>
    ///Represents the method that handles the RowUpdated event of a JSONDataAdapter.
    ///@param sender
    ///@param e
    ///@since 8.0.3
    ///</summary>
    public delegate void RowUpdatedEventHandler(Object sender, RowUpdatedEventArgs e);
}
