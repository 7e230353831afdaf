/*
 * Implements many small named formatters that turn an attribute value, or an array of values, plus
 * string parameters into an output string for templates. Function-style classes derive from
 * FunctionBase and get every argument in one array, check the count, and mostly hand the real work
 * to a shared static helper formatter. Pipe-style classes derive from NonNullFormatterBase or
 * SingleValueFormatterBase and take the attribute value and the parameters apart, while the array
 * formatters receive the whole attribute array directly. Numeric formatters route input through
 * FormatHelper.ParseDecimal and output through FormatHelper.ToText, so empty input counts as zero
 * and results pass through a double. Bad input is reported by throwing SqlErrors or
 * MIRORELException tagged with the formatter's name.
 */
using System;
using System.Globalization;
using System.Net;
using MelmeTro;

namespace OAuthClient
{

  //--------------------------------------------------
  //Name:        Trim
  //Description: Returns the character expression with leading and trailing blanks removed.
  //Parameters:  character_expression
  //Example:     {C:trim(word)}
  //--------------------------------------------------
  class TrimFormatter : FunctionBase, MIRORELFormatter
   {
    /// <summary>
    /// One helper instance shared by every TrimFormatter through a static field; Evaluate only
    /// forwards to it, so it must not keep per-call state.
    /// </summary>
    private static TrimFormatter2 trimFormatter = new TrimFormatter2();

    /// <summary>
    /// Returns the metadata markup that describes this function, its namespace prefix, inputs and
    /// output, as a plain string that no code here parses.
    /// </summary>
    public String Info()
    {
      return "<mirorel:info title='TRIM(character_expression)' desc='Returns the character expression with leading and trailing blanks removed.'>"
      + "<ns prefix=SqlString         name=http://www.formatters.example/formatters/string />"
      + "<input name='character_expression' desc='The character expression.' req='true'/>"
      + "<output desc='The character expression with leading and trailing blanks removed.'/>"
      + "</mirorel:info>";
    }

    /// <summary>
    /// Exactly one argument is accepted; the trimming itself is done by the shared helper, which is
    /// given an empty parameter array because TRIM takes no extra options.
    /// </summary>
    public override string Evaluate(string[] inputString)
    {
      if (inputString.Length != 1)
      {
        // The error is tagged with the formatter's own registered name, so the message follows
        // whatever name this class is called under.
        throw SqlErrors.Create(StringUtil2.GetFormatterName(this), "You must set one parameter.", Array.Empty<object>());
      }

      return trimFormatter.Format(inputString[0], new string[0]);
    }

  }

  //--------------------------------------------------
  //Name:        Unicode
  //Description: Returns the integer value defined by the Unicode standard of the first character of the input expression.
  //Parameters:  ncharacter_expression
  //Example:     {C:[rss:attr | unicode()]}
  //--------------------------------------------------
  class UnicodeFormatter : FunctionBase, MIRORELFormatter
   {
    /// <summary>
    /// The metadata declares an int output, matching the decimal code point text that Evaluate
    /// returns.
    /// </summary>
    public String Info()
    {
      return "<mirorel:info title='UNICODE(ncharacter_expression)' desc='Returns the integer value defined by the Unicode standard of the first character of the input expression.'>"
      + "<ns prefix=SqlString         name=http://www.formatters.example/formatters/string />"
      + "<input name='ncharacter_expression' desc='The Unicode character expression.' req=true/>"
      + "<output desc='The integer code as defined by the Unicode standard of the first character.' xs:type='int'/>"
      + "</mirorel:info>";
    }

    public override string Evaluate(string[] inputString)
    {
      if (inputString.Length != 1)
      {
        throw SqlErrors.Create(StringUtil2.GetFormatterName(this), "You must set one parameter.", Array.Empty<object>());
      }

      // A null argument yields the text "0" instead of failing on the character lookup below.
      if (inputString[0] == null)
      {
        return "" + 0;
      }
      else
      {
        // Casting the first UTF-16 char to int gives its code unit, so "Apple" returns "65"; only
        // index 0 is read and the rest of the string is ignored.
        return "" + ((int)inputString[0][0]);
      }
    }
  }

  //--------------------------------------------------
  //Name:        Upper
  //Description: Returns the character expression with lowercase character data converted to uppercase.
  //Parameters:  character_expression
  //Example:     {C:upper(Word)}
  //--------------------------------------------------
  class UpperFormatter : FunctionBase, MIRORELFormatter
   {

    public String Info()
    {
      return "<mirorel:info title='UPPER ( character_expression )' desc='Returns the character expression with lowercase character data converted to uppercase.'>"
      + "<ns prefix=SqlString         name=http://www.formatters.example/formatters/string />"
      + "<input name='character_expression' desc='The character expression.' required='true' />"
      + "<output desc='The string in uppercase.'/>"
      + "</mirorel:info>";
    }

    /// <summary>
    /// Unlike TRIM, the error name here is the fixed text "upper" and does not come from the
    /// registered formatter name.
    /// </summary>
    public override string Evaluate(string[] inputString)
    {
      //check the length
      if (inputString.Length != 1)
      {
        throw SqlErrors.Create("upper", "You must set one parameter.", Array.Empty<object>());
      }

      if (inputString[0] == null)
      {
        // A null argument passes through as null instead of becoming an empty string.
        return null;
      }

      // ToUpper with no culture argument uses the current culture's casing rules.
      return inputString[0].ToUpper();
    }

  }

  //--------------------------------------------------
  //Name:        FlattenXML
  //Description: Extracts an XML document using the specified XPath to flatten the XML. A comma is used to separate the outputs by default, but this can be changed by specifying the third parameter.
  //Parameters:  xml, xpath [, separator]
  //Example:     {C:xml_extract(credit_score, '/creditscore/summarydata/summaryscore', '|')}
  //--------------------------------------------------
  class XmlExtractFormatter : FunctionBase, MIRORELFormatter
   {
    /// <summary>
    /// Shared static flattening helper; Evaluate reshapes the function arguments into the
    /// value-plus-parameters form this helper expects.
    /// </summary>
    private static XPathFlattenFormatter df = new XPathFlattenFormatter();

    public String Info()
    {
      return "<mirorel:info title='XML_EXTRACT(xml, xpath [, separator])' desc='Extracts an XML document using the specified XPath to flatten the XML. A comma is used to separate the outputs by default, but this can be changed by specifying the third parameter.'>"
      + "<ns prefix=SqlString         name=http://www.formatters.example/formatters/string />"
      + "<input name='xml' desc='The XML document to extract.' required='true'/>"
      + "<input name='xpath' desc='The XPath used to select the nodes. The nodes selected will be returned in a token-separated list.' required='true'/>"
      + "<input name='separator' desc='The optional token used to separate the items in the flattened response. If this is not specified, the separator will be a comma.' default=','/>"
      + "<output desc='The result of adding the specified parameter value to the attribute value.' xsi:type='string'/>"
      + "</mirorel:info>";
    }

    //the input string contains every parameter.

    public override string Evaluate(string[] inputString)
    {
      //this is the number of inputs
      if (inputString.Length < 2)
      {
        throw SqlErrors.Create("FLATTENXML", "You must set at least two parameters.", Array.Empty<object>());
      }

      // The first argument is the XML itself; the remaining one or two (xpath and optional
      // separator) become the helper's parameter array.
      String[] newInput = new String[inputString.Length - 1];

      //set the newInput
      for (int i = 1; i < inputString.Length; i++)
      {
        // Shifts each argument down by one, so xml_extract(doc, '/a/b', '|') becomes Format(doc,
        // ['/a/b', '|']).
        newInput[i - 1] = inputString[i];
      }

      // Whether the separator defaults to a comma when only the xpath is passed is decided by the
      // helper, not here.
      return df.Format(inputString[0], newInput);
    }
  }

