using System.ComponentModel;
using System.Globalization;
using System.Reflection;

using OAuthClient;

namespace System.Data.CData.REST {

  /// <summary>
  /// Provides a type converter for the REST connection string builder.
  /// </summary>
  public class RESTConnectionStringBuilderConverter : TypeConverter {

    /// <summary>
    /// Returns a boolean indicating if the converter can convert to a 
    /// destination type.
    /// </summary>
    /// <param name="context">Information about the context.</param>
    /// <param name="destType">The destination type.</param>
    /// <returns>A boolean indicating if the converter can convert to a 
    /// destination type.</returns>
    public override bool CanConvertTo(ITypeDescriptorContext context, Type destType) {
      // Every destination type is reported as convertible, so callers never fall back to another
      // converter. ConvertTo then returns null for any value that is not already a string.
      return true;
    }

    /// <summary>
    /// Returns a boolean indicating if the converter can convert from a source 
    /// type.
    /// </summary>
    /// <param name="context">Information about the context.</param>
    /// <param name="srcType">The source type.</param>
    /// <returns>A boolean indicating if the converter can convert from a 
    /// source type.</returns>
    public override bool CanConvertFrom(ITypeDescriptorContext context, Type srcType) {
      // Every source type is accepted. ConvertFrom only passes strings through, so any other
      // source value becomes null rather than raising an error.
      return true;
    }

    /// <summary>
    /// Returns an object representing the specified value.
    /// </summary>
    /// <param name="context">Information about the context.</param>
    /// <param name="culture">Information about the culture.</param>
    /// <param name="value">The string to convert into an object.</param>
    /// <param name="destType">The destination type.</param>
    /// <returns>An object representing the specified value.</returns> 
    public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destType) {
      // The "as" cast yields null for non-string values instead of throwing, and destType is
      // ignored, so the result is always a string or null.
      return value as string;
    }

