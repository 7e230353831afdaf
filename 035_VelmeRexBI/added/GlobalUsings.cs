// The DTO files of 035 put [DataContract]/[DataMember] on their members without importing the attributes' namespace.
global using System.Runtime.Serialization;
global using ObjetPersistant = VelmeRex.BI.Classe.DTO.ValeurTypee;
