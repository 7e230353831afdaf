/*
 * Gathers feed entries from a call source into a list that starts with a header item. In merge
 * mode it then drops entries that repeat an earlier guid or link. Run pushes output, data, an
 * optional input, and this collector as callback onto the RequestContext; it loads the source,
 * then pops them all again in finally. Items handed to Process are appended to entries through
 * AddEntry. The Mode field decides whether loading happens and whether duplicates are removed
 * afterwards.
 */
using System;

namespace SqlFunctions
{

  sealed class FeedCollector: IFeedBase
  { void IFeedBase.Process(RequestContext context, AttributeItem item) { this.AddEntry(context, item); }
    private ICallbackInvoker source;
    private ObjectList entries = new ObjectList();
    private ObjectList previousEntries = new ObjectList();

    public FeedCollector(String c,String e)
    {
      this.feedName = e;
      this.source = MirorelUtils.OpenResource(c,e);
    }

    public FeedCollector(RequestContext c,String e,String f)
    {
      this.feedName = f;
      this.source = MirorelUtils.ResolveResource(c,e,f);
    }

    public FeedCollector(RequestContext c,String e,OperationBase f)
    {
      this.source = new OperationCall(f);
    }

    /// <summary>
    /// True when both items have a guid and the guids are equal. If either item lacks a guid, the
    /// result is true only when f is set and both links exist and are equal. Example: guids "a" and
    /// "a" give true whatever the links are; with one guid missing, links "x" and "x" give true
    /// only when f is true.
    /// </summary>
    bool IsSameEntry(AttributeItem c,AttributeItem e,bool f)
    {
      String g = c.TryGetValue("rss:guid",false);
      String i = e.TryGetValue("rss:guid",false);
      String k = c.TryGetValue("rss:link",false);
      String m = e.TryGetValue("rss:link",false);
      if (g != null && i != null)
      {
         return g.Equals(i);
      }
      else
      {
         if (k != null && m != null)
         {
            return f && k.Equals(m);
         }
      }

      return false;
    }

    public void AddEntry(RequestContext c,AttributeItem e)
    {
      AttributeItem f = AttributeItem.Clone(e,false);
      this.entries.Append(f);
    }

    public ObjectList GetEntries()
    {
      return this.entries;
    }

    public void RunEmpty(RequestContext c)
    {
      this.Run(c,new AttributeItem());
    }

    /// <summary>
    /// Replace mode loads nothing. Merge, append and filter first load from the source, then put
    /// the data item e at index 0 as the header; in filter mode the header is added only if
    /// something was loaded.
    /// </summary>
    public void Run(RequestContext c,AttributeItem e)
    {
      ObjectList f;
      if (this.Mode == FeedCollector.ModeMerge || this.Mode == FeedCollector.ModeAppend || this.Mode == FeedCollector.ModeFilter)
      {
        AttributeItem g = new AttributeItem();
        c.PushOutput(g);
        c.PushData(e);
        try
        {
          // Unless SkipHeader is set, a fresh empty input item is pushed before the load and
          // popped after it.
          if (!SkipHeader)
          {
             c.PushInput(new AttributeItem());
          }

          c.PushCallback(this);
          this.source.Load(c,false);
          if (this.Mode != FeedCollector.ModeFilter || this.entries.GetCount() > 0)
          {
            this.entries.InsertAt(e,0);
          }
        }
        finally
        {
          c.PopCallback();
          c.PopOutput();
          c.PopData();
          if (!SkipHeader)
          {
             c.PopInput();
          }
        }
      }

      f = null;
      // Merge keeps the header and rebuilds entries from the loaded items, dropping each item
      // whose key matches one already kept. f holds the key items: a marker at index 0, then, for
      // each kept entry, an item with its guid and, when DeduplicateByLink is set, its link.
      if (this.Mode == FeedCollector.ModeMerge)
      {
        this.previousEntries = this.entries;
        this.entries = new ObjectList();
        f = this.entries;
        this.entries = new ObjectList();
        this.entries.InsertAt(this.previousEntries.GetAt(0),0);
        AttributeItem i = new AttributeItem();
        i.AddAttribute("rss:treatas","");
        if (f.GetCount() > 0)
        {
           f.Remove(0);
        }

        f.InsertAt(i,0);
        for (int k = 1; k < this.previousEntries.GetCount(); k++)
        {
          AttributeItem m = (AttributeItem) this.previousEntries.GetAt(k);
          bool p = false;
          // Together the two loops test every key in f from index 1 to the end: first upward from
          // k, then downward from min(k - 1, last).
          for (int s = k; s < f.GetCount(); s++)
          {
            if (this.IsSameEntry(m,(AttributeItem) f.GetAt(s),this.DeduplicateByLink))
            {
              p = true;
              break;
            }
          }

          if (p == false)
          {
            for (int u = Math.Min(k - 1, f.GetCount() - 1); u >= 1; u--)
            {
              if (this.IsSameEntry(m,(AttributeItem) f.GetAt(u),this.DeduplicateByLink))
              {
                p = true;
                break;
              }
            }
          }

          if (p == false)
          {
            this.entries.Add(m);
            AttributeItem t = new AttributeItem();
            bool w = false;
            if (m.GetValue("rss:guid") != null)
            {
              t.ReplaceAttribute("rss:guid",m.GetValue("rss:guid"));
              w = true;
            }

            if (m.GetValue("rss:link") != null && this.DeduplicateByLink == true)
            {
              t.ReplaceAttribute("rss:link",m.GetValue("rss:link"));
              w = true;
            }

            // An entry with neither a guid nor a usable link leaves no key, so later duplicates of
            // it are kept.
            if (w == true)
            {
               f.Add(t);
            }
          }
        }
      }
    }
    /// <summary>
    /// A read that is out of range or fails in any other way returns null instead of throwing.
    /// </summary>
    public AttributeItem GetEntry(int c)
    {
      try
      {
        return (AttributeItem) this.entries.GetAt(c);
      }
      catch (Exception)
      {
        return null;
      }
    }

    public int EntryCount()
    {
      return this.entries.GetCount();
    }

    /// <summary>
    /// Mode codes that Run compares against Mode. Any value other than merge, append or filter,
    /// such as ModeReplace, makes Run do nothing.
    /// </summary>
    public static int ModeUnused = 1;
    public static int ModeAppend = 1;
    public static int ModeReplace = 2;
    public static int ModeFilter = 3;
    public static int ModeMerge = 0;
    public static int DefaultMode = 0;

    public bool SkipHeader;
    public bool DeduplicateByLink;
    public int CurrentMode = FeedCollector.DefaultMode;
    public int Mode = FeedCollector.ModeAppend;
    private String feedName = "";
    public String Title;
  }

}
