// The tests reach the connectors, which are internal (GenerateAssemblyInfo is off, so the attribute is written here).
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("MyDatabase.Data.Tests")]
