// The tests reach the migration of the older diffusions, which is internal (GenerateAssemblyInfo is off, so the attribute is written here).
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("MyMessenger.BI.Tests")]
