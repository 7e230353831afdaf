/*
 * Resolves a function name to the type that implements it. On first use it builds a single static
 * table from names to types, guarded so that only one thread fills it, and later calls read that
 * table without locking. A name found in the table returns its type; any other name is handed to
 * TypeFallbackResolver.U and that answer is returned as is.
 */
using System;
using EvdeFen.Sql;

namespace DataAccess
{
    internal class FunctionTypeResolver
    {

public static Type GetFunctionType(string name)
{
 // First check skips the lock once the table exists, keeping the common lookup path lock-free.
 if (functionTypes == null)
 {
  lock (syncRoot)
  {
   // Second check inside the lock stops a thread that waited on syncRoot from rebuilding a table
   // another thread has just finished.
   if (functionTypes == null)
   {
    // Entries go into a local map, and functionTypes is assigned only after every entry has been
    // added.
    KeyValueMap<string,Type> map = new KeyValueMap<string,Type>();
    // Each key carries the shared prefix and, for several functions, a trailing 2 that is part of
    // the key, so ABS2 and ABS are different keys here.
    map.x("MELMETRO.FORMATTERS.ABS2", typeof(AbsFunction2));
    map.x("MELMETRO.FORMATTERS.ACOS", typeof(AcosFunction2));
    map.x("MELMETRO.FORMATTERS.ASCII", typeof(AsciiFunction2));
    map.x("MELMETRO.FORMATTERS.ASIN", typeof(AsinFunction2));
    map.x("MELMETRO.FORMATTERS.ATAN", typeof(AtanFunction2));
    map.x("MELMETRO.FORMATTERS.ATN2", typeof(Atan2Function2));
    map.x("MELMETRO.FORMATTERS.CEILING2", typeof(CeilingFunction2));
    map.x("MELMETRO.FORMATTERS.CHAR2", typeof(CharFunction2));
    map.x("MELMETRO.FORMATTERS.CHARINDEX", typeof(CharIndexFunction2));
    map.x("MELMETRO.FORMATTERS.CONCAT", typeof(ConcatFunction2));
    map.x("MELMETRO.FORMATTERS.CONTAINS2", typeof(ContainsFunction2));
    map.x("MELMETRO.FORMATTERS.COS", typeof(CosFunction2));
    map.x("MELMETRO.FORMATTERS.COT", typeof(CotFunction2));
    map.x("MELMETRO.FORMATTERS.CURRENT_DATE", typeof(CurrentDateFunction2));
    map.x("MELMETRO.FORMATTERS.CURRENT_TIMESTAMP", typeof(CurrentTimestampFunction2));
    // From here several names map to types with short names that follow no pattern; these entries
    // are what tie those function names to their types.
    map.x("MELMETRO.FORMATTERS.DATEADD2", typeof(gJc));
    map.x("MELMETRO.FORMATTERS.DATEDIFF2", typeof(gJR));
    map.x("MELMETRO.FORMATTERS.DATEFROMPARTS", typeof(gJE));
    map.x("MELMETRO.FORMATTERS.DATENAME", typeof(gJA));
    map.x("MELMETRO.FORMATTERS.DATEPART", typeof(gJU));
    map.x("MELMETRO.FORMATTERS.DATETIME2FROMPARTS", typeof(gJz));
    map.x("MELMETRO.FORMATTERS.DATETIMEFROMPARTS", typeof(gMn));
    map.x("MELMETRO.FORMATTERS.DAY2", typeof(DayFunction2));
    map.x("MELMETRO.FORMATTERS.DEGREES", typeof(DegreesFunction2));
    map.x("MELMETRO.FORMATTERS.EOMONTH", typeof(gMS));
    map.x("MELMETRO.FORMATTERS.ENDSWITH2", typeof(gMg));
    map.x("MELMETRO.FORMATTERS.EXP", typeof(ExpFunction2));
    map.x("MELMETRO.FORMATTERS.EXPR2", typeof(ExprFunction2));
    map.x("MELMETRO.FORMATTERS.FLOOR2", typeof(FloorFunction2));
    map.x("MELMETRO.FORMATTERS.FORMAT", typeof(gMW));
    map.x("MELMETRO.FORMATTERS.GETDATE", typeof(gMX));
    map.x("MELMETRO.FORMATTERS.GETUTCDATE", typeof(gMH));
    map.x("MELMETRO.FORMATTERS.INDEXOF", typeof(gMt));
    map.x("MELMETRO.FORMATTERS.ISDATE", typeof(gMb));
    map.x("MELMETRO.FORMATTERS.ISNULL", typeof(IsNullFunction2));
    map.x("MELMETRO.FORMATTERS.JSON_EXTRACT", typeof(JsonExtractFunction2));
    map.x("MELMETRO.FORMATTERS.LEFT", typeof(LeftFunction2));
    map.x("MELMETRO.FORMATTERS.LEN", typeof(gMA));
    map.x("MELMETRO.FORMATTERS.LOG", typeof(LogFunction2));
    map.x("MELMETRO.FORMATTERS.LOG10", typeof(Log10Function2));
    map.x("MELMETRO.FORMATTERS.LOWER", typeof(LowerFunction2));
    map.x("MELMETRO.FORMATTERS.LTRIM", typeof(gYo));
    map.x("MELMETRO.FORMATTERS.MONTH2", typeof(MonthFunction2));
    map.x("MELMETRO.FORMATTERS.NCHAR", typeof(gYg));
    map.x("MELMETRO.FORMATTERS.PATINDEX", typeof(PatIndexFunction2));
    map.x("MELMETRO.FORMATTERS.PI", typeof(PiFunction2));
    map.x("MELMETRO.FORMATTERS.POWER", typeof(PowerFunction2));
    map.x("MELMETRO.FORMATTERS.QUOTENAME", typeof(gYI));
    map.x("MELMETRO.FORMATTERS.RADIANS", typeof(RadiansFunction2));
    map.x("MELMETRO.FORMATTERS.RAND2", typeof(RandFunction2));
    map.x("MELMETRO.FORMATTERS.REPLACE2", typeof(gYP));
    map.x("MELMETRO.FORMATTERS.REPLICATE", typeof(gYX));
    map.x("MELMETRO.FORMATTERS.REVERSE", typeof(ReverseFunction2));
    map.x("MELMETRO.FORMATTERS.RIGHT", typeof(RightFunction2));
    map.x("MELMETRO.FORMATTERS.ROUND2", typeof(RoundFunction2));
    map.x("MELMETRO.FORMATTERS.RTRIM", typeof(gYd));
    map.x("MELMETRO.FORMATTERS.SIGN", typeof(SignFunction2));
    map.x("MELMETRO.FORMATTERS.SIN", typeof(SinFunction2));
    map.x("MELMETRO.FORMATTERS.SMALLDATETIMEFROMPARTS", typeof(gYM));
    map.x("MELMETRO.FORMATTERS.SOUNDEX", typeof(gYY));
    map.x("MELMETRO.FORMATTERS.SPACE", typeof(gYc));
    map.x("MELMETRO.FORMATTERS.SQRT2", typeof(SqrtFunction2));
    map.x("MELMETRO.FORMATTERS.SQUARE", typeof(SquareFunction2));
    map.x("MELMETRO.FORMATTERS.STARTSWITH2", typeof(gYA));
    map.x("MELMETRO.FORMATTERS.STR", typeof(StrFunction2));
    map.x("MELMETRO.FORMATTERS.STUFF", typeof(gYz));
    map.x("MELMETRO.FORMATTERS.SUBSTRING2", typeof(gcn));
    map.x("MELMETRO.FORMATTERS.SYSDATETIME", typeof(gco));
    map.x("MELMETRO.FORMATTERS.SYSUTCDATETIME", typeof(gcl));
    map.x("MELMETRO.FORMATTERS.TAN", typeof(TanFunction2));
    map.x("MELMETRO.FORMATTERS.TIMEFROMPARTS", typeof(TimeFromParts));
    // TRIM2, UPPER and YEAR2 map to types named without the Function2 suffix; the key, not the
    // type name, decides the lookup.
    map.x("MELMETRO.FORMATTERS.TRIM2", typeof(Trim));
    map.x("MELMETRO.FORMATTERS.TOSTRING", typeof(ToStringFunction));
    map.x("MELMETRO.FORMATTERS.UNICODE", typeof(Unicode2));
    map.x("MELMETRO.FORMATTERS.UPPER", typeof(Upper));
    map.x("MELMETRO.FORMATTERS.XML_EXTRACT", typeof(XmlExtract));
    map.x("MELMETRO.FORMATTERS.YEAR2", typeof(Year));
    functionTypes=map;
   }
  }
 }
 // Table lookup first; a miss, meaning any name not listed above, goes to the fallback resolver.
 if (functionTypes.ContainsKey(name)) return functionTypes.J(name);
 return TypeFallbackResolver.U(name);
}
/// <summary>
/// Null until the first call builds it; no code here replaces it afterwards, so lookups only read
/// it.
/// </summary>
private static KeyValueMap<string,Type> functionTypes=null;
/// <summary>
/// Lock object used only while building the table; lookups never take it.
/// </summary>
private static object syncRoot=new object();
}
}
