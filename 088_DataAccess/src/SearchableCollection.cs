/*
 * Keeps items of one type in an ItemList2 and adds key lookups and attribute filters over it.
 * Subclasses supply the ordering (Compare), a key per item (GetKey) and named field values
 * (GetFieldValue), and Matches uses these for comparator codes 0 to 6. A case-insensitive index
 * from uppercased key to list position is built lazily on the first key lookup. The methods here
 * that add, remove, replace or reorder items drop it, so its positions refer to the current list.
 */
using System;
using System.Collections.Generic;
using EvdeFen.Sql;

namespace DataAccess
{
	internal abstract partial class SearchableCollection<TItem>
	{
	    /// <summary>
	    /// Exposed to subclasses and through GetInnerList; changing it directly bypasses the index
	    /// reset, so ResetIndex must be called afterwards.
	    /// </summary>
	    protected internal ItemList2<TItem> items;
	    /// <summary>
	    /// Null until BuildKeyIndex runs; maps each non-empty uppercased key to its list position.
	    /// </summary>
	    private KeyValueMap<string, int> keyIndex;
		public abstract int Compare(TItem pSqlElem1, TItem pSqlElem2);
		
		protected internal abstract string GetKey(TItem pSqlElem);
		
		/// <summary>
		/// Copies the array's elements into a new list; a null array throws in the foreach.
		/// </summary>
		protected internal SearchableCollection(TItem[] pElements)
		{
			this.items = new ItemList2<TItem>();
			foreach(TItem type in pElements)
			{
				this.items.Add(type);
			}
		}
		
		public int GetCount()
		{
			return this.items.Size();
		}
		
		public void Sort()
		{
			// Sorting moves items, so the key index is discarded.
			this.items.Sort(new System.Comparison<TItem>(this.Compare));
			this.ResetIndex();
		}
		
		/// <summary>
		/// An item survives only if it matches every criterion. A null or empty criteria list
		/// leaves the collection untouched, and the list is replaced, with an index reset, only
		/// when at least one item was dropped.
		/// </summary>
		public void FilterBy(ItemList2<FilterCriterion> pAttrs)
		{
			if(null != pAttrs && pAttrs.Size() > 0)
			{
				ItemList2<TItem> vColumns_ = new ItemList2<TItem>();
				using(ItemEnumerator<TItem> vIter_ = this.items.Iterator())
				{
					while(vIter_.MoveNext())
					{
						TItem vCurr_ = vIter_.Current;
						bool vOKToAdd_ = true;
						using(ItemEnumerator<FilterCriterion> vInnerIter_ = pAttrs.Iterator())
						{
							while(vInnerIter_.MoveNext())
							{
								FilterCriterion v_ = vInnerIter_.Current;
								if(false == this.Matches(vCurr_, v_.Comparator, v_.Value, v_.AttributeName))
								{
									vOKToAdd_ = false;
									break;
								}
							}
						}
						if(vOKToAdd_)
						{
							vColumns_.Add(vCurr_);
						}
					}
				}
				if(vColumns_.Size() != this.items.Size())
				{
					this.items = vColumns_;
					this.ResetIndex();
				}
			}
		}
		
		public void Filter(int pComparator, string pValue)
		{
			this.Filter(pComparator, pValue, null);
		}
		
		public void Filter(int pComparator, string pValue, string pAttrName)
		{
			// A null value is matched as the empty string.
			if (pValue == null)
			{
				pValue = "";
			}

			ItemList2<TItem> v_ = new ItemList2<TItem>();
			using(ItemEnumerator<TItem> i_ = this.items.Iterator())
			{
				while(i_.MoveNext())
				{
					TItem v_1 = i_.Current;
					if(this.Matches(v_1, pComparator, pValue, pAttrName))
					{
						v_.Add(v_1);
					}
				}
			}
			if (v_.Size() != this.items.Size())
			{
				this.items = v_;
				this.ResetIndex();
			}
		}
		
		public void AddCollection(SearchableCollection<TItem> pColumns)
		{
			this.AddCollection(pColumns, null);
		}
		
