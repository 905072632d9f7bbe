// Stand-in for the DevExpress controls: XtraTab (XtraTabControl, XtraTabPage) on the WinForms TabControl.
using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.Utils;

namespace DevExpress.XtraTab
{
    public delegate void TabPageCancelEventHandler(object sender, TabPageCancelEventArgs e);

    public class TabPageCancelEventArgs : CancelEventArgs
    {
        public TabPageCancelEventArgs(XtraTabPage page, bool cancel) : base(cancel)
        {
            Page = page;
        }

        public XtraTabPage Page { get; private set; }
    }

    public class XtraTabPage : TabPage
    {
    }

    /// <summary>
    /// Selecting is raised before another page is selected (by the user or through
    /// SelectedTabPage) and can cancel it; it is not raised between BeginInit and EndInit.
    /// </summary>
    public class XtraTabControl : TabControl, ISupportInitialize
    {
        private bool _initializing;
        private XtraTabPage _pendingPage;

        public XtraTabControl()
        {
            Appearance = new AppearanceObject();
        }

        public new AppearanceObject Appearance { get; private set; }

        /// <summary>
        /// The designer selects a page before adding the pages; such a page is selected at EndInit.
        /// </summary>
        public XtraTabPage SelectedTabPage
        {
            get { return SelectedTab as XtraTabPage; }
            set
            {
                if (TabPages.Contains(value))
                {
                    SelectedTab = value;
                }
                else
                {
                    _pendingPage = value;
                }
            }
        }

        public new event TabPageCancelEventHandler Selecting;

        protected override void OnSelecting(TabControlCancelEventArgs e)
        {
            base.OnSelecting(e);
            if (_initializing || Selecting == null)
            {
                return;
            }
            var args = new TabPageCancelEventArgs(e.TabPage as XtraTabPage, e.Cancel);
            Selecting(this, args);
            e.Cancel = args.Cancel;
        }

        void ISupportInitialize.BeginInit()
        {
            _initializing = true;
        }

        void ISupportInitialize.EndInit()
        {
            if (_pendingPage != null && TabPages.Contains(_pendingPage))
            {
                SelectedTab = _pendingPage;
            }
            _pendingPage = null;
            _initializing = false;
        }
    }
}
