/*
 * Implements SQL-style scalar functions and pipe-style attribute formatters that turn string
 * inputs into a string result. Function classes derive from FunctionBase and override Invoke: they
 * check the argument count, parse what they need, and report bad input through
 * LocalizedMessages.CreateException or ProviderException. Several of them pass their arguments on
 * to one static helper formatter held per class. Attribute formatters override Format(value,
 * args), where value is the piped attribute and args are its parameters. Array formatters
 * implement TableLoader directly, and both their Evaluate entry points forward to Compute, which
 * reduces a string array to one string.
 */
using System;
using System.Net;

namespace SqlFunctions
{
  class StartsWithFormatter: FunctionBase, TableLoader
  {
    /// <summary>
    /// One helper instance is shared by every StartsWithFormatter, so Invoke keeps no state of its
    /// own between calls.
    /// </summary>
    private static StartsWithFormatter2 startsWith=new StartsWithFormatter2();
    public String GetHelp ()
    {
      return "<mirorel:info title='STARTSWITH(character_expression, character_prefix)' desc='Returns 1 if character_expression starts with character_prefix; otherwise, 0.'><ns prefix=SqlString         name=http://www.formatter-schema.example/formatters/string /><input name='character_expression' desc='The character expression.' req='true'/><input name='character_prefix' desc='The character prefix to search for.' req='true'/><output desc='Returns 1 if character_expression starts with character_prefix; otherwise, 0.' xs:type='int'/></mirorel:info>";
    }
    public override String Invoke (String[] args)
    {
      // Exactly two arguments are accepted; any other count throws before the helper is reached.
      if (args.Length!=2)
      {
        throw LocalizedMessages.CreateException(StringUtil2.Qx(this),"Two parameters are required.");
      }
      // The prefix and the literals "1" and "0" are packed into the helper's parameter array, and
      // the helper's result is returned unchanged.
      return startsWith.Format(args[0],new String[]{args[1],"1","0"});
    }
  }
  
  /// <summary>
  /// Rebuilds SQL STR: the number is rendered into a fixed total width, with asterisks when the
  /// integer part does not fit and a rounded fraction when room remains.
  /// </summary>
  class FloatToStringFormatter: FunctionBase, TableLoader
  { 
    public String GetHelp ()
    {
      return "<mirorel:info title='STR ( float_expression [ , integer_length [ , integer_decimal ] ] )' desc='Returns the character data converted from the numeric data. For example, STR(123.45, 6, 1) returns 123.5.'><ns prefix=SqlString         name=http://www.formatter-schema.example/formatters/string /><input name='float_expression' desc='The float expression.' req='true' /><input name='length' desc='The optional total length to return. This includes decimal point, sign, digits, and spaces. The default is 10.'/><input name='decimal' desc='The optional number of places to the right of the decimal point. The decimal must be less than or equal to 16.'/><output desc='The string.'/></mirorel:info>";
    }
    public override String Invoke (String[] args)
    {
      // Only one to three arguments are allowed: the number, then an optional width and an
      // optional decimal count.
      double number=0.0;
      if (args.Length<1)
      {
        throw LocalizedMessages.CreateException("STR","You must set one parameter.");
      }
      if (args.Length>3)
      {
        throw LocalizedMessages.CreateException("STR","You can set at most three parameters.");
      }
      try
      {
        // double.Parse follows the current culture, so the decimal separator it accepts depends on
        // the thread's culture. Any parse failure is reported as a missing number.
        number=double.Parse(args[0]);
      }
      catch (Exception)
      {
        throw LocalizedMessages.CreateException("STR","You must provide a number to convert.");
      }
      // The width defaults to 10 when only the number is given.
      int length=10;
      if (args.Length>1)
      {
        // Pre-setting -1 means a width that fails to parse falls through to the negative check
        // below instead of keeping the default.
        length=-1;
        try
        {
          length=int.Parse(args[1]);
        }
        catch (Exception)
        {
        }
        if (length<0)
        {
          throw LocalizedMessages.CreateException("STR","You must specify a positive number for the length.");
        }
      }
      // A width of exactly zero yields null rather than an empty string.
      if (length==0)
      {
        return null;
      }
      // A decimal count of -1 stands for "not given", and the decimals<=0 test later treats it
      // like zero, so no fraction is printed.
      int decimals=-1;
      if (args.Length>2)
      {
        try
        {
          decimals=int.Parse(args[2]);
        }
        catch (Exception)
        {
        }
        if (decimals<0)
        {
          throw LocalizedMessages.CreateException("STR","You must provide a positive number for the decimal parameter.");
        }
        // Capping at 16 keeps the later scale of 10^16 and the scaled value below 2*10^16 inside
        // the range of a long.
        if (decimals>16)
        {
          decimals=16;
        }
      }
      string sign="";
      // The sign is handled apart from the digits. The number becomes positive and one character
      // of the width is reserved for the "-".
      if (number<0)
      {
        sign="-";
        number=Math.Abs(number);
        length--;
      }
      // number is non-negative here, so Floor followed by the cast gives the whole-number part.
      long integerPart=Truncate(Math.Floor(number));
      string result="";
      // The width check comes after the sign reservation. Example: -123 with width 3 leaves 2
      // places, "123" does not fit, and the result is "**".
      if (ToText(integerPart).Length>length)
      {
        while (length-->0)
        {
          result+="*";
        }
        return result;
      }
      result=ToText(integerPart);
      // length now holds the characters still free after the integer digits.
      length-=result.Length;
      // With no decimals requested, the integer part is returned even if space remains.
      if (decimals<=0)
      {
        return sign+result;
      }
      // A fraction needs at least two free characters, one for the point and one for a digit;
      // otherwise the integer alone is returned.
      if (length<=1)
      {
        return sign+result;
      }
      // One free character is spent on the decimal point.
      length--;
      result+=".";
      // number%1 leaves the fractional part, because number is non-negative at this point.
      double fraction=number%1;
      // Math.Round without a MidpointRounding argument rounds exact midpoints to even, unlike the
      // away-from-zero rounding used further down.
      fraction=RoundTo(decimals,fraction);
      // The number of digits shown is limited by both the free width and the requested decimals.
      // Example: STR(123.45, 6, 1) leaves 2 free, so digits = min(2,1) = 1, the fraction of about
      // 0.45 rounds to 0.5, and the result is "123.5".
      int digits=Math.Min(length,decimals);
      // Adding 1 before scaling keeps leading zeros of the fraction; the leading "1" is then cut
      // off. Example: fraction 0.05, digits 2 gives (1.05*100)=105, "105".Substring(1)="05". A
      // fraction that rounds up to 1.0 yields "200"; one is then carried into the integer part and
      // the digits become "00".
      long scale=(long)Math.Pow(10,digits);
      long scaled=(long)Math.Round((fraction+1)*scale,MidpointRounding.AwayFromZero);
      if (scaled>=2*scale)
      {
        result=ToText(integerPart+1)+".";
        scaled-=scale;
      }
      // Substring(1) drops the leading "1" that was added before scaling.
      return sign+result+ToText(scaled).Substring(1);
    }
    /// <summary>
    /// The cast to long truncates toward zero; callers pass a value already floored and
    /// non-negative.
    /// </summary>
    private long Truncate(double value)
    {
      return (long)value;
    }
    /// <summary>
    /// Every caller passes a non-negative long (the integer part, that part plus one, or the scaled
    /// fraction), so the text never carries a sign.
    /// </summary>
    private String ToText(long value)
    {
      return ""+value;
    }
    /// <summary>
    /// Used only for the fraction. It rounds to the requested decimals before the digit count is
    /// cut to the width.
    /// </summary>
    private static double RoundTo(int digits,double value)
    {
      return Math.Round(value,digits);
    }
  }
  
