/*
 * An ArrayList with thin wrappers for count, indexed read, insert and range-add; InsertItem is
 * virtual for subclasses.
 */
using System;

namespace SqlFunctions {
internal partial class ParentList : System.Collections.ArrayList {
public ParentList() {}
public int GetCount(){return this.Count;}
public object ItemAt(int index){return this[index];}
public virtual void InsertItem(int index, Object value){this.Insert(index, value);}
public void AddItems(System.Collections.ICollection values){this.AddRange(values);}
}
}
