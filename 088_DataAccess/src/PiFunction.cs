/*
 * Returns Math.PI as a double after the argument check; the function takes no arguments.
 */
using System;

using EvdeFen.Sql;

namespace DataAccess {
  internal class PiFunction : FunctionBase {
    public PiFunction() : base("PI", 8, 0, 0) {
    }


    public override object Evaluate(FunctionEvaluationContext context, object[] function_args) {
      CheckRequiredArgument(function_args);

      return Math.PI;
    }
  }
}