  /// <summary>
  /// Implements STUFF: a span of the text is replaced by another string, using 1-based start
  /// positions.
  /// </summary>
  class StuffFormatter: FunctionBase, TableLoader
  {
    public String GetHelp ()
    {
      return "<mirorel:info title='STUFF(character_expression , integer_start , integer_length , replaceWith_expression)' desc='Inserts a string into another string. It deletes the specified length of characters in the first string at the start position and then inserts the second string into the first string at the start position.'><ns prefix=SqlString         name=http://www.formatter-schema.example/formatters/string /><input name='character_expression' desc='The string expression.' req='true' /><input name='start' desc='The integer value that specifies the location to start deletion and insertion. If start or length is negative, null is returned. If start is longer than the string to be modified, character_expression, null is returned.' req='true' /><input name='length' desc='The integer that specifies the number of characters to delete. If length is longer than character_expression, deletion occurs up to the last character in replaceWith_expression.' req='true' /><input name='replaceWith_expression' desc='The expression of character data that will replace length characters of character_expression beginning at the start value.' req='true' /><output desc='The new string.'/></mirorel:info>";
    }
    public override String Invoke (String[] args)
    {
      if (args==null||args.Length!=4)
      {
        throw LocalizedMessages.CreateException(StringUtil2.Qx(this),"You must set four parameters.");
      }
      // A null source text gives null before the start and length are parsed.
      if (args[0]==null)
      {
        return null;
      }
      String text=args[0];
      String replacement=args[3];
      int start;
      try
      {
        // The SQL start position is 1-based; subtracting one turns it into a 0-based index.
        start=int.Parse(args[1])-1;
      }
      catch (Exception)
      {
        throw LocalizedMessages.CreateException(StringUtil2.Qx(this),"You must specify an integer for the start position.");
      }
      int length;
      try
      {
        length=int.Parse(args[2]);
      }
      catch (Exception)
      {
        throw LocalizedMessages.CreateException(StringUtil2.Qx(this),"You must specify an integer for the length.");
      }
      // A start outside 1 to text length, or a negative length, gives null instead of an error. A
      // start equal to text length + 1 is also rejected.
      if (start<0||start>=text.Length||length<0)
      {
        return null;
      }
      // Math.Min caps the end of the removed span at text.Length, so a length running past the end
      // removes everything after start. A null replacement concatenates as empty text.
      return StringHelper.e(text,0,start)+replacement+StringHelper.Y(text,Math.Min(text.Length,start+length));
    }
  }
  
  /// <summary>
  /// Implements SUBSTRING with 1-based start positions. It clamps or empties out-of-range starts
  /// rather than failing.
  /// </summary>
  class SubstringFormatter: FunctionBase, TableLoader
  {
    public String GetHelp ()
    {
      return "<mirorel:info title='SUBSTRING(expression,integer_start,integer_length)' desc='Returns the part of the string with the specified length; starts at the specified index.'><ns prefix=SqlString         name=http://www.formatter-schema.example/formatters/string /><input name='expression' desc='The character string.' req='true' /><input name='start' desc='The positive integer that specifies the start index of characters to return.' req='true'/><input name='length' desc='The positive integer that specifies how many characters will be returned.' req='true'/><output desc='The part of the string.'/></mirorel:info>";
    }
    public override String Invoke (String[] args)
    {
      if (args==null||args.Length!=3)
      {
        throw LocalizedMessages.CreateException(StringUtil2.Qx(this),"You must set three parameters.");
      }
      if (args[0]==null)
      {
        return null;
      }
      String text=args[0];
      // Pre-setting -1 makes an unparsable start behave like a start of 0 or below; both end up at
      // the first character.
      int start=-1;
      try
      {
        start=int.Parse(args[1])-1;
      }
      catch (Exception)
      {
      }
      // Starts at or below position 1 are treated as position 1. Example: SUBSTRING('abc', 0, 2)
      // starts at index 0.
      if (start<0)
      {
        start=0;
      }
      // A start past the end gives an empty string, not null.
      if (start>=text.Length)
      {
        return "";
      }
      // Unlike the start, a length that fails to parse falls through to the negative check and
      // throws.
      int length=-1;
      try
      {
        length=int.Parse(args[2]);
      }
      catch (Exception)
      {
      }
      if (length<0)
      {
        throw LocalizedMessages.CreateException(StringUtil2.Qx(this),"You must specify a positive number for the length.");
      }
      // The end index is capped at text.Length, so asking for more characters than remain returns
      // only what is there.
      return StringHelper.e(text,start,Math.Min(text.Length,start+length));
    }
  }
  
