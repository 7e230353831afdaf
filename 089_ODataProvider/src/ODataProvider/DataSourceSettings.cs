/*
 * Holds the settings for one data source: a name, two types, a cache switch, two cultures and a
 * real-database flag. While unset, the cultures read as the current culture and the invariant
 * culture; the flag is worked out on first request.
 */
namespace ODataProvider;

using System;
using System.Globalization;

internal class DataSourceSettings {
    private string name;
    
    private Type dataType;
    
    private Type sourceType;
    
    /// <summary>
    /// Null until IsRealDb first runs; after that it holds the answer, so later calls do not
    /// recompute it.
    /// </summary>
    private bool? realDb;
    
    private bool cacheEnabled;
    
    private System.Globalization.CultureInfo culture;
    
    private System.Globalization.CultureInfo fallbackCulture;
    
    public string GetName() {
        return name;
    }
    
    public void SetName(string value) {
        name = value;
    }
    
    public Type GetDataType() {
        return dataType;
    }
    
    public Type GetSourceType() {
        return sourceType;
    }
    
    public CultureInfo GetCulture() {
        if ((culture == null)) {
            return System.Globalization.CultureInfo.CurrentCulture;
        }
        return culture;
    }
    
    public void SetCulture(CultureInfo value) {
        culture = value;
    }
    
    public CultureInfo GetFallbackCulture() {
        if ((fallbackCulture == null)) {
            return System.Globalization.CultureInfo.InvariantCulture;
        }
        return fallbackCulture;
    }
    
    public void SetFallbackCulture(CultureInfo value) {
        fallbackCulture = value;
    }
    
    /// <summary>
    /// There is no setter for this flag, so the first computed value holds for the life of the
    /// object.
    /// </summary>
    public bool IsRealDb() {
        if ((realDb == null)) {
            realDb = new bool?(StringUtil.TL(ProviderInfo.j("RealDB"), "TRUE"));
        }
        return realDb.Value;
    }
    
    public void SetCacheEnabled(bool value) {
        cacheEnabled = value;
    }
    
    public bool IsCacheEnabled() {
        return cacheEnabled;
    }
}
