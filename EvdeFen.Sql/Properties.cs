// The drivers share the engine's internal runtime helpers (SqlFunctions collections and text helpers).
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("System.Data.CData.Connect")]
