// Plain stand-in of Add-in Express (the host framework that loads add-ins into Outlook), not Add-in
// Express itself: the module base class a host connects to its application and starts, and the
// ribbon it shows. Only what the add-in and its example host use.
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace AddinExpress.MSO
{
    public class ADXAddinModule : Component
    {
        public ADXAddinModule()
        {
            CurrentInstance = this;
        }

        /// <summary>The module the host loaded last.</summary>
        public static ADXAddinModule CurrentInstance { get; private set; }

        /// <summary>The ribbon tabs the module adds to the host's windows.</summary>
        public List<ADXRibbonTab> RibbonTabs { get; } = new List<ADXRibbonTab>();

        /// <summary>The host's application object, e.g. Outlook's Application.</summary>
        public object HostApplication { get; private set; }

        public event EventHandler AddinStartupComplete;

        public event EventHandler AddinBeginShutdown;

        /// <summary>What the host does on loading the add-in: hands over its application and starts it.</summary>
        public void ConnectToHost(object hostApplication)
        {
            HostApplication = hostApplication;
            AddinStartupComplete?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>What the host does on unloading the add-in.</summary>
        public void DisconnectFromHost()
        {
            AddinBeginShutdown?.Invoke(this, EventArgs.Empty);
            HostApplication = null;
        }
    }
}