  /// <summary>
  /// Only the help text is replaced here; the actual result comes from CurrentTimestampFunction.
  /// </summary>
  class SysDateTimeFormatter : CurrentTimestampFunction, TableLoader
  { 
    public override String Describe ()
    {
      return "<mirorel:info title='SYSDATETIME()' desc='Returns the current time stamp as a datetime value of the database system. It is equal to GETDATE and CURRENT_TIMESTAMP.'><ns prefix=SqlDate         name=http://www.formatter-schema.example/formatters/string /><output desc='Returns the current time stamp of the database system.' xs:type='datetime'/></mirorel:info>";
    }
  }
  
  class SysUtcDateTimeFormatter: FunctionBase, TableLoader
  { 
    public virtual String GetHelp ()
    {
      return "<mirorel:info title='SYSUTCDATETIME()' desc='Returns the current system date and time as a UTC datetime value. It is equal to GETUTCDATE.'><ns prefix=SqlDate         name=http://www.formatter-schema.example/formatters/string /><output desc='The current system date formatted as specified.' xs:type='datetime'/></mirorel:info>";
    }
    public override String Invoke (String[] args)
    {
      if (args.Length!=0)
      {
        throw LocalizedMessages.CreateException(StringUtil2.Qx(this),"No parameters are accepted.");
      }
      // DateTime.ToString() with no format uses the current culture's general date and time
      // pattern, so the text depends on the thread's culture.
      return DateTime.UtcNow.ToString();
    }
  }
  
  /// <summary>
  /// Implements TAN on a parsed double. Only the first argument is read, and any extra ones are
  /// ignored.
  /// </summary>
  class TangentFormatter : FunctionBase, TableLoader
  { 
    public String GetHelp ()
    {
      return "<mirorel:info title='TAN ( float_expression )' desc='Returns the tangent of the input expression.'><ns prefix=SqlMath        name=http://www.formatter-schema.example/formatters/string /><input name='float_expression' desc='The expression of type float.' required='true' /><output desc='The tangent of the input expression.' xs:type='double'/></mirorel:info>";
    }
    public override String Invoke (String[] args)
    {
      if (args.Length<1)
      {
        throw LocalizedMessages.CreateException("TAN","You must set one parameter.");
      }
      // The one-element array carries the parsed value back out of NumericHelper.TryParseDouble.
      double[] value=new double[1];
      if (! NumericHelper.TryParseDouble(args[0],value))
      {
        NumericHelper.ThrowCastToNumber("TAN",args[0]);
      }
      // Math.Tan takes its argument in radians.
      return ""+Math.Tan(value[0]);
    }
  }
  
  /// <summary>
  /// Implements TIMEFROMPARTS by validating five integers and building an H:M:S text with an
  /// optional fraction.
  /// </summary>
  class TimeFromPartsFormatter: FunctionBase, TableLoader
  {
    public String GetHelp ()
    {
      return "<mirorel:info title='TIMEFROMPARTS(integer_hour, integer_minute, integer_seconds, integer_fractions, integer_precision)' desc='Returns the time value for the specified time and with the specified precision.'><ns prefix=SqlDate         name=http://www.formatter-schema.example/formatters/string /><input name='hour' desc='The integer expression specifying the hour.' req='true'/><input name='minute' desc='The integer expression specifying the minute.' req='true'/><input name='seconds' desc='The integer expression specifying the seconds.' req='true'/><input name='fractions' desc='The integer expression specifying the fractions of the second.' req='true'/><input name='precision ' desc='The integer expression specifying the precision of the fraction.' req='true'/><output desc='The datetime value for the specified time and with the specified precision.' xs:type='datetime'/></mirorel:info>";
    }
    /// <summary>
    /// Format errors are raised through LocalizedMessages, while range errors below throw
    /// ProviderException directly.
    /// </summary>
    public override String Invoke (String[] args)
    {
      if (args.Length!=5)
      {
        throw LocalizedMessages.CreateException(StringUtil2.Qx(this),"You must set five parameters.");
      }
      int hour;
      try
      {
        hour=int.Parse(args[0]);
      }
      catch (Exception)
      {
        throw LocalizedMessages.CreateException(StringUtil2.Qx(this),"Hour is not a valid value.");
      }
      int minutes;
      try
      {
        minutes=int.Parse(args[1]);
      }
      catch (Exception)
      {
        throw LocalizedMessages.CreateException(StringUtil2.Qx(this),"Minutes is not a valid value.");
      }
      int seconds;
      try
      {
        seconds=int.Parse(args[2]);
      }
      catch (Exception)
      {
        throw LocalizedMessages.CreateException(StringUtil2.Qx(this),"Seconds is not a valid value.");
      }
      int fraction;
      try
      {
        fraction=int.Parse(args[3]);
      }
      catch (Exception)
      {
        throw LocalizedMessages.CreateException(StringUtil2.Qx(this),"Fraction is not valid.");
      }
      int precision;
      try
      {
        precision=int.Parse(args[4]);
      }
      catch (Exception)
      {
        throw LocalizedMessages.CreateException(StringUtil2.Qx(this),"Precision parameter is not valid.");
      }
      // Hour, minute, second and precision are range-checked; the fraction value itself is not.
      if (hour<0||hour>23)
      {
        throw new ProviderException(StringUtil2.Qx(this),"Value of hour does not fall into the valid range.");
      }
      if (minutes<0||minutes>59)
      {
        throw new ProviderException(StringUtil2.Qx(this),"Value of minute does not fall into the valid range.");
      }
      if (seconds<0||seconds>59)
      {
        throw new ProviderException(StringUtil2.Qx(this),"Value of seconds does not fall into the valid range.");
      }
      // Precision is limited to 0 through 7 digits.
      if (precision<0||precision>7)
      {
        throw new ProviderException(StringUtil2.Qx(this),"Value of precision does not fall into the valid range.");
      }
      // The parts are joined without zero padding. Example: 9, 5, 3 gives "9:5:3".
      String time=hour+":"+minutes+":"+seconds;
      String fractionText=""+fraction;
      // A fraction shorter than the precision is padded with zeros on the right. Example: fraction
      // 5 with precision 3 gives "500", and the result is "9:5:3.500".
      if (precision>fractionText.Length)
      {
        for (int i=precision-fractionText.Length;i>0;i--)
        {
          fractionText+="0";
        }
      }
      else if (precision<=0)
      {
        // Precision 0 reaches this branch because a fraction text always has at least one
        // character. It removes the fraction, so no point is added.
        fractionText="";
      }
      else
      {
        // Reached when the fraction text is at least as long as a precision of 1 or more; it is
        // passed to StringHelper.e with 0 and precision.
        fractionText=StringHelper.e(fractionText,0,precision);
      }
      // The decimal point is appended only when fraction digits remain.
      if (fractionText.Length>0)
      {
        time+="."+fractionText;
      }
      return time;
    }
  }
  
