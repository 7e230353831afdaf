/*
 * Gives implementers a structural comparison built on Compare-NET-Objects. Comparer starts from a
 * default configuration, lets the implementer extend it through SetConfiguration, and then
 * compares this object with the other.
 */
using KellermanSoftware.CompareNetObjects;


namespace MyKernel.BI.Helper
{
    public interface IObjetComparable
    {
        void SetConfiguration(ComparisonConfig configurationACompleter);
        ComparisonResult Comparer(IObjetComparable objetAComparer)
        {
            var config = ComparisonConfigParDefaut();
            SetConfiguration(config);
            var compareLogic = ComparerObjets(this, objetAComparer, config);
            return compareLogic;
        }

        /// <summary>
        /// A null config falls back to the default one.
        /// </summary>
        static ComparisonResult ComparerObjets<T>(T objetAttendu, T objetAComparer, ComparisonConfig config = null)
        {
            var comparer = new CompareLogic(config ?? ComparisonConfigParDefaut()).Compare(objetAttendu, objetAComparer);
            return comparer;
        }
        
        static ComparisonConfig ComparisonConfigParDefaut()
        {
            // The default configuration reports at most 100 differences and skips members marked
            // with CompareIgnoreAttribute.
            return new ComparisonConfig
            {
                MaxDifferences = 100,
                AttributesToIgnore = { typeof(CompareIgnoreAttribute) }
            };
        }
    }

}