  //--------------------------------------------------
  //Name:        Year
  //Description: Returns the integer that specifies the year of the specified date.
  //Parameters:  date
  //Example:     {C:year(someDate)}
  //--------------------------------------------------
  class YearFormatter : FunctionBase, MIRORELFormatter
   {
    /// <summary>
    /// Shared static extractor; YEAR only checks the argument count and forwards the date string
    /// with no parameters.
    /// </summary>
    private static YearExtractor yearExtractor = new YearExtractor();

    public String Info()
    {
      return "<mirorel:info title='YEAR(date)' desc='Returns the integer that specifies the year of the specified date.'>"
      + "<ns prefix=SqlDate         name=http://www.formatters.example/formatters/string />"
      + "<input name='date' desc='The datetime string.' req=true/>"
      + "<output desc='The integer that specifies the year of the specified date.' xs:type='int'/>"
      + "</mirorel:info>";
    }

    public override string Evaluate(string[] inputString)
    {
      //check the length
      if (inputString.Length != 1)
      {
        throw SqlErrors.Create("YEAR", "You must set one parameter.", Array.Empty<object>());
      }

      return yearExtractor.Format(inputString[0], new string[0]);
    }

  }
}

namespace OAuthClient
{

  //--------------------------------------------------
  //Name:        Abs
  //Description: Returns the absolute value of the numeric attribute value.
  //Parameters:  none
  //Example:     [rss:attr | abs()]
  //--------------------------------------------------
  class AbsFormatter : NonNullFormatterBase, MIRORELFormatter
   {
    /// <summary>
    /// The title splices in the name this instance is registered under, so an alias shows its own
    /// name in the help text.
    /// </summary>
    public String Info()
    {
      return "<mirorel:info title='[rss:attr | " + (StringUtil2.GetFormatterName(this)) + "()]' desc='Returns the absolute value of the numeric attribute value.'>"
      + "<ns prefix=Math             name=http://www.formatters.example/formatters/math />"
      + "<output desc='The absolute value of the specified attribute value.'/>"
      + "</mirorel:info>";
    }

    public override String Format(String value, String[] inputString)
    {
      // An empty or null value parses as zero, so abs() of a missing number gives 0; unparseable
      // text throws from ParseDecimal.
      return FormatHelper.ToText(FormatHelper.ParseDecimal(value, BigNumber.Zero).Abs());
    }

  }

  //--------------------------------------------------
  //Name:        Add
  //Description: Returns the sum of the numeric attribute value and the value specified by the parameter.
  //Parameters:  value [optional, default = 1]
  //Example:     [rss:attr | add()]
  //--------------------------------------------------
  class AddFormatter : NonNullFormatterBase, MIRORELFormatter
   {
    /// <summary>
    /// The metadata states the default of 1 that Format applies when no parameter is given.
    /// </summary>
    public String Info()
    {
      return "<mirorel:info title='[rss:attr | " + (StringUtil2.GetFormatterName(this)) + "([value])]' desc='Returns the sum of the numeric attribute value and the value specified by the parameter.'>"
      + "<ns prefix=Math             name=http://www.formatters.example/formatters/math />"
      + "<input name='value' desc='The optional numeric value to add to the specified attribute value. Default is 1.' default='1'/>"
      + "<output desc='Result of adding the specified parameter value to the attribute value.'/>"
      + "</mirorel:info>";
    }

    public override String Format(String value, String[] inputString)
    {
      // The attribute value, with empty or null treated as zero.
      BigNumber add = FormatHelper.ParseDecimal(value, BigNumber.Zero);
      // Default increment when no parameter is supplied, so [attr | add()] on "5" yields 6.
      BigNumber adder = BigNumber.One;

      // A null parameter array is tolerated here and simply keeps the default increment.
      if ((inputString != null) && (inputString.Length > 0)) {
        // Passing the current adder as the fallback means an empty first parameter still adds 1
        // instead of 0.
        adder = FormatHelper.ParseDecimal(inputString[0], adder);
      }

      // Sum is exact in BigNumber but ToText converts it through a double before making text.
      return FormatHelper.ToText(add.Add(adder));
    }

  }

  //--------------------------------------------------
  //Name:        AddStyle
  //Description: Adds style to the string represented by the attribute value.
  //Parameters:  style
  //Example:     [rss:attr | addstyle()]
  //--------------------------------------------------
  class StyleFormatter : NonNullFormatterBase, MIRORELFormatter
   {
    public String Info()
    {
      return "<mirorel:info title='[rss:attr | " + (StringUtil2.GetFormatterName(this)) + "(style)]' desc='Adds style to the string represented by the attribute value.'>"
      + "<ns prefix=HTML             name=http://www.formatters.example/formatters/html />"
      + "<input  name='style' desc='The style to apply to the string represented by the attribute value.' required='true' />"
      + "<output desc='The string after the style was added.' />"
      + "</mirorel:info>";
    }

    /// <summary>
    /// Wraps the value in a span whose inline style is the first parameter; a missing parameter
    /// throws before any output is built.
    /// </summary>
    public override String Format(String value, String[] inputString)
    {
      if (inputString.Length < 1)
      {
        throw new MIRORELException(StringUtil2.GetFormatterName(this), "You must set one parameter.");
      }

      // Both the style and the value are HTML-encoded, so quotes and angle brackets in either
      // become entities and cannot end the style attribute or add tags.
      return "<span style=\"" + WebUtility.HtmlEncode(inputString[0]) + "\">" + WebUtility.HtmlEncode(value) + "</span>";
    }

  }

  //--------------------------------------------------
  //Name:        AllowNull
  //Description: Returns NULL if the attribute does not exist or the value if it does.
  //Parameters:  none
  //Example:     [rss:attr | allownull()]
  //--------------------------------------------------
  class AllowNullFormatter : SingleValueFormatterBase, MIRORELFormatter
   {
    /// <summary>
    /// The title is fixed text rather than built from the registered name, unlike several
    /// formatters below.
    /// </summary>
    public String Info()
    {
      return "<mirorel:info title='[rss:attr | allownull()]' desc='Returns NULL if the attribute does not exist or the value if it does.'>"
      + "<ns prefix=String         name=http://www.formatters.example/formatters/string />"
      + "<output desc='Returns NULL if the attribute does not exist or the value if it does.'/>"
      + "</mirorel:info>";
    }

    /// <summary>
    /// This class derives from SingleValueFormatterBase rather than NonNullFormatterBase, and
    /// Format returns the value it receives unchanged, null included.
    /// </summary>
    public override String Format(String value, String[] inputString)
    {
      if (value == null)
      {
        return null;
      }

      return value;
    }

  }

  //--------------------------------------------------
  //Name:        And
  //Description: Returns the AND of two values.  The values provided on each side must be 1/0, yes/no or true/false.
  //Parameters:  value
  //Example:     [rss:attr | and(true)]
  //--------------------------------------------------
  class AndFormatter : NonNullFormatterBase, MIRORELFormatter
   {
    public String Info()
    {
      return "<mirorel:info title='[rss:attr | and(value)]' desc='Returns the AND of two values.  The values provided on each side must be 1/0, yes/no or true/false.'>"
      + "<ns prefix=Math             name=http://www.formatters.example/formatters/math />"
      + "<input name='value' desc='The boolean value to compare by.' required='true' />"
      + "<output desc='The binary AND of the two inputs.'/>"
      + "</mirorel:info>";
    }

