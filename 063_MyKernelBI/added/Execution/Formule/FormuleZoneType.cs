using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Execution.Formule.Helper;

namespace MyKernel.BI.Execution.Formule
{
    /// <summary>Zone de saisie de type texte.</summary>
    public sealed class FormuleZoneTexte : FormuleZone
    {
        internal FormuleZoneTexte(string nomZone) : base(FormuleBIHelper.GetTypeFormuleZone(EnumChamp.Texte), nomZone) { }
    }

    /// <summary>Zone de saisie de type booléen.</summary>
    public sealed class FormuleZoneBool : FormuleZone
    {
        internal FormuleZoneBool(string nomZone) : base(FormuleBIHelper.GetTypeFormuleZone(EnumChamp.Booleen), nomZone) { }
    }

    /// <summary>Zone de saisie de type date.</summary>
    public sealed class FormuleZoneDate : FormuleZone
    {
        internal FormuleZoneDate(string nomZone) : base(FormuleBIHelper.GetTypeFormuleZone(EnumChamp.Date), nomZone) { }
    }

    /// <summary>Zone de saisie de type date heure.</summary>
    public sealed class FormuleZoneDateHeure : FormuleZone
    {
        internal FormuleZoneDateHeure(string nomZone) : base(FormuleBIHelper.GetTypeFormuleZone(EnumChamp.DateHeure), nomZone) { }
    }

    /// <summary>Zone de saisie de type décimal.</summary>
    public sealed class FormuleZoneDecimal : FormuleZone
    {
        internal FormuleZoneDecimal(string nomZone) : base(FormuleBIHelper.GetTypeFormuleZone(EnumChamp.Decimal), nomZone) { }
    }

    /// <summary>Zone de saisie de type entier.</summary>
    public sealed class FormuleZoneEntier : FormuleZone
    {
        internal FormuleZoneEntier(string nomZone) : base(FormuleBIHelper.GetTypeFormuleZone(EnumChamp.Entier), nomZone) { }
    }

    /// <summary>Zone de saisie de type heure.</summary>
    public sealed class FormuleZoneHeure : FormuleZone
    {
        internal FormuleZoneHeure(string nomZone) : base(FormuleBIHelper.GetTypeFormuleZone(EnumChamp.Heure), nomZone) { }
    }
}
