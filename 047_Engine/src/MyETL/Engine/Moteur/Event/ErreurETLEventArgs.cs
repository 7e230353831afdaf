/*
 * Immutable event data for one ETL error, holding the error result, the position where it occurred
 * and the source server's progression state, all set once at construction and read back through
 * the internal getters.
 */
namespace MyETL.Engine.Moteur.Event;

//Namespace
using global::MyException.FW.Classe;
using global::MyKernel.BI.Moteur.MyEnum;
using global::System;

public sealed class ErreurETLEventArgs : EventArgs
{
  private readonly RetourAvecListErreur _retourAvecListErreur;
  private readonly int _ligne;
  private readonly EnumEtatProgression _etatProgressionServeurSource;

  /// <summary>
  /// Being internal, only code in this assembly can create these arguments.
  /// </summary>
  internal ErreurETLEventArgs(RetourAvecListErreur retourAvecListErreur, int ligne, EnumEtatProgression etatProgressionServeurSource)
  {
    _retourAvecListErreur = retourAvecListErreur;
    _ligne = ligne;
    _etatProgressionServeurSource = etatProgressionServeurSource;
  }
  
  internal RetourAvecListErreur GetRetour()
  {
    return _retourAvecListErreur;
  }

  /// <summary>
  /// Returns the value given as the constructor's line argument.
  /// </summary>
  internal int GetPosition()
  {
    return _ligne;
  }

  internal EnumEtatProgression GetEtatProgression()
  {
    return _etatProgressionServeurSource;
  }
}
