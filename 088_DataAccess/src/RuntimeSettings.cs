/*
 * Holds per-instance run settings on top of SettingsBase: timeout, retry and thread options, GUI
 * availability, culture names and recording. XtI routes named requests to a getter or setter: it
 * returns the value as text when request.o() is true and "" after a set, and passes unknown names
 * to the base class. Methods that touch shared state lock on R.
 */
namespace DataAccess
{
    using System;
    using System.Threading;

    internal class RuntimeSettings:SettingsBase
    {
        /// <summary>
        /// GUI availability comes from whether the constructing thread has a
        /// SynchronizationContext; if that check throws, defaultGuiAvailable is used instead. An
        /// ExceptionMessages from either call is swallowed.
        /// </summary>
        internal RuntimeSettings(object context):base(context)
        {
            try
            {
                try
                {
                    this.XtF(SynchronizationContext.Current!=null);
                    // Returning here skips the fallback, which runs only if the check raised.
                    return;
                }
                catch (Exception)
                {
                }
                this.XtF(RuntimeSettings.defaultGuiAvailable);
            }
            catch (ExceptionMessages)
            {
            }
        }

        protected internal int RetryCount=0;

        /// <summary>
        /// 0 means no timer is running; otherwise it holds the Clock.Y value taken by StartTimer.
        /// </summary>
        protected internal long StartTicks=0;

        protected internal bool AbsoluteTimeout=false;

        /// <summary>
        /// XtI sets only two values here: 1 and 1000.
        /// </summary>
        protected internal int TimeoutMilliseconds=1000;

        protected internal int ActiveCount=0;

        protected internal long LastStartTicks=0;

        protected internal bool SynchronizeEvents=false;

        private bool guiAvailable=false;

        private bool useMasterThread=true;

        private bool useCustomEventQueue=true;

        private string recordPath="";

        private string threadCulture="";

        private string threadUICulture="";

        protected internal RecordBuffer Recorder=null;

        private ObjectList objects=new ObjectList();

        protected internal void SetUseMasterThread(bool value)
        {
            this.useMasterThread=value;
        }

        protected internal bool IsUseMasterThread()
        {
            return this.useMasterThread;
        }

        protected internal void SetSynchronizeEvents(bool value)
        {
            this.SynchronizeEvents=value;
        }

        protected internal bool IsSynchronizeEvents()
        {
            return this.SynchronizeEvents;
        }

        public string GetThreadCulture()
        {
            return this.threadCulture;
        }

        public void SetThreadCulture(string value)
        {
            this.threadCulture=value;
        }

        public string GetThreadUICulture()
        {
            return this.threadUICulture;
        }

        public void SetThreadUICulture(string value)
        {
            this.threadUICulture=value;
        }

        protected internal override string XtI(ConfigurationReader request)
        {
            if (request.D("AbsoluteTimeout"))
            {
                if (request.o())
                    return this.IsAbsoluteTimeout().ToString();
                else
                    this.SetAbsoluteTimeout(request.h());
            }
            else if (request.D("UseMasterThread"))
            {
                if (request.o())
                    return this.IsUseMasterThread().ToString();
                else
                    this.SetUseMasterThread(request.h());
            }
            else if (request.D("SynchronizeEvents"))
            {
                if (request.o())
                    return this.IsSynchronizeEvents().ToString();
                else
                    this.SetSynchronizeEvents(request.h());
            }
            else if (request.D("TimeoutInMilliseconds"))
            {
                // This key acts as a switch: true selects 1, false selects 1000, and reading
                // reports whether the value is 1.
                if (request.o())
                    return (this.TimeoutMilliseconds==1).ToString();
                else
                    this.TimeoutMilliseconds=request.h()?1: 1000;
            }
            else if (request.D("GuiAvailable"))
            {
                if (request.o())
                    return this.Xyd().ToString();
                else
                    this.XtF(request.h());
            }
            else if (request.D("RecordToFile"))
            {
                // Only the path text is stored.
                if (request.o())
                    return this.RecordPath();
                else
                    this.SetRecordPath(request.b());
            }
            else if (request.D("RecordToString"))
            {
                // Reading returns NodeNameMatcher.J of the recorder's contents, or "" when there
                // is no recorder. Setting creates a fresh RecordBuffer when
                // NodeNameMatcher.T(request.J(), "on") holds and drops the recorder for any other
                // value.
                if (request.o())
                    return this.Recorder!=null
                    ?NodeNameMatcher.J(this.Recorder.Y())
                    : "";
                else
                    if (NodeNameMatcher.T(request.J(), "on"))
                        this.Recorder=new RecordBuffer();
                    else
                        this.Recorder=null;
            }
            else if (request.D("UseCustomAWTEventQueue"))
            {
                if (request.o())
                    return this.UseCustomEventQueue().ToString();
                else
                    this.SetUseCustomEventQueue(request.h());
            }
            else if (request.D("ThreadCulture"))
            {
                if (request.o())
                    return this.GetThreadCulture();
                else
                    this.SetThreadCulture(request.b());
            }
            else if (request.D("ThreadUICulture"))
            {
                if (request.o())
                    return this.GetThreadUICulture();
                else
                    this.SetThreadUICulture(request.b());
            }
            else
                return base.XtI(request);
            return "";
        }