    /// <summary>
    /// Logical AND where each side is read by StringUtil2.ToBoolean with false as its fallback, and
    /// any exception during that read also counts as false.
    /// </summary>
    public override string Format(string value, string[] inputString)
    {
      // The parameter count is checked first, so a missing parameter throws even when the
      // attribute value alone would already make the result false.
      if (inputString.Length < 1)
      {
        throw new MIRORELException(StringUtil2.GetFormatterName(this), "You must provide one parameter.");
      }

      try
      {
        // The attribute value is tested first and returns early, so the parameter is never parsed
        // when the value is false.
        if (!StringUtil2.ToBoolean(value, false))
        {
          return "false";
        }
      }
      catch (Exception) {
        return "false";
      }

      try
      {
        // Reached only when the value was true; "true" comes back only when both sides read as
        // true.
        if (!StringUtil2.ToBoolean(inputString[0], false))
        {
          return "false";
        }
      }
      catch (Exception) {
        return "false";
      }

      return "true";
    }

  }

  //--------------------------------------------------
  //Name:        ArrayAverage
  //Description: Returns the average of the attribute array elements.
  //Parameters:  none
  //Example:     [rss:attr | arrayaverage()]
  //--------------------------------------------------
  class ArrayAverageFormatter : MIRORELFormatter
   {
    public String Info()
    {
      return "<mirorel:info title='[rss:attr | arrayaverage()]' desc='Returns the average of the attribute array elements.'>"
      + "<ns prefix=String         name=http://www.formatters.example/formatters/string />"
      + "<output desc='A double value.'/>"
      + "</mirorel:info>";
    }

    /// <summary>
    /// Each element is parsed with zero as fallback, so null or empty entries add nothing yet still
    /// count in the divisor: ["2", "", "4"] gives 6 / 3 = 2.
    /// </summary>
    public String Format(String[] value, String[] inputString)
    {
      BigNumber total = BigNumber.Zero;

      for (int current = 0; current < value.Length; current++) {
        total = total.Add(FormatHelper.ParseDecimal(value[current], BigNumber.Zero));
      }

      // The divisor is the full array length, including entries that were empty.
      return FormatHelper.ToText(total.Divide(BigNumber.FromLong(value.Length)));
    }

  }

  //--------------------------------------------------
  //Name:        ArrayFind
  //Description: Returns the index at which the string is found in the attribute array. The index is 1 based.
  //Parameters:  searchstring
  //Example:     [rss:attr | arrayfind(findme)]
  //--------------------------------------------------
  class ArrayFindFormatter : MIRORELFormatter
   {
    /// <summary>
    /// The title names the input substring while the input tag calls it searchstring; Format uses
    /// only the first parameter either way.
    /// </summary>
    public String Info()
    {
      return "<mirorel:info title='[rss:attr | arrayfind(substring)]' desc='Returns the index at which the string is found in the attribute array. The index is 1 based.'>"
      + "<ns prefix=String         name=http://www.formatters.example/formatters/string />"
      + "<input name='searchstring' desc='The string to search for in the original value.' required='true' />"
      + "<output desc='The index at which the string is found.  If the string is not found, -1 is returned.'/>"
      + "</mirorel:info>";
    }

    /// <summary>
    /// Linear scan that returns the 1-based position of the first element equal to the parameter,
    /// or -1 when none match.
    /// </summary>
    public String Format(String[] value, String[] inputString)
    {
      if (inputString.Length < 1)
      {
        throw new MIRORELException(StringUtil2.GetFormatterName(this), "You must set one parameter.");
      }

      for (int current = 0; current < value.Length; current++) {
        // Null elements are skipped, and matching uses string.Equals, which is exact and
        // case-sensitive, so "Abc" does not match "abc".
        if ((value[current] != null) && (value[current]).Equals(inputString[0]))
        {
          // Adding one turns the zero-based loop index into the 1-based position the metadata
          // promises: a match in the first slot returns "1".
          return StringUtil2.IntToString(current + 1);
        }
      }

      return StringUtil2.IntToString(-1);
    }

  }

  //--------------------------------------------------
  //Name:        ArrayMax
  //Description: Returns the maximum value of the attribute array elements.
  //Parameters:  none
  //Example:     [rss:attr | arraymax()]
  //--------------------------------------------------
  class ArrayMaxFormatter : MIRORELFormatter
   {
    public String Info()
    {
      return "<mirorel:info title='[rss:attr | arraymax()]' desc='Returns the maximum value of the attribute array elements.'>"
      + "<ns prefix=String         name=http://www.formatters.example/formatters/string />"
      + "<output desc='A double value.'/>"
      + "</mirorel:info>";
    }

    /// <summary>
    /// Seeding the running result from the first element instead of keeping zero means an
    /// all-negative array such as ["-5", "-2"] returns -2, not 0.
    /// </summary>
    public String Format(String[] value, String[] inputString)
    {
      // Zero start only survives for an empty array, which therefore returns 0.
      BigNumber total = BigNumber.Zero;

      for (int current = 0; current < value.Length; current++) {
        // Null or empty elements parse as zero and take part in the comparison as zero.
        BigNumber curValue = FormatHelper.ParseDecimal(value[current], BigNumber.Zero);

        if (current == 0){
          total = curValue;
        }
        else {
          total = total.Max(curValue);
        }
      }

      return FormatHelper.ToText(total);
    }

  }

  //--------------------------------------------------
  //Name:        ArrayAvg
  //Description: Returns the average of the attribute array elements.
  //Parameters:  none
  //Example:     [rss:attr | arrayavg()]
  //--------------------------------------------------
  class ArrayAverageAlias : ArrayAverageFormatter
   {
  }

  //--------------------------------------------------
  //Name:        ArrayMedian
  //Description: Returns the median of the attribute array elements.
  //Parameters:  none
  //Example:     [rss:attr | arraymedian()]
  //--------------------------------------------------
  class ArrayMedianFormatter : MIRORELFormatter
   {
    public String Info()
    {
      return "<mirorel:info title='[rss:attr | arraymedian()]' desc='Returns the median of the attribute array elements.'>"
      + "<ns prefix=String         name=http://www.formatters.example/formatters/string />"
      + "<output desc='A double value.'/>"
      + "</mirorel:info>";
    }

    /// <summary>
    /// Parses every element, sorts ascending and picks the middle value, or the mean of the two
    /// middle values when the count is even.
    /// </summary>
    public String Format(String[] value, String[] inputString)
    {
      BigNumber median = BigNumber.Zero;

      // Array size comes from value.Length, so the value array itself is dereferenced before the
      // null test in the loop condition.
      BigNumber[] numberArray = new BigNumber[value.Length];
      for (int i = 0; (value != null) && (i < value.Length); i++) {
        // Empty or null elements become zero and are sorted along with the rest.
        numberArray[i] = FormatHelper.ParseDecimal(value[i], BigNumber.Zero);
      }
      // SortValues sorts this array in place and returns it, so the reassignment keeps the same
      // array.
      numberArray = FormatHelper.SortValues(numberArray);

      if (numberArray.Length % 2 == 1) {
        // Odd count: for 5 sorted items, (5 - 1) / 2 = 2 picks the third item.
        int midPlaceA = (numberArray.Length - 1) / 2;
        median = numberArray[midPlaceA];
      }
      else {
        // Even count: for sorted [1, 2, 3, 4], midPlace is 2, so items at indexes 1 and 2 average
        // to (2 + 3) / 2 = 2.5.
        int midPlace = (numberArray.Length) / 2;
        median = numberArray[midPlace - 1].Add(numberArray[midPlace]).Divide(BigNumber.FromLong(2L));
      }

      return FormatHelper.ToText(median);
    }

  }

  //--------------------------------------------------
  //Name:        ArrayMin
  //Description: Returns the minimum value of the attribute array elements.
  //Parameters:  none
  //Example:     [rss:attr | arraymin()]
  //--------------------------------------------------
  class ArrayMinFormatter : MIRORELFormatter
   {
    public String Info()
    {
      return "<mirorel:info title='[rss:attr | arraymin()]' desc='Returns the minimum value of the attribute array elements.'>"
      + "<ns prefix=String         name=http://www.formatters.example/formatters/string />"
      + "<output desc='A double value.'/>"
      + "</mirorel:info>";
    }

