using System;
using System.Collections.Generic;
using System.Linq;
using MyException.FW.Classe;
using MyKernel.BI.BI.Classe;

namespace MyMessenger.Engine.Processus
{
    /// <summary>
    /// What the scan of one diffused workbook found (ScanneurClasseur and DiffusionSender use it): whether it needs a
    /// version per recipient (a report uses an attribute formula), its models with their fields, its obsolete elements, its
    /// extension errors and the attribute formulas that it uses.
    /// </summary>
    public sealed class InformationClasseur
    {
        private readonly bool _hasFormuleAttribut;
        private readonly List<RetourAvecErreur> _erreurs;

        public InformationClasseur(bool hasFormuleAttribut)
            : this(hasFormuleAttribut, new List<Tuple<Modele, IReadOnlyList<Champ>>>(), 0, new List<RetourAvecErreur>(), new List<string>())
        {
        }

        public InformationClasseur(bool hasFormuleAttribut, List<Tuple<Modele, IReadOnlyList<Champ>>> modelesEtChamps, int nombreElementsObsoletes, List<RetourAvecErreur> erreurs, List<string> textesFormules)
        {
            _hasFormuleAttribut = hasFormuleAttribut;
            ModelesEtChamps = modelesEtChamps;
            NombreElementsObsoletes = nombreElementsObsoletes;
            _erreurs = erreurs;
            TextesFormules = textesFormules;
        }

        public IReadOnlyList<Tuple<Modele, IReadOnlyList<Champ>>> ModelesEtChamps { get; }

        public int NombreElementsObsoletes { get; }

        public List<string> TextesFormules { get; }

        /// <summary>True when the workbook is to be generated once per recipient.</summary>
        public bool vd() => _hasFormuleAttribut;

        public List<RetourAvecErreur> GetListeErreurs() => _erreurs;

        /// <summary>The summary that the expedition service sends back for this scan.</summary>
        public ScanInfoClasseur ToScanInfoClasseur() => new ScanInfoClasseur(NombreElementsObsoletes, _erreurs, ModelesEtChamps.Any(m => m.Item1.InfoExtension.IsInside), ModelesEtChamps, TextesFormules);
    }
}