  /// <summary>
  /// Returns its first argument as is. It does no conversion, because every argument already
  /// arrives as a string.
  /// </summary>
  class ToStringFormatter : FunctionBase, TableLoader
  { 
    public String GetHelp ()
    {
      return "<mirorel:info title='TOSTRING(string_value1)' desc='Converts the value of this instance to its equivalent string representation.'><ns prefix=SqlString         name=http://www.formatter-schema.example/formatters/string /><input name='string_value1' desc='The string to be converted.' req=true/><output desc='The string value.' /></mirorel:info>";
    }
    /// <summary>
    /// A null or empty argument array gives "". Otherwise args[0] is returned unchanged, null
    /// included, and extra arguments are ignored.
    /// </summary>
    public override String Invoke (String[] args)
    {
      if (args==null||args.Length==0)
      {
        return "";
      }
      return args[0];
    }
  }
  
  /// <summary>
  /// TRIM checks the argument count and lets the shared helper formatter do the work.
  /// </summary>
  class TrimFormatter: FunctionBase, TableLoader
  {
    private static TrimFormatter2 trim=new TrimFormatter2();
    public String GetHelp ()
    {
      return "<mirorel:info title='TRIM(character_expression)' desc='Returns the character expression with leading and trailing blanks removed.'><ns prefix=SqlString         name=http://www.formatter-schema.example/formatters/string /><input name='character_expression' desc='The character expression.' req='true'/><output desc='The character expression with leading and trailing blanks removed.'/></mirorel:info>";
    }
    public override String Invoke (String[] args)
    {
      if (args.Length!=1)
      {
        throw LocalizedMessages.CreateException(StringUtil2.Qx(this),"You must set one parameter.");
      }
      // An empty parameter array is passed because the helper takes only the value here.
      return trim.Format(args[0],new String[0]);
    }
  }
  
  /// <summary>
  /// Implements UNICODE by returning the numeric code of the first character.
  /// </summary>
  class UnicodeFormatter : FunctionBase, TableLoader
  { 
    public String GetHelp ()
    {
      return "<mirorel:info title='UNICODE(ncharacter_expression)' desc='Returns the integer value defined by the Unicode standard of the first character of the input expression.'><ns prefix=SqlString         name=http://www.formatter-schema.example/formatters/string /><input name='ncharacter_expression' desc='The Unicode character expression.' req=true/><output desc='The integer code as defined by the Unicode standard of the first character.' xs:type='int'/></mirorel:info>";
    }
    public override String Invoke (String[] args)
    {
      if (args.Length!=1)
      {
        throw LocalizedMessages.CreateException(StringUtil2.Qx(this),"You must set one parameter.");
      }
      // Null and empty input both give "0" rather than null.
      if (args[0]==null||args[0].Length==0)
      {
        return ""+0;
      }
      // A C# char is one UTF-16 code unit, so a character outside the Basic Multilingual Plane
      // returns its high-surrogate value. Example: "A" gives "65".
      return ""+(int)args[0][0];
    }
  }
  
  /// <summary>
  /// Implements UPPER with null passing straight through.
  /// </summary>
  class UpperFormatter : FunctionBase, TableLoader
  {
    public String GetHelp ()
    {
      return "<mirorel:info title='UPPER ( character_expression )' desc='Returns the character expression with lowercase character data converted to uppercase.'><ns prefix=SqlString         name=http://www.formatter-schema.example/formatters/string /><input name='character_expression' desc='The character expression.' required='true' /><output desc='The string in uppercase.'/></mirorel:info>";
    }
    public override String Invoke (String[] args)
    {
      if (args.Length!=1)
      {
        throw LocalizedMessages.CreateException("upper","You must set one parameter.");
      }
      if (args[0]==null)
      {
        return null;
      }
      // String.ToUpper() follows the current culture's casing rules.
      return args[0].ToUpper();
    }
  }
  
  /// <summary>
  /// Maps XML_EXTRACT onto the shared XML flatten formatter by turning the function's argument list
  /// into a value plus parameters.
  /// </summary>
  class XmlExtractFormatter: FunctionBase, TableLoader
  {
    private static XmlFlattenFormatter xmlFlatten=new XmlFlattenFormatter();
    public String GetHelp ()
    {
      return "<mirorel:info title='XML_EXTRACT(xml, xpath [, separator])' desc='Extracts an XML document using the specified XPath to flatten the XML. A comma is used to separate the outputs by default, but this can be changed by specifying the third parameter.'><ns prefix=SqlString         name=http://www.formatter-schema.example/formatters/string /><input name='xml' desc='The XML document to extract.' required='true'/><input name='xpath' desc='The XPath used to select the nodes. The nodes selected will be returned in a token-separated list.' required='true'/><input name='separator' desc='The optional token used to separate the items in the flattened response. If this is not specified, the separator will be a comma.' default=','/><output desc='The result of adding the specified parameter value to the attribute value.' xsi:type='string'/></mirorel:info>";
    }
    public override String Invoke (String[] args)
    {
      if (args.Length<2)
      {
        throw LocalizedMessages.CreateException("FLATTENXML","You must set at least two parameters.");
      }
      // Every argument after the first is copied over, so the XPath becomes rest[0] and the
      // optional separator rest[1]. The XML document itself is passed as the formatter's value.
      String[] rest=new String[args.Length-1];
      for (int i=1;i<args.Length;i++)
      {
        rest[i-1]=args[i];
      }
      return xmlFlatten.Format(args[0],rest);
    }
  }
  
