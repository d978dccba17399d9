// Stand-in for the QualaTra platform (host): the dialogs that pick an item of a list and manage a list's categories.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace QualaTra.Structs
{
    /// <summary>picks an item: list "items", buttons "ok" and "cancel"</summary>
    internal class ListItemsLoadForm : Form
    {
        private readonly ListBox items = new ListBox();

        public ListItemsLoadForm(string listName, List<ListItemsItem> listItems)
        {
            this.Name = "ListItemsLoad";
            this.Text = "Select item - " + listName;
            this.ClientSize = new Size(300, 300);
            this.StartPosition = FormStartPosition.CenterParent;

            this.items.Name = "items";
            this.items.SetBounds(10, 10, 280, 240);
            this.items.Items.AddRange(listItems.ToArray());
            this.items.DoubleClick += (sender, e) => this.DialogResult = DialogResult.OK;

            Button ok = new Button { Name = "ok", Text = "OK", DialogResult = DialogResult.OK };
            ok.SetBounds(130, 260, 75, 25);
            Button cancel = new Button { Name = "cancel", Text = "Cancel", DialogResult = DialogResult.Cancel };
            cancel.SetBounds(215, 260, 75, 25);

            this.Controls.AddRange(new Control[] { this.items, ok, cancel });
            this.AcceptButton = ok;
            this.CancelButton = cancel;
        }

        public ListItemsItem SelectedItem
        {
            get { return (ListItemsItem)this.items.SelectedItem; }
        }
    }

    /// <summary>
    /// manages categories: list "categories", box "newCategory", buttons "addCategory", "removeCategory";
    /// list "items", combo "itemCategory" (first entry: no category), button "setCategory"; button "close"
    /// </summary>
    internal class ListItemsManageForm<T> : Form where T : ABListItems
    {
        private readonly ListItems<T> list;
        private readonly ListBox categories = new ListBox();
        private readonly TextBox newCategory = new TextBox();
        private readonly ListBox items = new ListBox();
        private readonly ComboBox itemCategory = new ComboBox();

        public ListItemsManageForm(ListItems<T> list, string listName)
        {
            this.list = list;
            this.Name = "ListItemsManage";
            this.Text = "Manage categories - " + listName;
            this.ClientSize = new Size(520, 330);
            this.StartPosition = FormStartPosition.CenterParent;

            this.categories.Name = "categories";
            this.categories.SetBounds(10, 10, 200, 220);
            this.newCategory.Name = "newCategory";
            this.newCategory.SetBounds(10, 240, 200, 20);
            Button add = this.NewButton("addCategory", "Add", 10, 265, (sender, e) => this.list.AddCategory(this.newCategory.Text.Trim()));
            Button remove = this.NewButton("removeCategory", "Remove", 95, 265, (sender, e) =>
            {
                if (this.categories.SelectedItem != null)
                    this.list.RemoveCategory((string)this.categories.SelectedItem);
            });

            this.items.Name = "items";
            this.items.SetBounds(230, 10, 280, 220);
            this.itemCategory.Name = "itemCategory";
            this.itemCategory.DropDownStyle = ComboBoxStyle.DropDownList;
            this.itemCategory.SetBounds(230, 240, 280, 20);
            Button set = this.NewButton("setCategory", "Set category", 230, 265, (sender, e) =>
            {
                if (this.items.SelectedItem != null && this.itemCategory.SelectedIndex >= 0)
                    this.list.SetCategory(((ListItemsItemMeta)this.items.SelectedItem).GetListItem(),
                        this.itemCategory.SelectedIndex == 0 ? string.Empty : (string)this.itemCategory.SelectedItem);
            });

            Button close = this.NewButton("close", "Close", 435, 300, null);
            close.DialogResult = DialogResult.OK;
            this.CancelButton = close;
            this.Controls.AddRange(new Control[] { this.categories, this.newCategory, this.items, this.itemCategory });
            this.RefreshLists();
        }

        private Button NewButton(string name, string text, int x, int y, EventHandler click)
        {
            Button button = new Button { Name = name, Text = text };
            button.SetBounds(x, y, 75, 25);
            if (click != null)
                button.Click += (sender, e) => { click(sender, e); this.RefreshLists(); };
            this.Controls.Add(button);
            return button;
        }

        private void RefreshLists()
        {
            List<string> names = this.list.GetCategories();
            this.categories.Items.Clear();
            this.categories.Items.AddRange(names.ToArray());
            this.itemCategory.Items.Clear();
            this.itemCategory.Items.Add("(None)");
            this.itemCategory.Items.AddRange(names.ToArray());
            this.items.Items.Clear();
            this.items.Items.AddRange(this.list.GetAllMeta().ToArray());
        }
    }
}
