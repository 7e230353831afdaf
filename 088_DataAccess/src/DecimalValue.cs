/*
 * Holds a decimal number as a digit string, a power-of-ten scale and a sign, so the value is
 * digits × 10^scale with the sign applied. FormatValue renders it in general (digits plus
 * exponent), fixed or scientific layout, and ToString uses the general layout. RoundToDecimal
 * converts to System.Decimal, either by splitting the digits around the decimal point when
 * GetPrecision exceeds the requested size or by parsing ToString's output. The digit text is
 * produced once and cached for all of these.
 */
namespace DataAccess {
    public class DecimalValue {
        /// <summary>
        /// Public entry point: wraps the digit text in a DigitString and delegates to the internal
        /// constructor.
        /// </summary>
        public DecimalValue(string b, int d, bool e) : this(new DigitString(b), d, e) {
        }

        /// <summary>
        /// The value is digits × 10^scale with the sign from e: digits "12345", d -2 and e true
        /// mean 123.45.
        /// </summary>
        internal DecimalValue(DigitString b, int d, bool e) {
            this.digits = b;
            this.scale = d;
            this.positive = e;
        }

        /// <summary>
        /// Converts the DigitString once and keeps the text in digitText for every later call.
        /// </summary>
        private string GetDigits() {
            if (this.digitText == null) {
                this.digitText = this.digits.ToString();
            }
            return this.digitText;
        }

        public int GetScale() {
            return this.scale;
        }

        /// <summary>
        /// Counts the digits needed in plain form: "12345" at scale -2 gives 5, "5" at scale -3
        /// gives 3 for 0.005, and "123" at scale 2 gives 5 for 12300.
        /// </summary>
        public int GetPrecision() {
            int len = this.GetDigits().Length;
            if (this.scale < 0) {
                if (-this.scale > len) {
                    return -this.scale;
                } else {
                    return len;
                }
            }
            return len + this.scale;
        }

        public bool IsPositiveSign() {
            return this.positive;
        }

        public decimal RoundToDecimal(int b) {
            // A size of zero or less yields zero without looking at the digits.
            if (b <= 0) {
                return decimal.Zero;
            }
            // Values whose precision fits within b skip the split and are parsed from the general
            // ToString form instead.
            if (this.GetPrecision() > b) {
                string final_whole;
                string final_fraction;
                string val = this.GetDigits();
                // size is the count of digits left of the decimal point; zero or less means every
                // digit lies after it, preceded by -size zeros.
                int size = val.Length+GetScale();

                // Value below one: the whole part is "0" and the fraction starts with -size zeros;
                // e.g. "5" at scale -3 with b 2 gives size -2, fraction "0" and result 0.0.
                if (size <= 0) {
                    final_whole = "0";
                    if (b <= -size) {
                        final_fraction = "0";
                    } else if (b >= (val.Length + -size)) {
                        final_fraction = this.Zeros(-size) + val;
                    } else {
                        final_fraction = this.Zeros(-size) + StringSlicer.T(val, 0, b - -size);
                    }
                } else if (size >= val.Length) {
                    final_fraction = "0";
                    if (b <= val.Length) {
                        if (val.Length==b) {
                            final_whole = val;
                        } else {
                            final_whole = StringSlicer.T(val, 0, b);
                        }
                    } else if (b >= size) {
                        if (size == val.Length) {
                            final_whole = val;
                        } else {
                            final_whole = val + this.Zeros(size - val.Length);
                        }
                    } else {
                        final_whole = val + this.Zeros(b - val.Length);
                    }
                } else {
                    // Here the point falls inside the digit string at index size, and b chooses
                    // which of the three cuts builds the parts.
                    if (b <= size) {
                        final_whole = StringSlicer.T(val, 0, size==b?size:b);
                        final_fraction = "0";
                    } else if (b >= val.Length) {
                        final_whole = StringSlicer.T(val, 0, size);
                        final_fraction = StringSlicer.T(val, size, val.Length);
                    } else {
                        final_whole = StringSlicer.T(val, 0, size);
                        final_fraction = StringSlicer.T(val, size, b);
                    }
                }

                // Invariant culture makes "." the decimal separator regardless of the current
                // culture; the sign comes from IsPositiveSign.
                return decimal.Parse((this.IsPositiveSign() ? "" : "-") + final_whole + "."+final_fraction, System.Globalization.NumberStyles.Number, System.Globalization.CultureInfo.InvariantCulture);
            }
            // NumberStyles.Any admits the exponent that the general form emits, such as
            // "12345E-2".
            return decimal.Parse(this.ToString(), System.Globalization.NumberStyles.Any);
        }

