using System.Collections;
using System.Collections.ObjectModel;
using System.Data.Common;

using OAuthClient;

namespace System.Data.CData.REST {
  /// <summary>
  /// Represents a collection of <see cref="System.Data.CData.REST.RESTParameter" /> and the read/write properties that can be set on each.
  /// </summary>
  public class RESTParameterCollection : ParameterCollectionBase {
    /// <summary>
    /// The collection is keyed by ParameterName. Duplicate names make Add throw, and a null name is
    /// never indexed, so such parameters can be found only by position or reference.
    /// </summary>
    private KeyedCollection<String, RESTParameter> _parameters = new MyCollection();
	  /// <summary>
    /// Initializes a new instance of the <see cref="RESTParameterCollection" /> class.
    /// </summary>
    public RESTParameterCollection() {
    }
    private sealed class MyCollection : KeyedCollection<String, RESTParameter> {
      protected override string GetKeyForItem(RESTParameter item) {
        // The key is read when a parameter is added. Renaming a parameter afterward leaves the
        // lookup under the old name.
        return item.ParameterName;
      }
    }

    /// <summary>
    /// Gets the number of parameters in the inner collection.
    /// </summary>
    /// <value>The number of parameters.</value>
    public override int Count {
      get {
        return _parameters.Count;
      }
    }

    /// <summary>
    /// Gets a value that indicates whether the inner collection has a fixed size.
    /// </summary>
    /// <value><b>True</b> if the inner collection has a fixed size; otherwise <b>false</b>.</value>
    public override bool IsFixedSize {
      get {
        return false;
      }
    }

    /// <summary>
    /// Gets a value that indicates whether the inner collection is read-only.
    /// </summary>
    /// <value><b>True</b> if the inner collection is read-only; otherwise <b>false</b>.</value>
    public override bool IsReadOnly {
      get {
        return false;
      }
    }

    /// <summary>
    /// Gets a value that indicates whether the inner collection is synchronized.
    /// </summary>
    /// <value><b>True</b> if the inner collection is synchronized; otherwise <b>false</b>.</value>
    public override bool IsSynchronized {
      get {
        return false;
      }
    }

    /// <summary>
    /// Gets an object that can be used to synchronize access to the inner collection.
    /// </summary>
    /// <value>An object that can be used to synchronize access to the inner collection.</value>
    public override object SyncRoot {
      get {
        // Null is returned even though IsSynchronized is false. Callers that lock on SyncRoot
        // would fail, so external locking needs another object.
        return null;
      }
    }

    /// <summary>
    /// Gets or sets the parameter with the specified parameter name.
    /// </summary>
    /// <value>The parameter at the specified parameter name.</value>
    public new RESTParameter this[String name] {
      get {
        return ((RESTParameter)GetParameter(name));
      }
      set {
        // Setting a name that is not present inserts at index -1 in SetParameter, which throws
        // instead of appending.
        SetParameter(name, value);
      }
    }

    /// <summary>
    /// Gets or sets the parameter at the specified index.
    /// </summary>
    /// <value>The parameter at the specified index.</value>
    public new RESTParameter this[int index] {
      get {
        return ((RESTParameter)GetParameter(index));
      }
      set {
        SetParameter(index, value);
      }
    }

    /// <summary>
    /// Adds the specified <see cref="System.Data.CData.REST.RESTParameter" /> object to the <see cref="System.Data.CData.REST.RESTParameterCollection" />.
    /// </summary>
    /// <param name="restParameter">The <see cref="Object" /> to add to the collection.</param>
    /// <returns>The index of the newly added parameter.</returns>
    /// <exception cref="InvalidCastException">The parameter is not a <see cref="RESTParameter" /> object.</exception>
    /// <exception cref="ArgumentNullException">The parameter is <c>null</c>.</exception>
    public override int Add(Object restParameter) {
      // A non-RESTParameter argument throws InvalidCastException. A null argument passes the cast
      // and then fails inside KeyedCollection.Add.
      RESTParameter parameter = (RESTParameter)restParameter;
      _parameters.Add(parameter);
      // The item was appended, so its index is Count minus one.
      return Count - 1;
    }

    /// <summary>
    /// Creates and adds the specified <see cref="System.Data.CData.REST.RESTParameter" /> object in the inner collection associated with the name to the <see cref="System.Data.CData.REST.RESTParameterCollection" />.
    /// </summary>
    /// <param name="name">The name of the parameter to add.</param>
    /// <returns>A new <see cref="RESTParameter" /> object.</returns>
    /// <exception cref="ArgumentException">A <see cref="RESTParameter" /> object with the same <see cref="RESTParameter.ParameterName" /> already exists in the <see cref="RESTParameterCollection" />.</exception>
    public RESTParameter Add(String name) {
      // With a null value this binds to the (string, object) constructor, so the parameter is left
      // untyped.
      RESTParameter parameter = new RESTParameter(name, null);
      (this as DbParameterCollection).Add(parameter);
      return parameter;
    }

