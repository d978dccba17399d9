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
        static P123 p123 = null;

        #region Private Variables
        private string pluginFileName;
        private AbPluginHost abh;
        #endregion

        #region Constructor
        public PlugIn()
        {
            this.pluginFileName = "P123";
        }
        #endregion

        #region Public API functions
        public static ListItems<P123Item> P123Items = ListItems<P123Item>.Create(
                "P123", "P123", "Easy administrative", 1.0, Resources.GetListBitmap(), true, false, false);

        public static void OpenManager()
        {
            P123Items.ShowDialogBoxManage();
        }

        public static void SerializeP123Item(P123Item item)
        {
            P123Items.UpdateItem(item);
        }

        public static bool AddP123Item(P123Item item)
        {
            bool temp = P123Items.AddItem(item);
            return temp;
        }

        internal static void UpdateP123Item(P123Item item)
        {
            P123Items.UpdateItem(item);
        }

        public static bool RemoveP123Item(ListItemsItem item)
        {
            bool temp = P123Items.RemoveItem(item);
            return temp;
        }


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
        public static bool IsP123NameExist(ListItemsItem item)
        {
            ListItems<P123Item> temp = P123Items;
            
            if (temp.GetItem(item) != null)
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
                return this.abh;
            }
            set
            {
                this.abh = value;
                this.abh.RegisterInMenu(this, "P123", DefinedParentMenuName.MENU_PLUGIN, true);
                P123ShortCutDefinition temp = new P123ShortCutDefinition(this.abh);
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
            if (p123 != null && (p123.IsDisposed == false && p123.Disposing == false))
                p123.Serialize();
        }

        public override DockContent ShowForm(string persistantString, string windowName)
        {
            DockContent TempForm = null;

            if (persistantString != null)
            {
                switch (persistantString)
                {
                    case "GallaRel.Test":
                        TempForm = new P123();
                    break;
                }
            }

            if (TempForm != null)
            {
                TempForm.Tag = this;
                TempForm.Text = "P123";
                p123 = (P123)TempForm;
                p123.SetAbPluginHost(this.abh);
            }

            return TempForm;
        }

        public override DockContent ShowWindow(string windowsName)
        {
            if (p123 == null)
            {
                p123 = new P123();
                p123.SetAbPluginHost(this.abh);
            }
            else if (p123.IsDisposed)
            {
                p123 = new P123();
                p123.SetAbPluginHost(this.abh);
            }

            p123.Tag = this;
            p123.Text = windowsName;

            p123.DockPanel = TickerManagement.GetDockPanel();
            p123.DockState = DockState.DockRight;

            return p123;
        }
        #endregion
    }
}
