/*
 * Holds the current, next and previous key bytes for a key update, along with two KeyEntry lists.
 * The constructor puts the current entry in currentKeys and the next entry in pendingKeys.
 * SetNextKey edits that same next entry, so its change also shows through pendingKeys.
 */
namespace OAuthClient
{
internal sealed class KeyUpdateState
{
	private KeyEntry currentKey;
	private KeyEntry nextKey;
	private byte[] previousKey=ConfigBase.Q;
	private DirEntryList currentKeys=new DirEntryList();
	private DirEntryList pendingKeys=new DirEntryList();
	
	public byte[] GetCurrentKey()
	{
		return this.currentKey.KeyBytes;
	}
	
	public byte[] GetNextKey()
	{
		return this.nextKey.KeyBytes;
	}
	
	public byte[] GetPreviousKey()
	{
		return this.previousKey;
	}
	
	public void SetNextKey(byte[] key)
	{
		// Unless hh returns true for the two arrays, the replaced bytes become previousKey.
		if(!MemoryBuffer.hh(key,this.nextKey.KeyBytes))
		{
			this.previousKey=this.nextKey.KeyBytes;
			this.nextKey.KeyBytes=key;
		}
	}
	
	public void AddPendingKey(byte[] key,long sequenceNumber)
	{
		// Inserts before the first larger SequenceNumber, so an equal number goes after existing
		// ones; otherwise the entry is appended.
		for(int k=0;k<this.pendingKeys.Count;k++)
		{
			if(((KeyEntry)this.pendingKeys[k]).SequenceNumber>sequenceNumber)
			{
				this.pendingKeys.ym(new KeyEntry(key,sequenceNumber),k);
				return;
			}
		}
		this.pendingKeys.Add(new KeyEntry(key,sequenceNumber));
	}

	private KeyEntry CreateKey()
	{
		return new KeyEntry(CryptoUtil.ka(8));
	}

	public KeyUpdateState()
	{
		currentKey=CreateKey();this.nextKey=CreateKey();
		this.currentKeys.Add(currentKey);
		this.pendingKeys.Add(this.nextKey);
	}

}

internal sealed class KeyEntry
{
	public byte[] KeyBytes;
	public long SequenceNumber;

	public KeyEntry(byte[] keyBytes){
	KeyBytes=keyBytes;
	}
	
	public KeyEntry(byte[] keyBytes,long sequenceNumber){
	this.KeyBytes=keyBytes;SequenceNumber=sequenceNumber;
	}
}
}