  /// <summary>
  /// Wraps the shared year formatter as a one-argument YEAR function.
  /// </summary>
  class YearFormatter2:FunctionBase,TableLoader
  {
    private static YearFormatter year=new YearFormatter();
    public String GetHelp()
    {
      return "<mirorel:info title='YEAR(date)' desc='Returns the integer that specifies the year of the specified date.'><ns prefix=SqlDate         name=http://www.formatter-schema.example/formatters/string /><input name='date' desc='The datetime string.' req=true/><output desc='The integer that specifies the year of the specified date.' xs:type='int'/></mirorel:info>";
    }
    public override String Invoke(String[] args)
    {
      if (args.Length!=1)
      {
        throw LocalizedMessages.CreateException("YEAR","You must set one parameter.");
      }
      // The date string is the value, and no formatter parameters are passed.
      return year.Format(args[0],new String[0]);
    }
  }
  
  /// <summary>
  /// Pipe formatter that returns the absolute value of the attribute, with 0.0d given as the
  /// fallback to StringUtil2.j.
  /// </summary>
  class AbsFormatter: AttributeFormatterBase,TableLoader
  {
    public String GetHelp ()
    {
      return "<mirorel:info title='[rss:attr | "+StringUtil2.Qx(this) + "()]' desc='Returns the absolute value of the numeric attribute value.'><ns prefix=Math             name=http://www.formatter-schema.example/formatters/math /><output desc='The absolute value of the specified attribute value.'/></mirorel:info>";
    }
    public override String Format (String value,String[] args)
    {
      return StringUtil2.gm(Math.Abs(StringUtil2.j(value,0.0d)));
    }
  }
  
  /// <summary>
  /// Adds a number to the attribute value, or adds 1 when no parameter is given.
  /// </summary>
  class AddFormatter: AttributeFormatterBase,TableLoader
  {
    public String GetHelp ()
    {
      return "<mirorel:info title='[rss:attr | "+StringUtil2.Qx(this) + "([value])]' desc='Returns the sum of the numeric attribute value and the value specified by the parameter.'><ns prefix=Math             name=http://www.formatter-schema.example/formatters/math /><input name='value' desc='The optional numeric value to add to the specified attribute value. Default is 1.' default='1'/><output desc='Result of adding the specified parameter value to the attribute value.'/></mirorel:info>";
    }
    public override String Format (String value,String[] args)
    {
      double number=StringUtil2.j(value,0.0d);
      // The increment is 1 both when args is null or empty and, through the 1.0d fallback
      // argument, when args[0] is handed to StringUtil2.j.
      double increment=1.0d;
      if (args!=null&&args.Length!=0)
      {
        increment=StringUtil2.j(args[0],1.0d);
      }
      return StringUtil2.gm(number+increment);
    }
  }
  
  /// <summary>
  /// Wraps the attribute value in an HTML span that carries a style attribute.
  /// </summary>
  class SpanStyleFormatter: AttributeFormatterBase,TableLoader
  {
    public String GetHelp ()
    {
      return "<mirorel:info title='[rss:attr | "+StringUtil2.Qx(this) + "(style)]' desc='Adds style to the string represented by the attribute value.'><ns prefix=HTML             name=http://www.formatter-schema.example/formatters/html /><input  name='style' desc='The style to apply to the string represented by the attribute value.' required='true' /><output desc='The string after the style was added.' /></mirorel:info>";
    }
    public override String Format (String value,String[] args)
    {
      if (args.Length<1)
      {
        throw new ProviderException(StringUtil2.Qx(this),"You must set one parameter.");
      }
      // WebUtility.HtmlEncode turns &, <, > and quote characters into entities. This keeps the
      // style text inside the double-quoted attribute and the value out of the markup.
      return "<span style=\""+WebUtility.HtmlEncode(args[0])+"\">"+WebUtility.HtmlEncode(value)+"</span>";
    }
  }
  
  /// <summary>
  /// Passes the attribute value through unchanged; both branches return value, so null stays null.
  /// </summary>
  class AllowNullFormatter: FormatterBase2,TableLoader
  { 
    public String GetHelp ()
    {
      return "<mirorel:info title='[rss:attr | allownull()]' desc='Returns NULL if the attribute does not exist or the value if it does.'><ns prefix=String         name=http://www.formatter-schema.example/formatters/string /><output desc='Returns NULL if the attribute does not exist or the value if it does.'/></mirorel:info>";
    }
    public override String Format (String value,String[] args)
    {
      if (value==null)
      {
        return null;
      }
      return value;
    }
  }
  
  /// <summary>
  /// Logical AND of the attribute value and the first parameter, returned as the text "true" or
  /// "false".
  /// </summary>
  class AndFormatter : AttributeFormatterBase,TableLoader
  { 
    public String GetHelp ()
    {
      return "<mirorel:info title='[rss:attr | and(value)]' desc='Returns the AND of two values.  The values provided on each side must be 1/0, yes/no or true/false.'><ns prefix=Math             name=http://www.formatter-schema.example/formatters/math /><input name='value' desc='The boolean value to compare by.' required='true' /><output desc='The binary AND of the two inputs.'/></mirorel:info>";
    }
    public override String Format (String value,String[] args)
    {
      if (args.Length<1)
      {
        throw new ProviderException(StringUtil2.Qx(this),"You must provide one parameter.");
      }
      // The value is checked first. A false result, or any exception from the check, returns
      // "false" without looking at the parameter.
      try
      {
        if (!StringUtil2.cS(value,false))
        {
          return "false";
        }
      }
      catch (Exception)
      {
        return "false";
      }
      // The parameter is checked only once the value has passed, and it follows the same rule:
      // false or an exception gives "false".
      try
      {
        if (!StringUtil2.cS(args[0],false))
        {
          return "false";
        }
      }
      catch (Exception)
      {
        return "false";
      }
      return "true";
    }
  }
  
  /// <summary>
  /// Averages the array elements: it adds up each element's StringUtil2.j result, with 0.0d as
  /// fallback, and divides by the element count.
  /// </summary>
  class ArrayAverageFormatter: TableLoader
  {
    /// <summary>
    /// The explicit interface method and the public Evaluate both forward to Compute, so callers
    /// through either type see the same result.
    /// </summary>
    string TableLoader.Evaluate(string[] values, string[] parameters) { return Compute(values, parameters); }
    public String GetHelp ()
    {
      return "<mirorel:info title='[rss:attr | arrayaverage()]' desc='Returns the average of the attribute array elements.'><ns prefix=String         name=http://www.formatter-schema.example/formatters/string /><output desc='A double value.'/></mirorel:info>";
    }
    public string Evaluate(string[] values, string[] args) { return Compute(values, args); }
    public String Compute (String[] values,String[] args)
    {
      double sum=0;
      for (int i=0;i<values.Length;i++)
      {
        sum+=StringUtil2.j(values[i],0.0d);
      }
      return StringUtil2.gm(sum/values.Length);
    }
  }
  