    /// <summary>
    /// Same seed-from-first-element pattern as ArrayMax, so negative arrays work and an empty array
    /// returns 0.
    /// </summary>
    public String Format(String[] value, String[] inputString)
    {
      BigNumber total = BigNumber.Zero;

      for (int current = 0; current < value.Length; current++) {
        BigNumber curValue = FormatHelper.ParseDecimal(value[current], BigNumber.Zero);

        if (current == 0){
          total = curValue;
        }
        else {
          // Min keeps the smaller of the running result and the current parsed element.
          total = total.Min(curValue);
        }
      }

      return FormatHelper.ToText(total);
    }

  }

  //--------------------------------------------------
  //Name:        ArrayMode
  //Description: Returns the mode of the attribute array elements.
  //Parameters:  index [optional, default = 1]
  //Example:     [rss:attr | arraymode()]
  //Example:     [rss:attr | arraymode(2)]
  //--------------------------------------------------
  class ArrayModeFormatter : MIRORELFormatter
   {
    /// <summary>
    /// The metadata marks index with required='1' though Format falls back to 1 when it is absent.
    /// </summary>
    public String Info()
    {
      return "<mirorel:info title='[rss:attr | arraymode([index])]' desc='Returns the mode of the attribute array elements.'>"
      + "<ns prefix=String         name=http://www.formatters.example/formatters/string />"
      + "<input name='index' desc='The index of modes.' required='1' />"
      + "<output desc='Return the mode value when the mode exist in the array, or return an empty.'/>"
      + "</mirorel:info>";
    }

    /// <summary>
    /// Counts how often each element string appears, collects every string that reaches the highest
    /// count, sorts those modes numerically and returns the one at the requested 1-based index.
    /// </summary>
    public String Format(String[] value, String[] inputString)
    {
      PathList modeList = new PathList();
      int index = 1;

      // A missing, unparseable or below-one index becomes 1, so arraymode(0) behaves like
      // arraymode(1).
      if (inputString != null && inputString.Length > 0) {
        index = StringUtil2.ParseInt(inputString[0], 1);
        index = (index < 1) ? 1 : index;
      }

      // Keyed by the raw element strings, so "2" and "2.0" are counted as different values even
      // though both parse to the same number.
      HeaderCollection valueCountMap = new HeaderCollection();
      int maxCount = 0;

      for (int i = 0; (value != null) && (i < value.Length); i++) {
        String valueString = value[i];
        int countValue = 1;

        if (valueCountMap.ContainsKey(valueString)) {
          // The stored count is read back through its text form and incremented; a parse failure
          // there restarts the count at 1.
          countValue = StringUtil2.ParseInt(valueCountMap.Get(valueString).ToString(), 0) + 1;
        }

        valueCountMap.Put(valueString, countValue);

        // maxCount follows the highest count seen so far, so after the loop it is the frequency of
        // the most common string.
        if (countValue > maxCount) {
          maxCount = countValue;
        }
      }

      // Every key whose count equals maxCount is a mode, so ties yield several modes: ["2", "5",
      // "2", "5", "1"] gives modes 2 and 5.
      AttributeEnumerator mapSet = valueCountMap.Keys();
      for(; mapSet.HasMoreElements(); )
      {
        String mapElement = (String)mapSet.NextElement();

        if (maxCount == StringUtil2.ToInt(valueCountMap.Get(mapElement).ToString())){
          modeList.Add(mapElement);
        }
      }

      BigNumber[] modeArr = new BigNumber[modeList.Size()];

      for (int i = 0; i < modeList.Size(); i++) {
        // Modes are parsed as numbers for sorting; a non-numeric mode string makes ParseDecimal
        // throw.
        modeArr[i] = FormatHelper.ParseDecimal(modeList.Get(i).ToString(), BigNumber.Zero);
      }

      // Ascending order defines what the index means: in the example above, index 1 gives 2 and
      // index 2 gives 5.
      modeArr = FormatHelper.SortValues(modeArr);

      // When the number of distinct strings equals the element count, each value appears once and
      // there is no mode, so the result is empty; an index larger than the number of modes also
      // gives an empty string.
      if (valueCountMap.Size() == value.Length || modeArr.Length < index) {
        return "";
      }

      return FormatHelper.ToText(modeArr[index-1]);
    }

  }

  //--------------------------------------------------
  //Name:        ArraySum
  //Description: Returns the sum of the attribute array elements.
  //Parameters:  none
  //Example:     [rss:attr | arraysum()]
  //--------------------------------------------------
  class ArraySumFormatter : MIRORELFormatter
   {
    public String Info()
    {
      return "<mirorel:info title='[rss:attr | arraysum()]' desc='Returns the sum of the attribute array elements.'>"
      + "<ns prefix=String         name=http://www.formatters.example/formatters/string />"
      + "<output desc='A double value.'/>"
      + "</mirorel:info>";
    }

    /// <summary>
    /// Adds every element, with null or empty ones counted as zero; an empty array sums to 0.
    /// </summary>
    public String Format(String[] value, String[] inputString)
    {
      BigNumber total = BigNumber.Zero;

      for (int current = 0; current < value.Length; current++) {
        total = total.Add(FormatHelper.ParseDecimal(value[current], BigNumber.Zero));
      }

      return FormatHelper.ToText(total);
    }

  }

  //--------------------------------------------------
  //Name:        AzureLink
  //Description: Retrieves the link required for Azure.
  //Parameters:  sharedkey account container blob contenttype
  //Example:     [rss:attr | azurelink()]
  //--------------------------------------------------
  class AzureLinkFormatter : SingleValueFormatterBase, MIRORELFormatter
   {
    public String Info()
    {
      return "<mirorel:info title='[ rss:attr | azurelink(sharedkey, account, container, blob [, contenttype]) ]' desc='Retrieves the link required for Azure.'>"
      + "<ns prefix=Miscellaneous    name=http://www.formatters.example/formatters/misc />"
      + "<input name=sharedkey   desc='The shared key used to access Azure.' required=true />"
      + "<input name=account     desc='The account used to access Azure.' required=true />"
      + "<input name=container   desc='The name of the container.' required=true />"
      + "<input name=blob        desc='The name of the blob.' required=true />"
      + "<input name=contenttype desc='The optional content type of the file.' />"
      + "<output desc='The link required for Azure.'/>"
      + "</mirorel:info>";
    }

    /// <summary>
    /// Assembles a storage link from the parameters, not from the attribute value, which Format
    /// never reads.
    /// </summary>
    public override String Format(String value, String[] inputString)
    {
      // Four parameters are required, and the error uses the fixed tag "missingparameters" rather
      // than the formatter name.
      if (inputString.Length < 4)
      {
        throw new MIRORELException("missingparameters", "You must provide at least a shared key, account, container, and blob name in order to retrieve a link.");
      }

      // Parameter order is key, account, container, blob: the account becomes the host prefix,
      // container and blob form the path, and only the shared key is URL-encoded, as a query
      // argument.
      String url = "mscs://" + inputString[1] + ".blob.core.windows.net/" + inputString[2] + "/" + inputString[3] + "?SharedKey=" + StringUtil2.UrlEncode(inputString[0]);

      // A fifth parameter adds a URL-encoded contentType query argument; any parameters after it
      // are ignored.
      if (inputString.Length > 4) {
        url += "&contentType=" + StringUtil2.UrlEncode(inputString[4]);
      }
      return url;
    }

  }

