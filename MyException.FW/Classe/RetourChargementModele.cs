using MyException.FW.Interface;

namespace MyException.FW.Classe
{
    /// <summary>A model's load that failed for want of network access.</summary>
    public class RetourAvecAccesAuReseau : RetourAvecErreur
    {
        public RetourAvecAccesAuReseau(IRetourAvecErreur retour) : base(retour) { }
    }

    /// <summary>A model's load that failed.</summary>
    public class RetourAvecErreurModeleLoading : RetourAvecErreur
    {
        public RetourAvecErreurModeleLoading(IRetourAvecErreur retour) : base(retour) { }
    }

    /// <summary>A model that the logged licence does not allow: HasRetour when the licence refused it.</summary>
    public class RetourIllegalLicence : RetourAvecErreur
    {
        public RetourIllegalLicence(bool hasRetour) : base(!hasRetour) => HasRetour = hasRetour;

        public bool HasRetour { get; }
    }

    /// <summary>A model that the logged user can no longer see: HasRetour when it was hidden.</summary>
    public class RetourAvecErreurModelInvisible : RetourAvecErreur
    {
        public RetourAvecErreurModelInvisible(bool hasRetour) : base(!hasRetour) => HasRetour = hasRetour;

        public bool HasRetour { get; }
    }
}
