// Stand-in for the VSTO ribbon runtime (Microsoft.Office.Tools.Ribbon): controls that keep their
// labels, images and states, and raise Click / DialogLauncherClick / Load when the host asks.
using System.Drawing;
using Microsoft.Office.Core;

namespace Microsoft.Office.Tools.Ribbon
{
    public delegate void RibbonControlEventHandler(object sender, RibbonControlEventArgs e);
    public delegate void RibbonUIEventHandler(object sender, RibbonUIEventArgs e);

    public class RibbonControlEventArgs : EventArgs
    {
        public RibbonControlEventArgs(RibbonControl control) { Control = control; }
        public RibbonControl Control { get; }
    }

    public class RibbonUIEventArgs : EventArgs
    {
    }

    public abstract class RibbonComponent
    {
        public string Name { get; set; }
        public void SuspendLayout() { }
        public void ResumeLayout(bool performLayout) { }
        public void PerformLayout() { }
    }

    public abstract class RibbonControl : RibbonComponent
    {
        public string Label { get; set; }
        public string ScreenTip { get; set; }
        public bool Enabled { get; set; } = true;
        public bool Visible { get; set; } = true;
    }

    public class RibbonButton : RibbonControl
    {
        public Image Image { get; set; }
        public bool ShowImage { get; set; }
        public bool ShowLabel { get; set; } = true;
        public RibbonControlSize ControlSize { get; set; }
        public event RibbonControlEventHandler Click;

        /// <summary>What the host does when the user clicks the button: a disabled button does nothing.</summary>
        public void PerformClick()
        {
            if (Enabled)
            {
                Click?.Invoke(this, new RibbonControlEventArgs(this));
            }
        }
    }

    public class RibbonSplitButton : RibbonButton
    {
        public IList<RibbonControl> Items { get; } = new List<RibbonControl>();
    }

    public class RibbonMenu : RibbonControl
    {
        public Image Image { get; set; }
        public RibbonControlSize ControlSize { get; set; }
        public IList<RibbonControl> Items { get; } = new List<RibbonControl>();
    }

    public class RibbonSeparator : RibbonControl
    {
    }

    public class RibbonGroup : RibbonControl
    {
        public IList<RibbonControl> Items { get; } = new List<RibbonControl>();
        public event RibbonControlEventHandler DialogLauncherClick;

        public void PerformDialogLauncherClick()
        {
            DialogLauncherClick?.Invoke(this, new RibbonControlEventArgs(this));
        }
    }

    public class RibbonTab : RibbonControl
    {
        public IList<RibbonGroup> Groups { get; } = new List<RibbonGroup>();
    }

    /// <summary>Creates the controls and keeps the ribbons built on it, for RibbonCollectionBase.</summary>
    public class RibbonFactory
    {
        internal readonly List<RibbonBase> Ribbons = new List<RibbonBase>();
        public RibbonTab CreateRibbonTab() => new RibbonTab();
        public RibbonGroup CreateRibbonGroup() => new RibbonGroup();
        public RibbonButton CreateRibbonButton() => new RibbonButton();
        public RibbonSplitButton CreateRibbonSplitButton() => new RibbonSplitButton();
        public RibbonSeparator CreateRibbonSeparator() => new RibbonSeparator();
        public RibbonMenu CreateRibbonMenu() => new RibbonMenu();
    }

    public abstract class RibbonBase : RibbonComponent, IDisposable
    {
        protected RibbonBase(RibbonFactory factory)
        {
            Factory = factory;
            factory.Ribbons.Add(this);
        }

        public RibbonFactory Factory { get; }
        public IList<RibbonTab> Tabs { get; } = new List<RibbonTab>();
        public string RibbonType { get; set; }
        public event RibbonUIEventHandler Load;

        /// <summary>Raised by the host once the ribbon is shown.</summary>
        public void OnLoad()
        {
            Load?.Invoke(this, new RibbonUIEventArgs());
        }

        public void Dispose()
        {
            Dispose(true);
        }

        protected virtual void Dispose(bool disposing)
        {
        }
    }

    public abstract class RibbonCollectionBase
    {
        private readonly RibbonFactory _factory;

        protected RibbonCollectionBase(RibbonFactory factory)
        {
            _factory = factory;
        }

        protected T GetRibbon<T>() where T : RibbonBase
        {
            return _factory.Ribbons.OfType<T>().FirstOrDefault();
        }
    }
}

namespace Microsoft.Office.Tools
{
    using Microsoft.Office.Tools.Ribbon;

    /// <summary>Stand-in for the VSTO factory that the host hands to an add-in.</summary>
    public class Factory
    {
        private readonly RibbonFactory _ribbonFactory = new RibbonFactory();

        public RibbonFactory GetRibbonFactory() => _ribbonFactory;
    }

    /// <summary>Stand-in for the VSTO add-in base: the host calls OnStartup and OnShutdown.</summary>
    public abstract class AddInBase
    {
        protected AddInBase(Factory factory)
        {
            Factory = factory;
        }

        public Factory Factory { get; }
        public event EventHandler Startup;
        public event EventHandler Shutdown;

        protected virtual void Initialize()
        {
        }

        public void OnStartup()
        {
            Initialize();
            Startup?.Invoke(this, EventArgs.Empty);
        }

        public void OnShutdown()
        {
            Shutdown?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>The object that the add-in exposes to other programs through COMAddIn.Object.</summary>
        protected internal virtual object RequestComAddInAutomationService() => null;
    }
}

namespace Microsoft.Office.Tools.Excel
{
    /// <summary>Stand-in for the Excel add-in factory.</summary>
    public class ApplicationFactory : Microsoft.Office.Tools.Factory
    {
    }
}

namespace Microsoft.VisualStudio.Tools.Applications.Runtime
{
    /// <summary>Stand-in for the attribute that marks the add-in's start-up class.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class StartupObjectAttribute : Attribute
    {
        public StartupObjectAttribute(int number) { }
    }
}