  //--------------------------------------------------
  //Name:        Base64Decode
  //Description: Converts the attribute value to a base 64 decoded string.
  //Parameters:
  //Example:     [rss:attr | base64decode()]
  //--------------------------------------------------
  class Base64DecodeFormatter : NonNullFormatterBase, MIRORELFormatter
   {
    public String Info()
    {
      return "<mirorel:info title = '[rss:attr | base64decode()]' desc='Converts the attribute value to a base 64 decoded string.'>"
      + "<ns prefix=String         name=http://www.formatters.example/formatters/string />"
      + "<output desc='The result of base 64 decoding.'/>"
      + "</mirorel:info>";
    }

    /// <summary>
    /// Empty input returns an empty string before decoding is tried; what happens with text that is
    /// not valid base 64 is left to StringUtil2.Base64Decode.
    /// </summary>
    public override String Format(String value, String[] inputString)
    {
      if (StringUtil2.IsNullOrEmpty(value)) {
        return "";
      }
      return StringUtil2.Base64Decode(value);
    }

  }

  //--------------------------------------------------
  //Name:        Base64Encode
  //Description: Converts the attribute value to a base 64 encoded string.
  //Parameters:
  //Example:     [rss:attr | base64encode()]
  //--------------------------------------------------
  class Base64EncodeFormatter : NonNullFormatterBase, MIRORELFormatter
   {
    public String Info()
    {
      return "<mirorel:info title = '[rss:attr | base64encode()]' desc='Converts the attribute value to a base 64 encoded string.'>"
      + "<ns prefix=String         name=http://www.formatters.example/formatters/string />"
      + "<output desc='The result of base 64 encoding.'/>"
      + "</mirorel:info>";
    }

    /// <summary>
    /// Empty input short-circuits to an empty string; other input is encoded by
    /// StringUtil2.Base64Encode.
    /// </summary>
    public override String Format(String value, String[] inputString)
    {
      if (StringUtil2.IsNullOrEmpty(value)) {
        return "";
      }

      return StringUtil2.Base64Encode(value);
    }

  }

  //--------------------------------------------------
  //Name:        Capitalize
  //Description: Returns the original attribute value with only its first character capitalized.
  //Parameters:
  //Example:     [rss:attr | capitalize()]
  //--------------------------------------------------
  class CapitalizeFormatter : NonNullFormatterBase, MIRORELFormatter
   {
    public String Info()
    {
      return "<mirorel:info title='[rss:attr | capitalize()]' desc='Returns the original attribute value with only its first character capitalized.'>"
      + "<ns prefix=String         name=http://www.formatters.example/formatters/string />"
      + "<output desc='The attribute value with its first letter capitalized.'/>"
      + "</mirorel:info>";
    }

    /// <summary>
    /// Only the first character is considered: " hello" starts with a space, so nothing is
    /// uppercased and the whole value comes back unchanged.
    /// </summary>
    public override String Format(String value, String[] inputString)
    {
      if (StringUtil2.IsNullOrEmpty(value)) {
        return "";
      }

      char firstChar = value[0];

      // Non-letters such as digits or punctuation are left as they are.
      if (char.IsLetter(firstChar)) {
        firstChar = char.ToUpper(firstChar);
      }

      // Prefixing "" makes the char join as text, so the result is the possibly uppercased first
      // char followed by the rest from index 1.
      return "" + firstChar + StringHelper.Substring(value, 1);
    }

  }

  //--------------------------------------------------
  //Name:        CapitalizeAll
  //Description: Returns the original attribute value with the first character of all words capitalized.
  //Parameters:
  //Example:     [rss:attr | capitalizeall()]
  //--------------------------------------------------
  class CapitalizeAllFormatter : NonNullFormatterBase, MIRORELFormatter
   {
    public String Info()
    {
      return "<mirorel:info title='[rss:attr | capitalizeall()]' desc='Returns the original attribute value with the first character of all words capitalized.'>"
      + "<ns prefix=String         name=http://www.formatters.example/formatters/string />"
      + "<output desc='The attribute value with the first letter of all words capitalized.'/>"
      + "</mirorel:info>";
    }

    /// <summary>
    /// Single pass with a flag that marks the next letter for uppercasing; the flag is set at the
    /// start and again after each word-break character.
    /// </summary>
    public override String Format(String value, String[] inputString)
    {
      if (StringUtil2.IsNullOrEmpty(value)) {
        return "";
      }

      TextBuilder2 builder = new TextBuilder2();
      char[] charTokens = value.ToCharArray();
      bool capitialize = true;

      for (int i = 0; i < charTokens.Length; i++) {
        char current = charTokens[i];

        // The flag is cleared only when a letter is uppercased, so non-letters between a break and
        // a word keep it set: "1st" becomes "1St" and "(a" becomes "(A".
        if (capitialize && char.IsLetter(current)) {
          builder.Append(char.ToUpper(current));
          capitialize = false;
        }
        else {
          builder.Append(current);
        }

        // Break characters are space, period, double quote, carriage return and line feed; tabs,
        // commas and hyphens do not start a new word.
        switch (current) {
          case ' ':
          case '.':
          case '\"':
          case '\r':
          case '\n':
            // The test runs after the char is appended, so the break char is copied as is and only
            // the following letter is changed.
            capitialize = true;
            break;
          default:
            break;
        }
      }

      return builder.ToString();
    }

  }

  //--------------------------------------------------
  //Name:        Ceiling
  //Description: Returns the smallest integer greater than or equal to a numeric attribute value.
  //Parameters:  none
  //Example:     [rss:attr | ceiling()]
  //--------------------------------------------------
  class CeilingFormatter2 : NonNullFormatterBase, MIRORELFormatter
   {
    public String Info()
    {
      return "<mirorel:info title='[rss:attr | " + (StringUtil2.GetFormatterName(this)) + "()]' desc='Returns the smallest integer greater than or equal to a numeric attribute value.'>"
      + "<ns prefix=Math             name=http://www.formatters.example/formatters/math />"
      + "<output desc='The smallest integer greater than or equal to the specified attribute value.'/>"
      + "</mirorel:info>";
    }

    /// <summary>
    /// Empty input counts as zero; the number is rounded at its integer-digit precision with
    /// RoundingMode.Ceiling, and the result passes through a double in ToText.
    /// </summary>
    public override String Format(String value, String[] inputString)
    {
      BigNumber num = FormatHelper.ParseDecimal(value, BigNumber.Zero);
      return FormatHelper.ToText(num.Round(num.IntegerPrecision(), RoundingMode.Ceiling));
    }

  }

  //--------------------------------------------------
  //Name:        Center
  //Description: Returns the attribute value centered in a string of width specified by the first parameter. Padding is done using the fillchar specified by the second parameter.
  //Parameters:  integer_width [, character]
  //Example:     [rss:attr | center()]
  //--------------------------------------------------
  class CenterFormatter : NonNullFormatterBase, MIRORELFormatter
   {
    public String Info()
    {
      return "<mirorel:info title='[rss:attr | center(integer_width[, character])]' desc='Returns the attribute value centered in a string of width specified by the first parameter. Padding is done using the fillchar specified by the second parameter.'>"
      + "<ns prefix=String         name=http://www.formatters.example/formatters/string />"
      + "<input name='width'     desc='The total width of the output string.' required='true'/>"
      + "<input name='character' desc='The optional character used for padding. If not specified this defaults to a space.' default=' ' />"
      + "<output desc='The centered string.'/>"
      + "</mirorel:info>";
    }

