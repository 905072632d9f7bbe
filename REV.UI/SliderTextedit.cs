/*
 * Combines a label, a FloatTracker slider and a text box into one control for editing a float,
 * with the current value kept in _floatValue. The value can change in three ways: the FloatValue
 * setter, the slider's FloatValueChanged event, or text committed with Return or by leaving the
 * box. Each path stores the value, writes it through a "FloatValue" data binding if one exists,
 * raises OnFloatValueChanged and then updates the other views. Typed numbers outside
 * MinRange..MaxRange are rejected.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using REV.Interface;

namespace REV.UI
{
    public class SliderTextedit : XtraUserControl, IToolTipControl
    {
        private System.ComponentModel.IContainer components;
        private LabelControl labelControl1;
        private FloatTracker floatTracker1;
        private TextEdit textEdit1;

        public SliderTextedit()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The range lives only on the slider; ParseValue also reads it back here as the inclusive
        /// bounds for typed numbers.
        /// </summary>
        public float MaxRange
        {
            get
            {
                return floatTracker1.MaxRange;
            }
            set
            {
                floatTracker1.MaxRange = value;
            }
        }

        public float MinRange
        {
            get
            {
                return floatTracker1.MinRange;
            }
            set
            {
                floatTracker1.MinRange = value;
            }
        }

        /// <summary>
        /// Backing delegate for OnFloatValueChanged; each of the three update paths copies it to a
        /// local before checking for null and invoking it.
        /// </summary>
        private FloatValueChangedHandler _FloatValueChanged;
        public event FloatValueChangedHandler OnFloatValueChanged
        {
            add
            {
                _FloatValueChanged = (FloatValueChangedHandler)System.Delegate.Combine(_FloatValueChanged, value);
            }
            remove
            {
                _FloatValueChanged = (FloatValueChangedHandler)System.Delegate.Remove(_FloatValueChanged, value);
            }
        }

        private float _floatValue;
        [Bindable(true)]
        public float FloatValue
        {
            get
            {
                return _floatValue;
            }
            set
            {
                // Order matters: the value is stored and written to the binding before subscribers
                // run, and only then are the slider and text updated. Unlike in ParseValue, the
                // slider handler stays attached while the slider is set.
                _floatValue = value;
                if (DataBindings != null)
                {
                    Binding propertyBinding;
                    // Only a binding on the property named "FloatValue" is pushed back to its
                    // source; other bindings on this control are left alone.
                    propertyBinding = DataBindings["FloatValue"];
                    if (propertyBinding != null)
                        propertyBinding.WriteValue();
                }
                FloatValueChangedHandler _FloatValueDelegate = _FloatValueChanged;
                if (_FloatValueDelegate != null) _FloatValueDelegate(this, value);
                floatTracker1.FloatValue = value;
                textEdit1.Text = value.ToString();
            }
        }

        [Bindable(true)]
        public string Label
        {
            get
            {
                return labelControl1.Text;
            }
            set
            {
                labelControl1.Text = value;
            }
        }

        [Bindable(true)]
        public string ToolTip
        {
            get
            {
                return floatTracker1.ToolTip;
            }
            set
            {
                floatTracker1.ToolTip = value;
            }
        }

        /// <summary>
        /// Tooltips are shown on the slider, which also holds the ToolTip text.
        /// </summary>
        public BaseControl ToolTipControl
        {
            get
            {
                return floatTracker1;
            }
        }

        /// <summary>
        /// Runs when the slider moves. It takes the value from the slider itself, and it updates
        /// only the text box, since the slider already shows the value.
        /// </summary>
        private void floatTracker1_FloatValueChanged(System.Object sender, System.EventArgs e)
        {
            _floatValue = floatTracker1.FloatValue;
            if (DataBindings != null)
            {
                Binding propertyBinding;
                propertyBinding = DataBindings["FloatValue"];
                if (propertyBinding != null)
                    propertyBinding.WriteValue();
            }
            FloatValueChangedHandler _FloatValueDelegate = _FloatValueChanged;
            if (_FloatValueDelegate != null) _FloatValueDelegate(this, _floatValue);
            textEdit1.Text = _floatValue.ToString();
        }

        private void ParseValue()
        {
            float f;
            if (float.TryParse(textEdit1.Text, out f))
            {
                // The bounds are inclusive. With the designer range of 0..1, "0.25" is accepted,
                // while "1.5" makes the text revert to the last good value. Text that does not
                // parse, such as "abc", stays in the box, and _floatValue does not change.
                if ((f > MaxRange) | (f < MinRange))
                {
                    textEdit1.Text = _floatValue.ToString();
                }
                else
                {
                    _floatValue = f;
                    if (DataBindings != null)
                    {
                        Binding propertyBinding;
                        propertyBinding = DataBindings["FloatValue"];
                        if (propertyBinding != null)
                            propertyBinding.WriteValue();
                    }
                    FloatValueChangedHandler _FloatValueDelegate = _FloatValueChanged;
                    if (_FloatValueDelegate != null) _FloatValueDelegate(this, _floatValue);
                    // The slider follows without announcing the value a second time.
                    floatTracker1.FloatValueChanged -= floatTracker1_FloatValueChanged;
                    floatTracker1.FloatValue = f;
                    floatTracker1.FloatValueChanged += floatTracker1_FloatValueChanged;
                    // Rewriting the text normalizes it through float formatting, so "0.50" is
                    // shown as "0.5" in a culture that uses a dot.
                    textEdit1.Text = f.ToString();
                }
            }
        }

        private void textEdit1_Leave(System.Object sender, System.EventArgs e)
        {
            ParseValue();
        }

        private void textEdit1_KeyDown(System.Object sender, System.Windows.Forms.KeyEventArgs e)
        {
            // Only Return commits here. Leaving the box commits again, so Return followed by Tab
            // raises OnFloatValueChanged twice with the same value.
            if (e.KeyCode == Keys.Return)
            {
                ParseValue();
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The label docks to the top and the text box to the right, and the slider fills the rest.
        /// The slider starts at 0 with a range of 0..1 and Properties.Maximum of 100.
        /// </summary>
        private void InitializeComponent()
        {
            labelControl1 = new LabelControl();
            textEdit1 = new TextEdit();
            floatTracker1 = new FloatTracker();
            ((ISupportInitialize)textEdit1.Properties).BeginInit();
            ((ISupportInitialize)floatTracker1).BeginInit();
            ((ISupportInitialize)floatTracker1.Properties).BeginInit();
            SuspendLayout();
            //
            // labelControl1
            //
            labelControl1.Dock = DockStyle.Top;
            labelControl1.Location = new Point(0, 0);
            labelControl1.Name = "labelControl1";
            labelControl1.Size = new Size(79, 13);
            labelControl1.TabIndex = 0;
            labelControl1.Text = "Enter Label Field";
            //
            // textEdit1
            //
            textEdit1.Dock = DockStyle.Right;
            textEdit1.Location = new Point(91, 13);
            textEdit1.Margin = new Padding(1);
            textEdit1.Name = "textEdit1";
            textEdit1.Properties.Appearance.Font = new Font("Tahoma", 10f);
            textEdit1.Properties.Appearance.Options.UseFont = true;
            textEdit1.Size = new Size(34, 23);
            textEdit1.TabIndex = 2;
            textEdit1.KeyDown += new KeyEventHandler(textEdit1_KeyDown);
            textEdit1.Leave += new EventHandler(textEdit1_Leave);
            //
            // floatTracker1
            //
            floatTracker1.Dock = DockStyle.Fill;
            floatTracker1.FloatValue = 0f;
            floatTracker1.Location = new Point(0, 13);
            floatTracker1.Margin = new Padding(0);
            floatTracker1.MaxRange = 1f;
            floatTracker1.MinRange = 0f;
            floatTracker1.Name = "floatTracker1";
            floatTracker1.Properties.Maximum = 100;
            floatTracker1.Properties.TickStyle = TickStyle.None;
            floatTracker1.Size = new Size(91, 26);
            floatTracker1.TabIndex = 1;
            floatTracker1.FloatValueChanged += new EventHandler(floatTracker1_FloatValueChanged);
            //
            // SliderTextedit
            //
            AutoScaleDimensions = new SizeF(6f, 13f);
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(floatTracker1);
            Controls.Add(textEdit1);
            Controls.Add(labelControl1);
            Margin = new Padding(1);
            Name = "SliderTextedit";
            Size = new Size(125, 39);
            ((ISupportInitialize)textEdit1.Properties).EndInit();
            ((ISupportInitialize)floatTracker1.Properties).EndInit();
            ((ISupportInitialize)floatTracker1).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
