using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("System.Data.CData.GoogleAnalytics.Tests")]