    /// <summary>
    /// Pads the value on both sides to the requested width; values already at least that wide are
    /// returned unchanged.
    /// </summary>
    public override String Format(String value, String[] inputString)
    {
      if (inputString.Length < 1)
      {
        throw new MIRORELException(StringUtil2.GetFormatterName(this), "You must set one parameter.");
      }

      char c = ' ';

      if (inputString.Length > 1) {
        // Only the first character of the second parameter is used as the fill.
        c = inputString[1][0];
      }

      // An unparseable width becomes 0, so the value is returned as it is.
      long n = StringUtil2.ParseInt(inputString[0], 0);

      if (value.Length < n) {
        String padding = "";
        // left is the total padding needed; each side gets left / 2 fill characters.
        long left = n - value.Length;

        for (int i = 0; i < left / 2; i++) {
          padding += c.ToString();
        }

        // With an odd total the extra fill goes on the left: "ab" at width 7 gives left = 5, two
        // chars per side plus one more on the left, so 3 before and 2 after.
        value = padding + ((left - left / 2 != left / 2) ? "" + c : "") + value + padding;
      }

      return value;
    }

  }

  //--------------------------------------------------
  //Name:        Checksum
  //Description: Returns the checksum of the attribute value and the type specified by the parameter.
  //Parameters:  type
  //Example:     [rss:attr | checksum()]
  //--------------------------------------------------
  class ChecksumFormatter : NonNullFormatterBase, MIRORELFormatter
   {
    public String Info()
    {
      return "<mirorel:info title='[rss:attr | checksum([type])]' desc='Returns the checksum of the attribute value and the type specified by the parameter.'>"
      + "<ns prefix=Math             name=http://www.formatters.example/formatters/math />"
      + "<input name='type' desc='The optional checksum type to calculate the specified attribute value. Default is GS1-128.' default='GS1-128'/>"
      + "<output desc='Result of checksum the specified parameter type to the attribute value.'/>"
      + "</mirorel:info>";
    }

    /// <summary>
    /// Computes a single check digit over the value's characters, weighting positions from the
    /// right end of the string alternately by 3 and by 1.
    /// </summary>
    public override String Format(String value, String[] inputString)
    {
      if (StringUtil2.IsNullOrEmpty(value)) {
        return "";
      }

      int checksumType = 0;

      // GS1-128 is the only accepted type and is also the default; any other name throws.
      if ((inputString != null) && (inputString.Length > 0)) {
        if (StringUtil2.StringEquals("GS1-128", inputString[0])) {
          checksumType = 0;
        } else {
          throw new MIRORELException("checksum", "Unknown checksum type: " + inputString[0] + ".");
        }
      }

      int checksum = 0;

      if (checksumType == 0) {
        // Starting at the last character and stepping back by two sums the rightmost character and
        // every second one before it; ParseInt is given 0 as fallback for non-numeric slices.
        for (int i = value.Length - 1; i >= 0; i-=2) {
          checksum += StringUtil2.ParseInt(StringHelper.Substring(value, i, i + 1), 0);
        }
        // Those positions carry weight 3; the other positions, added next, carry weight 1.
        checksum *= 3;

        for (int j = value.Length - 2; j >= 0; j-=2) {
          checksum += StringUtil2.ParseInt(StringHelper.Substring(value, j, j + 1), 0);
        }

        // For "123": (3 + 1) * 3 = 12, plus 2 is 14, and 10 - 4 = 6, so the check digit is 6.
        checksum = 10 - checksum % 10;
      }

      // The final modulo turns the 10 produced by a total that is a multiple of ten into 0, so the
      // result is always one digit.
      return StringUtil2.IntToString(checksum % 10);
    }

  }

  //--------------------------------------------------
  //Name:        DateTimeCompare
  //Description: Returns a signed number indicating the relative values of dates represented by the attribute value and parameter value.
  //Parameters:  value, inputformat(optional, default to autodetected)
  //Example:     [rss:attr | dateTimecompare()]
  //--------------------------------------------------
  class DateCompareFormatter : NonNullFormatterBase, MIRORELFormatter
   {
    public String Info()
    {
      return "<mirorel:info title='[rss:attr | " + (StringUtil2.GetFormatterName(this)) + "([value][, inputformat])]' desc='Returns a signed number indicating the relative values of dates represented by the attribute value and parameter value.'>"
      + "<ns prefix='Date'           name=http://www.formatters.example/formatters/date />"
      + "<input name='value' desc='The optional string representation of the date that will be compared with the attribute value. Default is now.'/>"
      + "<input name='inputformat' desc='The optional input format specifier. Default is autodetected.'/>"
      + "<output desc='A signed number that will be less than 0 if date represented by attribute value is after the date represented by parameter value, 0 if they are they same, greater than 0 if  if date represented by attribute value is before the date represented by parameter value.'/>"
      + "</mirorel:info>";
    }

    /// <summary>
    /// Compares the parameter date (or now) with the attribute date and returns the sign-bearing
    /// CompareTo result as text.
    /// </summary>
    public override String Format(String value, String[] inputString)
    {
      try
      {
        // Now is the default comparison date when no first parameter is supplied.
        DateParser date1 = DateParser.Now();
        String infmt = null;

        if (inputString != null) {

          if (inputString.Length > 1) {
            // The input format is read before either date is parsed, so the same format applies to
            // both the parameter and the attribute value.
            infmt = inputString[1];
          }

          // An empty first parameter keeps the default of now instead of failing to parse.
          if ((inputString.Length > 0) && (!StringUtil2.IsNullOrEmpty(inputString[0]))) {
            date1 = DateParser.Parse(inputString[0], infmt);
          }

        }

        // The attribute value is parsed with now as the fallback passed to ParseDate.
        DateParser date2 = StringUtil2.ParseDate(value, DateParser.Now(), infmt);

        // The attribute date is compared against the parameter date (or now), so a negative result
        // means the attribute value is the later one.
        return StringUtil2.IntToString(date1.CompareTo(date2));
      }
      catch (Exception e1) {
        // Any failure, parse errors included, is rethrown as MIRORELException carrying the
        // formatter name and the original message.
        throw new MIRORELException(StringUtil2.GetFormatterName(this), StringUtil2.GetMessage(e1));
      }
    }

  }

  //--------------------------------------------------
  //Name:        Contains
  //Description: Returns true (or ifcontains) if the attribute value contains the parameter value, false (or ifnotcontains) otherwise.
  //Parameters:  value [ifcontains (optional, default = "true")] [ifnotcontains (optional, default = "false")]
  //Example:     [rss:attr | contains()]
  //--------------------------------------------------
  class ContainsFormatter2 : NonNullFormatterBase, MIRORELFormatter
   {
    public String Info()
    {
      return "<mirorel:info title='[rss:attr | " + (StringUtil2.GetFormatterName(this)) + "(value[, ifcontains][, ifnotcontains])]' desc='Returns true (or ifcontains) if the attribute value contains the parameter value, false (or ifnotcontains) otherwise.'>"
      + "<ns prefix=String         name=http://www.formatters.example/formatters/string />"
      + "<input name='value' desc='The string to find from the attribute value.' required='true' />"
      + "<input name='ifcontains'    desc='The optional value returned if the attribute value contains the parameter value.' default='true'  />"
      + "<input name='ifnotcontains' desc='The optional value returned if the attribute value does not contain the parameter value.' default='false' />"
      + "<output desc='The string true/false or ifcontains/ifnotcontains as described.'/>"
      + "</mirorel:info>";
    }

    /// <summary>
    /// Substring test that returns configurable texts; the defaults are "true" and "false".
    /// </summary>
    public override String Format(String value, String[] inputString)
    {
      String returnValue1 = "true";
      String returnValue2 = "false";

      if (inputString.Length < 1)
      {
        throw new MIRORELException(StringUtil2.GetFormatterName(this), "You must set at least one parameter.");
      }

      // A second parameter replaces the text returned on a match, and a third replaces the text
      // returned on no match.
      if (inputString.Length > 1) {
        returnValue1 = inputString[1];
      }

      if (inputString.Length > 2) {
        returnValue2 = inputString[2];
      }

      // IndexOf on an empty search string returns 0, so an empty first parameter always counts as
      // contained.
      if ((value.IndexOf(inputString[0])) < 0) {
        return returnValue2;
      }

      return returnValue1;
    }

  }
}
namespace OAuthClient
{
  /// <summary>
  /// Declares no members.
  /// </summary>
  class FormatterBase
   {
  }

