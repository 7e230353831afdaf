// Copy of src/SharePoint_Online_List.cs's NumericValue (a decimal number of any size: unscaled digits, scale, sign),
// which the public CDataBigDecimal wraps, with the members that it calls; to delete when that file builds.
namespace OAuthClient {
    public class NumericValue {
        public static int GeneralFormat = 0;
        public static int FixedFormat = 1;
        public static int ScientificFormat = 2;
        private BigNumber unscaled;
        private int scale;
        private bool positive;
        private string digitText;
        public NumericValue(string digits, int scale, bool positive) : this(new BigNumber(digits), scale, positive) {
        }
        internal NumericValue(BigNumber digits, int scale, bool positive) {
            unscaled = digits;
            this.scale = scale;
            this.positive = positive;
        }
        private string GetDigits() {
            if (digitText == null) {
                digitText = unscaled.ToString();
            }
            return digitText;
        }
        public int GetScale() {
            return scale;
        }
        public int GetPrecision() {
            int length = GetDigits().Length;
            if (scale < 0) {
                if (-scale > length) {
                    return -scale;
                }
                return length;
            }
            return length + scale;
        }
        public bool IsPositive() {
            return positive;
        }
        public string FormatNumber(int format) {
            string digits = GetDigits();
            if (format == FixedFormat) {
                int exponent = scale;
                int trailingZeros = this.CountTrailingZeros(digits);
                if (trailingZeros > 0) {
                    digits = StringHelper.Substring(digits, 0, digits.Length - trailingZeros);
                    exponent += trailingZeros;
                }
                TextBuilder2 fixedText = new TextBuilder2();
                if (exponent == 0) {
                    if (!positive) {
                        fixedText.Append("-");
                    }
                    fixedText.Append(digits);
                } else if (exponent > 0) {
                    if (!positive) {
                        fixedText.Append("-");
                    }
                    fixedText.Append(digits);
                    fixedText.Append(Zeros(exponent));
                } else {
                    int pointPosition = digits.Length - -exponent;
                    if (pointPosition == 0) {
                        fixedText.Insert(0, "0.");
                        fixedText.Append(digits);
                    } else if (pointPosition > 0) {
                        fixedText.Append(digits);
                        fixedText.Insert(pointPosition, ".");
                    } else {
                        fixedText.Append(digits);
                        fixedText.Insert(0, Zeros(-pointPosition));
                        fixedText.Insert(0, "0.");
                    }
                    if (!positive) {
                        fixedText.Insert(0, "-");
                    }
                }
                return fixedText.ToString();
            }
            if (format == ScientificFormat) {
                int exponent = scale;
                int trailingZeros = this.CountTrailingZeros(digits);
                if (trailingZeros > 0) {
                    digits = StringHelper.Substring(digits, 0, digits.Length - trailingZeros);
                    exponent += trailingZeros;
                }
                TextBuilder2 scientificText = new TextBuilder2();
                scientificText.Append(digits);
                scientificText.Insert(1, ".");
                if (digits.Length == 1) {
                    scientificText.Append("0");
                }
                if (exponent >= 0) {
                    int power = digits.Length - 1 + exponent;
                    if (power > 0) {
                        scientificText.Append("E+");
                        scientificText.Append(power);
                    }
                } else {
                    int power = digits.Length - 1 - -exponent;
                    if (power > 0) {
                        scientificText.Append("E+");
                        scientificText.Append(power);
                    } else if (power < 0) {
                        scientificText.Append("E-");
                        scientificText.Append(-power);
                    }
                }
                if (!positive) {
                    scientificText.Insert(0, "-");
                }
                return scientificText.ToString();
            }
            TextBuilder2 generalText = new TextBuilder2();
            if (!positive) {
                generalText.Append("-");
            }
            generalText.Append(digits);
            if (scale != 0) {
                if (scale > 0) {
                    generalText.Append("E+");
                    generalText.Append(scale);
                } else {
                    generalText.Append("E-");
                    generalText.Append(-scale);
                }
            }
            return generalText.ToString();
        }
        public override string ToString() {
            return FormatNumber(GeneralFormat);
        }
        private string Zeros(int count) {
            TextBuilder2 zeros = new TextBuilder2();
            while (count-- > 0) {
                zeros.Append('0');
            }
            return zeros.ToString();
        }
        private int CountTrailingZeros(string digits) {
            int count = 0;
            for (int i = digits.Length - 1; i > 1; i--) {
                if (digits[i] != '0') {
                    break;
                }
                count++;
            }
            return count;
        }
    }
}
