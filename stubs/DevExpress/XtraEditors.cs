// Stand-in for the DevExpress controls: the XtraEditors editors, each a subclass of its nearest WinForms control.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraBars;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraEditors
{
    /// <summary>
    /// The editors derive from different WinForms controls, so the common base is an interface
    /// here: the tooltip text and the controller that shows it.
    /// </summary>
    public interface BaseControl
    {
        string ToolTip { get; set; }
        ToolTipController ToolTipController { get; set; }
    }

    public class XtraUserControl : UserControl
    {
        public XtraUserControl()
        {
            Appearance = new AppearanceObject();
        }

        public AppearanceObject Appearance { get; private set; }
    }

    public class PanelControl : Panel, ISupportInitialize
    {
        private BorderStyles _borderStyle;

        public PanelControl()
        {
            Appearance = new AppearanceObject();
        }

        public AppearanceObject Appearance { get; private set; }

        public new BorderStyles BorderStyle
        {
            get { return _borderStyle; }
            set
            {
                _borderStyle = value;
                // Only Style3D draws a border, and Default gives none, whereas DevExpress draws
                // the look and feel's border for Default.
                base.BorderStyle = value == BorderStyles.Style3D ? System.Windows.Forms.BorderStyle.Fixed3D : System.Windows.Forms.BorderStyle.None;
            }
        }

        void ISupportInitialize.BeginInit() { }
        void ISupportInitialize.EndInit() { }
    }

    public class GroupControl : GroupBox, ISupportInitialize
    {
        void ISupportInitialize.BeginInit() { }
        void ISupportInitialize.EndInit() { }
    }

    /// <summary>
    /// SplitterPosition is the width of Panel1, which keeps it when the control is resized.
    /// </summary>
    public class SplitContainerControl : SplitContainer, ISupportInitialize
    {
        private int _pendingPosition;

        public SplitContainerControl()
        {
            FixedPanel = FixedPanel.Panel1;
        }

        /// <summary>
        /// A position that does not fit yet (the designer sets it before the size) is applied
        /// once the control is wide enough.
        /// </summary>
        public int SplitterPosition
        {
            // Until a pending position is applied, this reads the current SplitterDistance, not
            // the value just set, unlike DevExpress, which returns the set position.
            get { return SplitterDistance; }
            set
            {
                _pendingPosition = value;
                ApplySplitterPosition();
            }
        }

        private void ApplySplitterPosition()
        {
            if (_pendingPosition > 0 && Width > _pendingPosition + SplitterWidth + Panel2MinSize)
            {
                SplitterDistance = _pendingPosition;
                _pendingPosition = 0;
            }
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            ApplySplitterPosition();
        }

        void ISupportInitialize.BeginInit() { }
        void ISupportInitialize.EndInit() { }
    }

    public class LabelControl : Label, BaseControl
    {
        private ToolTipController _toolTipController;

        public LabelControl()
        {
            AutoSize = true;
            ToolTipController.Assign(this, ref _toolTipController, null);
        }

        public string ToolTip { get; set; }

        public ToolTipController ToolTipController
        {
            get { return _toolTipController; }
            set { ToolTipController.Assign(this, ref _toolTipController, value); }
        }
    }

    public class SimpleButton : Button, BaseControl
    {
        private ToolTipController _toolTipController;

        public SimpleButton()
        {
            Appearance = new AppearanceObject();
            ToolTipController.Assign(this, ref _toolTipController, null);
        }

        /// <summary>
        /// The Appearance colours and font are kept but never applied to the button, whereas
        /// DevExpress paints with them when their Use options are set.
        /// </summary>
        public AppearanceObject Appearance { get; private set; }

        public string ToolTip { get; set; }

        public ToolTipController ToolTipController
        {
            get { return _toolTipController; }
            set { ToolTipController.Assign(this, ref _toolTipController, value); }
        }
    }

    /// <summary>
    /// A button with an arrow strip at its right edge: a click there opens DropDownControl,
    /// a click elsewhere raises Click.
    /// </summary>
    public class DropDownButton : SimpleButton
    {
        private const int ArrowWidth = 16;
        private bool _arrowPressed;

        public PopupMenu DropDownControl { get; set; }
        public BarManager MenuManager { get; set; }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            _arrowPressed = e.X >= Width - ArrowWidth;
            base.OnMouseDown(e);
        }

        protected override void OnClick(EventArgs e)
        {
            if (_arrowPressed && DropDownControl != null)
            {
                _arrowPressed = false;
                DropDownControl.ShowPopup(PointToScreen(new Point(0, Height)));
                return;
            }
            base.OnClick(e);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            int x = Width - ArrowWidth;
            int y = Height / 2;
            e.Graphics.DrawLine(SystemPens.ControlDark, x, 4, x, Height - 5);
            e.Graphics.FillPolygon(SystemBrushes.ControlText, new[] { new Point(x + 4, y - 2), new Point(x + 11, y - 2), new Point(x + 7, y + 2) });
        }
    }

    public class TextEdit : TextBox
    {
        public TextEdit()
        {
            Properties = new RepositoryItemTextEdit(this);
        }

        public RepositoryItemTextEdit Properties { get; private set; }
        public BarManager MenuManager { get; set; }
    }

    public class CheckEdit : CheckBox, BaseControl
    {
        private ToolTipController _toolTipController;

        public CheckEdit()
        {
            Properties = new RepositoryItemCheckEdit(this);
            ToolTipController.Assign(this, ref _toolTipController, null);
        }

        public RepositoryItemCheckEdit Properties { get; private set; }
        public BarManager MenuManager { get; set; }

        public string ToolTip { get; set; }

        public ToolTipController ToolTipController
        {
            get { return _toolTipController; }
            set { ToolTipController.Assign(this, ref _toolTipController, value); }
        }

        /// <summary>
        /// The check state as a bool, for data binding; anything but true unchecks.
        /// </summary>
        [Bindable(true)]
        public object EditValue
        {
            get { return Checked; }
            set { Checked = value is bool && (bool) value; }
        }

        public event EventHandler EditValueChanged;

        protected override void OnCheckedChanged(EventArgs e)
        {
            base.OnCheckedChanged(e);
            if (EditValueChanged != null)
            {
                EditValueChanged(this, e);
            }
        }
    }

    public class ComboBoxEdit : ComboBox, BaseControl
    {
        private ToolTipController _toolTipController;

        public ComboBoxEdit()
        {
            // This box is list-only, so no text can be typed, whereas a DevExpress ComboBoxEdit
            // accepts typed text unless its text edit style forbids it.
            DropDownStyle = ComboBoxStyle.DropDownList;
            Properties = new RepositoryItemComboBox(this);
            ToolTipController.Assign(this, ref _toolTipController, null);
        }

        public RepositoryItemComboBox Properties { get; private set; }
        public BarManager MenuManager { get; set; }

        public string ToolTip { get; set; }

        public ToolTipController ToolTipController
        {
            get { return _toolTipController; }
            set { ToolTipController.Assign(this, ref _toolTipController, value); }
        }
    }

    /// <summary>
    /// Properties.Minimum/Maximum are the TrackBar's range; EditValue is Value, and
    /// EditValueChanged follows ValueChanged.
    /// </summary>
    public class TrackBarControl : TrackBar, BaseControl
    {
        private ToolTipController _toolTipController;

        public TrackBarControl()
        {
            Properties = new RepositoryItemTrackBar(this);
            ToolTipController.Assign(this, ref _toolTipController, null);
            ValueChanged += RaiseEditValueChanged;
        }

        public RepositoryItemTrackBar Properties { get; private set; }
        public BarManager MenuManager { get; set; }

        public string ToolTip { get; set; }

        public ToolTipController ToolTipController
        {
            get { return _toolTipController; }
            set { ToolTipController.Assign(this, ref _toolTipController, value); }
        }

        /// <summary>
        /// A value outside the range is clamped to it instead of throwing.
        /// </summary>
        public new int Value
        {
            get { return base.Value; }
            set { base.Value = Math.Max(Minimum, Math.Min(Maximum, value)); }
        }

        /// <summary>
        /// Null (the designer's value) leaves the position as it is.
        /// </summary>
        [Bindable(true)]
        public object EditValue
        {
            get { return Value; }
            set
            {
                if (value != null)
                {
                    Value = Convert.ToInt32(value);
                }
            }
        }

        public event EventHandler EditValueChanged;

        // Mono's TrackBar raises ValueChanged without calling OnValueChanged, hence the handler.
        private void RaiseEditValueChanged(object sender, EventArgs e)
        {
            if (EditValueChanged != null)
            {
                EditValueChanged(this, e);
            }
        }
    }
}