        public virtual void SetAbsoluteTimeout(bool value)
        {
            this.AbsoluteTimeout=value;
        }

        public virtual bool IsAbsoluteTimeout()
        {
            return this.AbsoluteTimeout;
        }

        public void SetRecordPath(string value)
        {
            this.recordPath=value;
        }

        public string RecordPath()
        {
            return this.recordPath;
        }

        /// <summary>
        /// Changes the count under the lock on R, then calls LockHelper.f with R while still
        /// holding it.
        /// </summary>
        public virtual void SetRetryCount(int value)
        {
            lock (this.R)
            {
                this.RetryCount=value;
                LockHelper.f(this.R);
            }
        }

        public bool UseCustomEventQueue()
        {
            return this.useCustomEventQueue;
        }

        public void SetUseCustomEventQueue(bool value)
        {
            this.useCustomEventQueue=value;
        }

        /// <summary>
        /// Also restarts the activity count. StartTicks stays 0 when RetryCount is 0, so Tick does
        /// not restart a timer that never began.
        /// </summary>
        internal virtual void StartTimer()
        {
            this.BeginCount();
            this.StartTicks=(this.RetryCount==0)?0: Clock.Y();
        }

        internal virtual void BeginCount()
        {
            // Likewise, LastStartTicks stays 0 while ActiveCount is 0.
            this.LastStartTicks=(this.ActiveCount==0)?0: Clock.Y();
        }

        public virtual void Interrupt()
        {
            this.RaiseInterrupt();
        }

        internal virtual void RaiseInterrupt()
        {
            lock (this.R)
            {
                this.h(new ExceptionMessages(301, "Interrupted."));
                LockHelper.f(this.R);
            }
        }

        /// <summary>
        /// Raises the interrupt only for a true value while w is false.
        /// </summary>
        public override void Xtm(bool value)
        {
            if (value&&!this.w) this.RaiseInterrupt();
        }

        public override void XtF(bool value)
        {
            lock (this.R)
            {
                this.guiAvailable=value;
            }
        }

        public override bool Xyd()
        {
            return this.guiAvailable;
        }

        /// <summary>
        /// Each tick restarts the activity count and, unless the timeout is absolute, restarts a
        /// running timer.
        /// </summary>
        public virtual void Tick(int value)
        {
            this.BeginCount();
            if (!this.AbsoluteTimeout&&this.StartTicks!=0)
                this.StartTimer();
        }

        /// <summary>
        /// A negative time throws ExceptionMessages 201 at once. A positive time is capped at 20
        /// before it goes to LockHelper.f, so 50 passes 20 and 5 passes 5. V runs before and after,
        /// and zero skips the call between them.
        /// </summary>
        internal virtual void WaitWithTimeout(int milliseconds)
        {
            lock (this.R)
            {
                if (milliseconds < 0)
                    throw new ExceptionMessages(201, "Timeout.");
                this.V();
                if (milliseconds > 0)
                    LockHelper.f(this.R, milliseconds > 20?20: milliseconds);
                this.V();
            }
        }

        internal static string[] ModeNames = new string[]{"CLIENT", "SERVER", "INFO"};

        private static bool defaultGuiAvailable = true;
    }
}
