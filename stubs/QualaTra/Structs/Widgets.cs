// Stand-in for the QualaTra platform (host): shortcut widgets, the shortcut types plug-ins register, and their menu items.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace QualaTra.Structs
{
    /// <summary>a shortcut type: the host asks it to create shortcuts and for their information and menu</summary>
    public interface IDDElement
    {
        string GetTypeName();
        string GetDescription();
        Image GetIcon();
        List<DragDropClassItem> OnDragWidget(ShortCutWidget widget);
        void OnDropWidget(ShortCutWidget destinationWidget, DragDropClassItem item);
        AbWidget OnCreateShortCut(bool isNewItem);
        string OnRequestInformation(ShortCutWidget widget);
        List<MenuItemWidget> OnRequestMenuItems();
    }

    public class DragDropClassItem
    {
    }

    public abstract class AbWidget : Label
    {
    }

    /// <summary>a shortcut: icon and name, of a registered type, holding the data its type gave</summary>
    public class ShortCutWidget : AbWidget
    {
        public ShortCutWidget(string name, Image icon, string typeName, object data)
        {
            this.Name = name;
            this.Text = name;
            this.Image = icon;
            this.ImageAlign = ContentAlignment.MiddleLeft;
            this.TextAlign = ContentAlignment.MiddleRight;
            this.AutoSize = false;
            this.Size = new Size(140, 24);
            this.BorderStyle = BorderStyle.FixedSingle;
            this.TypeName = typeName;
            this.Data = data;
        }

        public string TypeName { get; private set; }

        public object Data { get; set; }
    }

    /// <summary>an entry of a shortcut's context menu; the host calls Click with the shortcut as sender</summary>
    public class MenuItemWidget
    {
        public MenuItemWidget(string text, Image image, EventHandler click)
        {
            this.Text = text;
            this.Image = image;
            this.Click = click;
        }

        public string Text { get; private set; }
        public Image Image { get; private set; }
        public EventHandler Click { get; private set; }
    }

    public static class WidgetManagement
    {
        private static readonly List<IDDElement> shortCuts = new List<IDDElement>();

        /// <summary>registers a shortcut type (replacing one of the same type name)</summary>
        public static void RegisterShortCut(IDDElement element)
        {
            lock (shortCuts)
            {
                shortCuts.RemoveAll(e => e.GetTypeName() == element.GetTypeName());
                shortCuts.Add(element);
            }
        }

        internal static List<IDDElement> GetShortCuts()
        {
            lock (shortCuts)
                return new List<IDDElement>(shortCuts);
        }
    }
}