namespace DevExpress.XtraEditors.Controls
{
    public enum BorderStyles
    {
        Default,
        Style3D
    }

    public enum ButtonPredefines
    {
        Combo
    }

    /// <summary>
    /// Plain property bag: ComboBoxEdit always shows its own drop-down arrow.
    /// </summary>
    public class EditorButton
    {
        public EditorButton(ButtonPredefines kind)
        {
            Kind = kind;
        }

        public ButtonPredefines Kind { get; private set; }
    }

    /// <summary>
    /// The items of the owning ComboBoxEdit.
    /// </summary>
    public class ComboBoxItemCollection
    {
        private readonly ComboBox _owner;

        internal ComboBoxItemCollection(ComboBox owner)
        {
            _owner = owner;
        }

        public void AddRange(ICollection items)
        {
            foreach (object item in items)
            {
                _owner.Items.Add(item);
            }
        }
    }
}

namespace DevExpress.XtraEditors.Repository
{
    /// <summary>
    /// An editor's Properties. Values that change behaviour go to the owning control; the rest
    /// are kept as they are set.
    /// </summary>
    public class RepositoryItem : Component, ISupportInitialize
    {
        public RepositoryItem()
        {
            Appearance = new AppearanceObject();
        }

        public string Name { get; set; }
        public AppearanceObject Appearance { get; private set; }

