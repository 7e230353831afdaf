/*
 * Where a resolved script lives, its text, and which lookup found it.
 */
using System;
using EvdeFen.Sql;

namespace DataAccess
{
  internal class ObjectLocation
  {
    public String FileName;
    public String Directory;
    public String Resource;
    public String Script;
    public int Kind;
  }
}