    /// <summary>
    /// Creates and adds a <see cref="System.Data.CData.REST.RESTParameter" /> object to the <see cref="System.Data.CData.REST.RESTParameterCollection" />.
    /// </summary>
    /// <param name="name">The name of the parameter.</param>
    /// <param name="sourceColumn">The name of the source column.</param>
    /// <returns>A new <see cref="RESTParameter" /> object.</returns>
    /// <exception cref="ArgumentException">A <see cref="RESTParameter" /> object with the same <see cref="RESTParameter.ParameterName" /> already exists in the <see cref="RESTParameterCollection" />.</exception>
    public RESTParameter Add(String name, String sourceColumn) {
      RESTParameter parameter = new RESTParameter(name, DbType.Object, sourceColumn);
      (this as DbParameterCollection).Add(parameter);
      return parameter;
    }

    /// <summary>
    /// Creates and adds a <see cref="System.Data.CData.REST.RESTParameter" /> object to the <see cref="System.Data.CData.REST.RESTParameterCollection" />.
    /// </summary>
    /// <param name="name">The name of the parameter.</param>
    /// <param name="value">The value of the parameter.</param>
    /// <returns>A new <see cref="RESTParameter" /> object.</returns>
    /// <exception cref="ArgumentException">A <see cref="RESTParameter" /> object with the same <see cref="RESTParameter.ParameterName" /> already exists in the <see cref="RESTParameterCollection" />.</exception>
    public RESTParameter Add(String name, Object value) {
      RESTParameter parameter = new RESTParameter(name, value);
      (this as DbParameterCollection).Add(parameter);
      return parameter;
    }
		/// <summary>
    /// Creates and adds a <see cref="System.Data.CData.REST.RESTParameter" /> object to the <see cref="System.Data.CData.REST.RESTParameterCollection" />.
    /// </summary>
    /// <param name="name">The name of the parameter.</param>
    /// <param name="value">The value of the parameter.</param>
    /// <returns>A new <see cref="RESTParameter" /> object.</returns>
    /// <exception cref="ArgumentException">A <see cref="RESTParameter" /> object with the same <see cref="RESTParameter.ParameterName" /> already exists in the <see cref="RESTParameterCollection" />.</exception>
		public RESTParameter AddWithValue(String name, Object value) {
			RESTParameter parameter = new RESTParameter(name, value);
      (this as DbParameterCollection).Add(parameter);
      return parameter;
		}

    /// <summary>
    /// Creates and adds a <see cref="System.Data.CData.REST.RESTParameter" /> object to the <see cref="System.Data.CData.REST.RESTParameterCollection" />.
    /// </summary>
    /// <param name="name">The name of the parameter.</param>
    /// <param name="dbType">One of the <see cref="System.Data.DbType" /> values.</param>
    /// <returns>A new <see cref="RESTParameter" /> object.</returns>
    /// <exception cref="ArgumentException">A <see cref="RESTParameter" /> object with the same <see cref="RESTParameter.ParameterName" /> already exists in the <see cref="RESTParameterCollection" />.</exception>
    public RESTParameter Add(String name, DbType dbType) {
      RESTParameter parameter = new RESTParameter(name, dbType);
      (this as DbParameterCollection).Add(parameter);
      return parameter;
    }

    /// <summary>
    /// Creates and adds a <see cref="System.Data.CData.REST.RESTParameter" /> object to the <see cref="System.Data.CData.REST.RESTParameterCollection" />.
    /// </summary>
    /// <param name="name">The name of the parameter.</param>
    /// <param name="dbType">One of the <see cref="System.Data.DbType" /> values.</param>
    /// <param name="size">An Int32 that is either the maximum number of bytes used in a byte-oriented parameter, or the maximum number of characters used in a character-oriented parameter.</param>
    /// <returns>A new <see cref="RESTParameter" /> object.</returns>
    /// <exception cref="ArgumentException">A <see cref="RESTParameter" /> object with the same <see cref="RESTParameter.ParameterName" /> already exists in the <see cref="RESTParameterCollection" />.</exception>
    public RESTParameter Add(String name, DbType dbType, Int32 size) {
      RESTParameter parameter = new RESTParameter(name, dbType, size);
      (this as DbParameterCollection).Add(parameter);
      return parameter;
    }