		public void AddCollection(SearchableCollection<TItem> pColumns, string pColumnName)
		{
			// With a name, only the item the other collection holds under that key is added, and
			// nothing is added if the key is absent. Without a name, all of its items are appended
			// in order.
			if(null != pColumnName)
			{
				if(pColumns.ContainsKey(pColumnName))
				{
					this.items.Add(pColumns.GetByKey(pColumnName));
					this.keyIndex = null;
				}
			}
			else
			{
				this.items.AddAll(pColumns.items);
				this.keyIndex = null;
			}
		}
		
		public void AddRange(TItem[] pElements)
		{
			if(null != pElements && pElements.Length > 0)
			{
				foreach(TItem type in pElements)
				{
					this.items.Add(type);
				}
			}
			// The index is dropped even when nothing was added.
			this.keyIndex = null;
		}
		
		public void Append(TItem pElement)
		{
			this.items.Add(pElement);
			this.ResetIndex();
		}
		
		public void RemoveItem(TItem pElement)
		{
			this.items.Remove(pElement);
			this.ResetIndex();
		}
		
		public virtual string GetExtraInfo3(int pIndex, string pAttrName)
		{
			throw ErrorFactory.Create("ColumnCollection", "ExtraInfo is not implemented on ColumnCollection");
		}
		
		public virtual string GetExtraInfo2(string pName, string pAttrName)
		{
			throw ErrorFactory.Create("ColumnCollection", "ExtraInfo is not implemented on ColumnCollection");
		}
		
		public virtual string[] GetExtraInfoValues(int pIndex, string pAttrName)
		{
			throw ErrorFactory.Create("ColumnCollection", "ExtraInfo is not implemented on ColumnCollection");
		}
		
		public virtual string[] GetExtraInfoValues(string pName)
		{
			throw ErrorFactory.Create("ColumnCollection", "ExtraInfo is not implemented on ColumnCollection");
		}
		
		public bool ContainsKey(string pName)
		{
			// Any exception during index building or lookup is swallowed and reported as not
			// found.
			try
			{
				this.BuildKeyIndex();
				string vKey_ = pName == null ? "" : pName.ToUpper();
				return this.keyIndex.ContainsKey(vKey_);
			}
			catch(System.Exception)
			{
			}
			return false;
		}
		
		public void ResetIndex()
		{
			this.keyIndex = null;
		}
		
		public bool IsEmpty()
		{
			return null == this.items || 0 >= this.items.Size();
		}
		
		public TItem GetItem(int pIndex)
		{
			// Valid indexes are 0 through Size()-1. For anything else ThrowIndexOutOfRange runs,
			// and the default value is returned only if an override of it does not throw.
			if(-1 < pIndex && pIndex < this.items.Size())
			{
				return this.items.ItemAt(pIndex);
			}
			this.ThrowIndexOutOfRange(pIndex);
			return default(TItem);
		}
		
		public void SetItem(int pIndex, TItem pItem)
		{
			if(-1 < pIndex && pIndex < this.items.Size())
			{
				this.items.SetAt(pIndex, pItem);
				this.ResetIndex();
			}
			else
			{
				this.ThrowIndexOutOfRange(pIndex);
			}
		}
		
		public int IndexOf(TItem pItem)
		{
			return this.items.IndexOf(pItem);
		}
		
		internal ItemList2<TItem> GetInnerList()
		{
			return this.items;
		}
		
		protected internal virtual void ThrowIndexOutOfRange(int pIndex)
		{
			throw ErrorFactory.Create("Collection", "The {0} {1} out of range", "index", pIndex);
		}
		
		protected internal virtual void ThrowKeyNotFound(string pKey)
		{
			throw ErrorFactory.Create("Collection", "The key [{0}] does not exist.", pKey);
		}
		
		/// <summary>
		/// The base version knows no fields, so attribute-based filters see null unless a subclass
		/// overrides this.
		/// </summary>
		protected internal virtual string GetFieldValue(TItem pElement, string pAttrName)
		{
			return null;
		}
		
