using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Data.Common;
using System.Globalization;

namespace System.Data.CData.GoogleAnalytics {
    /// <summary>
    /// Design-time converter for connection string properties; values pass through as strings, and
    /// a non-string value becomes null in either direction.
    /// </summary>
    public class GoogleAnalyticsConnectionStringBuilderConverter : TypeConverter {
      /// <summary>
      /// Returns whether this converter can convert the object to the specified type, using the specified context.
      /// </summary>
      public override bool CanConvertTo(ITypeDescriptorContext context, System.Type destType) {
        return true;
      }

      /// <summary>
      /// Returns whether this converter can convert an object of the given type to the type of this converter, using the specified context.
      /// </summary>
      public override bool CanConvertFrom(ITypeDescriptorContext context, System.Type srcType) {
        return true;
      }

      /// <summary>
      /// Converts the given value object to the specified type, using the specified context and culture information.
      /// </summary>
      public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, System.Type destType) {
        return value as string;
      }

      /// <summary>
      /// Converts the given object to the type of this converter, using the specified context and culture information.
      /// </summary>
      public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value) {
        return value as string;
      }

      /// <summary>
      /// Returns whether this object supports a standard set of values that can be picked from a list.
      /// </summary>
      public override bool GetStandardValuesSupported(ITypeDescriptorContext context) {
        return true;
      }

      /// <summary>
      /// Returns the standard values listed by the property's candidate value attribute, if any.
      /// </summary>
      public override TypeConverter.StandardValuesCollection GetStandardValues(ITypeDescriptorContext context) {
        // Assumes the context carries a property descriptor; a null context or descriptor throws
        // here.
        CandidateValueAttribute attr = (CandidateValueAttribute)context.PropertyDescriptor.Attributes[typeof(CandidateValueAttribute)];
        if (attr != null) {
          // The attribute value is split on commas only, so "a, b" yields " b" with its leading
          // space kept.
          return new TypeConverter.StandardValuesCollection(attr.Value.Split(new Char[] { ',' }));
        }
        // Without a candidate attribute the base converter decides, so the property still reports
        // standard values as supported.
        return base.GetStandardValues(context);
      }

    }

    /// <summary>
    /// Orders the properties in a property grid by the provider's own property order, not
    /// alphabetically.
    /// </summary>
    public class GoogleAnalyticsConnectionStringBuilderPropertySorter : ExpandableObjectConverter {
      /// <summary>
      /// Overrides the algorithm used to determine whether there are properties which can be sorted.
      /// </summary>
      public override bool GetPropertiesSupported(ITypeDescriptorContext context) {
        return true;
      }
      /// <summary>
      /// Overrides the algorithm that returns the set of sorted properties.
      /// </summary>
      public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes) {
        // Names listed in the stored order come first in that order, and any others follow after
        // them.
        return TypeDescriptor.GetProperties(value, attributes).Sort(GetStoredProperties());
      }

      /// <summary>
      /// Filled lazily on first use and never refreshed afterwards; concurrent first calls may each
      /// build the array, but every call builds the same names.
      /// </summary>
      private static String[] PROPERTIES = null;

      private static String[] GetStoredProperties() {
        if (PROPERTIES != null) return PROPERTIES;
        // The order of the returned entries fixes the display order in the property grid.
        DataAccess.IndexEntry2[] propvals = DataAccess.ProviderConnection.GetProviderInfos(null);
        string[] propnames = new String[propvals.Length];
        for (int i = 0; i < propnames.Length; i++) {
          propnames[i] = propvals[i].Name;
        }
        PROPERTIES = propnames;
        return PROPERTIES;
      }
    }

    /// <summary>
    /// Lists the allowed values for a property as one comma-separated string, read by the converter
    /// above.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, Inherited = false, AllowMultiple = false)]
      public sealed class CandidateValueAttribute : Attribute {
      private string _value;
      public string Value {
        get {
          return _value;
        }
      }
      public CandidateValueAttribute(string value) {
        _value = value;
      }
    }

    [AttributeUsage(AttributeTargets.Property, Inherited = false, AllowMultiple = false)]
      public sealed class MyBrowsableAttribute : Attribute {
      public MyBrowsableAttribute() { }
      private int namedInt;

      public int NamedInt {
        get { return namedInt; }
        set { namedInt = value; }
      }
    }
}
