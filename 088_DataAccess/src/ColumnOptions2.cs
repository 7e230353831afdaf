/*
 * Holds one column's name, its two types and a flag, lets callers override the current and
 * invariant cultures, and caches the RealDB provider setting on first use.
 */
namespace DataAccess {
    using System;
    using EvdeFen.Sql;

    /// <summary>
    /// Column options.
    /// </summary>
    partial class ColumnOptions2 {
        private String name;
        private System.Type clrType;
        private System.Type otherType;
        /// <summary>
        /// Null until IsRealDb first runs; after that it holds the cached answer.
        /// </summary>
        private System.Nullable<bool> isRealDb;
        private bool flag;
        private System.Globalization.CultureInfo currentCulture = null;
        private System.Globalization.CultureInfo invariantCulture = null;

        public String GetName() {
            return name;
        }

        public void SetName(String arg) {
            name = arg;
        }
        public System.Type GetClrType() {
            return clrType;
        }
        public System.Type GetOtherType() {
            return otherType;
        }
        public System.Globalization.CultureInfo GetCurrentCulture() {
            // A null field falls back to the framework culture read at call time, so passing null
            // to the setter restores the default.
            if (currentCulture == null)
                return System.Globalization.CultureInfo.CurrentCulture;
            return currentCulture;
        }
        public void SetCurrentCulture(System.Globalization.CultureInfo value) {
            currentCulture = value;
        }
        public System.Globalization.CultureInfo GetInvariantCulture() {
            if (invariantCulture == null)
                return System.Globalization.CultureInfo.InvariantCulture;
            return invariantCulture;
        }
        public void SetInvariantCulture(System.Globalization.CultureInfo value) {
            invariantCulture = value;
        }
        public bool IsRealDb() {
            // The RealDB setting is read and checked against "TRUE" through StringUtil.Iq only
            // once; later calls return the stored value even if the setting changes.
            if (isRealDb == null)
                isRealDb = new System.Nullable<bool>(StringUtil.Iq(ProviderSettings.GetPropertyValue("RealDB"), "TRUE"));
            return (bool)isRealDb;
        }
        public void SetFlag(bool arg) {
            flag = arg;
        }
        public bool GetFlag() {
            return flag;
        }
    }
}
