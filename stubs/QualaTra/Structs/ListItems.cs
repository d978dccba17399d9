// Stand-in for the QualaTra platform (host): named item lists that plug-ins keep in the host, with categories, persisted in the data folder.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

namespace QualaTra.Structs
{
    public enum ListItemsElementType
    {
        STRING,
        DATE
    }

    public enum ItemChange
    {
        ADDED,
        UPDATED,
        REMOVED
    }

    public interface IAfterDownloadInformation
    {
    }

    /// <summary>marks a property of an item that the item's meta answers under Key</summary>
    [AttributeUsage(AttributeTargets.Property, Inherited = true)]
    public class ListItemsAttribute : Attribute
    {
        public ListItemsAttribute(string key, ListItemsElementType elementType)
        {
            this.Key = key;
            this.ElementType = elementType;
        }

        public string Key { get; private set; }
        public ListItemsElementType ElementType { get; private set; }
    }

    /// <summary>identifies an item of a list by its name</summary>
    [Serializable]
    public class ListItemsItem
    {
        public ListItemsItem(string name)
        {
            this.Name = name;
        }

        public string Name { get; private set; }

        public override bool Equals(object obj)
        {
            return obj is ListItemsItem && ((ListItemsItem)obj).Name == this.Name;
        }

        public override int GetHashCode()
        {
            return (this.Name ?? string.Empty).GetHashCode();
        }

        public override string ToString()
        {
            return this.Name;
        }
    }

    [Serializable]
    public abstract class ABListItems
    {
        public string Name { get; set; }

        public string Description { get; set; }

        public ListItemsItem GetListItem()
        {
            return new ListItemsItem(this.Name);
        }

        public abstract IAfterDownloadInformation GetAfterDownloadInformation();
    }

    /// <summary>what the list knows of an item: its name, category, last change and its [ListItems] properties</summary>
    public class ListItemsItemMeta
    {
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();

        internal ListItemsItemMeta(ABListItems item, string category, DateTime lastChanged)
        {
            this.Name = item.Name;
            this.Category = category ?? string.Empty;
            this.values["Name"] = item.Name;
            this.values["LastChanged"] = lastChanged;
            foreach (PropertyInfo property in item.GetType().GetProperties())
            {
                foreach (ListItemsAttribute attribute in Attribute.GetCustomAttributes(property, typeof(ListItemsAttribute), true))
                    this.values[attribute.Key] = property.GetValue(item, null);
            }
        }

        public string Name { get; private set; }

        public string Category { get; private set; }

        /// <summary>the value under key ("Name", "LastChanged" or a [ListItems] key); default(T) when there is none</summary>
        public T GetItem<T>(string key)
        {
            object value;
            if (this.values.TryGetValue(key, out value) && value is T)
                return (T)value;
            return default(T);
        }

        public ListItemsItem GetListItem()
        {
            return new ListItemsItem(this.Name);
        }

        public override string ToString()
        {
            return this.Category.Length == 0 ? this.Name : this.Name + " (" + this.Category + ")";
        }
    }

    /// <summary>a named list of items kept by the host in Lists/&lt;name&gt;.list under the data folder</summary>
    public class ListItems<T> where T : ABListItems
    {
        [Serializable]
        private class Entry
        {
            public T Item;
            public string Category = string.Empty;
            public DateTime LastChanged;
        }

        #region Private Variables
        private readonly object sync = new object();
        private readonly string name;
        private readonly string path;
        private List<Entry> entries = new List<Entry>();
        private List<string> categories = new List<string>();
        #endregion

        public event Action<ListItemsItem, ItemChange> UpdatedItem;
        public event Action CategoriesChanged;
#pragma warning disable 67 // the stand-in has no renaming
        public event Action<ListItemsItem, ListItemsItem> RenamedItem;
#pragma warning restore 67
        public event Action<ListItemsItem, ListItemsItem> MovedItem;

        private ListItems(string name)
        {
            this.name = name;
            this.path = Storage.PathOf("Lists", name + ".list");
            try
            {
                object[] saved = (object[])Storage.Load(this.path);
                if (saved != null)
                {
                    this.categories = (List<string>)saved[0];
                    this.entries = (List<Entry>)saved[1];
                }
            }
            catch (Exception ex)
            {
                General.WriteException(LogLevel.ERROR, ex);
            }
        }

        /// <summary>the list saved under name, empty the first time (the other arguments are not used by the stand-in)</summary>
        public static ListItems<T> Create(string name, string ownerName, string description, double version, Image icon,
            bool useCategories, bool isReadOnly, bool isHidden)
        {
            return new ListItems<T>(name);
        }

