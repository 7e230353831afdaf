/*
 * Buffers query result pages between a producer and a consumer. The producer takes an empty page
 * from GetLineIterator, fills it and queues it with AppendIterator, which stalls while maxPages
 * full pages wait; the consumer pulls pages with GetLineSlice and hands each back through
 * RemoveIterator for reuse. SetLines must run first because it creates both queues, and each queue
 * has its own lock.
 */
using System;
using System.Threading;
using System.Collections;

namespace DataAccess {
 internal class PageDownloader : IBufferedLines {
  private Queue freePages;
  private Queue fullPages;
  /** Maximum cache size*/
  private readonly int maxPages;
  /** DataSource */
  private readonly ProviderConnection connection;

  /** Rows per page and column names */
  private int rowsPerPage;
  private string[] columns;
  private bool finished;

  // Locks for the free and the full page queues
  private readonly object freeLock = new object();
  private readonly object fullLock = new object();

  public PageDownloader(int maxCachedPages, ProviderConnection providerConnection)
  {
   // A non-positive limit falls back to 500 pages.
   maxPages = maxCachedPages > 0 ? maxCachedPages : 500;
   connection = providerConnection;
  }

  public void SetLines(int maxRows, string[] columnNames)
  {
   freePages = new Queue();
   columns = columnNames;
   if (columnNames.Length == 0)
   {
    rowsPerPage = 0;
   }
   else
   {
    // maxRows is divided by the column count, so 1000 with 3 columns gives 333 rows per page, the
    // remainder dropped.
    rowsPerPage = maxRows / columnNames.Length;
   }
   fullPages = new Queue(maxPages);
  }

  public void MarkFinished()
  {
   finished = true;
  }

  /** Returns empty page*/
  public ILineCursor GetLineIterator()
  {
   lock(freeLock)
   {
    if (freePages.Count == 0)
    {
     // create a new page
     return new QueryPage(this, columns, rowsPerPage);
    }
    ILineCursor page = (ILineCursor)freePages.Dequeue();
    page.ResetCursor();
    return page;
   }
  }

  public void AppendIterator(ILineCursor page)
  {
   WaitForCapacity();
   lock(fullLock)
   {
    EnqueueFullPage(page);
   }
  }

  public ILineReader GetLineSlice(int timeout)
  {
   long deadline = Clock.Y() + timeout;
   while (true)
   {
    ILineReader page = TakeFullPage();
    // Once finished is set, whatever TakeFullPage returned, possibly null, is handed back, so null
    // after finishing means the queue was empty.
    if (page != null || finished) return page;
    // A timeout of 0 tries once, a negative one keeps polling until a page arrives or finished is
    // set, and a positive one gives up once Clock.Y passes the deadline.
    if (timeout == 0) return null;
    if (timeout > 0 && Clock.Y() > deadline) return null;
    lock(fullLock)
    {
     // Monitor.Wait must be called while holding the lock; it returns after at most about 20 ms so
     // the loop rechecks.
     WaitOn(fullLock, 20);
    }
   }
  }

  public bool HasLines()
  {
   lock(fullLock)
   {
    if (fullPages == null)
    {
     return false;
    }
    return fullPages.Count > 0;
   } // lock
  }

  /** Returns full-scale page*/
  private ILineReader TakeFullPage()
  {
   lock(fullLock)
   {
    if (fullPages.Count == 0) return null;
    return (ILineReader)fullPages.Dequeue();
   }
  }

  public void RemoveIterator(ILineCursor page)
  {
   lock(freeLock)
   {
    freePages.Enqueue(page);
   }
  }

  private void EnqueueFullPage(ILineCursor page)
  {
   fullPages.Enqueue(page);
  }

  public void ResetLines()
  {
   lock(freeLock)
   {
    if (freePages != null)
    {
     freePages.Clear();
    }
   }
    
   lock(fullLock)
   {
    if (fullPages != null)
    {
     fullPages.Clear();
    }
   }
  }

  private void WaitForCapacity()
  {
   bool suspended = false;
   TextBuffer message = new TextBuffer();
   while (true)
   {
    if (fullPages.Count < maxPages)
    {
     if (suspended)
     {
      message.Truncate(0);
      message.Append("[Download resume] ").Append(fullPages.Count).Append("/").Append(maxPages).Append("(pages)");
      connection.ReportMessage(message.ToString(), 5);
     }
     break;
    }
    lock(fullLock)
    {
     WaitOn(fullLock, 20);
    }
    // The suspend message is sent once per stall, and the resume message only when a suspend was
    // reported, both at level 5.
    if (!suspended)
    {
     message.Truncate(0);
     message.Append("[Download suspend] ").Append(fullPages.Count).Append("/").Append(maxPages).Append("(pages)");
     connection.ReportMessage(message.ToString(), 5);
    }
    suspended = true;
   }
  }

  private void WaitOn(object monitor, int milliseconds)
  {
   System.Threading.Monitor.Wait(monitor, milliseconds);
  }
 }

}
