// DataProducer's cast names 088's date-time value by the converter's name for it (GetValueAsMIRORELDateTime gives a DateTimeValue): one type.
global using MIRORELDateTime = DataAccess.DateTimeValue;
