// Stand-in for the DevExpress controls: XtraGrid (GridControl, GridView, GridColumn) on the WinForms DataGridView.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;

namespace DevExpress.XtraGrid
{
    /// <summary>
    /// Shows DataSource (a list) as one row per item with the visible columns of MainView; the
    /// view's events supply the cell and row header texts and hear about edits.
    /// </summary>
    public class GridControl : DataGridView
    {
        private object _dataSource;

        public GridControl()
        {
            ViewCollection = new List<BaseView>();
            AllowUserToAddRows = false;
            AllowUserToDeleteRows = false;
            AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
        }

        public BaseView MainView { get; set; }
        public List<BaseView> ViewCollection { get; private set; }

        public new object DataSource
        {
            get { return _dataSource; }
            set
            {
                _dataSource = value;
                RefreshDataSource();
            }
        }

        private GridView View
        {
            get { return MainView as GridView; }
        }

        public void RefreshDataSource()
        {
            Rows.Clear();
            Columns.Clear();
            // A DataSource that is not an IList, such as a DataTable (an IListSource), shows no
            // rows in this stub, whereas the DevExpress grid binds it.
            var list = _dataSource as IList;
            if (View == null || list == null)
            {
                return;
            }
            foreach (GridColumn column in View.Columns.Where(c => c.Visible).OrderBy(c => c.VisibleIndex))
            {
                Columns.Add(column.Name, column.Caption);
            }
            for (int i = 0; i < list.Count; i++)
            {
                DataGridViewRow row = Rows[Rows.Add()];
                foreach (DataGridViewCell cell in row.Cells)
                {
                    // Every cell of a row holds the whole list item, since GridColumn here has no
                    // field binding; in DevExpress each column shows the field of the item named
                    // by its FieldName.
                    cell.Value = list[i];
                }
                // The row indicator text is asked for once, when the rows are built; DevExpress
                // raises CustomDrawRowIndicator each time an indicator cell is painted.
                row.HeaderCell.Value = View.RowIndicatorText(i);
            }
        }

        protected override void OnCellFormatting(DataGridViewCellFormattingEventArgs e)
        {
            base.OnCellFormatting(e);
            if (View != null && e.RowIndex >= 0)
            {
                e.Value = View.DisplayText(e.RowIndex, Convert.ToString(e.Value));
                e.FormattingApplied = true;
            }
        }

        protected override void OnEditingControlShowing(DataGridViewEditingControlShowingEventArgs e)
        {
            base.OnEditingControlShowing(e);
            e.Control.TextChanged -= EditorTextChanged;
            e.Control.TextChanged += EditorTextChanged;
        }

        private void EditorTextChanged(object sender, EventArgs e)
        {
            if (View != null && IsCurrentCellInEditMode)
            {
                View.RaiseCellValue(true, CurrentCell.RowIndex, ((Control) sender).Text);
            }
        }

        protected override void OnCellValueChanged(DataGridViewCellEventArgs e)
        {
            base.OnCellValueChanged(e);
            if (View != null && e.RowIndex >= 0)
            {
                View.RaiseCellValue(false, e.RowIndex, Rows[e.RowIndex].Cells[e.ColumnIndex].Value);
            }
        }
    }
}

namespace DevExpress.XtraGrid.Columns
{
    public class GridColumn
    {
        public string Caption { get; set; }
        public string Name { get; set; }
        public bool Visible { get; set; }
        public int VisibleIndex { get; set; }
    }
}

namespace DevExpress.XtraGrid.Views.Base
{
    public class BaseView : Component, ISupportInitialize
    {
        void ISupportInitialize.BeginInit() { }
        void ISupportInitialize.EndInit() { }
    }

    public delegate void CellValueChangedEventHandler(object sender, CellValueChangedEventArgs e);

    public class CellValueChangedEventArgs : EventArgs
    {
        public CellValueChangedEventArgs(int rowHandle, object value)
        {
            RowHandle = rowHandle;
            Value = value;
        }

        public int RowHandle { get; private set; }
        public object Value { get; private set; }
    }

    public delegate void CustomColumnDisplayTextEventHandler(object sender, CustomColumnDisplayTextEventArgs e);

    public class CustomColumnDisplayTextEventArgs : EventArgs
    {
        public CustomColumnDisplayTextEventArgs(int listSourceRowIndex, string displayText)
        {
            ListSourceRowIndex = listSourceRowIndex;
            DisplayText = displayText;
        }

        public int ListSourceRowIndex { get; private set; }
        public string DisplayText { get; set; }
    }
}

namespace DevExpress.XtraGrid.Views.Grid
{
    public class GridOptionsView
    {
        public bool ShowGroupPanel { get; set; }
    }

    public class IndicatorObjectInfoArgs
    {
        public bool IsRowIndicator { get; set; }
        public string DisplayText { get; set; }
    }

    public delegate void RowIndicatorCustomDrawEventHandler(object sender, RowIndicatorCustomDrawEventArgs e);

    public class RowIndicatorCustomDrawEventArgs : EventArgs
    {
        public RowIndicatorCustomDrawEventArgs(int rowHandle)
        {
            RowHandle = rowHandle;
            Info = new IndicatorObjectInfoArgs { IsRowIndicator = true };
        }

        public int RowHandle { get; private set; }
        public IndicatorObjectInfoArgs Info { get; private set; }
    }

    /// <summary>
    /// CustomDrawRowIndicator is raised once per row when the rows are built; the text it sets
    /// becomes the row header.
    /// </summary>
    public class GridView : BaseView
    {
        public GridView()
        {
            Columns = new List<GridColumn>();
            OptionsView = new GridOptionsView();
        }

        public List<GridColumn> Columns { get; private set; }
        public GridControl GridControl { get; set; }
        public int IndicatorWidth { get; set; }
        public string Name { get; set; }
        public GridOptionsView OptionsView { get; private set; }

        public event CellValueChangedEventHandler CellValueChanged;
        public event CellValueChangedEventHandler CellValueChanging;
        public event CustomColumnDisplayTextEventHandler CustomColumnDisplayText;
        public event RowIndicatorCustomDrawEventHandler CustomDrawRowIndicator;

        internal string DisplayText(int row, string text)
        {
            var args = new CustomColumnDisplayTextEventArgs(row, text);
            if (CustomColumnDisplayText != null)
            {
                CustomColumnDisplayText(this, args);
            }
            return args.DisplayText;
        }

        internal string RowIndicatorText(int row)
        {
            var args = new RowIndicatorCustomDrawEventArgs(row);
            if (CustomDrawRowIndicator != null)
            {
                CustomDrawRowIndicator(this, args);
            }
            return args.Info.DisplayText;
        }

        internal void RaiseCellValue(bool changing, int row, object value)
        {
            CellValueChangedEventHandler handler = changing ? CellValueChanging : CellValueChanged;
            if (handler != null)
            {
                handler(this, new CellValueChangedEventArgs(row, value));
            }
        }
    }
}
