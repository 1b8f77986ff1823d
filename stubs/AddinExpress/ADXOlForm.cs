// Plain stand-in of Add-in Express's Outlook panes (not Add-in Express itself): a pane is a WinForms
// Form; the forms manager creates the panes the add-in registers and shows or hides them.
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace AddinExpress.OL
{
    public class ADXOlForm : System.Windows.Forms.Form
    {
    }

    public class ADXOlFormsCollectionItem : Component
    {
        private bool _visible = true;

        /// <summary>The full name of the pane's ADXOlForm class.</summary>
        public string FormClassName { get; set; }

        /// <summary>The pane, once the manager has created it.</summary>
        public ADXOlForm Form { get; internal set; }

        public bool Visible
        {
            get => _visible;
            set
            {
                _visible = value;
                if (Form != null)
                    Form.Visible = value;
            }
        }
    }

    public class ADXOlFormsManager : Component
    {
        public List<ADXOlFormsCollectionItem> Items { get; } = new List<ADXOlFormsCollectionItem>();

        /// <summary>Creates the registered panes, from the module's own assembly.</summary>
        public void Initialize(MSO.ADXAddinModule module)
        {
            foreach (var item in Items)
            {
                var type = module.GetType().Assembly.GetType(item.FormClassName, true);
                item.Form = (ADXOlForm)Activator.CreateInstance(type);
            }
        }
    }
}
