/*
 * Represents a number as a digit string times ten to an exponent, with a separate sign. It renders
 * the value as digits with an E exponent, as fixed-point text or in normalised scientific form, or
 * converts it to decimal under a digit limit. The digit string is built once from
 * ScaledNumberDigits and cached; ToDecimal either parses the plain form or cuts the digits around
 * the decimal point itself.
 */
using System;
using System.Globalization;

namespace ODataProvider {
    // A numeric value received from the data source, held as a digit string, an exponent
    // and a sign. It can be rendered as a string in several formats or converted to a decimal.
    public class ScaledNumber {
        /// <summary>
        /// Selectors for FormatNumber; any other value falls through to the plain form.
        /// </summary>
        public static int FormatPlain = 0;
        public static int FormatFixed = 1;
        public static int FormatExponent = 2;

        private int exponent;
        private bool positive;
        private ScaledNumberDigits digits;
        /// <summary>
        /// Filled on first use by getDigits from digits.ToString() and reused afterwards.
        /// </summary>
        private string digitString;

        public ScaledNumber(String digits, int exponent, bool positive) : this(new ScaledNumberDigits(digits), exponent, positive) {
        }

        //
        // Given the digits, an exponent, and the sign, construct the value.
        //
        internal ScaledNumber(ScaledNumberDigits digits, int exponent, bool positive) {
            this.digits = digits;
            this.exponent = exponent;
            this.positive = positive;
        }

        private String getDigits() {
            if (digitString == null) {
                digitString = digits.ToString();
            }
            return digitString;
        }

        /// <summary>
        /// The exponent doubles as the scale: a negative value counts the digits after the decimal
        /// point.
        /// </summary>
        public int GetScale() {
            return exponent;
        }

        ///<summary>
        ///Returns the number of digits, either based on the number of preceding
        ///zeros if the exponent is negative or on the number of digits if it's
        ///positive.
        ///</summary>
        public int GetDigitCount() {
            // Examples: "123" with exponent -5 (0.00123) gives 5, with -2 (1.23) gives 3, and with
            // 2 (12300) gives 5.
            int length = getDigits().Length;
            if (exponent < 0) {
                if (-exponent > length) {
                    return -exponent;
                } else {
                    return length;
                }
            } else {
                return length + exponent;
            }
        }

        public bool IsPositive() {
            return positive;
        }

        /// <summary>
        /// Values within precision digits go through ToString() and decimal.Parse with
        /// NumberStyles.Any, which accepts the E suffix, so "123456" with exponent -2 reads back as
        /// 1234.56. Longer values are cut into whole and fraction strings and parsed with the sign
        /// prepended; excess digits are dropped, never rounded, and a precision of 0 or less
        /// returns zero.
        /// </summary>
        public decimal ToDecimal(int precision) {
            if (precision <= 0) {
                return decimal.Zero;
            }
            if (GetDigitCount() > precision) {
                // need to cut.
                String whole, fraction;
                String h = getDigits();
                // point is the decimal point's position from the left of the digit string:
                // "123456" with scale -2 gives 4 (1234.56), scale -8 gives -2 (0.00123456), and
                // scale 1 gives 7 (1234560).
                int point = h.Length + GetScale();
                // The value is below 1: the whole part is "0" and the fraction starts with -point
                // zeros before any kept digits.
                if (point <= 0) {
                    whole = "0";
                    if (precision <= -point) {
                        fraction = "0";
                    } else if (precision >= h.Length + -point) {
                        fraction = zeros(-point) + h;
                    } else {
                        fraction = zeros(-point) + StringUtil2.d(h, 0, precision - -point);
                    }
                } else if (point >= h.Length) {
                    fraction = "0";
                    if (precision <= h.Length) {
                        if (h.Length == precision) {
                            whole = h;
                        } else {
                            whole = StringUtil2.d(h, 0, precision);
                        }
                    } else if (precision >= point) {
                        // all the digits we need exist
                        if (point == h.Length) {
                            whole = h;
                        } else {
                            whole = h + zeros(point - h.Length);
                        }
                    } else {
                        whole = h + zeros(precision - h.Length);
                    }
                } else {
                    // The point falls inside the digit string, so the digits split there into
                    // whole and fraction parts.
                    if (precision <= point) {
                        whole = StringUtil2.d(h, 0, (point == precision) ? point : precision);
                        fraction = "0";
                    } else if (precision >= h.Length) {
                        whole = StringUtil2.d(h, 0, point);
                        fraction = StringUtil2.d(h, point, h.Length);
                    } else {
                        whole = StringUtil2.d(h, 0, point);
                        fraction = StringUtil2.d(h, point, precision);
                    }
                }
                return decimal.Parse((this.IsPositive() ? "" : "-") + whole + "." + fraction, CultureInfo.InvariantCulture);
            } else {
                return decimal.Parse(ToString(), NumberStyles.Any, CultureInfo.InvariantCulture);
            }
        }

