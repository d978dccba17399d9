/*
 * Implements the plugin entry point. Assigning Host registers a P123 menu entry and the shortcut
 * definition. The static P123Items list holds every P123Item, and a set of static wrappers handles
 * add, update, remove and lookup. One static P123 form is shared: ShowForm rebuilds it from a
 * persisted layout string, while ShowWindow reuses it, or builds a new one when it is missing or
 * disposed, and then docks it on the right. CallSerializeYourData saves that form only while it is
 * alive.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using QualaTra.P123.Properties;
using WeifenLuo.WinFormsUI.Docking;
using QualaTra.Structs;

namespace QualaTra.P123
{
    /// <summary>
    /// P123 plugin
    /// </summary>
    public class PlugIn : AbPlugin
    {
        /// <summary>
        /// Shared by all PlugIn instances; ShowForm, ShowWindow and CallSerializeYourData each read
        /// or replace it.
        /// </summary>
        static P123 p123 = null;

        #region Private Variables
        private string pluginFileName;
        private AbPluginHost host;
        #endregion

        #region Constructor
        public PlugIn()
        {
            this.pluginFileName = "P123";
        }
        #endregion

        #region Public API functions
        /// <summary>
        /// Static field initialised before the class is first used; every static wrapper below goes
        /// through it.
        /// </summary>
        public static ListItems<P123Item> P123Items = ListItems<P123Item>.Create(
                "P123", "P123", "Easy administrative", 1.0, Resources.GetListBitmap(), true, false, false);

        public static void OpenManager()
        {
            P123Items.ShowDialogBoxManage();
        }

        /// <summary>
        /// Does the same as UpdateP123Item; the two differ only in accessibility.
        /// </summary>
        public static void SerializeP123Item(P123Item item)
        {
            P123Items.UpdateItem(item);
        }

        public static bool AddP123Item(P123Item item)
        {
            return P123Items.AddItem(item);
        }

        internal static void UpdateP123Item(P123Item item)
        {
            P123Items.UpdateItem(item);
        }

        public static bool RemoveP123Item(ListItemsItem item)
        {
            return P123Items.RemoveItem(item);
        }


        /// <summary>
        /// Any exception from the lookup is swallowed and reported as null, so callers cannot tell
        /// a missing item from a failed lookup.
        /// </summary>
        public static P123Item GetP123Item(ListItemsItem item)
        {
            try
            {
                return P123Items.GetItem(item);
            }
            catch (Exception)
            {
            }
            return null;            
        }
        /// <summary>
        /// Unlike GetP123Item, exceptions from the lookup are not caught here.
        /// </summary>
        public static bool IsP123NameExist(ListItemsItem item)
        {
            if (P123Items.GetItem(item) != null)
                return true;
            return false;
        }
        public static List<ListItemsItemMeta> GetP123Items()
        {
            return P123Items.GetAllMeta();
        }
        public static List<string> GetP123Names()
        {
            return P123Items.GetNames();
        }
        public static List<ListItemsItem> GetListItems()
        {
            return P123Items.GetListItems();
        }

        public static List<string> GetCategories()
        {
            return P123Items.GetCategories();
        }
        #endregion

        #region AbPlugin Members

        public override AbPluginHost Host
        {
            get
            {
                return this.host;
            }
            set
            {
                this.host = value;
                // Setting the host has side effects, so each assignment registers the menu entry
                // again and creates another shortcut definition.
                this.host.RegisterInMenu(this, "P123", DefinedParentMenuName.MENU_PLUGIN, true);
                new P123ShortCutDefinition(this.host);
            }
        }

        public override string Name
        {
            get
            {
                return this.pluginFileName;
            }
            set
            {
                this.pluginFileName = value;
            }
        }

        public override void CallSerializeYourData()
        {
            // Serializes only a form that exists and is neither disposed nor in the middle of
            // disposing.
            if (p123 != null && (p123.IsDisposed == false && p123.Disposing == false))
                p123.Serialize();
        }

        public override DockContent ShowForm(string persistantString, string windowName)
        {
            DockContent form = null;

            if (persistantString != null)
            {
                // Only the persisted string "GallaRel.Test" restores a form; any other value, or
                // null, returns null.
                switch (persistantString)
                {
                    case "GallaRel.Test":
                        form = new P123();
                    break;
                }
            }

            if (form != null)
            {
                form.Tag = this;
                form.Text = "P123";
                // The restored form replaces the shared static instance, so later ShowWindow and
                // serialize calls use it.
                p123 = (P123)form;
                p123.SetAbPluginHost(this.host);
            }

            return form;
        }

        public override DockContent ShowWindow(string windowsName)
        {
            // Creates a form when none exists or the previous one has been disposed; otherwise the
            // existing form is reused with a new title.
            if (p123 == null)
            {
                p123 = new P123();
                p123.SetAbPluginHost(this.host);
            }
            else if (p123.IsDisposed)
            {
                p123 = new P123();
                p123.SetAbPluginHost(this.host);
            }

            p123.Tag = this;
            p123.Text = windowsName;

            // Docks the form on the right side of the dock panel obtained from TickerManagement.
            p123.DockPanel = TickerManagement.GetDockPanel();
            p123.DockState = DockState.DockRight;

            return p123;
        }
        #endregion
    }
}