  /// <summary>
  /// Finds the first element equal to the parameter and returns its 1-based position, or -1.
  /// </summary>
  class ArrayFindFormatter: TableLoader
  {
    string TableLoader.Evaluate(string[] values, string[] parameters) { return Compute(values, parameters); }
    public String GetHelp ()
    {
      return "<mirorel:info title='[rss:attr | arrayfind(substring)]' desc='Returns the index at which the string is found in the attribute array. The index is 1 based.'><ns prefix=String         name=http://www.formatter-schema.example/formatters/string /><input name='searchstring' desc='The string to search for in the original value.' required='true' /><output desc='The index at which the string is found.  If the string is not found, -1 is returned.'/></mirorel:info>";
    }
    public string Evaluate(string[] values, string[] args) { return Compute(values, args); }
    public String Compute (String[] values,String[] args)
    {
      if (args.Length<1)
      {
        throw new ProviderException(StringUtil2.Qx(this),"You must set one parameter.");
      }
      // String.Equals is an ordinal, case-sensitive comparison, and null elements are skipped.
      // Example: ["a","b","b"] searched for "b" gives 2.
      for (int i=0;i<values.Length;i++)
      {
        if (values[i] != null&&values[i].Equals (args[0]))
        {
          return StringUtil2.gN(i+1);
        }
      }
      return StringUtil2.gN(-1);
    }
  }
  /// <summary>
  /// Returns the largest of the array elements.
  /// </summary>
  class ArrayMaxFormatter:TableLoader
  {
    string TableLoader.Evaluate(string[] values, string[] parameters) { return Compute(values, parameters); }
    public String GetHelp ()
    {
      return "<mirorel:info title='[rss:attr | arraymax()]' desc='Returns the maximum value of the attribute array elements.'><ns prefix=String         name=http://www.formatter-schema.example/formatters/string /><output desc='A double value.'/></mirorel:info>";
    }
    public string Evaluate(string[] values, string[] args) { return Compute(values, args); }
    public String Compute (String[] values,String[] args)
    {
      // An empty array returns the initial 0.
      double max=0;
      for (int i=0;i<values.Length;i++)
      {
        double current=StringUtil2.j(values[i],0.0d);
        // Seeding from the first element, instead of from 0, lets all-negative arrays work.
        // Example: [-3, -7] gives -3.
        if (i==0)
        {
          max=current;
        }
        else
        {
          max=Math.Max(max,current);
        }
      }
      return StringUtil2.gm(max);
    }
  }
  
  /// <summary>
  /// Adds no members; it behaves exactly like ArrayAverageFormatter under a separate class.
  /// </summary>
  class ArrayAverageAliasFormatter: ArrayAverageFormatter
  { }
  
  /// <summary>
  /// Returns the median of the array elements. A null or empty array gives 0.
  /// </summary>
  class ArrayMedianFormatter:TableLoader
  {
    string TableLoader.Evaluate(string[] values, string[] parameters) { return Compute(values, parameters); }
    public String GetHelp ()
    {
      return "<mirorel:info title='[rss:attr | arraymedian()]' desc='Returns the median of the attribute array elements.'><ns prefix=String         name=http://www.formatter-schema.example/formatters/string /><output desc='A double value.'/></mirorel:info>";
    }
    public string Evaluate(string[] values, string[] args) { return Compute(values, args); }
    public String Compute (String[] values,String[] args)
    {
      double median=0;
      // A null values array is treated as empty, so the loop and the sort still run.
      double[] numbers=new double[values==null?0:values.Length];
      for (int i=0;values!=null&&i<values.Length;i++)
      {
        numbers[i]=StringUtil2.j(values[i],0.0d);
      }
      // The numbers are sorted ascending so the middle positions hold the median.
      Array.Sort (numbers);
      // Odd count: the single middle element. Example: [3,1,2] sorts to [1,2,3] and gives 2.
      if (numbers.Length%2==1)
      {
        int middle=(numbers.Length-1)/2;
        median=numbers[middle];
      }
      else if (numbers.Length>0)
      {
        // Even count: the mean of the two middle elements. Example: [4,1,3,2] sorts to [1,2,3,4]
        // and gives (2+3)/2 = 2.5.
        int half=numbers.Length/2;
        median=(numbers[half-1]+numbers[half])/2;
      }
      return StringUtil2.gm(median);
    }
  }
  
  /// <summary>
  /// Returns the smallest array element, seeded from the first one like ArrayMaxFormatter. An empty
  /// array gives 0.
  /// </summary>
  class ArrayMinFormatter : TableLoader
  { 
    string TableLoader.Evaluate(string[] values, string[] parameters) { return Compute(values, parameters); }
    public String GetHelp ()
    {
      return "<mirorel:info title='[rss:attr | arraymin()]' desc='Returns the minimum value of the attribute array elements.'><ns prefix=String         name=http://www.formatter-schema.example/formatters/string /><output desc='A double value.'/></mirorel:info>";
    }
    public string Evaluate(string[] values, string[] args) { return Compute(values, args); }
    public String Compute (String[] values,String[] args)
    {
      double min=0;
      for (int i=0;i<values.Length;i++)
      {
        double current=StringUtil2.j(values[i],0.0d);
        if (i==0)
        {
          min=current;
        }
        else
        {
          min=Math.Min(min,current);
        }
      }
      return StringUtil2.gm(min);
    }
  }
  