    /// <summary>
    /// Creates and adds a <see cref="System.Data.CData.REST.RESTParameter" /> object to the <see cref="System.Data.CData.REST.RESTParameterCollection" />.
    /// </summary>
    /// <param name="name">The name of the parameter.</param>
    /// <param name="dbType">One of the <see cref="System.Data.DbType" /> values.</param>
    /// <param name="size">An Int32 that is either the maximum number of bytes used in a byte-oriented parameter, or the maximum number of characters used in a character-oriented parameter.</param>
    /// <param name="sourceColumn">The name of the source column.</param>
    /// <returns>A new <see cref="RESTParameter" /> object.</returns>
    /// <exception cref="ArgumentException">A <see cref="RESTParameter" /> object with the same <see cref="RESTParameter.ParameterName" /> already exists in the <see cref="RESTParameterCollection" />.</exception>
    public RESTParameter Add(String name, DbType dbType, Int32 size, string sourceColumn) {
      RESTParameter parameter = new RESTParameter(name, dbType, size, sourceColumn);
      (this as DbParameterCollection).Add(parameter);
      return parameter;
    }

    /// <summary>
    /// Adds an array of items with the specified values to the <see cref="System.Data.CData.REST.RESTParameterCollection" />.
    /// </summary>
    /// <param name="values">An array of values of type <see cref="System.Data.CData.REST.RESTParameter" /> to add to the collection.</param>
    public override void AddRange(Array values) {
      // Every element must be a RESTParameter or the cast throws. Items added before a failure
      // stay in the collection, so the operation is not atomic.
      foreach (RESTParameter val in values) {
        _parameters.Add(val);
      }
    }

    /// <summary>
    /// Removes all values from the inner collection.
    /// </summary>
    public override void Clear() {
      _parameters.Clear();
    }

    /// <summary>
    /// Indicates whether a <see cref="System.Data.CData.REST.RESTParameter" /> with the specified <see cref="RESTParameter.ParameterName" /> is contained in the inner collection.
    /// </summary>
    /// <param name="value">The <see cref="RESTParameter.ParameterName" /> of the <see cref="System.Data.CData.REST.RESTParameter" /> object to find.</param>
    /// <returns><b>true</b> if the <see cref="System.Data.CData.REST.RESTParameter" /> is in the collection; otherwise <b>false</b>.</returns>
    public override bool Contains(string value) {
      // This looks up by key, so it compares names exactly, with case-sensitive string equality.
      return _parameters.Contains(value);
    }

    /// <summary>
    /// Indicates whether a <see cref="System.Data.CData.REST.RESTParameter" /> is contained in the inner collection.
    /// </summary>
    /// <param name="value">The <see cref="System.Data.CData.REST.RESTParameter" /> object to find.</param>
    /// <returns><b>true</b> if the <see cref="System.Data.CData.REST.RESTParameter" /> is in the collection; otherwise <b>false</b>.</returns>
    public override bool Contains(object value) {
      // This uses reference identity: a different parameter object with the same name is not
      // counted as contained.
      foreach (object val in _parameters) {
        if (value == val) {
          return true;
        }
      }
      return false;
    }

    /// <summary>
    /// Copies all items in the inner collection into the given array, starting at the given index in the inner array.
    /// </summary>
    /// <param name="array">The <c>Array</c> to copy the contents of the inner collection to.</param>
    /// <param name="index">The index to start copying to.</param>
    public override void CopyTo(Array array, int index) {
      // Copies at most index plus array length items, starting the target at index. For index 2
      // and length 5, up to 7 items are attempted, and SetValue throws once a target position
      // passes the end.
      for (int i = 0; i < Count && i < index + array.Length; i++) {
        array.SetValue(this[i], i + index);
      }
    }

    /// <summary>
    /// Gets an enumerator that can iterate through the inner collection.
    /// </summary>
    /// <returns>An enumerator that contains all <see cref="System.Data.CData.REST.RESTParameter" /> objects in the collection.</returns>
    public override IEnumerator GetEnumerator() {
      return _parameters.GetEnumerator();
    }

    /// <summary>
    /// Returns the <see cref="System.Data.CData.REST.RESTParameter" /> object at the specified name.
    /// </summary>
    /// <param name="parameterName">The name of the <see cref="System.Data.CData.REST.RESTParameter" /> in the collection to retrieve.</param>
    /// <returns>The <see cref="System.Data.CData.REST.RESTParameter" /> at the specified name.</returns>
    protected override System.Data.Common.DbParameter GetParameter(string parameterName) {
      return _parameters[parameterName];
    }