		protected internal TItem GetByKey(string pKey)
		{
			this.BuildKeyIndex();
			// Keys are compared uppercased, so "name" and "NAME" find the same item; a null key is
			// looked up as "".
			string vKey_ = pKey == null ? "" : pKey.ToUpper();
			if(this.keyIndex.ContainsKey(vKey_))
			{
				int vIndex_ = this.keyIndex.Get(vKey_);
				return this.items.ItemAt(vIndex_);
			}
			this.ThrowKeyNotFound(pKey);
			return default(TItem);
		}
		
		/// <summary>
		/// Both strings are normalized before comparing. Null sorts before any string and two nulls
		/// are equal, so (null, "a") gives -1.
		/// </summary>
		protected internal int CompareStrings(string pStr1, string pStr2)
		{
			pStr1 = pStr1 == null ? null : StringUtil.Normalize(pStr1);
			pStr2 = pStr2 == null ? null : StringUtil.Normalize(pStr2);
			if (pStr1 != null)
			{
				if (pStr2 == null)
				{
					return 1;
				}
				return pStr1.CompareTo(pStr2);
			}
			else if (pStr2 == null)
			{
				return 0;
			}
			return -1;
		}
		
		protected internal virtual bool Matches(TItem pElement, int pComparator, string pValue, string pAttrName)
		{
			// Comparator codes: 0 keeps every item; 1 tests equality with StringSlicer.AreEqual,
			// where null never matches; 2, 3 and 4 are starts-with, ends-with and contains, each
			// passing true to StringUtil; 5 calls IsLike with pValue as the pattern; 6 is
			// inequality, where a null value counts as a match. Any other code rejects the item.
			// Without an attribute name, the item's key is tested.
			if(0 == pComparator)
			{
				return true;
			}
			else if(1 == pComparator)
			{
				string elemAttr = pAttrName == null ? this.GetKey(pElement) : this.GetFieldValue(pElement, pAttrName);
				return elemAttr != null && StringSlicer.AreEqual(elemAttr, pValue);
			}
			else if(2 == pComparator)
			{
				return StringUtil.StartsWith(pAttrName == null ? this.GetKey(pElement) : this.GetFieldValue(pElement, pAttrName), pValue, true);
			}
			else if(3 == pComparator)
			{
				return StringUtil.EndsWith(pAttrName == null ? this.GetKey(pElement) : this.GetFieldValue(pElement, pAttrName), pValue, true);
			}
			else if(4 == pComparator)
			{
				return StringUtil.Contains(pAttrName == null ? this.GetKey(pElement) : this.GetFieldValue(pElement, pAttrName), pValue, true);
			}
			else if(5 == pComparator)
			{
				string attrName_ = pAttrName == null ? this.GetKey(pElement) : this.GetFieldValue(pElement, pAttrName);
				return StringUtil.IsLike(pValue, attrName_);
			}
			else if(6 == pComparator)
			{
				string attrName_ = pAttrName == null ? this.GetKey(pElement) : this.GetFieldValue(pElement, pAttrName);
				return attrName_ == null || false == StringSlicer.AreEqual(attrName_, pValue);
			}
			return false;
		}
		
		private void BuildKeyIndex()
		{
			// Positions count every item, including those skipped for an empty key, so each stored
			// index points at the item's actual place in the list.
			if(this.keyIndex == null)
			{
				this.keyIndex = new KeyValueMap<string, int>();
				int vIndex_ = -1;
				using(ItemEnumerator<TItem> vIter_ = this.items.Iterator())
				{
					while(vIter_.MoveNext())
					{
						TItem vElement_ = vIter_.Current;
						vIndex_++;
						string vName_ = this.GetKey(vElement_);
						if(false == StringUtil.IsNullOrEmpty(vName_))
						{
							string vKey_ = vName_.ToUpper();
							this.keyIndex.Put(vKey_, vIndex_);
						}
					}
				}
			}
		}
	}
}
