/*
 * Value object pairing an ExpansionMode with a count; Equals compares both.
 */
using System;

namespace SqlFunctions
{
	internal partial class ExpansionPlan
	{
		private ExpansionPlan.ExpansionMode mode;

		private int count = -1;

		public ExpansionPlan(ExpansionPlan.ExpansionMode mode, int count)
		{
			// Only Single and Multi carry a count, and it is clamped to at least 1 (Single with 0
			// gives 1). Any other mode keeps -1.
			if (mode == ExpansionPlan.ExpansionMode.Single || mode == ExpansionPlan.ExpansionMode.Multi)
			{
				this.count = count;
				if (this.count <= 0)
				{
					this.count = 1;
				}
			}
			this.mode = mode;
		}

		public bool IsSet()
		{
			return this.mode != ExpansionPlan.ExpansionMode.None;
		}

		public bool IsSingle()
		{
			return this.mode == ExpansionPlan.ExpansionMode.Single;
		}

		public override bool Equals(object other)
		{
			if (!(other is ExpansionPlan))
			{
				return false;
			}
			return ((ExpansionPlan)other).mode == this.mode && ((ExpansionPlan)other).count == this.count;
		}

		public int GetCount()
		{
			return this.count;
		}

		public bool IsMulti()
		{
			return this.mode == ExpansionPlan.ExpansionMode.Multi;
		}
	}
}
