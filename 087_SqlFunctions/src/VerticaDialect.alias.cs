// VerticaMetadataProvider's dialect (and 089's VerticaDataAccess's) is named by no other file: it is the dialect of ANSI
// double-quoted names and @ parameters that the provider writes its names with (EncodeIdentifier(name, "\"", "\"")),
// AnsiIdentifierDialect, which stands in the build and which no other file names.
global using VerticaDialect = SqlFunctions.AnsiIdentifierDialect;
