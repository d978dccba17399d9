/*
 * Connects P123 items to the shortcut-widget framework. The constructor registers the instance
 * with WidgetManagement, and the IDDElement callbacks supply the type name, description, icon,
 * tooltip text and context menu. A new shortcut is made by letting the user pick an item from the
 * shared PlugIn.P123Items list and wrapping that item's list entry in a ShortCutWidget. The two
 * menu actions turn the widget's data back into a P123Item and give the host a tagged plugin
 * block, either to open a new chart or to add a pane to the currently selected chart. Drag and
 * drop is accepted but does nothing.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using QualaTra.Structs;
using QualaTra.P123.Properties;

namespace QualaTra.P123
{
    public class P123ShortCutDefinition : IDDElement
    {
        /// <summary>
        /// The menu handlers use this host to create charts and panes; it is set once in the
        /// constructor.
        /// </summary>
        private AbPluginHost host;

        public P123ShortCutDefinition(AbPluginHost host)
        {
            this.host = host;
            // Registration happens in the constructor, so constructing an instance, as PlugIn's
            // Host setter does, is enough to make this shortcut type known.
            WidgetManagement.RegisterShortCut(this);
        }

        #region IDDManager Members
        public string GetTypeName()
        {
            return "P123";
        }

        public string GetDescription()
        {
            return "P123 shortcut";
        }

        public Image GetIcon()
        {
            return Resources.GetDownloadBitmap();
        }

        /// <summary>
        /// Returns an empty list, so dragging a widget of this type carries no items.
        /// </summary>
        public List<DragDropClassItem> OnDragWidget(ShortCutWidget widget)
        {
            return new List<DragDropClassItem>();
        }

        public void OnDropWidget(ShortCutWidget destinationWidget, DragDropClassItem item)
        {
        }

        public AbWidget OnCreateShortCut(bool isNewItem)
        {
            bool cancel;
            // For a new item the user picks one in the dialog, and the widget stores that item's
            // list entry as its data. GetP123Item and OnRequestInformation later cast this data
            // back to ListItemsItem. Null is returned when the dialog yields no item.
            if (isNewItem)
            {
                P123Item item = PlugIn.P123Items.ShowDialogBoxLoadItem(out cancel);
                if (item != null)
                    return new ShortCutWidget(item.Name, Resources.GetDownloadBitmap(), "P123", item.GetListItem());
            }
            else
            {
                // Any request that is not for a new item only shows a notice and falls through to
                // return null, so no widget is created.
                MessageBox.Show("Not anymore use this way to create new Shortcut", "Select item", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }

            return null;
        }

        /// <summary>
        /// Returns null for data that is not a ListItemsItem, and PlugIn.GetP123Item also returns
        /// null when its lookup throws, so callers must check for null.
        /// </summary>
        public P123Item GetP123Item(object data)
        {
            if (data is ListItemsItem)
                return PlugIn.GetP123Item((ListItemsItem)data);
            else
                return null;
        }

        public string OnRequestInformation(ShortCutWidget widget)
        {
            if (widget.Data is ListItemsItem)
            {
                // Missing meta means the entry no longer exists in the list, so the name stored in
                // the widget data is reported as removed.
                ListItemsItemMeta meta = PlugIn.P123Items.GetMeta((ListItemsItem)widget.Data);
                if (meta != null)
                {
                    return "P123 name: " + meta.GetItem<string>("Name") + ", last modified: " + this.getShortDate(meta.GetItem<DateTime>("LastChanged"));
                }
                else
                {
                    return "P123 name: " + ((ListItemsItem)widget.Data).Name + " has been removed from source";
                }
            }
            else
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Turns a timestamp into a label based on whole days elapsed. For example, 0 days gives
        /// "Today", 1 gives "Yesterday", 5 gives "5 days ago", and more than 1000 gives an empty
        /// string.
        /// </summary>
        private string getShortDate(DateTime d)
        {
            TimeSpan age = DateTime.Now.Subtract(d);

            if (age.Days == 0)
                return "Today";
            if (age.Days == 1)
                return "Yesterday";
            else if (age.Days > 1000)
                return string.Empty;
            else
                return age.Days + " days ago";
        }

        /// <summary>
        /// get menu itemse belonging to this class, used by the right mouse button of the 
        /// short cut widget
        /// </summary>
        /// <returns></returns>
        public List<MenuItemWidget> OnRequestMenuItems()
        {
            List<MenuItemWidget> items = new List<MenuItemWidget>();

            // The handlers cast sender to ShortCutWidget, so the menu framework must pass the
            // clicked widget as sender.
            items.Add(new MenuItemWidget("Add in new chart", null, new EventHandler(OnNewChart)));
            items.Add(new MenuItemWidget("Add in existing chart", null, new EventHandler(OnExistingChart)));
            return items;
        }

        private void OnNewChart(object sender, EventArgs e)
        {
            ShortCutWidget widget = (ShortCutWidget)sender;

            P123Item item = this.GetP123Item(widget.Data);
            if (item != null)
            {
                string name = item.GetName();
                // The same item name fills DATA, LINKED_DATA and NAME. ITEM_TYPE marks the block
                // as a P123 chart layout for the host.
                string blockData = "<PLUGIN><PLUGIN_NAME>" + "P123" + "</PLUGIN_NAME><DATA>" +
                                    name + "</DATA><LINKED_DATA>" + name + "</LINKED_DATA><NAME>" +
                                    name + "</NAME><ITEM_TYPE>CHART_LAYOUT_P123</ITEM_TYPE></PLUGIN>";

                // Asks the host to open a new chart named after the item and carrying this block.
                this.host.AddNewChart(null, name, blockData);
            }
        }

        private void OnExistingChart(object sender, EventArgs e)
        {
            ShortCutWidget widget = (ShortCutWidget)sender;

            P123Item item = this.GetP123Item(widget.Data);
            if (item != null)
            {
                string name = item.GetName();
                string blockData = "<PLUGIN><PLUGIN_NAME>" + "P123" + "</PLUGIN_NAME><DATA>" +
                                    name + "</DATA><LINKED_DATA>" + name + "</LINKED_DATA><NAME>" +
                                    name + "</NAME><ITEM_TYPE>CHART_LAYOUT_P123</ITEM_TYPE></PLUGIN>";

                // Builds the same block as OnNewChart, but adds it as a pane to whichever chart
                // the host reports as selected at click time.
                this.host.AddNewPane(this.host.GetSelectedChartId(),
                                    -1, name, blockData);
            }
        }
        #endregion
    }
}