        #region Items
        /// <summary>adds the item; false when an item has its name</summary>
        public bool AddItem(T item)
        {
            lock (this.sync)
            {
                if (this.Find(item.Name) != null)
                    return false;
                this.entries.Add(new Entry { Item = item, LastChanged = DateTime.Now });
                this.Save();
            }
            Storage.OnUi(() => this.UpdatedItem?.Invoke(item.GetListItem(), ItemChange.ADDED));
            return true;
        }

        /// <summary>replaces the item of the same name; false when there is none</summary>
        public bool UpdateItem(T item)
        {
            lock (this.sync)
            {
                Entry entry = this.Find(item.Name);
                if (entry == null)
                    return false;
                entry.Item = item;
                entry.LastChanged = DateTime.Now;
                this.Save();
            }
            Storage.OnUi(() => this.UpdatedItem?.Invoke(item.GetListItem(), ItemChange.UPDATED));
            return true;
        }

        public bool RemoveItem(ListItemsItem item)
        {
            lock (this.sync)
            {
                Entry entry = this.Find(item.Name);
                if (entry == null)
                    return false;
                this.entries.Remove(entry);
                this.Save();
            }
            Storage.OnUi(() => this.UpdatedItem?.Invoke(item, ItemChange.REMOVED));
            return true;
        }

        /// <summary>the item, null when there is none</summary>
        public T GetItem(ListItemsItem item)
        {
            lock (this.sync)
            {
                Entry entry = this.Find(item.Name);
                return entry == null ? null : entry.Item;
            }
        }

        public ListItemsItemMeta GetMeta(ListItemsItem item)
        {
            lock (this.sync)
            {
                Entry entry = this.Find(item.Name);
                return entry == null ? null : new ListItemsItemMeta(entry.Item, entry.Category, entry.LastChanged);
            }
        }

        public List<ListItemsItemMeta> GetAllMeta()
        {
            lock (this.sync)
                return this.entries.Select(e => new ListItemsItemMeta(e.Item, e.Category, e.LastChanged)).ToList();
        }

        public List<string> GetNames()
        {
            lock (this.sync)
                return this.entries.Select(e => e.Item.Name).ToList();
        }

        public List<ListItemsItem> GetListItems()
        {
            lock (this.sync)
                return this.entries.Select(e => e.Item.GetListItem()).ToList();
        }
        #endregion

        #region Categories
        public List<string> GetCategories()
        {
            lock (this.sync)
                return new List<string>(this.categories);
        }

        internal void AddCategory(string category)
        {
            lock (this.sync)
            {
                if (category.Trim().Length == 0 || this.categories.Contains(category))
                    return;
                this.categories.Add(category);
                this.Save();
            }
            Storage.OnUi(() => this.CategoriesChanged?.Invoke());
        }

        /// <summary>removes the category; its items go to no category</summary>
        internal void RemoveCategory(string category)
        {
            List<ListItemsItem> moved;
            lock (this.sync)
            {
                if (!this.categories.Remove(category))
                    return;
                List<Entry> inCategory = this.entries.Where(e => e.Category == category).ToList();
                inCategory.ForEach(e => e.Category = string.Empty);
                moved = inCategory.Select(e => e.Item.GetListItem()).ToList();
                this.Save();
            }
            Storage.OnUi(() => this.CategoriesChanged?.Invoke());
            foreach (ListItemsItem item in moved)
                Storage.OnUi(() => this.MovedItem?.Invoke(item, item));
        }

        internal void SetCategory(ListItemsItem item, string category)
        {
            lock (this.sync)
            {
                Entry entry = this.Find(item.Name);
                if (entry == null || (category.Length > 0 && !this.categories.Contains(category)))
                    return;
                entry.Category = category;
                this.Save();
            }
            Storage.OnUi(() => this.MovedItem?.Invoke(item, item));
        }
        #endregion

        #region Dialogs
        /// <summary>the modal dialog that manages the categories of this list</summary>
        public void ShowDialogBoxManage()
        {
            using (ListItemsManageForm<T> form = new ListItemsManageForm<T>(this, this.name))
                form.ShowDialog(MainWindow.Current);
        }

        /// <summary>the modal dialog that picks an item; null when none is picked</summary>
        public T ShowDialogBoxLoadItem(out bool cancel)
        {
            using (ListItemsLoadForm form = new ListItemsLoadForm(this.name, this.GetListItems()))
            {
                cancel = form.ShowDialog(MainWindow.Current) != DialogResult.OK;
                return cancel || form.SelectedItem == null ? null : this.GetItem(form.SelectedItem);
            }
        }
        #endregion

        #region Private Methods
        private Entry Find(string name)
        {
            return this.entries.FirstOrDefault(e => e.Item.Name == name);
        }

        private void Save()
        {
            try
            {
                Storage.Save(this.path, new object[] { this.categories, this.entries });
            }
            catch (Exception ex)
            {
                General.WriteException(LogLevel.ERROR, ex);
            }
        }
        #endregion
    }
}