  /// <summary>
  /// Returns the n-th smallest mode of the array, or "" when no value repeats or when fewer modes
  /// exist than requested.
  /// </summary>
  class ArrayModeFormatter : TableLoader
  { 
    string TableLoader.Evaluate(string[] values, string[] parameters) { return Compute(values, parameters); }
    public String GetHelp ()
    {
      return "<mirorel:info title='[rss:attr | arraymode([index])]' desc='Returns the mode of the attribute array elements.'><ns prefix=String         name=http://www.formatter-schema.example/formatters/string /><input name='index' desc='The index of modes.' required='1' /><output desc='Return the mode value when the mode exist in the array, or return an empty.'/></mirorel:info>";
    }
    public string Evaluate(string[] values, string[] args) { return Compute(values, args); }
    public String Compute (String[] values,String[] args)
    {
      // This list collects every distinct element whose count equals the highest count seen.
      ParentList modes=new ParentList();
      // The 1-based index of the mode to return. It defaults to the smallest mode, and values
      // below 1 are raised to 1.
      int index=1;
      if (args!=null&&args.Length!=0)
      {
        index=StringUtil2.z(args[0],1);
        index=index<1?1:index;
      }
      // Counts are keyed by the exact element text, so "1" and "1.0" are counted as different
      // values.
      SynchronizedHashtable counts=new SynchronizedHashtable();
      int maxCount=0;
      for (int r=0;values!=null&&r<values.Length;r++)
      {
        String item=values[r];
        int count=1;
        if (counts.ContainsKey (item))
        {
          // A repeated element's stored count is read back as text and increased by one.
          count=StringUtil2.z(counts.GetValue (item).ToString(),0)+1;
        }
        counts.Put(item,count);
        // maxCount follows the highest frequency seen so far, so when the loop ends it is the mode
        // frequency.
        if (count>maxCount)
        {
          maxCount=count;
        }
      }
      // Every key whose count equals maxCount is a mode; a tie gives more than one.
      ItemEnumerator keys=counts.GetKeyReader();
      while (keys.lA ())
      {
        String key=(String)keys.lV ();
        if (maxCount==StringUtil2.gU(counts.GetValue (key).ToString()))
        {
          modes.Add (key);
        }
      }
      // The modes are converted to numbers and sorted ascending so the index can select among
      // them.
      double[] sorted=new double[modes.X ()];
      for (int g=0;g<modes.X ();g++)
      {
        sorted[g]=StringUtil2.j(modes.k(g).ToString(),0.0d);
      }
      Array.Sort (sorted);
      // If the number of distinct keys equals the element count, nothing repeats and "" is
      // returned. Example: ["2","5","5","2","7"] gives counts 2, 2 and 1, so the modes are [2,5];
      // index 1 returns 2, index 2 returns 5, and index 3 returns "".
      if (counts.GetCount ()==values.Length||sorted.Length<index)
      {
        return "";
      }
      return StringUtil2.gm(sorted[index-1]);
    }
  }
  
  /// <summary>
  /// Adds up each element's StringUtil2.j result, with 0.0d as fallback. An empty array gives 0.
  /// </summary>
  class ArraySumFormatter : TableLoader
  { 
    string TableLoader.Evaluate(string[] values, string[] parameters) { return Compute(values, parameters); }
    public String GetHelp ()
    {
      return "<mirorel:info title='[rss:attr | arraysum()]' desc='Returns the sum of the attribute array elements.'><ns prefix=String         name=http://www.formatter-schema.example/formatters/string /><output desc='A double value.'/></mirorel:info>";
    }
    public string Evaluate(string[] values, string[] args) { return Compute(values, args); }
    public String Compute (String[] values,String[] args)
    {
      double sum=0;
      for (int i=0;i<values.Length;i++)
      {
        sum+=StringUtil2.j(values[i],0.0d);
      }
      return StringUtil2.gm(sum);
    }
  }
  
  /// <summary>
  /// Builds an Azure blob link from the pipe parameters. The attribute value itself is not used.
  /// </summary>
  class AzureLinkFormatter: FormatterBase2,TableLoader
  {
    public String GetHelp ()
    {
      return "<mirorel:info title='[ rss:attr | azurelink(sharedkey, account, container, blob [, contenttype]) ]' desc='Retrieves the link required for Azure.'><ns prefix=Miscellaneous    name=http://www.formatter-schema.example/formatters/misc /><input name=sharedkey   desc='The shared key used to access Azure.' required=true /><input name=account     desc='The account used to access Azure.' required=true /><input name=container   desc='The name of the container.' required=true /><input name=blob        desc='The name of the blob.' required=true /><input name=contenttype desc='The optional content type of the file.' /><output desc='The link required for Azure.'/></mirorel:info>";
    }
    public override String Format (String value,String[] args)
    {
      // The parameters are positional: shared key, account, container, blob, then an optional
      // content type.
      if (args.Length<4)
      {
        throw new ProviderException("missingparameters","You must provide at least a shared key, account, container, and blob name in order to retrieve a link.");
      }
      // Account, container and blob are placed into the link as given, while the shared key passes
      // through StringUtil2.gD first.
      String link="mscs://"+args[1]+".blob.core.windows.net/"+args[2]+"/"+args[3]+"?SharedKey="+StringUtil2.gD(args[0]);
      // A fifth parameter adds a contentType query item, also passed through StringUtil2.gD.
      // Parameters after the fifth are ignored.
      if (args.Length>4)
      {
        link=link+"&contentType="+StringUtil2.gD(args[4]);
      }
      return link;
    }
  }
  
  /// <summary>
  /// Base64-decodes the attribute value. A value for which StringUtil2.ge is true returns "" before
  /// StringUtil2.oN is reached.
  /// </summary>
  class Base64DecodeFormatter: AttributeFormatterBase,TableLoader
  {
    public String GetHelp ()
    {
      return "<mirorel:info title = '[rss:attr | base64decode()]' desc='Converts the attribute value to a base 64 decoded string.'><ns prefix=String         name=http://www.formatter-schema.example/formatters/string /><output desc='The result of base 64 decoding.'/></mirorel:info>";
    }
    public override String Format (String value,String[] args)
    {
      if (StringUtil2.ge (value))
      {
        return "";
      }
      return StringUtil2.oN (value);
    }
  }
  
  /// <summary>
  /// Base64-encodes the attribute value. A value for which StringUtil2.ge is true returns "" before
  /// StringUtil2.oI is reached.
  /// </summary>
  class Base64EncodeFormatter: AttributeFormatterBase,TableLoader
  {
    public String GetHelp ()
    {
      return "<mirorel:info title = '[rss:attr | base64encode()]' desc='Converts the attribute value to a base 64 encoded string.'><ns prefix=String         name=http://www.formatter-schema.example/formatters/string /><output desc='The result of base 64 encoding.'/></mirorel:info>";
    }
    public override String Format (String value,String[] args)
    {
      if (StringUtil2.ge (value))
      {
        return "";
      }
      return StringUtil2.oI (value);
    }
  }
  
