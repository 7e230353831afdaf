/*
 * Three-valued boolean constant with shared True, False and Unknown instances, where Unknown wraps
 * a null value. Or and And follow SQL three-valued logic by testing Equals against those
 * instances. Duplicate and GetHashCode keep the null case apart from true and false.
 */
using System;
using System.Data;
using EvdeFen.Sql;

namespace DataAccess {
	internal class BoolValue : ConstantOperand {
		public static BoolValue True = new BoolValue(value: true);

		public static BoolValue False = new BoolValue(value: false);

		public static BoolValue Unknown = new BoolValue();

		public static BoolValue Or(IRowItem first, IRowItem second) {
			// True wins whatever the other side holds, so Or(True, Unknown) is True. Or(False,
			// Unknown) reaches the last line and gives Unknown.
			if (first.Equals(True) || second.Equals(True)) {
				return True;
			}
			if (first.Equals(False) && second.Equals(False)) {
				return False;
			}
			return Unknown;
		}

		public static BoolValue And(IRowItem first, IRowItem second) {
			if (first.Equals(True) && second.Equals(True)) {
				return True;
			}
			// False wins whatever the other side holds, so And(False, Unknown) is False. And(True,
			// Unknown) gives Unknown.
			if (first.Equals(False) || second.Equals(False)) {
				return False;
			}
			return Unknown;
		}

		private BoolValue()
			: base((object)null, null) {
		}

		private BoolValue(bool value)
			: base(value, value ? "true" : "false") {
		}

		public override string ToString() {
			// Unknown prints the same text as ConstantOperand.Null.
			if (this.GetValue() == null) {
				return ConstantOperand.Null.ToString();
			}
			return base.ToString();
		}

		public override IRowItem Duplicate() {
			object obj = this.GetValue();
			if (obj != null) {
				return new BoolValue((bool)obj);
			}
			return new BoolValue();
		}

		public override int GetHashCode() {
			object obj = this.GetValue();
			if (obj != null) {
				// The hash is 0 for false, int.MaxValue for true and int.MinValue + 1 for unknown,
				// so the three values never share a hash.
				if (!(bool)obj) {
					return 0;
				}
				return int.MaxValue;
			}
			return int.MinValue + 1;
		}
	}
}