  //--------------------------------------------------
  //Name:        Utils
  //Description: Utility operations for formatters.
  //--------------------------------------------------
  sealed class FormatHelper
   {

    /// <summary>
    /// Utility method to convert a String to a BigDecimal object. Returns the default value if the string is empty.
    /// </summary>
    /// <param name="value">string value to convert</param>
    /// <returns>BigDecimal representation of the string.</returns>
    public static BigNumber ParseDecimal(String value, BigNumber defaultValue)
    {
      // Starts from the caller's default so that null or empty input returns it unchanged, letting
      // each caller choose zero, one or another fallback.
      BigNumber valueBigDec = defaultValue;

      if (StringUtil2.IsNullOrEmpty(value)) {
        return valueBigDec;
      }

      try {
        // First attempt: hand the text straight to BigNumber's own parser.
        valueBigDec = new BigNumber(value);
      }
      catch (Exception) {
        try {
          // Fallback: double.Parse with NumberStyles.Any in the current culture accepts forms such
          // as thousands separators, currency symbols or exponents, then the double is written
          // back in en-US format and parsed again, so such input keeps only double precision.
          valueBigDec = new BigNumber(double.Parse(value, NumberStyles.Any).ToString(new CultureInfo("en-US", false).NumberFormat));
        }
        catch (Exception) {
          // When both attempts fail, a TimeParseException naming the offending text is thrown;
          // callers such as ArrayMode let it propagate.
          throw new TimeParseException("Error parsing BigDecimal value [" + value + "].");
        }
      }

        return valueBigDec;
    }

    /// <summary>
    /// This method converts a BigDecimal object to a string
    /// </summary>
    /// <param name="value">BigDecimal object to convert to string</param>
    /// <returns>the string equivalent of the value passed is calculated as follows Double.toString(value.doubleValue())</returns>
    public static String ToText(BigNumber value)
    {
      // A null number becomes an empty string rather than an exception.
      if (value == null) {
        return "";
      }

      // Output is built from the double value, so BigNumber digits beyond double precision are
      // lost in the text.
      return value.ToDoubleValue().AsString();
    }

    /// <summary>
    /// Ascending shortcut used by the median and mode formatters.
    /// </summary>
    internal static BigNumber[] SortValues(BigNumber[] elements)
    {
      return SortWithOrder(elements, true);
    }

    /// <summary>
    /// Simple exchange sort in O(n²) that reorders the caller's array in place and returns that
    /// same array; the sort direction is chosen by orderAsc.
    /// </summary>
    internal static BigNumber[] SortWithOrder(BigNumber[] elements, bool orderAsc)
    {
      // Null or empty input returns a fresh empty array rather than null, so callers can read
      // Length safely.
      if (elements == null || elements.Length == 0) {
        return new BigNumber[0];
      }

      for (int i = 0; i < elements.Length - 1; i++) {
        for (int j = i + 1; j < elements.Length; j++) {
          if (orderAsc) {
            // In ascending mode a pair is swapped when the earlier item is larger, so after each
            // outer pass position i holds the smallest remaining value.
            if (elements[i].CompareTo(elements[j]) > 0) {
              BigNumber temp = elements[i];
              elements[i] = elements[j];
              elements[j] = temp;
            }
          }
          else {
            // Descending mode mirrors this and swaps when the earlier item is smaller.
            if (elements[i].CompareTo(elements[j]) < 0) {
              BigNumber temp = elements[i];
              elements[i] = elements[j];
              elements[j] = temp;
            }
          }
        }
      }

        return elements;
    }
  }

  //--------------------------------------------------
  //Name:        Occurrences
  //Description: Returns the number of occurrences in the attribute value of a substring specified by the first parameter.
  //Parameters:  value
  //Example:     [rss:attr | count(substring)]
  //--------------------------------------------------
  class CountFormatter : NonNullFormatterBase, MIRORELFormatter
   {
    public String Info()
    {
      return "<mirorel:info title='[rss:attr | count(substring)]' desc='Returns the number of occurrences in the attribute value of a substring specified by the first parameter.'>"
      + "<ns prefix=String         name=http://www.formatters.example/formatters/string />"
      + "<input name='substring' desc='The substring to search for in the attribute value.' required='true' />"
      + "<output desc='The number of occurrences of the substring.'/>"
      + "</mirorel:info>";
    }

    /// <summary>
    /// Counts occurrences without overlap: each match moves the search start past the whole match,
    /// so "aa" in "aaaa" counts 2, not 3.
    /// </summary>
    public override String Format(String value, String[] inputString)
    {
      if (inputString.Length < 1)
      {
        throw new MIRORELException(StringUtil2.GetFormatterName(this), "You must set at least one parameter.");
      }

      String searchStr = inputString[0];
      int searchNum = 0;
      int start = 0;
      // An empty or null search string skips the loop and yields 0, which avoids repeatedly
      // matching at the same position.
      while ((!StringUtil2.IsNullOrEmpty(searchStr)) && ((start = value.IndexOf(searchStr, start)) != -1)) {
        start += searchStr.Length;
        searchNum++;
      }

      return StringUtil2.IntToString(searchNum);
    }

  }

  //--------------------------------------------------
  //Name:        CSVEscape
  //Description: Converts the attribute value to a CSV-escaped, single-line string.
  //Parameters:  none
  //Example:     [rss:attr | csvescape()]
  //--------------------------------------------------
  class CsvEscapeFormatter : NonNullFormatterBase, MIRORELFormatter
   {
    public String Info()
    {
      return "<mirorel:info title='[rss:attr | csvescape()]' desc='Converts the attribute value to a CSV-escaped, single-line string.'>"
      + "<ns prefix=String         name=http://www.formatters.example/formatters/string />"
      + "<output desc='A CSV-escaped version of the attribute value.'/>"
      + "</mirorel:info>";
    }

    /// <summary>
    /// All escaping rules, including how line breaks are made single-line, live in
    /// StringUtil2.CsvEscape.
    /// </summary>
    public override String Format(String value, String[] inputString)
    {
      return StringUtil2.CsvEscape(value);
    }

  }

  //--------------------------------------------------
  //Name:        Currency
  //Description: Returns the numeric value formatted as currency.
  //Parameters:  integer_count
  //Example:     [rss:attr | currency()]
  //--------------------------------------------------
  class CurrencyFormatter : NonNullFormatterBase, MIRORELFormatter
   {
    public String Info()
    {
      return "<mirorel:info title='[rss:attr | currency([integer_count])]' desc='Returns the numeric value formatted as currency.'>"
      + "<ns prefix=String         name=http://www.formatters.example/formatters/string />"
      + "<input name='count' desc='The optional number specifying how many places to the right of the decimal are displayed. The default is 2.' default='2'/>"
      + "<output desc='The original value, formatted as currency.'/>"
      + "</mirorel:info>";
    }

    /// <summary>
    /// Formats the number with en-US currency rules and a fixed number of decimal places, 2 by
    /// default.
    /// </summary>
    public override String Format(String value, String[] inputString)
    {
      int numOfDecimal = 2;

      if ((inputString != null) && (inputString.Length > 0)) {
        // An unparseable count also falls back to 2.
        numOfDecimal = StringUtil2.ParseInt(inputString[0], 2);
      }

      BigNumber origValue = FormatHelper.ParseDecimal(value, BigNumber.Zero);
      // The fixed en-US culture keeps the currency symbol and separators the same whatever the
      // server culture is.
      NumberFormatter currencyFormat = NumberFormatter.GetCurrencyInstance(new CultureInfo("en-US", false));

      // Setting both minimum and maximum to the same value forces exactly that many decimals; a
      // negative count skips both setters and keeps the formatter's own settings.
      if (numOfDecimal >= 0){
        currencyFormat.SetMinimumFractionDigits(numOfDecimal);
        currencyFormat.SetMaximumFractionDigits(numOfDecimal);
      }

      return currencyFormat.Format(origValue);
    }

  }

