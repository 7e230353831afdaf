using System.Collections.Generic;

namespace MyKernel.BI.BI.Classe
{
    /// <summary>
    /// The fields of technical models whose primary link refers to this field: such a field is kept when its model's
    /// structure changes, as the technical model reads it.
    /// </summary>
    public partial class Champ
    {
        public List<Champ> ChampsReferentPrimaireLienModeleTechnique { get; } = new();
    }
}
