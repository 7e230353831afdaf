using System.Collections;
using System.Collections.Generic;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Execution.Formule;

namespace MyKernel.BI.Execution.Formule
{
    public sealed partial class FormuleVariable
    {
        /// <summary>
        /// Parcours d'une variable : elle n'a pas d'enfant, elle se rend elle-même sauf si son type est exclu.
        /// </summary>
        private sealed class FormuleEnumerator : IEnumerable<FormuleBase>
        {
            internal FormuleVariable gbu;
            internal EnumFormule? gbw;

            internal FormuleEnumerator(int etat)
            {
            }

            public IEnumerator<FormuleBase> GetEnumerator()
            {
                if (gbu.Formule != gbw)
                {
                    yield return gbu;
                }
            }

            IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
        }
    }
}

internal sealed partial class FormulaFieldResolver
{
    /// <summary>
    /// Parcours d'une formule nulle : elle n'a pas d'enfant, elle se rend elle-même sauf si son type est exclu.
    /// </summary>
    private sealed class ChildrenEnumerator : IEnumerable<FormuleBase>
    {
        internal FormulaFieldResolver chw;
        internal EnumFormule? chy;

        internal ChildrenEnumerator(int etat)
        {
        }

        public IEnumerator<FormuleBase> GetEnumerator()
        {
            if (chw.Formule != chy)
            {
                yield return chw;
            }
        }

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
