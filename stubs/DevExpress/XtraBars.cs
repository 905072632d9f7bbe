// Stand-in for the DevExpress controls: XtraBars (BarManager and its items) laid out as WinForms menu strips.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraBars
{
    public delegate void ItemClickEventHandler(object sender, ItemClickEventArgs e);

    public class ItemClickEventArgs : EventArgs
    {
        public ItemClickEventArgs(BarItem item)
        {
            Item = item;
        }

        public BarItem Item { get; private set; }
    }

    public enum BarItemVisibility
    {
        Always,
        Never
    }

    public enum BarButtonStyle
    {
        Default,
        DropDown
    }

    public enum BarDockStyle
    {
        None,
        Top
    }

    /// <summary>
    /// One link of an item in a bar, sub menu or popup menu; BeginGroup puts a separator before it.
    /// </summary>
    public class LinkPersistInfo
    {
        public LinkPersistInfo(BarItem item) : this(item, false)
        {
        }

        public LinkPersistInfo(BarItem item, bool beginGroup)
        {
            Item = item;
            BeginGroup = beginGroup;
        }

        public BarItem Item { get; private set; }
        public bool BeginGroup { get; private set; }

        internal static void AddMenuItems(ToolStripItemCollection target, List<LinkPersistInfo> links)
        {
            foreach (LinkPersistInfo link in links)
            {
                if (link.BeginGroup && target.Count > 0)
                {
                    target.Add(new ToolStripSeparator());
                }
                target.Add(link.Item.CreateMenuItem());
            }
        }
    }

    /// <summary>
    /// An item can be linked in several menus; each link is a ToolStripMenuItem that follows the
    /// item's Caption, Enabled and Visibility and raises ItemClick when clicked.
    /// </summary>
    public class BarItem : Component
    {
        private readonly List<ToolStripMenuItem> _menuItems = new List<ToolStripMenuItem>();
        private string _caption;
        private bool _enabled = true;
        private BarItemVisibility _visibility;

        public int Id { get; set; }
        public string Name { get; set; }
        public object Tag { get; set; }

        public string Caption
        {
            get { return _caption; }
            set { _caption = value; Sync(); }
        }

        public bool Enabled
        {
            get { return _enabled; }
            set { _enabled = value; Sync(); }
        }

        public BarItemVisibility Visibility
        {
            get { return _visibility; }
            set { _visibility = value; Sync(); }
        }

        public event ItemClickEventHandler ItemClick;

        internal ToolStripMenuItem CreateMenuItem()
        {
            var menuItem = new ToolStripMenuItem();
            menuItem.Click += (sender, e) => OnMenuClick();
            FillMenuItem(menuItem);
            _menuItems.Add(menuItem);
            Sync();
            return menuItem;
        }

        internal virtual void FillMenuItem(ToolStripMenuItem menuItem)
        {
        }

        internal virtual void OnMenuClick()
        {
            if (ItemClick != null)
            {
                ItemClick(this, new ItemClickEventArgs(this));
            }
        }

        protected void Sync()
        {
            foreach (ToolStripMenuItem menuItem in _menuItems)
            {
                SyncMenuItem(menuItem);
            }
        }

        internal virtual void SyncMenuItem(ToolStripMenuItem menuItem)
        {
            menuItem.Text = Caption;
            menuItem.Enabled = Enabled;
            menuItem.Available = Visibility != BarItemVisibility.Never;
        }
    }

    public class BarButtonItem : BarItem
    {
        /// <summary>
        /// ButtonStyle and DropDownControl are only kept, so a drop-down style item here opens no
        /// popup, unlike DevExpress, which shows an arrow that opens DropDownControl.
        /// </summary>
        public BarButtonStyle ButtonStyle { get; set; }
        public PopupMenu DropDownControl { get; set; }
    }

    /// <summary>
    /// A click toggles Checked. CheckedChanged is raised only when Checked really changes.
    /// </summary>
    public class BarCheckItem : BarItem
    {
        private bool _checked;

        public bool Checked
        {
            get { return _checked; }
            set
            {
                if (_checked == value)
                {
                    return;
                }
                _checked = value;
                Sync();
                if (CheckedChanged != null)
                {
                    CheckedChanged(this, new ItemClickEventArgs(this));
                }
            }
        }

        public event ItemClickEventHandler CheckedChanged;

        internal override void OnMenuClick()
        {
            Checked = !Checked;
            base.OnMenuClick();
        }

        internal override void SyncMenuItem(ToolStripMenuItem menuItem)
        {
            base.SyncMenuItem(menuItem);
            menuItem.Checked = Checked;
        }
    }

    public class BarSubItem : BarItem
    {
        public BarSubItem()
        {
            LinksPersistInfo = new List<LinkPersistInfo>();
        }

        public List<LinkPersistInfo> LinksPersistInfo { get; private set; }

        internal override void FillMenuItem(ToolStripMenuItem menuItem)
        {
            LinkPersistInfo.AddMenuItems(menuItem.DropDownItems, LinksPersistInfo);
        }
    }

    public class BarEditItem : BarItem
    {
        /// <summary>
        /// Edit and Width are only kept: the item appears as a plain menu entry with its caption,
        /// whereas DevExpress shows the editor inside the bar.
        /// </summary>
        public RepositoryItem Edit { get; set; }
        public int Width { get; set; }
    }

    public class BarOptions
    {
        public bool MultiLine { get; set; }
        public bool UseWholeRow { get; set; }
    }

    public class Bar
    {
        public Bar()
        {
            LinksPersistInfo = new List<LinkPersistInfo>();
            OptionsBar = new BarOptions();
        }

        public string BarName { get; set; }
        public int DockCol { get; set; }
        public int DockRow { get; set; }
        public BarDockStyle DockStyle { get; set; }
        public List<LinkPersistInfo> LinksPersistInfo { get; private set; }
        public BarOptions OptionsBar { get; private set; }
        public string Text { get; set; }
    }

    /// <summary>
    /// The strip of a manager's side of its Form; it takes the height of the bars put in it.
    /// </summary>
    public class BarDockControl : Control
    {
    }

    /// <summary>
    /// At EndInit each bar becomes a MenuStrip, placed in the manager's top dock control (or on
    /// Form itself when there is none).
    /// </summary>
    public class BarManager : Component, ISupportInitialize
    {
        public BarManager(IContainer container)
        {
            container.Add(this);
            Bars = new List<Bar>();
            DockControls = new List<BarDockControl>();
            Items = new List<BarItem>();
            RepositoryItems = new List<RepositoryItem>();
        }

        public List<Bar> Bars { get; private set; }
        public List<BarDockControl> DockControls { get; private set; }
        public Control Form { get; set; }
        public List<BarItem> Items { get; private set; }
        public string LayoutVersion { get; set; }
        public Bar MainMenu { get; set; }
        public int MaxItemId { get; set; }
        public string RegistryPath { get; set; }
        public List<RepositoryItem> RepositoryItems { get; private set; }

        void ISupportInitialize.BeginInit()
        {
        }

        void ISupportInitialize.EndInit()
        {
            // Bars become menus only here, once. DockStyle, DockRow, DockCol and OptionsBar are
            // ignored, and each strip goes to the first top dock control, whereas DevExpress
            // places each bar by its dock settings.
            foreach (Bar bar in Bars)
            {
                var strip = new MenuStrip { Text = bar.Text };
                LinkPersistInfo.AddMenuItems(strip.Items, bar.LinksPersistInfo);
                BarDockControl dock = DockControls.Find(d => d.Dock == DockStyle.Top);
                if (dock == null)
                {
                    Form.Controls.Add(strip);
                    continue;
                }
                dock.Controls.Add(strip);
                dock.Height = strip.GetPreferredSize(Size.Empty).Height;
            }
        }
    }

    /// <summary>
    /// Shown as a ContextMenuStrip built from its links on first use.
    /// </summary>
    public class PopupMenu : Component, ISupportInitialize
    {
        private ContextMenuStrip _menu;

        public PopupMenu(IContainer container)
        {
            container.Add(this);
            LinksPersistInfo = new List<LinkPersistInfo>();
        }

        public List<LinkPersistInfo> LinksPersistInfo { get; private set; }
        public BarManager Manager { get; set; }
        public string Name { get; set; }

        public void ShowPopup(Point screenLocation)
        {
            // The menu is built from the links once, on the first call, so links changed later are
            // not shown; DevExpress builds the popup from the current links.
            if (_menu == null)
            {
                _menu = new ContextMenuStrip();
                LinkPersistInfo.AddMenuItems(_menu.Items, LinksPersistInfo);
            }
            _menu.Show(screenLocation);
        }

        void ISupportInitialize.BeginInit()
        {
        }

        void ISupportInitialize.EndInit()
        {
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && _menu != null)
            {
                _menu.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