  /// <summary>
  /// Adds no members and inherits all behaviour from CurrentDateFormatter.
  /// </summary>
  class DateLegacyFormatter : CurrentDateFormatter
   {
  }

  //--------------------------------------------------
  //Name:        DateTimeAdd
  //Description: Returns a string value of the datetime that results from adding the specified number interval (a signed integer) to the specified date part of the date.
  //Parameters:  interval, value, outputformat, inputformat (all optional)
  //Example:     [rss:attr | datetimeadd()]
  //--------------------------------------------------
  class DateAddFormatter : NonNullFormatterBase, MIRORELFormatter
   {
    public String Info()
    {
      return "<mirorel:info title='[rss:attr | " + (StringUtil2.GetFormatterName(this)) + "([interval][, integer_value][, outputformat][, inputformat])]' desc='Returns a string value of the datetime that results from adding the specified number interval (a signed integer) to the specified date part of the date.'>"
      + "<ns prefix='Date'           name=http://www.formatters.example/formatters/date />"
      + "<input name='interval' desc='The optional interval you want to add.  Specify year, month, day, hour, minute, second, or millisecond.' default='Minute' values='Year,Month,Day,Hour,Minute,Second,Millisecond'/>"
      + "<input name='value' desc='The optional number of intervals you want to add. Can either be positive for dates in the future or negative for dates in the past.' default='1'/>"
      + "<input name='outputformat' desc='The optional output format specifier. Valid specifiers include d(short date pattern), D(long date pattern), f(long date/short time pattern), F(long date/time pattern), g(general short date/time pattern), G(general short date/long time pattern), r or R(RFC1123 pattern), s(sortable date/time pattern), t(short time pattern), T(long time pattern), file(Windows file time), MM/dd/yy, etc.' />"
      + "<input name='inputformat' desc='The optional input format specifier. Default is autodetected.'/>"
      + "<output desc='String representation of the modified date and time.'/>"
      + "</mirorel:info>";
    }

    /// <summary>
    /// Parses the attribute date, shifts it by a signed number of the chosen unit and formats the
    /// result; the defaults are one minute forward and autodetected formats.
    /// </summary>
    public override String Format(String value, String[] inputString)
    {
      try
      {
        String interval = "Minute";
        int number = 1;
        String outfmt = null;
        String infmt = null;

        if (inputString != null) {

          if ((inputString.Length > 0)) {
            // An empty interval parameter keeps "Minute" rather than reaching the unknown-interval
            // error.
            interval = StringUtil2.DefaultIfEmpty(inputString[0], "Minute");
          }

          if (inputString.Length > 1) {
            // A non-numeric amount falls back to 1; negative values move the date backwards.
            number = StringUtil2.ParseInt(inputString[1], 1);
          }

          if (inputString.Length > 2) {
            outfmt = inputString[2];
          }

          if (inputString.Length > 3) {
            infmt = inputString[3];
          }

          // When no output format is given, the input format is reused, so a date read as MM/dd/yy
          // is written the same way.
          if (StringUtil2.IsNullOrEmpty(outfmt)) {
            outfmt = infmt;
          }
        }
        // A value that cannot be parsed falls back to now, as passed to ParseDate.
        DateParser date = StringUtil2.ParseDate(value, DateParser.Now(), infmt);
        // Lowercasing makes interval names case-insensitive, so "Day", "DAY" and "day" all match.
        interval = interval.ToLower();

        if (interval.Equals("year")) {
          date.AddYears(number);
        }
        else if (interval.Equals("month")) {
          date.AddMonths(number);
        }
        else if (interval.Equals("day")) {
          date.AddDays(number);
        }
        else if (interval.Equals("hour")) {
          date.AddHours(number);
        }
        else if (interval.Equals("minute")) {
          date.AddMinutes(number);
        }
        else if (interval.Equals("second")) {
          date.AddSeconds(number);
        }
        else if (interval.Equals("millisecond")) {
          date.AddMilliseconds(number);
        }
        else {
          // This exception is also caught below and wrapped again with the same formatter name.
          throw new MIRORELException(StringUtil2.GetFormatterName(this), "Wrong interval specified.");
        }

        // With outfmt still null, the output format choice is left to DateParser.Format.
        return date.Format(outfmt);
      }
      catch (Exception e1) {
        throw new MIRORELException(StringUtil2.GetFormatterName(this), StringUtil2.GetMessage(e1));
      }
    }

  }

  //--------------------------------------------------
  //Name:        To
  //Description: Returns the difference (in units specified by the first parameter) between NOW and the date specified by the second parameter.
  //Parameters:  interval, value, inputformat (all optional)
  //Example:     [rss:attr | to()]
  //--------------------------------------------------
  class DateDiffFormatter : NonNullFormatterBase, MIRORELFormatter
   {
    public String Info()
    {
      return "<mirorel:info title='[rss:attr | " + (StringUtil2.GetFormatterName(this)) + "([interval][, value][, inputformat])]' desc='Returns the difference (in units specified by the first parameter) between now and the date specified by the second parameter.'>"
      + "<ns prefix='Date'           name=http://www.formatters.example/formatters/date />"
      + "<input name='interval' desc='The optional interval you want the result in. Specify day, hour, minute, second, or millisecond.' default='Minute' values='Day,Hour,Minute,Second,Millisecond'/>"
      + "<input name='value' desc='The optional string representation of the date to compare with attribute value. Default is now.'/>"
      + "<input name='inputformat' desc='The optional input format specifier. Default is autodetected.'/>"
      + "<output desc='The difference between the two dates.'/>"
      + "</mirorel:info>";
    }

    /// <summary>
    /// Parses a comparison date (now by default) and the attribute date, then returns their
    /// difference in the chosen unit as a whole number.
    /// </summary>
    public override String Format(String value, String[] inputString)
    {
      try
      {
        String interval = "Minute";
        String infmt = null;
        DateParser date = DateParser.Now();

        if (inputString != null) {

          if ((inputString.Length > 0)) {
            interval = StringUtil2.DefaultIfEmpty(inputString[0], "Minute");
          }

          // The input format is taken from the third parameter before the second is parsed, so the
          // comparison date can use it; swapping these two checks would parse that date with no
          // format.
          if (inputString.Length > 2) {
            infmt = inputString[2];
          }

          if (inputString.Length > 1) {
            // Unlike DateCompareFormatter, an empty second parameter is still passed to
            // DateParser.Parse instead of keeping now.
            date = DateParser.Parse(inputString[1], infmt);
          }
        }
        interval = interval.ToLower();

        // Units map to codes 0 to 4 from day to millisecond; an unknown name leaves -1 and reaches
        // Difference without throwing here.
        int type = -1;
        if (interval.Equals("day")) {
          type = 0;
        }
        else if (interval.Equals("hour")) {
          type = 1;
        }
        else if (interval.Equals("minute")) {
          type = 2;
        }
        else if (interval.Equals("second")) {
          type = 3;
        }
        else if (interval.Equals("millisecond")) {
          type = 4;
        }

        // The attribute date uses the same input format and falls back to now when unparseable.
        DateParser origDate = StringUtil2.ParseDate(value, DateParser.Now(), infmt);

        // Difference is called on the attribute date with the comparison date; the long result is
        // returned as text, and any failure becomes a MIRORELException below.
        return StringUtil2.LongToString(origDate.Difference(date, type));
      }
      catch (Exception e1) {
        throw new MIRORELException(StringUtil2.GetFormatterName(this), StringUtil2.GetMessage(e1));
      }
    }

  }
}
