// Stand-in for the DevExpress controls: XtraNavBar as a WinForms FlowLayoutPanel of group headers and containers.
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace DevExpress.XtraNavBar
{
    public enum NavBarGroupStyle
    {
        Default,
        ControlContainer
    }

    public class NavBarGroupControlContainer : Panel
    {
    }

    public class NavPaneOptions
    {
        public int ExpandedWidth { get; set; }
    }

    /// <summary>
    /// A header button that expands or collapses the group's ControlContainer, which is
    /// GroupClientHeight tall.
    /// </summary>
    public class NavBarGroup
    {
        internal readonly Button Header = new Button
        {
            FlatStyle = FlatStyle.Flat,
            TextAlign = ContentAlignment.MiddleLeft,
            Height = 22,
            Margin = Padding.Empty
        };

        internal NavBarControl NavBar;
        private bool _expanded;

        public NavBarGroup()
        {
            Header.Click += (sender, e) => Expanded = !Expanded;
        }

        public string Caption
        {
            get { return Header.Text; }
            set { Header.Text = value; }
        }

        public NavBarGroupControlContainer ControlContainer { get; set; }

        public bool Expanded
        {
            get { return _expanded; }
            set
            {
                _expanded = value;
                if (NavBar != null)
                {
                    NavBar.Arrange();
                }
            }
        }

        public int GroupClientHeight { get; set; }
        public NavBarGroupStyle GroupStyle { get; set; }
        public string Name { get; set; }
    }

    public class NavBarGroupCollection : Collection<NavBarGroup>
    {
        private readonly NavBarControl _owner;

        internal NavBarGroupCollection(NavBarControl owner)
        {
            _owner = owner;
        }

        public void AddRange(NavBarGroup[] groups)
        {
            foreach (NavBarGroup group in groups)
            {
                Add(group);
            }
        }

        /// <summary>
        /// Only insertion is handled here: removing or replacing a group leaves its header and
        /// container on the panel, unlike DevExpress, where a removed group leaves the bar.
        /// </summary>
        protected override void InsertItem(int index, NavBarGroup group)
        {
            base.InsertItem(index, group);
            group.NavBar = _owner;
            _owner.Controls.Add(group.Header);
            _owner.Arrange();
        }
    }

    /// <summary>
    /// The groups stacked top to bottom in the order of Groups, scrolling when they do not fit.
    /// </summary>
    public class NavBarControl : FlowLayoutPanel, ISupportInitialize
    {
        public NavBarControl()
        {
            FlowDirection = FlowDirection.TopDown;
            WrapContents = false;
            AutoScroll = true;
            Groups = new NavBarGroupCollection(this);
            OptionsNavPane = new NavPaneOptions();
        }

        /// <summary>
        /// ActiveGroup is only stored here and changes nothing that is shown, whereas setting it on
        /// a DevExpress NavBarControl makes that group the active one.
        /// </summary>
        public NavBarGroup ActiveGroup { get; set; }
        public NavBarGroupCollection Groups { get; private set; }
        public NavPaneOptions OptionsNavPane { get; private set; }

        internal void Arrange()
        {
            SuspendLayout();
            int index = 0;
            foreach (NavBarGroup group in Groups)
            {
                Controls.SetChildIndex(group.Header, index++);
                NavBarGroupControlContainer container = group.ControlContainer;
                if (container == null)
                {
                    continue;
                }
                if (container.Parent != this)
                {
                    Controls.Add(container);
                }
                Controls.SetChildIndex(container, index++);
                container.Margin = Padding.Empty;
                container.Height = group.GroupClientHeight;
                container.Visible = group.Expanded;
            }
            FitWidths();
            ResumeLayout();
        }

        private void FitWidths()
        {
            foreach (Control control in Controls)
            {
                control.Width = ClientSize.Width - SystemInformation.VerticalScrollBarWidth;
            }
        }

        protected override void OnSizeChanged(System.EventArgs e)
        {
            base.OnSizeChanged(e);
            FitWidths();
        }

        void ISupportInitialize.BeginInit()
        {
        }

        void ISupportInitialize.EndInit()
        {
            Arrange();
        }
    }
}
