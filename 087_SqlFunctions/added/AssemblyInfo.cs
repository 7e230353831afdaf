using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("System.Data.CData.Connect.Tests")]
