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
        private AbPluginHost abH;

        public P123ShortCutDefinition(AbPluginHost Host1)
        {
            this.abH = Host1;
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

        public List<DragDropClassItem> OnDragWidget(ShortCutWidget widget)
        {
            List<DragDropClassItem> temp = new List<DragDropClassItem>();

            return temp;
        }

        public void OnDropWidget(ShortCutWidget destinationWidget, DragDropClassItem item)
        {
        }

        public AbWidget OnCreateShortCut(bool isNewItem)
        {
            bool cancel;
            if (isNewItem)
            {
                P123Item temp1 = PlugIn.P123Items.ShowDialogBoxLoadItem(out cancel);
                if (temp1 != null)
                    return new ShortCutWidget(temp1.Name, Resources.GetDownloadBitmap(), "P123", temp1.GetListItem());
            }
            else
            {
                MessageBox.Show("Not anymore use this way to create new Shortcut", "Select item", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }

            return null;
        }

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
                ListItems<P123Item> temp2 = PlugIn.P123Items;
                ListItemsItemMeta temp3 = temp2.GetMeta((ListItemsItem)widget.Data);

                ListItemsItemMeta temp = temp3;
                if (temp != null)
                {
                    return "P123 name: " + temp.GetItem<string>("Name") + ", last modified: " + this.getShortDate(temp.GetItem<DateTime>("LastChanged"));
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

        private string getShortDate(DateTime d)
        {
            DateTime now = DateTime.Now;

            TimeSpan temp = now.Subtract(d);

            if (temp.Days == 0)
                return "Today";
            if (temp.Days == 1)
                return "Yesterday";
            else if (temp.Days > 1000)
                return string.Empty;
            else
                return temp.Days + " days ago";
        }

        /// <summary>
        /// get menu itemse belonging to this class, used by the right mouse button of the 
        /// short cut widget
        /// </summary>
        /// <returns></returns>
        public List<MenuItemWidget> OnRequestMenuItems()
        {
            List<MenuItemWidget> temp = new List<MenuItemWidget>();

            temp.Add(new MenuItemWidget("Add in new chart", null, new EventHandler(OnNewChart)));
            temp.Add(new MenuItemWidget("Add in existing chart", null, new EventHandler(OnExistingChart)));
            return temp;
        }

        private void OnNewChart(object sender, EventArgs e)
        {
            ShortCutWidget temp2 = (ShortCutWidget)sender;

            P123Item temp = this.GetP123Item(temp2.Data);
            if (temp != null)
            {
                string tempName = temp.GetName();
                string blockData = "<PLUGIN><PLUGIN_NAME>" + "P123" + "</PLUGIN_NAME><DATA>" +
                                    tempName + "</DATA><LINKED_DATA>" + tempName + "</LINKED_DATA><NAME>" +
                                    tempName + "</NAME><ITEM_TYPE>CHART_LAYOUT_P123</ITEM_TYPE></PLUGIN>";

                this.abH.AddNewChart(null, tempName, blockData);
            }
        }

        private void OnExistingChart(object sender, EventArgs e)
        {
            ShortCutWidget temp2 = (ShortCutWidget)sender;

            P123Item temp = this.GetP123Item(temp2.Data);
            if (temp != null)
            {
                string tempName = temp.GetName();
                string blockData = "<PLUGIN><PLUGIN_NAME>" + "P123" + "</PLUGIN_NAME><DATA>" +
                                    tempName + "</DATA><LINKED_DATA>" + tempName + "</LINKED_DATA><NAME>" +
                                    tempName + "</NAME><ITEM_TYPE>CHART_LAYOUT_P123</ITEM_TYPE></PLUGIN>";

                this.abH.AddNewPane(this.abH.GetSelectedChartId(),
                                    -1, tempName, blockData);
            }
        }
        #endregion
    }
}
