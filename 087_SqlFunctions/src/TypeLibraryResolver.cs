/*
 * Resolves type names first through a DataSource and then through a configuration source, and
 * keeps no imports. When the data source returns a System.Type, that type is wrapped in a new
 * TypeReference with only SystemType set. Otherwise, or when there is no data source, the
 * configuration source's FindType decides.
 */
using System;using System.IO;using System.Text;using System.Text.RegularExpressions;using System.Threading;using System.Runtime.CompilerServices;using System.Runtime.InteropServices;using System.Collections;using System.Collections.Generic;using SqlFunctions;namespace SqlFunctions{sealed class TypeLibraryResolver : ILibraryResolver{
#line hidden
#line 9 "MIRORELImportLibraryProvider.jul"
ConfigurationSource source;
#line 10 "MIRORELImportLibraryProvider.jul"
DataSource dataSource;
#line 12 "MIRORELImportLibraryProvider.jul"
public TypeLibraryResolver(ConfigurationSource configuration,DataSource data){
#line 13 "MIRORELImportLibraryProvider.jul"
source=configuration;
#line 14 "MIRORELImportLibraryProvider.jul"
dataSource=data;
#line hidden
#line 15 "MIRORELImportLibraryProvider.jul"
}
#line 18 "MIRORELImportLibraryProvider.jul"
/// <summary>
/// Imports are accepted and ignored, so calls made through ILibraryResolver leave nothing
/// registered.
/// </summary>
public void RegisterImport(string library,string namespaceName,string alias){}
#line 21 "MIRORELImportLibraryProvider.jul"
public TypeReference FindType(string name,int kind){
#line 22 "MIRORELImportLibraryProvider.jul"
if(dataSource!=null){
#line 24 "MIRORELImportLibraryProvider.jul"
 // The name passes through StringUtil2.gY first, and kind is not used on this path.
 System.Type type=dataSource.ResolveType(StringUtil2.gY(name));
#line 25 "MIRORELImportLibraryProvider.jul"
 if(type!=null){
#line 26 "MIRORELImportLibraryProvider.jul"
  TypeReference reference;
#line 27 "MIRORELImportLibraryProvider.jul"
  reference=new TypeReference();
#line 28 "MIRORELImportLibraryProvider.jul"
  reference.SystemType=type;
#line 29 "MIRORELImportLibraryProvider.jul"
  return reference;
#line 30 "MIRORELImportLibraryProvider.jul"
 }
#line 31 "MIRORELImportLibraryProvider.jul"
}
#line hidden
#line 32 "MIRORELImportLibraryProvider.jul"
return source.FindType(name,kind);
#line hidden
#line 33 "MIRORELImportLibraryProvider.jul"
}
#line hidden
}}
