// The driver's tests reach its internal classes (the SQL rewriters and type mappers).
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("System.Data.CData.OData.Tests")]
