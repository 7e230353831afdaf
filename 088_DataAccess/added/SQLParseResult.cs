global using SQLParseResult = EvdeFen.Sql.SqlParser;

// SQLParseResult is the engine's SqlParser (a global using alias): SqlParser.Parse gives the parsed statement as a SqlParser,
// and CdcReplicatorBase.NormalizeSql reads its GetStatement().