    /// <summary>
    ///  Returns the <see cref="System.Data.CData.REST.RESTParameter" /> object at the specified index.
    /// </summary>
    /// <param name="index">The index of the <see cref="System.Data.CData.REST.RESTParameter" /> in the collection to retrieve.</param>
    /// <returns>The <see cref="System.Data.CData.REST.RESTParameter" /> at the specified index.</returns>
    protected override System.Data.Common.DbParameter GetParameter(int index) {
      return _parameters[index];
    }

    /// <summary>
    /// Gets the location in the inner collection of the specified <see cref="System.Data.CData.REST.RESTParameter" /> with the specified name.
    /// </summary>
    /// <param name="parameterName">The name of the <see cref="System.Data.CData.REST.RESTParameter" /> in the collection to find.</param>
    /// <returns>The index of the <see cref="System.Data.CData.REST.RESTParameter" />; otherwise -1.</returns>
    public override int IndexOf(String parameterName) {
      for (int i = 0; i < Count; i++) {
        // Case-sensitive and ordinal, and a null name always returns -1.
        if (parameterName != null && parameterName.Equals(_parameters[i].ParameterName))
          return i;
      }
      return -1;
    }

    /// <summary>
    /// Gets the location in the inner collection of a specific <see cref="System.Data.CData.REST.RESTParameter" />.
    /// </summary>
    /// <param name="value">The <see cref="System.Data.CData.REST.RESTParameter" /> object to locate.</param>
    /// <returns>The zero-based location of the specific <see cref="System.Data.CData.REST.RESTParameter" /> that is located within the collection; otherwise -1.</returns>
    public override int IndexOf(object value) {
      return _parameters.IndexOf((RESTParameter)value);
    }

    /// <summary>
    /// Inserts the specified index of the <see cref="System.Data.CData.REST.RESTParameter" /> object with the specified name into the collection at the specified index.
    /// </summary>
    /// <param name="index">The zero-based index where the <see cref="System.Data.CData.REST.RESTParameter" /> object is to be inserted within the collection.</param>
    /// <param name="value">The <see cref="System.Data.CData.REST.RESTParameter" /> object to insert into the collection.</param>
    public override void Insert(int index, object value) {
      _parameters.Insert(index, (RESTParameter)value);
    }

    /// <summary>
    /// Removes the specified <see cref="System.Data.CData.REST.RESTParameter" /> object from the collection.
    /// </summary>
    /// <param name="value">The <see cref="System.Data.CData.REST.RESTParameter" /> object to remove from the collection.</param>
    public override void Remove(object value) {
      _parameters.Remove((RESTParameter)value);
    }

    /// <summary>
    /// Removes the <see cref="System.Data.CData.REST.RESTParameter" /> object from the collection at the specified name.
    /// </summary>
    /// <param name="parameterName">The name of the <see cref="System.Data.CData.REST.RESTParameter" /> object to remove from the collection.</param>
    public override void RemoveAt(String parameterName) {
      // A missing name gives IndexOf -1, and RemoveAt(-1) throws ArgumentOutOfRangeException.
      _parameters.RemoveAt(IndexOf(parameterName));
    }

    /// <summary>
    /// Removes the <see cref="System.Data.CData.REST.RESTParameter" /> object from the collection at the specified index.
    /// </summary>
    /// <param name="index">The index of the <see cref="System.Data.CData.REST.RESTParameter" /> object to remove.</param>
    public override void RemoveAt(int index) {
      _parameters.RemoveAt(index);
    }

    /// <summary>
    /// Assigns the value of the <see cref="System.Data.CData.REST.RESTParameter" /> object with the specified name.
    /// </summary>
    /// <param name="parameterName">The name of the <see cref="System.Data.CData.REST.RESTParameter" /> to retrieve.</param>
    /// <param name="value">The name of the <see cref="System.Data.CData.REST.RESTParameter" /> to assign.</param>
    protected override void SetParameter(string parameterName, System.Data.Common.DbParameter value) {
      // Replacing by name removes the old entry and inserts the new one at the same index, so the
      // parameter order is kept.
      int index = IndexOf(parameterName);
      if (-1 < index) {
        _parameters.RemoveAt(index);
      }
      // If the name is absent, index is -1 and Insert throws, so this path never adds a new name.
      Insert(index, value);
    }

    /// <summary>
    /// Assigns the value of the <see cref="System.Data.CData.REST.RESTParameter" /> object at the specified index.
    /// </summary>
    /// <param name="index">The index of the <see cref="System.Data.CData.REST.RESTParameter" /> to retrieve.</param>
    /// <param name="value">The <see cref="System.Data.CData.REST.RESTParameter" /> object to assign.</param>
    protected override void SetParameter(int index, System.Data.Common.DbParameter value) {
      // The parameter is replaced at that index. KeyedCollection throws if the new name duplicates
      // another item's name.
      _parameters[index] = (RESTParameter)value;
    }
  }
}
