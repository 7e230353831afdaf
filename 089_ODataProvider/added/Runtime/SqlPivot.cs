// SqlPivot, the name under which SQLToResult and StringSplitReader cast the pivot of a table they
// copy without it, is the engine's SqlPIVOT.
global using SqlPivot = EvdeFen.Sql.SqlPIVOT;
