/*
 * Computes the SQL ACOS of one argument. The result is null when n holds for the argument or when
 * its float form lies outside [-1, 1]. The conversion fallback of -2f also lies outside that
 * range, so receiving that fallback yields null too.
 */
using System;

namespace DataAccess
{
internal class AcosFunction : FunctionBase {
        public AcosFunction() : base("ACOS", 8, 1, 1) {
        }
        public override object Evaluate(EvdeFen.Sql.FunctionEvaluationContext functionEvaluationContext, object[] args) {
            this.f(args);
            if (this.n(args[0])) {
                return null;
            }
            float value = x.GetValueAsFloat(args[0], -2f);
            if (-1f > value || value > 1f) {
                return null;
            }
            return this.i(Math.Acos(value));
        }
    }
}
