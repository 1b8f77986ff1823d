// Plain stand-in of Add-in Express's ribbon controls (not Add-in Express itself): tabs hold groups,
// groups hold buttons, and the host raises a button's Click when the user clicks it.
using System.Collections.Generic;
using System.ComponentModel;

namespace AddinExpress.MSO
{
    public delegate void ADXRibbonButtonClickEventHandler(object sender, bool pressed);

    public class ADXRibbonTab : Component
    {
        public string Caption { get; set; }

        public List<ADXRibbonGroup> Controls { get; } = new List<ADXRibbonGroup>();
    }

    public class ADXRibbonGroup : Component
    {
        public string Caption { get; set; }

        public List<ADXRibbonButton> Controls { get; } = new List<ADXRibbonButton>();
    }

    public class ADXRibbonButton : Component
    {
        public string Caption { get; set; }

        public bool Visible { get; set; } = true;

        public bool Enabled { get; set; } = true;

        /// <summary>A toggle button keeps its Pressed state between clicks.</summary>
        public bool ToggleButton { get; set; }

        public bool Pressed { get; set; }

        public event ADXRibbonButtonClickEventHandler Click;

        /// <summary>What the host does when the user clicks the button.</summary>
        public void PerformClick()
        {
            if (ToggleButton)
                Pressed = !Pressed;
            Click?.Invoke(this, Pressed);
        }
    }
}
