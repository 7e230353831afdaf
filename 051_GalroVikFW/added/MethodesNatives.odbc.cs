using System;
using System.Runtime.InteropServices;

namespace GalroVik.FW.Win
{
    /// <summary>
    /// The ODBC data sources' administrator (the connection editor, 042).
    /// </summary>
    public static partial class MethodesNatives
    {
        [DllImport("odbccp32.dll")]
        public static extern bool SQLManageDataSources(IntPtr hwndParent);
    }
}
