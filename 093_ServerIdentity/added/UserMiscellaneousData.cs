namespace ServerIdentity.Services
{
    /// <summary>What the external sign-in keeps for the page without licence: the user's full name and the refusal.</summary>
    public sealed class UserMiscellaneousData
    {
        public string NomComplet { get; set; }
        public string MessageErreur { get; set; }
    }
}
