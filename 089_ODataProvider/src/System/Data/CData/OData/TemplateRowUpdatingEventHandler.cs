/*
 * Internal handler signature taking a sender and TemplateRowUpdatingEventArgs.
 */
using System;
using System.Data.Common;

namespace System.Data.CData.OData {
    internal delegate void TemplateRowUpdatingEventHandler(Object sender, TemplateRowUpdatingEventArgs e);
}
