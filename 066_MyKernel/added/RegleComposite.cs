using System.Collections.Generic;
using System.Linq;
using MyKernel.RUI.VueModele;

namespace MyKernel.RUI.VueModele
{
    /// <summary>
    /// Rule made of several rules: respected when each of them is, and then showing the first
    /// broken one's message.
    /// </summary>
    public sealed class RegleComposite : RegleBase
    {
        private readonly List<RegleBase> _regles;

        public RegleComposite(IEnumerable<RegleBase> regles)
        {
            _regles = new List<RegleBase>(regles);
        }

        public void Ajouter(RegleBase regle) => _regles.Add(regle);

        protected override void InternalVerifier()
        {
            foreach (var regle in _regles)
                regle.Verifier();
            var enErreur = _regles.FirstOrDefault(r => !r.IsRespected);
            IsRespected = enErreur == null;
            Description = enErreur?.Description ?? string.Empty;
            if (enErreur != null)
                RegleIcone = enErreur.RegleIcone;
        }
    }
}
