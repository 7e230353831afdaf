using System;

namespace SqlFunctions
{
    /// <summary>
    /// Converts values of date (5), datetime (6) and time (17) columns. Empty input gives
    /// emptyValue.
    /// </summary>
    internal class TemporalValueConverter : ValueConverter2
    {
        private DateValue emptyValue;

        private static DateValue MinDate = new DateValue(1, 1, 1, 0, 0, 0, 0);

        protected internal bool keepRawString;

        public static TemporalValueConverter Create(IDataContext context, EvdeFen.Sql.ColumnInfo column)
        {
            bool noContext = context == null;
            if (noContext)
            {
                throw new ArgumentException("Parameter conn is null");
            }
            ConnectionTypeConverter formatter = ValueConverter2.GetFormatter(context);
            ConnectionTypeConverter source = ValueConverter2.GetSource(context);
            bool useMinimum = context.GetBoolOption("MinimumDateTime", false);
            TemporalValueConverter result = null;
            // Any other data type leaves result null, so the call after the switch throws.
            switch (column.GetDataType())
            {
                case 5:
                    {
                        result = new TemporalValueConverter();
                        // The converter is cloned before the format is set, so the shared
                        // connection converter is not changed.
                        formatter = formatter.Clone();
                        formatter.SetDateTimeFormat("yyyy-MM-dd");
                        formatter.SetDateFormat("yyyy-MM-dd");
                        break;
                    }
                case 6:
                    {
                        result = new TemporalValueConverter();
                        result.SetUseMirorelTime(context.GetBoolOptionFor(EvdeFen.Sql.DbOptions.UseMIRORELTime, false));
                        bool independentTime = StringUtil2.ToBool(column.GetExtraInfo("useIndependentTime"), false);
                        if (independentTime)
                        {
                            source = source.Clone();
                            source.SetReportGmtTime(false);
                        }
                        break;
                    }
                case 17:
                    {
                        result = new TimeValueConverter();
                        formatter = formatter.Clone();
                        formatter.SetDateTimeFormat("HH:mm:ss.fff");
                        formatter.SetTimeFormat("HH:mm:ss.fff");
                        // With TIME listed in KeepRawStringDataTypes, time values are returned as
                        // text without being converted.
                        result.keepRawString = ValueConverter2.ListContains(context.GetConnectionProperty("KeepRawStringDataTypes"), "TIME");
                        break;
                    }
            }
            result.Initialize(column, formatter, source);
            // MinimumDateTime forces the minimum date for empty input. Otherwise non-nullable
            // columns get the minimum date and nullable ones get null.
            bool minimum = useMinimum;
            if (minimum)
            {
                result.emptyValue = TemporalValueConverter.MinDate;
            }
            else
            {
                bool hasColumn = column != null;
                if (hasColumn)
                {
                    result.emptyValue = (column.GetIsNullable() ? null : TemporalValueConverter.MinDate);
                }
            }
            return result;
        }

        public override object ConvertValue(string value, int targetType, int scale)
        {
            int dataType = this.column.GetDataType();
            object result;
            // Type 16 is the string target: the value is parsed to the column's own type and then
            // formatted.
            if (targetType == 16)
            {
                object converted = this.source.ConvertValue(value, dataType, scale);
                result = this.formatter.FormatObject(converted);
            }
            else
            {
                bool dateTimeToTime = dataType == 6 && targetType == 17 && !StringUtil2.IsNullOrEmpty(value);
                if (dateTimeToTime)
                {
                    DateValue dateTime = (DateValue)this.source.ConvertValue(value, 6, scale);
                    int hours = dateTime.GetHour();
                    // Builds a time of day in 100 ns ticks. Hours past 24 wrap and become whole
                    // days, so 26:30 gives 02:30 plus one day.
                    DateValue time = new DateValue((long)(hours % 24) * 10000000L * 3600L + (long)dateTime.GetMinute() * 10000000L * 60L + dateTime.GetSecond() * 10000000L + (long)dateTime.GetMillisecond() * 10000L + (long)this.source.GetTimeTicks(), false);
                    time.AddDays(hours / 24);
                    time.SetTag(2);
                    result = time;
                }
                else
                {
                    bool isEmpty = StringUtil2.IsNullOrEmpty(value);
                    if (isEmpty)
                    {
                        result = this.emptyValue;
                    }
                    else
                    {
                        bool dateToDateTime = dataType == 5 && targetType == 6;
                        if (dateToDateTime)
                        {
                            result = this.source.ConvertValue(value, 5, scale);
                        }
                        else
                        {
                            bool timeToDateTime = dataType == 17 && targetType == 6;
                            if (timeToDateTime)
                            {
                                object timeValue = this.source.ConvertValue(value, 17, scale);
                                bool isDateValue = timeValue is DateValue;
                                if (isDateValue)
                                {
                                    DateValue date = (DateValue)timeValue;
                                    // A time read as datetime is placed on 1900-01-01.
                                    result = new DateValue(1900, 1, 1, date.GetHour(), date.GetMinute(), date.GetSecond(), date.GetMillisecond());
                                }
                                else
                                {
                                    bool isTimeSpan = timeValue is TimeBase;
                                    if (isTimeSpan)
                                    {
                                        TimeBase span = (TimeBase)timeValue;
                                        result = new DateValue(1900, 1, 1, span.GetHours(), span.GetMinutes(), span.GetSeconds(), span.GetMilliseconds());
                                    }
                                    else
                                    {
                                        result = timeValue;
                                    }
                                }
                            }
                            else
                            {
                                bool timeToDate = dataType == 17 && targetType == 5;
                                if (timeToDate)
                                {
                                    throw ErrorFactory2.CreateException("ParseException", "The conversion from time to DATE is unsupported.", new object[0]);
                                }
                                result = this.source.ConvertValue(value, targetType, scale);
                            }
                        }
                    }
                }
            }
            return result;
        }
    }
}
