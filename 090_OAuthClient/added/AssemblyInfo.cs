using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("System.Data.CData.REST.Tests")]
