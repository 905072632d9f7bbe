/*
 * Maps the trackbar's integer position (0 to 100) onto a float between MinRange and MaxRange.
 * Moving the thumb recomputes FloatValue from the position. Setting FloatValue moves the thumb
 * with the handler unhooked, pushes the value through any "FloatValue" binding, then raises
 * FloatValueChanged.
 */
using System;
using System.Windows.Forms;
using DevExpress.XtraGrid;
using DevExpress.XtraEditors;
using System.Drawing.Drawing2D;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Columns;
using System.ComponentModel;
using DevExpress.XtraEditors.Repository;

namespace REV.UI
{
	public class FloatTracker : TrackBarControl
	{
		private float _floatValue;
		[Bindable(true)]
		public float MaxRange { get; set; }
		[Bindable(true)]
		public float MinRange { get; set; }
		public event EventHandler FloatValueChanged;

		public FloatTracker()
		{
			Properties.Maximum = 100;
			Properties.Minimum = 0;
			MaxRange = 1.0f;
			MinRange = 0.0f;
			ValueChanged += FloatTracker_ValueChanged;
		}

		void FloatTracker_ValueChanged(object sender, EventArgs e)
		{
			// With the default range 0 to 1, position 25 gives 1 * 25 / 100 + 0 = 0.25.
			FloatValue = ((MaxRange - MinRange) * Value) / Properties.Maximum + MinRange;
		}

		[Bindable(true)]
		public float FloatValue
		{
			get
			{
				return _floatValue;
			}

			set
			{
				_floatValue = value;
				// Casting truncates, so 0.257 in the default range sets position 25; the move does
				// not come back through FloatTracker_ValueChanged, so 0.257 stays the value.
				ValueChanged -= FloatTracker_ValueChanged;
				Value = (int)(Properties.Maximum * (value - MinRange) / (MaxRange - MinRange));
				ValueChanged += FloatTracker_ValueChanged;
				if (DataBindings != null)
				{
					Binding binding = DataBindings["FloatValue"];
					if (binding != null)
					{
						// The setter runs from code or the thumb, not from the binding, so the new
						// value is pushed to the bound source here.
						binding.WriteValue();
					}
				}
				if (FloatValueChanged != null)
				{
					FloatValueChanged(this, EventArgs.Empty);
				}
			}
		}
	}
}
