/*
 * Reads name-value settings from an XML file at configPath into a new SynchronizedHashtable on
 * each LoadProfile call, keyed by lowercased name. The file is read in 4096-byte chunks, decoded
 * and parsed into a tree, and each indexed child of the profile root is selected by XPath for its
 * name and value. Any exception is swallowed, and the table collected so far is returned.
 * GetSetting reloads the file for every lookup.
 */
using System;
using IDisposable = System.IDisposable;

namespace SqlFunctions
{
	/// A profile that stores name-value pairs.
	internal sealed class GlobalProfileLoader{
		public static String ProfileRegistryPath = @"Software\MelmeTro\Profile";
        public static String ConfigFileName = "MelmeTro.config";
        private String configPath;


	/// Create a new global profile loader
	public GlobalProfileLoader(System.String a)
	{
		configPath = a;
	}
	
	/// Loads the profile settings
	public SynchronizedHashtable LoadProfile()
	{
		SynchronizedHashtable settings=null;
        FileByteStream input = null;
		try{
			if(settings==null)
			{
				settings=new SynchronizedHashtable();
				if(!StringUtil2.ge(configPath)){              
                    // A missing file leaves the returned table empty rather than failing.
                    if(new FileEntry(configPath).Exists()){
                        MarkupParser2 parser=new MarkupParser2(this, this);
						parser.SetBuildTree(true);
                        
                        input = new FileByteStream(configPath);

                        ByteBuilder content= new ByteBuilder();

                        byte[] buffer= new byte[4096];

                        int read= 0;

                        // Chunks are appended until a read returns zero or less, so the whole file
                        // is buffered before parsing.
                        while((read= input.O(buffer))>0){
                            content.a(buffer,0,read);
						}
						parser.WriteString(ByteCodec.i(content.e()));

						parser.ValidateXPath("/MelmeTroGlobalProfile/");
						for(int index=1;index<=parser.CurrentNode.v();index++)
						{
							// Each pass selects child [index] for its name and value, then selects
							// the root again before the next bound check.
							parser.ValidateXPath("/MelmeTroGlobalProfile/[" + index + "]");
							String name=parser.GetSelectedInnerText();
							String value=parser.GetSelectedRawValue();
							// Lowercasing here and in GetSetting makes lookups ignore case.
							settings.Put(name.ToLower(), value);
							parser.ValidateXPath("/MelmeTroGlobalProfile/");
                        }
					}
				}
                
				}

		}catch(Exception){
        } finally{
			if((input!=null))
				{
					try
			{
				input.lI();
			}
			catch(Exception){
		}
				}
        
        }

        return settings;
	}
		
	/// Returns the specified profile string
	public System.String GetSetting(System.String a)
	{
		// The lookup key is lowercased to match the keys stored by LoadProfile.
		return ((String)LoadProfile().GetValue((String)a.ToLower()));
	}

}
}
