using System;
using EvdeFen.Sql;
namespace ODataProvider {
	internal class TriState :ConstantValue {
        //
        // Return
        //	TRUE if either left or right arg is TRUE
        //	FALSE if both left and right args are FALSE
        //	UNKNOWN otherwise
        //
        public static TriState MeetOf(IRowValue l,IRowValue r) {
			// TRUE wins over UNKNOWN here, so TRUE with UNKNOWN gives TRUE.
			if (l.Equals(TrueValue) || r.Equals(TrueValue))
				return TrueValue;
			if (l.Equals(FalseValue) && r.Equals(FalseValue))
				return FalseValue;
			return UnknownValue;
		}
		//
		// Return
		//	TRUE if both left and right args are TRUE
		//	FALSE if either left or right arg is FALSE
		//	UNKNOWN otherwise
		//
		public static TriState JoinOf(IRowValue l,IRowValue r) {
			if (l.Equals(TrueValue) && r.Equals(TrueValue))
				return TrueValue;
			// FALSE wins over UNKNOWN, so FALSE with UNKNOWN gives FALSE.
			if (l.Equals(FalseValue) || r.Equals(FalseValue))
				return FalseValue;
			return UnknownValue;
		}
		public static TriState TrueValue=new TriState(true);
		public static TriState FalseValue= new TriState(false);
		/// <summary>
		/// The unknown value has a null value and null text, and prints as the shared null
		/// constant.
		/// </summary>
		public static TriState UnknownValue = new TriState();
		private TriState() :base(null,(string)null) {}
		private TriState(bool b) :base(b,b?"true": "false") {}
		public override string ToString() {
			return GetValue() == null?ConstantValue.NullValue.ToString(): base.ToString();
		}
		public override IRowValue Clone() {
			object b = GetValue();
			// A fresh instance is returned, so a clone is never the same reference as the shared
			// constants.
			return b == null? new TriState():new TriState((bool)b);
		}
	
		public  override int GetHashCode() {
			object b = GetValue();
			// Gives three distinct hashes: unknown is int.MinValue + 1, true is int.MaxValue,
			// false is 0.
			if (b == null)
				return int.MinValue + 1;
			return ((bool) b)?int.MaxValue:0;
		}
	}

}
