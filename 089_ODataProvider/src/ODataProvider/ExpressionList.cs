/*
 * Keeps a list of row values together with a row count and a version number, and flattens one
 * level of nesting when a value is itself a row collection. Copy goes through the virtual
 * CloneList, which rebuilds the list through the protected constructor by re-adding each value
 * with AddValue and carrying over the count and version. AppendRows adds another collection's
 * values and grows the row count by a scrambled form of that collection's count.
 */
using System;

namespace ODataProvider
{
    internal class ExpressionList : ItemList2<IRowValue>, IRowCollection
    {
        /// <summary>
        /// Shared by every instance; the initializer of instanceId reads and then increments it, so
        /// each new list, copies included, gets the next number.
        /// </summary>
        private static int instanceCounter = 0;
        private static long modulus = 4294967291L;
        private int rowCount;
        private int version;
        /// <summary>
        /// The version starts equal to the given count.
        /// </summary>
        public ExpressionList(int count)
        {
            rowCount = count;
            version = count;
        }
        /// <summary>
        /// AddValue is virtual, so a subclass override also runs while copying.
        /// </summary>
        protected ExpressionList(IRowCollection source)
        {
            foreach (IRowValue value in source)
            {
                AddValue(value);
            }
            rowCount = source.GetRowCount();
            version = source.GetVersion();
        }
        public int GetRowCount()
        {
            return rowCount;
        }
        public int GetVersion()
        {
            return version;
        }
        /// <summary>
        /// Only replaces the version number; no element is removed.
        /// </summary>
        public void RemoveAt(int newVersion)
        {
            version = newVersion;
        }
        protected virtual ExpressionList CloneList()
        {
            return new ExpressionList((IRowCollection)this);
        }
        public IRowCollection Copy()
        {
            return CloneList();
        }
        /// <summary>
        /// Flattens one level only: elements of a nested collection go through Add, so a collection
        /// inside it is stored as a single item.
        /// </summary>
        public virtual void AddValue(IRowValue value)
        {
            if (value is IRowCollection)
            {
                foreach (IRowValue element in (IRowCollection)value)
                {
                    Add(element);
                }
            }
            else
            {
                Add(value);
            }
        }
        public void InsertValue(IRowValue value)
        {
            N(0, value);
        }
        /// <summary>
        /// Folds the element hashes in order, counting null as 0. For example, hashes 2 then 3 give
        /// 31*1+2=33, then 31*33+3=1026, and an empty list gives 1.
        /// </summary>
        public override Int32 GetHashCode()
        {
            Int32 hash = 1;
            using (ItemEnumerator<IRowValue> enumerator = A())
            {
                while (enumerator.MoveNext())
                {
                    Object current = enumerator.Current;
                    hash = 31 * hash + (current == null ? 0 : current.GetHashCode());
                }
            }
            return hash;
        }
        /// <summary>
        /// A value at or above modulus comes back unchanged. Otherwise the value is squared and
        /// reduced by modulus, and for values above half of modulus the remainder is subtracted
        /// from modulus. For example, 1000 gives 1000000.
        /// </summary>
        private long Scramble(long value)
        {
            if (value >= modulus) return value;
            long result = (value * value) % modulus;
            if (value > modulus / 2)
            {
                return (modulus - result);
            }
            return result;
        }
        public void AppendRows(IRowCollection other)
        {
            foreach (IRowValue value in other)
            {
                AddValue(value);
            }
            // With an empty other collection, Scramble(0) is 0, so the amount added is
            // Scramble(1000000): 1000000 squared, reduced by modulus.
            rowCount += (int)Scramble(Scramble(other.GetRowCount()) + 1000000);
        }
        public Object GetValue()
        {
            return GetHashCode();
        }
        /// <summary>
        /// Returns this instance's sequence number, not a storage size.
        /// </summary>
        public int GetCapacity()
        {
            return instanceId;
        }
        private int instanceId = instanceCounter++;
    }
}
