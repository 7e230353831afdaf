namespace App.Views
{
    /// <summary>
    /// The connection's SQL syntax: each entry's text, the join kind and the reset to the kind's defaults; the
    /// connection editor's OK records them.
    /// </summary>
    internal sealed partial class SyntaxeSqlView
    {
        internal SyntaxeSqlView(ConnectionSettingsVM connectionSettings)
        {
            InitializeComponent();
            DataContext = connectionSettings;
        }
    }
}
