/*
 * Immutable index, visibility flag and rectangle; the text form leaves out index and visibility,
 * e.g. 1:2:30.40.
 */
using System;
namespace DataAccess{
internal sealed class LayoutSpec{
public readonly int Index;
public readonly bool IsVisible;
public readonly int Left;
public readonly int Top;
public readonly int Width;
public readonly int Height;
public LayoutSpec(int index,bool isVisible,int left,int top,int width,int height){
this.Index=index;
this.IsVisible=isVisible;
this.Left=left;
this.Top=top;
this.Width=width;
this.Height=height;
}
public override string ToString(){
return this.Left+":"+this.Top+":"+this.Width+"."+this.Height;
}
/// <summary>
/// Shared default: index zero, visible, zero-sized at the origin.
/// </summary>
public static LayoutSpec Default=new LayoutSpec(0,true,0,0,0,0);
}
}
