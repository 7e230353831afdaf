/*
 * Returns a pseudo-random double in [0, 1) from a new System.Random made on each call, seeded from
 * Clock.Y() or from the integer argument.
 */
using System;

using EvdeFen.Sql;

namespace DataAccess {
  internal class RandFunction : FunctionBase {
    public RandFunction() : base("RAND", 8, 0, 1) {
    }

    // Evaluates the function using the given objects.
    public override object Evaluate(FunctionEvaluationContext context, object[] function_args) {
      CheckRequiredArgument(function_args);
      if (function_args.Length == 0) {
        return generateRandom();
      } else {
        int arg = x.GetValueAsInt(function_args[0], 0);
        return generateRandom(arg);
      }
    }

    // 評価時ではなくPrepareで計算するかどうか。
    public override bool IsPreEvaluatable() {
      return false;
    }

    private double generateRandom() {
      return generateRandom(Clock.Y());
    }

    private double generateRandom(long seed) {
      // The long seed is cast to int, and because a new Random is built on each call, the same
      // seed always yields the same number.
      Random r = new Random((int) seed);
      return r.NextDouble();
    }
  }
}