        /// <summary>
        /// b selects the layout: FixedFormat, ScientificFormat, or any other value for the general
        /// digits-plus-exponent form.
        /// </summary>
        public string FormatValue(int b) {
            string stringValue = this.GetDigits();
            if (b == DecimalValue.FixedFormat) {
                int resolvedDecimalScale = this.scale;
                // Each trailing zero counted raises resolvedDecimalScale by one, e.g. "12300" at
                // scale 0 gives a count of 2 and scale 2.
                int trailingZeroes = this.CountTrailingZeros(stringValue);
                if (trailingZeroes > 0) {
                    stringValue = StringSlicer.T(stringValue, 0, stringValue.Length - trailingZeroes);
                    resolvedDecimalScale = resolvedDecimalScale + trailingZeroes;
                }
                TextBuffer str = new TextBuffer();
                if (resolvedDecimalScale==0) {
                    if (!this.positive) {
                        str.Append("-");
                    }
                    str.Append(stringValue);
                } else if (resolvedDecimalScale > 0) {
                    if (!this.positive) {
                        str.Append("-");
                    }
                    str.Append(stringValue);
                    str.Append(this.Zeros(resolvedDecimalScale));
                } else {
                    // target is the index of the decimal point within the digits, e.g. "12345" at
                    // scale -2 gives 3 and "123.45".
                    int target = stringValue.Length - -resolvedDecimalScale;
                    // Point exactly before the first digit: "0." and then the digits.
                    if (target == 0) {
                        str.Insert(0, "0.");
                        str.Append(stringValue);
                    } else if (target > 0) {
                        str.Append(stringValue);
                        str.Insert(target, ".");
                    } else {
                        str.Append(stringValue);
                        str.Insert(0, this.Zeros(-target));
                        str.Insert(0, "0.");
                    }
                    // The sign is inserted last so it precedes any "0." prefix.
                    if (!this.positive) {
                        str.Insert(0, "-");
                    }
                }
                return str.ToString();
            } else if (b == DecimalValue.ScientificFormat){
                int resolvedDecimalScale = this.scale;
                int trailingZeroes = this.CountTrailingZeros(stringValue);
                if (trailingZeroes > 0) {
                    stringValue = StringSlicer.T(stringValue, 0, stringValue.Length - trailingZeroes);
                    resolvedDecimalScale = resolvedDecimalScale + trailingZeroes;
                }
                TextBuffer str = new TextBuffer();
                str.Append(stringValue);
                // One digit stays before the point; a lone digit gets a "0" after it, as in "5.0".
                str.Insert(1, ".");
                if (stringValue.Length == 1) {
                    str.Append("0");
                }
                // The exponent is length - 1 + scale; zero adds no suffix, so "5" at scale 0
                // prints "5.0".
                if (resolvedDecimalScale >= 0) {
                    int trailing = (stringValue.Length - 1 + resolvedDecimalScale);
                    if (trailing > 0) {
                        str.Append("E+");
                        str.Append(trailing);
                    }
                } else {
                    // Examples: "12345" at scale -2 gives 2 and "1.2345E+2"; "5" at scale -3 gives
                    // -3 and "5.0E-3".
                    int trailing = (stringValue.Length - 1 - -resolvedDecimalScale);
                    if (trailing > 0) {
                        str.Append("E+");
                        str.Append(trailing);
                    } else if (trailing < 0) {
                        str.Append("E-");
                        str.Append(-trailing);
                    }
                }
                if (!this.positive) {
                    str.Insert(0, "-");
                }
                return str.ToString();
            }
            // General layout: sign, raw digits, then the scale as E+n or E-n, omitted at scale 0;
            // "12345" at scale -2 gives "12345E-2".
            TextBuffer reqstr = new TextBuffer();
            if (!this.positive) {
                reqstr.Append("-");
            }
            reqstr.Append(stringValue);
            if (this.scale != 0) {
                if (this.scale > 0) {
                    reqstr.Append("E+");
                    reqstr.Append(this.scale);
                } else {
                    reqstr.Append("E-");
                    reqstr.Append(-this.scale);
                }
            }
            return reqstr.ToString();
        }

        public override string ToString() {
            return this.FormatValue(DecimalValue.GeneralFormat);
        }

        /// <summary>
        /// Returns b zeros; zero or negative b gives an empty string.
        /// </summary>
        private string Zeros(int b) {
            TextBuffer str = new TextBuffer();
            while (b-- > 0) {
                str.Append('0');
            }
            return str.ToString();
        }

        /// <summary>
        /// Counts zeros from the end but never inspects indexes 0 and 1, so "1000" gives 2 and
        /// strings shorter than three characters give 0.
        /// </summary>
        private int CountTrailingZeros(string b) {
            int trailingCount = 0;
            for (int i = b.Length - 1; i > 1; i--) {
                if (b[i] != '0') {
                    break;
                }
                trailingCount++;
            }
            return trailingCount;
        }

        /// <summary>
        /// Layout codes for FormatValue; any value other than FixedFormat or ScientificFormat
        /// selects the general form.
        /// </summary>
        public static int GeneralFormat = 0;
        public static int FixedFormat = 1;
        public static int ScientificFormat = 2;

        /// <summary>
        /// Power-of-ten exponent applied to the digits; negative values place digits after the
        /// decimal point.
        /// </summary>
        private int scale;
        private bool positive;
        private DigitString digits;
        private string digitText;
    }
}
