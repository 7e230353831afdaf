#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace TelbeZa.RPC {

  #region Enums
  /// <summary>
  /// Les types des tâches
  /// </summary>
  public enum EnumTypeTacheProto {
    /// <summary>
    /// These numbers are what travels on the wire, so renumbering or reusing one breaks peers built
    /// from the same schema. Programmation is 0, so it is also the value a reader sees when the
    /// field was never set.
    /// </summary>
    [pbr::OriginalName("Programmation")] Programmation = 0,
    [pbr::OriginalName("ETL")] Etl = 1,
    [pbr::OriginalName("Modele")] Modele = 2,
    [pbr::OriginalName("Expedition")] Expedition = 3,
    [pbr::OriginalName("Diffusion")] Diffusion = 4,
    [pbr::OriginalName("Commande")] Commande = 5,
    /// <summary>
    /// Rapport créée à partir d'un fichier textet
    /// </summary>
    [pbr::OriginalName("RequeteTexte")] RequeteTexte = 6,
    /// <summary>
    /// Rapport créée avec une requête Excel
    /// </summary>
    [pbr::OriginalName("RequeteExcel")] RequeteExcel = 7,
    /// <summary>
    /// Rapport créée à partir d'une requête sur
    /// </summary>
    [pbr::OriginalName("RequeteSQL")] RequeteSql = 8,
    /// <summary>
    /// New task kinds must take fresh numbers after 11.
    /// </summary>
    [pbr::OriginalName("CreationTableau")] CreationTableau = 9,
    [pbr::OriginalName("Persistance")] Persistance = 10,
    [pbr::OriginalName("RequeteWebService")] RequeteWebService = 11,
  }

  /// <summary>
  /// Gray is 0, so a message that omits the version reads back as Gray.
  /// </summary>
  public enum EnumVersionProjetProto {
    [pbr::OriginalName("Gray")] Gray = 0,
    [pbr::OriginalName("Pink")] Pink = 1,
  }

  #endregion

}

#endregion Designer generated code