    /// <summary>
    /// Returns an object of the specified type using the specified value.
    /// </summary>
    /// <param name="context">Information about the context.</param>
    /// <param name="culture">Information about the culture.</param>
    /// <param name="value">An object.</param>
    /// <returns>An object of the desired type constructed from the underlying 
    /// value.</returns>
    public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value) {
      // Values arrive as strings and stay strings. A non-string value becomes null, so no parsing
      // or culture-specific formatting happens here.
      return value as string;
    }

    /// <summary>
    /// Indicates the underlying values collection property of a property 
    /// descriptor supports a standard values collection.
    /// </summary>
    /// <param name="context">Information about the context.</param>
    /// <returns>A boolean indicating if a standard values collection is 
    /// supported.</returns>
    public override bool GetStandardValuesSupported(ITypeDescriptorContext context) {
      // Standard values are always reported as supported, even for properties without a
      // CandidateValueAttribute. Those properties fall through to the base implementation in
      // GetStandardValues.
      return true;
    }

    /// <summary>
    /// Returns a collection of standard values for the value property.
    /// </summary>
    /// <param name="context">Information about the context.</param>
    /// <returns>A collection of standard values for the value property.
    /// </returns>
    public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context) {
      //if this metadata is specified for this property use it
      var metadata = (CandidateValueAttribute)context.PropertyDescriptor.Attributes[typeof(CandidateValueAttribute)];
      // The attribute's comma-separated list becomes the drop-down entries. For example,
      // "None,Basic,OAuth" gives three entries. Spaces after commas are kept and empty entries are
      // not removed, so "A,,B" yields an empty middle choice.
      if (metadata != null)
        return new StandardValuesCollection(metadata.Value.Split(new[] { ',' }));
      else
        return base.GetStandardValues(context);
    }
  }

  /// <summary>
  /// Extends the <see cref="ExpandableObjectConverter"/>, allowing expandable 
  /// properties. 
  /// </summary>
  public class RESTConnectionStringBuilderPropertySorter : ExpandableObjectConverter {

    /// <summary>
    /// Variable for storing data about the connection string persistable 
    /// properties.
    /// </summary>
    private static string[] PROPERTIES;

    /// <summary>
    /// Returns a boolean indicating if the <see 
    /// cref="TypeConverter.GetPropertiesSupported"/> is supported.
    /// </summary>
    /// <param name="context">Information about the context.</param>
    /// <returns>A boolean indicating if the <see 
    /// cref="TypeConverter.GetPropertiesSupported"/> is supported.</returns>
    public override bool GetPropertiesSupported(ITypeDescriptorContext context) {
      // Always true, so property grids expand the builder and call GetProperties to list its
      // nested properties.
      return true;
    }

    /// <summary>
    /// Returns a collection of standard values for the value property.
    /// </summary>
    /// <param name="context">Information about the context.</param>
    /// <param name="value">An object that specifies the type of array for 
    /// which to get properties.</param>
    /// <param name="attributes">An array of type <see 
    /// cref="System.Attribute"/> that is used as a filter.</param>
    /// <returns>A collection of standard values for the value property.
    /// </returns>
    public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes) {          
      // Properties are ordered by the stored connection property list. Names that are not in the
      // list are placed after the listed ones by PropertyDescriptorCollection.Sort.
      return TypeDescriptor.GetProperties(value, attributes).Sort(GetStoredProperties());           
    }
    
    /// <summary>
    /// Sorts persistable REST database connection properties.
    /// </summary>
    /// <returns>A String array indicating the order the persistable REST
    /// database connection properties should be stored in.</returns>
    private static string[] GetStoredProperties() {      
      // The name list is built once and cached in a static field. Two threads arriving together
      // may each build it, but they write equivalent arrays, so the last write is kept and nothing
      // else changes.
      if (PROPERTIES == null) {
        // Passing null asks for the full property set rather than one tied to a specific
        // connection instance.
        StoredProperty[] connectionProperties = IConnection.GetConnectionProperties(null);
        string[] persistableProperties = new string[connectionProperties.Length]; 
        for (int i = 0; i < persistableProperties.Length; i++) {
          persistableProperties[i] = connectionProperties[i].Name;
        }
        // The array is assigned only after it is fully filled, so a concurrent reader never sees a
        // partially populated list.
        PROPERTIES = persistableProperties;
      }
      return PROPERTIES;
    }
  }

  /// <summary>
  /// Specifies the connection properties which the Component Designer will use 
  /// as options for that property and provide in a drop-down box.
  /// </summary>
  [AttributeUsage(AttributeTargets.Property, Inherited = false, AllowMultiple = false)]
  public sealed class CandidateValueAttribute : Attribute {
    /// <summary>
    /// The comma-separated candidate values of the connection option.
    /// </summary>
    private string _value;

    /// <summary>
    /// Gets the comma-separated candidate values of the connection option.
    /// </summary>
    public string Value {
      get { return _value; }
    }

    /// <summary>
    /// Constructs a new CandidateValueAttribute using the given value to 
    /// populate the drop down in the Connection View.
    /// </summary>
    /// <param name="value">Automatically populates the drop down box in the 
    /// Connection View.</param>
    public CandidateValueAttribute(string value) {
      // The raw comma-separated text is stored unsplit; splitting happens in
      // RESTConnectionStringBuilderConverter.GetStandardValues.
      _value = value;
    }
  }

  /// <summary>
  /// Specifies whether a connection option is displayed in the 
  /// CDataConnectionView.
  /// </summary>
  [AttributeUsage(AttributeTargets.Property, Inherited = false, AllowMultiple = false)]
  public sealed class MyBrowsableAttribute : Attribute {

    /// <summary>
    /// Variable to store a certain number value.
    /// </summary>
    private int namedInt;

    /// <summary>
    /// Initializes a new instance of the <see cref="MyBrowsableAttribute"/> class.
    /// </summary>
    public MyBrowsableAttribute() {

    }

    /// <summary>
    /// Gets or sets a certain integer number.
    /// </summary>
    public int NamedInt {
      get {
        return this.namedInt;
      }
      set {
        // A plain stored value with no range check, so any integer, including negatives, is
        // accepted.
        this.namedInt = value;
      }
    }    
  }
}
