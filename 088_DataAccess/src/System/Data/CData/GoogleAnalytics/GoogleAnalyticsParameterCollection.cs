/*
 * Stores GoogleAnalyticsParameter objects in a KeyedCollection keyed by ParameterName, which gives
 * both ordered index access and lookup by name. The Add overloads build a parameter with the
 * matching constructor and pass it to Add(object), which casts it, appends it and returns its
 * index. Name-based operations use either the keyed lookup or a linear IndexOf scan with
 * case-sensitive ordinal comparison. The protected GetParameter and SetParameter overloads back
 * the base class's indexers as well as the typed indexers here.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace System.Data.CData.GoogleAnalytics
{
  public class GoogleAnalyticsParameterCollection : DataAccess.ParameterCollectionBase{
    private KeyedCollection<string, GoogleAnalyticsParameter> _parameters = new MyCollection();

    /// <summary>
    /// The key is read from ParameterName when an item is added, so adding a second parameter with
    /// the same name throws ArgumentException.
    /// </summary>
    private sealed class MyCollection : KeyedCollection<string, GoogleAnalyticsParameter> {
      protected override string GetKeyForItem(GoogleAnalyticsParameter item) {
        return item.ParameterName;
      }
    }

    public override int Count {
      get {
        return _parameters.Count;
      }
    }

    public override bool IsFixedSize {
      get {
        return false;
      }
    }

    public override bool IsReadOnly {
      get {
        return false;
      }
    }

    /// <summary>
    /// IsSynchronized is false and no SyncRoot object is provided.
    /// </summary>
    public override bool IsSynchronized {
      get {
        return false;
      }
    }
    public override object SyncRoot {
      get {
        return null;
      }
    }

    /// <summary>
    /// Getting a name that is not present throws KeyNotFoundException from the keyed lookup.
    /// Setting replaces the parameter at its current position.
    /// </summary>
    public GoogleAnalyticsParameter this[string name] {
      get {
        return (GoogleAnalyticsParameter)GetParameter(name);
      }
      set {
        SetParameter(name, value);
      }
    }

    public GoogleAnalyticsParameter this[int index] {
      get {
        return (GoogleAnalyticsParameter)GetParameter(index);
      }
      set {
        SetParameter(index, value);
      }
    }

    /// <summary>
    /// Returns Count - 1 after the append, which is the new item's index; with two parameters
    /// already present, Add returns 2. An argument that is not a GoogleAnalyticsParameter fails the
    /// cast with InvalidCastException.
    /// </summary>
    public override int Add(object googleanalyticsParameter) {
      GoogleAnalyticsParameter sqlName = (GoogleAnalyticsParameter)googleanalyticsParameter;
      _parameters.Add(sqlName);
      return this.Count - 1;
    }

    /// <summary>
    /// The null second argument binds to the object-value constructor, so the parameter gets a null
    /// value and an implicit type.
    /// </summary>
    public GoogleAnalyticsParameter Add(string name) {
      GoogleAnalyticsParameter parameter = new GoogleAnalyticsParameter(name, null);
      Add(parameter);
      return parameter;
    }

    public GoogleAnalyticsParameter Add(string name, string sourceColumn) {
      GoogleAnalyticsParameter parameter = new GoogleAnalyticsParameter(name, DbType.Object, sourceColumn);
      Add(parameter);
      return parameter;
    }

    public GoogleAnalyticsParameter Add(string name, object value) {
      GoogleAnalyticsParameter parameter = new GoogleAnalyticsParameter(name, value);
      Add(parameter);
      return parameter;
    }

    /// <summary>
    /// Behaves the same as Add(name, value); both use the object-value constructor.
    /// </summary>
    public GoogleAnalyticsParameter AddWithValue(string name, object value) {
      GoogleAnalyticsParameter parameter = new GoogleAnalyticsParameter(name, value);
      Add(parameter);
      return parameter;
    }

    public GoogleAnalyticsParameter Add(string name, DbType dbType) {
      GoogleAnalyticsParameter parameter = new GoogleAnalyticsParameter(name, dbType);
      Add(parameter);
      return parameter;
    }

    public GoogleAnalyticsParameter Add(string name, DbType dbType, int size) {
      GoogleAnalyticsParameter parameter = new GoogleAnalyticsParameter(name, dbType, size);
      Add(parameter);
      return parameter;
    }

    public GoogleAnalyticsParameter Add(string name, DbType dbType, int size, string sourceColumn) {
      GoogleAnalyticsParameter parameter = new GoogleAnalyticsParameter(name, dbType, size, sourceColumn);
      Add(parameter);
      return parameter;
    }

    /// <summary>
    /// Each element is cast as it is enumerated, so an element of the wrong type throws partway
    /// through and the elements before it stay added.
    /// </summary>
    public override void AddRange(Array values) {
      foreach (GoogleAnalyticsParameter value in values) {
        _parameters.Add(value);
      }
    }

    public override void Clear() {
      _parameters.Clear();
    }

    /// <summary>
    /// Looks up by key, which is the parameter name. Contains(object) below compares references
    /// instead.
    /// </summary>
    public override bool Contains(string value) {
      return _parameters.Contains(value);
    }

    /// <summary>
    /// Uses object reference equality, so a separate parameter instance with the same settings is
    /// not found.
    /// </summary>
    public override bool Contains(object value) {
      foreach (object o in _parameters) {
        if (value == o) {
          return true;
        }
      }
      return false;
    }

    public override void CopyTo(Array array, int index) {
      for (int i = 0; i < Count && i < (index + array.Length); ++i) {
        array.SetValue(this[i], (i + index));
      }
    }

    public override System.Collections.IEnumerator GetEnumerator() {
      return _parameters.GetEnumerator();
    }

    protected override DbParameter GetParameter(string parameterName) {
      return _parameters[parameterName];
    }

    protected override DbParameter GetParameter(int index) {
      return _parameters[index];
    }

    /// <summary>
    /// Linear scan with case-sensitive ordinal equality. A null name never matches and yields -1.
    /// </summary>
    public override int IndexOf(string parameterName) {
      for (int i = 0; i < this.Count; ++i) {
        if (parameterName != null && parameterName.Equals(_parameters[i].ParameterName)) {
          return i;
        }
      }
      return -1;
    }

    public override int IndexOf(object value) {
      return _parameters.IndexOf((GoogleAnalyticsParameter)value);
    }

    public override void Insert(int index, object value) {
      _parameters.Insert(index, (GoogleAnalyticsParameter)value);
    }

    public override void Remove(object value) {
      _parameters.Remove((GoogleAnalyticsParameter)value);
    }

    /// <summary>
    /// A name that is not present gives index -1, which Collection.RemoveAt rejects with
    /// ArgumentOutOfRangeException.
    /// </summary>
    public override void RemoveAt(string parameterName) {
      _parameters.RemoveAt(IndexOf(parameterName));
    }

    public override void RemoveAt(int index) {
      _parameters.RemoveAt(index);
    }

    /// <summary>
    /// When the name exists, the old parameter is removed and the new one is inserted at the same
    /// index, so the order is kept.
    /// </summary>
    protected override void SetParameter(string parameterName, DbParameter value) {
      int index = IndexOf(parameterName);
      if (index >= 0) {
        _parameters.RemoveAt(index);
      }
      Insert(index, value);
    }

    /// <summary>
    /// The KeyedCollection indexer setter replaces the item and re-keys that slot to the new
    /// parameter's name.
    /// </summary>
    protected override void SetParameter(int index, DbParameter value) {
      _parameters[index] = (GoogleAnalyticsParameter)value;
    }
  }
}