        /// <summary>
        /// The plain form is the digits with an E+ or E- exponent, e.g. "123" with -2 is "123E-2".
        /// The fixed and exponent forms first move trailing zeros into the exponent, so "1200" with
        /// 0 becomes "12" with 2.
        /// </summary>
        public String FormatNumber(int format) {
            String s = getDigits();
            if (format == FormatFixed) {
                int f;

                f = exponent;

                int p = this.countTrailingZeros(s);
                if (p > 0) {
                    s = StringUtil2.d(s, 0, s.Length - p);
                    f += p;
                }
                SqlStringBuilder sb = new SqlStringBuilder();
                if (f == 0) {
                    if (!positive) {
                        sb.OGI("-");
                    }
                    sb.OGI(s);
                    return sb.ToString();
                } else if (f > 0) {
                    if (!positive) {
                        sb.OGI("-");
                    }
                    sb.OGI(s);
                    sb.OGI(zeros(f));
                    return sb.ToString();
                } else {
                    // determine number of chars we need, starting left
                    int cc = s.Length - -f;
                    if (cc == 0) {
                        sb.nz(0, "0.");
                        sb.OGI(s);
                    } else if (cc > 0) {
                        sb.OGI(s);
                        sb.nz(cc, ".");
                    } else {
                        sb.OGI(s);
                        sb.nz(0, zeros(-cc));
                        sb.nz(0, "0.");
                    }
                    if (!positive) {
                        sb.nz(0, "-");
                    }
                    return sb.ToString();
                }
            } else if (format == FormatExponent) {
                // scientific, e.g. 0.1234 => 1.234E-1.
                int f = exponent;
                int p = this.countTrailingZeros(s);
                if (p > 0) {
                    s = StringUtil2.d(s, 0, s.Length - p);
                    f += p;
                }
                SqlStringBuilder sb = new SqlStringBuilder();
                sb.OGI(s);
                sb.nz(1, ".");
                // A single digit gets a trailing zero after the point, so "5" prints as 5.0.
                if (s.Length == 1) {
                    sb.OGI("0");
                }
                if (f >= 0) {
                    // The printed exponent is the digit count minus one plus f: "12" with f 3
                    // gives 1.2E+4, and an exponent of 0 adds no suffix.
                    int diff = (s.Length - 1 + f);
                    if (diff > 0) {
                        sb.OGI("E+");
                        sb.OGI(diff);
                    }
                } else {
                    int diff = ((s.Length - 1) - (-f));
                    if (diff > 0) {
                        sb.OGI("E+");
                        sb.OGI(diff);
                    } else if (diff < 0) {
                        sb.OGI("E-");
                        sb.OGI(-diff);
                    }
                }
                if (!positive) {
                    sb.nz(0, "-");
                }
                return sb.ToString();
            } else {
                SqlStringBuilder sb = new SqlStringBuilder();
                if (!positive) {
                    sb.OGI("-");
                }
                sb.OGI(s);
                if (exponent != 0) {
                    if (exponent > 0) {
                        sb.OGI("E+");
                        sb.OGI(exponent);
                    } else {
                        sb.OGI("E-");
                        sb.OGI(-exponent);
                    }
                }
                return sb.ToString();
            }
        }

        public override String ToString() {
            return FormatNumber(FormatPlain);
        }

        /// <summary>
        /// A count of 0 or less gives an empty string.
        /// </summary>
        private String zeros(int count) {
            SqlStringBuilder sb = new SqlStringBuilder();
            while (count-- > 0) {
                sb.OGI('0');
            }
            return sb.ToString();
        }

        private int countTrailingZeros(String s) {
            int n = 0;
            // The loop stops before index 1, so the first two digits are never counted: "100"
            // gives 1 and "1000" gives 2.
            for (int i = s.Length - 1; i > 1; i--) {
                if (s[i] != '0') {
                    break;
                }
                n++;
            }
            return n;
        }
    }
}
