/*
 * Dictionary from each Attribut to a list of ValeurAttribut values.
 */
using System.Collections.Generic;

namespace MyKernel.BI.BI.Classe
{
    public sealed class ListeAttributsValeurs : Dictionary<Attribut, List<ValeurAttribut>>
    {
    }
}