        void ISupportInitialize.BeginInit() { }
        void ISupportInitialize.EndInit() { }
    }

    public class RepositoryItemTextEdit : RepositoryItem
    {
        private readonly TextBox _owner;
        private bool _readOnly;

        /// <summary>
        /// Created without an owner, as for a BarEditItem's Edit, ReadOnly is only kept. In
        /// DevExpress it applies to every editor that uses the item.
        /// </summary>
        public RepositoryItemTextEdit()
        {
        }

        internal RepositoryItemTextEdit(TextBox owner)
        {
            _owner = owner;
        }

        public bool AutoHeight { get; set; }

        public bool ReadOnly
        {
            get { return _readOnly; }
            set
            {
                _readOnly = value;
                if (_owner != null)
                {
                    _owner.ReadOnly = value;
                }
            }
        }
    }

    public class RepositoryItemCheckEdit : RepositoryItem
    {
        private readonly CheckBox _owner;

        internal RepositoryItemCheckEdit(CheckBox owner)
        {
            _owner = owner;
        }

        public string Caption
        {
            get { return _owner.Text; }
            set { _owner.Text = value; }
        }
    }

    public class RepositoryItemComboBox : RepositoryItem
    {
        internal RepositoryItemComboBox(ComboBox owner)
        {
            Items = new ComboBoxItemCollection(owner);
            Buttons = new List<EditorButton>();
        }

        public ComboBoxItemCollection Items { get; private set; }
        public List<EditorButton> Buttons { get; private set; }
    }

    public class RepositoryItemTrackBar : RepositoryItem
    {
        private readonly TrackBar _owner;

        internal RepositoryItemTrackBar(TrackBar owner)
        {
            _owner = owner;
        }

        public int Minimum
        {
            get { return _owner.Minimum; }
            set { _owner.Minimum = value; }
        }

        public int Maximum
        {
            get { return _owner.Maximum; }
            set { _owner.Maximum = value; }
        }

        public TickStyle TickStyle
        {
            get { return _owner.TickStyle; }
            set { _owner.TickStyle = value; }
        }
    }
}
