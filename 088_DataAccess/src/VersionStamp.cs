/*
 * Immutable set of seven integers whose text form has two space-separated groups, e.g. 1:2:3
 * 4:5:6.7.
 */
namespace DataAccess{
internal sealed class VersionStamp{
public readonly int Major;
public readonly int Minor;
public readonly int Build;
public readonly int Patch;
public readonly int Stage;
public readonly int Tier;
public readonly int Sequence;
public VersionStamp(int major,int minor,int build,int patch,int stage,int tier,int sequence){
this.Major=major;
this.Minor=minor;
this.Build=build;
this.Patch=patch;
this.Stage=stage;
this.Tier=tier;
this.Sequence=sequence;
}
public override string ToString(){
return this.Major+":"+this.Minor+":"+this.Build+" "+this.Patch+":"+this.Stage+":"+this.Tier+"."+this.Sequence;
}
/// <summary>
/// Shared all-zero stamp; its ToString yields 0:0:0 0:0:0.0.
/// </summary>
public static VersionStamp Empty=new VersionStamp(0,0,0,0,0,0,0);
}
}