  /// <summary>
  /// Uppercases only the first character, and only when it is a letter.
  /// </summary>
  class CapitalizeFormatter: AttributeFormatterBase,TableLoader
  {
    public String GetHelp ()
    {
      return "<mirorel:info title='[rss:attr | capitalize()]' desc='Returns the original attribute value with only its first character capitalized.'><ns prefix=String         name=http://www.formatter-schema.example/formatters/string /><output desc='The attribute value with its first letter capitalized.'/></mirorel:info>";
    }
    public override String Format (String value,String[] args)
    {
      if (StringUtil2.ge(value))
      {
        return "";
      }
      // Indexing value[0] is reached only after the StringUtil2.ge check has returned false.
      char first=value[0];
      // A non-letter first character, such as a digit or a quote, is kept as it is. The code never
      // lowercases anything.
      if (Char.IsLetter (first))
      {
        first=Char.ToUpper (first);
      }
      // The possibly uppercased first character is joined to StringHelper.Y(value, 1).
      return ""+first+""+StringHelper.Y(value,1);
    }
  }
  
  /// <summary>
  /// Uppercases the first letter after each separator character, and the first letter of the value.
  /// </summary>
  class CapitalizeAllFormatter: AttributeFormatterBase,TableLoader
  {
    public String GetHelp ()
    {
      return "<mirorel:info title='[rss:attr | capitalizeall()]' desc='Returns the original attribute value with the first character of all words capitalized.'><ns prefix=String         name=http://www.formatter-schema.example/formatters/string /><output desc='The attribute value with the first letter of all words capitalized.'/></mirorel:info>";
    }
    public override String Format (String value,String[] args)
    {
      if (StringUtil2.ge(value))
      {
        return "";
      }
      TextBuilder builder=new TextBuilder();
      char[] chars=value.ToCharArray();
      // The flag starts true, so the first letter of the value is uppercased even without a
      // separator before it.
      bool capitalizeNext=true;
      for (int q=0;q<chars.Length;q++)
      {
        char ch=chars[q];
        // Only a letter clears the flag, so non-letters in between keep it armed. Example: "x.5y"
        // has its "x" and "y" uppercased.
        if (capitalizeNext&&Char.IsLetter (ch))
        {
          builder.oS(Char.ToUpper (ch));
          capitalizeNext=false;
        }
        else
        {
          builder.oS(ch);
        }
        // The separator test comes after the character is emitted, so it changes only the next
        // letter. Space, period, double quote, CR and LF set the flag, while tabs and other
        // punctuation do not.
        switch (ch)
        {
          case ' ':
          case '.':
          case '"':
          case '\r':
          case '\n':
            capitalizeNext=true;
          break;
        }
      }
      return builder.ToString();
    }
  }
  
  /// <summary>
  /// Every call to Format throws a ProviderException, whatever the value or parameters.
  /// </summary>
  class CaptchaFormatter: AttributeFormatterBase,TableLoader
  {
    public String GetHelp ()
    {
      return "<mirorel:info title='[rss:attr | captcha([filename])]' desc='Returns a captcha image.  If the file name is not defined the result will be streamed.'><ns prefix='Graphic'    name='http://www.formatter-schema.example/formatters/graphics' /><input name='filename' desc='The optional file name to write the image to.' /><output desc='The captcha.'/></mirorel:info>";
    }
    public override String Format (String value,String[] args)
    {
      throw new ProviderException("Captcha","Not support this formatter.");
    }
  }
  
  /// <summary>
  /// Rounds the attribute value up to a whole number using Math.Ceiling, with 0.0d given as the
  /// fallback to StringUtil2.j. Example: -1.5 gives -1.
  /// </summary>
  class CeilingFormatter: AttributeFormatterBase,TableLoader
  {
    public String GetHelp ()
    {
      return "<mirorel:info title='[rss:attr | "+StringUtil2.Qx(this) + "()]' desc='Returns the smallest integer greater than or equal to a numeric attribute value.'><ns prefix=Math             name=http://www.formatter-schema.example/formatters/math /><output desc='The smallest integer greater than or equal to the specified attribute value.'/></mirorel:info>";
    }
    public override String Format (String value,String[] args)
    {
      return StringUtil2.gm(Math.Ceiling(StringUtil2.j(value,0.0d)));
    }
  }
  
  /// <summary>
  /// Centers the attribute value in a given width using a fill character.
  /// </summary>
  class CenterFormatter : AttributeFormatterBase,TableLoader
  { 
    public String GetHelp ()
    {
      return "<mirorel:info title='[rss:attr | center(integer_width[, character])]' desc='Returns the attribute value centered in a string of width specified by the first parameter. Padding is done using the fillchar specified by the second parameter.'><ns prefix=String         name=http://www.formatter-schema.example/formatters/string /><input name='width'     desc='The total width of the output string.' required='true'/><input name='character' desc='The optional character used for padding. If not specified this defaults to a space.' default=' ' /><output desc='The centered string.'/></mirorel:info>";
    }
    public override String Format (String value,String[] args)
    {
      if (args.Length<1)
      {
        throw new ProviderException(StringUtil2.Qx(this),"You must set one parameter.");
      }
      // The fill defaults to a space; otherwise it is the first character of the second parameter.
      char fill=' ';
      if (args.Length>1)
      {
        fill=args[1][0];
      }
      long width=StringUtil2.z(args[0],0);
      // A value at least as long as the width is returned unchanged, never cut.
      if (value.Length<width)
      {
        String padding="";
        // remaining is the number of fill characters needed; each side gets remaining/2 of them.
        long remaining=width-value.Length;
        for (int r=0;r<(remaining/2);r++)
        {
          padding+=fill;
        }
        // The test is true exactly when remaining is odd, and the extra fill character then goes
        // on the left. Example: "ab" with width 7 gives remaining 5, so 3 fill characters go left
        // and 2 go right.
        value=padding+(((remaining-(remaining/2))!=(remaining/2))?""+fill:"")+value+padding;
      }
      return value;
    }
  }
}
