/*
 * Converts CPU and memory availability between the RPC message and the domain object, and turns a
 * GetDisponibiliteResponse into a result object. ToRetour switches on the response's oneof: a
 * value is converted through ToDisponibilite and wrapped with a true flag, an error goes through
 * the shared error conversion, and an unset case throws.
 */
using MyException.FW.Classe;
using MyIdentity.Service.Converters;
using MyKernel.BI.BI.Classe;
using MyCore.FW.Classe;
using TelbeZa.RPC;

namespace MyKernel.RPC.Client.Converters;

public static class ConverterRepartitionHelper
{
    #region Disponibilite

    public static Disponibilite ToDisponibilite(this DisponibiliteProto disponibiliteProto)
    {
        return new Disponibilite(disponibiliteProto.CPUDisponible, disponibiliteProto.MemoireDisponible);
    }

    public static DisponibiliteProto ToProto(this Disponibilite disponibilite)
    {
        // Fields are copied one to one, mirroring ToDisponibilite, so a new field must be added to
        // both methods.
        return new DisponibiliteProto
        {
            CPUDisponible = disponibilite.CPUDisponible,
            MemoireDisponible = disponibilite.MemoireDisponible
        };
    }

    public static RetourAvecErreur<Disponibilite> ToRetour(this GetDisponibiliteResponse proto)
    {
        switch (proto.RetourCase)
        {
            case GetDisponibiliteResponse.RetourOneofCase.Valeur:
                DisponibiliteProto valeur = proto.Valeur;
                return new RetourAvecErreur<Disponibilite>(valeur.ToDisponibilite(), true);
            case GetDisponibiliteResponse.RetourOneofCase.Erreur:
                RetourAvecErreurProto erreur = proto.Erreur;
                return erreur.ToRetour<Disponibilite>();
            // An unset oneof reaches here and throws InterneException naming the case, rather than
            // becoming an error result.
            default:
                throw new InterneException($"{nameof(proto.RetourCase)}:{proto.RetourCase}");
        }
    }

    #endregion


}
