// Stand-in for Eto.Forms: the controls ConnectionsUI uses, each a real System.Windows.Forms control.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using Eto.Drawing;
using WF = System.Windows.Forms;

namespace Eto.Forms
{
  public class Control
  {
    public WF.Control ControlObject { get; }
    protected Control(WF.Control control) { ControlObject = control; }
    public bool Enabled { get => ControlObject.Enabled; set => ControlObject.Enabled = value; }
    public int Width { get => ControlObject.Width; set => ControlObject.Width = value; }
  }

  public class Panel : Control
  {
    Control content;
    public Panel() : base(new WF.Panel { AutoSize = true, Dock = WF.DockStyle.Fill }) { }
    public Control Content
    {
      get => content;
      set
      {
        content = value;
        ControlObject.Controls.Clear();
        if (value != null)
        {
          value.ControlObject.Dock = WF.DockStyle.Fill;
          ControlObject.Controls.Add(value.ControlObject);
        }
      }
    }
  }

  public class Label : Control
  {
    public Label() : base(new WF.Label { AutoSize = true }) { }
    public string Text { get => ControlObject.Text; set => ControlObject.Text = value; }
  }

  public class Button : Control
  {
    public Button() : base(new WF.Button { AutoSize = true })
    {
      ControlObject.Click += (s, e) => Click?.Invoke(this, EventArgs.Empty);
    }
    public string Text { get => ControlObject.Text; set => ControlObject.Text = value; }
    public event EventHandler<EventArgs> Click;
  }

  /// <summary>
  /// Only Delete is told apart here: the grid's KeyDown reports any other key as None, whereas Eto
  /// passes the actual key.
  /// </summary>
  public enum Keys { None, Delete }

  public class KeyEventArgs : EventArgs
  {
    public KeyEventArgs(Keys key) { Key = key; }
    public Keys Key { get; }
  }

  public class TableCell
  {
    public Control Control;
    /// <summary>
    /// ScaleWidth is never read by this layout and no column style is added, whereas Eto gives a
    /// scaled column the spare width.
    /// </summary>
    public bool ScaleWidth;
    public TableCell(Control control, bool scaleWidth = false) { Control = control; ScaleWidth = scaleWidth; }
    public static implicit operator TableCell(Control control) => new TableCell(control);
  }

  public class TableRow
  {
    public List<TableCell> Cells { get; }
    public TableRow(params TableCell[] cells) { Cells = cells.ToList(); }
  }

  public class TableLayout : Control
  {
    public TableLayout() : base(new WF.TableLayoutPanel { AutoSize = true })
    {
      Rows.CollectionChanged += (s, e) => Layout();
    }

    WF.TableLayoutPanel Table => (WF.TableLayoutPanel)ControlObject;
    public ObservableCollection<TableRow> Rows { get; } = new ObservableCollection<TableRow>();
    public Padding Padding { set => Table.Padding = value.ToWinForms(); }
    public Size Spacing { get; set; }

    // A null row or cell takes the spare room, as in Eto.
    void Layout()
    {
      Table.SuspendLayout();
      Table.Controls.Clear();
      Table.RowStyles.Clear();
      Table.ColumnStyles.Clear();
      Table.RowCount = Rows.Count;
      Table.ColumnCount = Math.Max(1, Rows.Max(r => r?.Cells.Count ?? 0));
      for (int i = 0; i < Rows.Count; i++)
      {
        var row = Rows[i];
        Table.RowStyles.Add(row == null ? new WF.RowStyle(WF.SizeType.Percent, 100) : new WF.RowStyle(WF.SizeType.AutoSize));
        for (int j = 0; row != null && j < row.Cells.Count; j++)
        {
          var control = row.Cells[j]?.Control?.ControlObject;
          if (control == null)
            continue;
          // Spacing becomes half a margin on each side of every control, so half of it also lines
          // the table's outer edge; Eto puts spacing only between cells.
          control.Margin = new WF.Padding(Spacing.Width / 2, Spacing.Height / 2, Spacing.Width / 2, Spacing.Height / 2);
          control.Dock = control is WF.Button ? WF.DockStyle.None : WF.DockStyle.Fill;
          Table.Controls.Add(control, j, i);
        }
      }
      Table.ResumeLayout();
    }
  }

  public interface IIndirectBinding<T>
  {
    T GetValue(object item);
    void SetValue(object item, T value);
  }

  public static class Binding
  {
    class DelegateBinding<T, TValue> : IIndirectBinding<TValue>
    {
      public Func<T, TValue> Get;
      public Action<T, TValue> Set;
      public TValue GetValue(object item) => Get((T)item);
      public void SetValue(object item, TValue value) => Set?.Invoke((T)item, value);
    }

    public static IIndirectBinding<TValue> Delegate<T, TValue>(Func<T, TValue> getValue, Action<T, TValue> setValue) =>
      new DelegateBinding<T, TValue> { Get = getValue, Set = setValue };
  }

  public abstract class Cell
  {
    internal abstract WF.DataGridViewColumn[] CreateColumns();
    internal abstract object GetValue(object item, int column);
    internal abstract void SetValue(object item, int column, object value);
  }

  public class ImageTextCell : Cell
  {
    public IIndirectBinding<string> TextBinding { get; set; }
    public IIndirectBinding<Image> ImageBinding { get; set; }
    internal override WF.DataGridViewColumn[] CreateColumns() => new WF.DataGridViewColumn[]
    {
      new WF.DataGridViewImageColumn { Width = 24, ReadOnly = true, DefaultCellStyle = { NullValue = null } },
      new WF.DataGridViewTextBoxColumn()
    };
    internal override object GetValue(object item, int column) =>
      column == 0 ? ImageBinding?.GetValue(item)?.ControlObject : (object)TextBinding?.GetValue(item);
    internal override void SetValue(object item, int column, object value)
    {
      if (column == 1)
        TextBinding?.SetValue(item, value as string ?? "");
    }
  }

  public class GridItem
  {
    public GridItem(params object[] values) { Values = values; }
    public object Values { get; set; }
  }

  public class CheckBoxCell : Cell
  {
    readonly int index;
    public CheckBoxCell(int column) { index = column; }
    internal override WF.DataGridViewColumn[] CreateColumns() => new WF.DataGridViewColumn[] { new WF.DataGridViewCheckBoxColumn() };
    internal override object GetValue(object item, int column) => ((object[])((GridItem)item).Values)[index];
    internal override void SetValue(object item, int column, object value) => ((object[])((GridItem)item).Values)[index] = value is bool b && b;
  }

  public class TextBoxCell : Cell
  {
    readonly int index;
    public TextBoxCell(int column) { index = column; }
    internal override WF.DataGridViewColumn[] CreateColumns() => new WF.DataGridViewColumn[] { new WF.DataGridViewTextBoxColumn() };
    internal override object GetValue(object item, int column) => ((object[])((GridItem)item).Values)[index];
    internal override void SetValue(object item, int column, object value) => ((object[])((GridItem)item).Values)[index] = value;
  }

  public class GridColumn
  {
    public Cell DataCell { get; set; }
    public string HeaderText { get; set; }
    public bool Editable { get; set; }
    public bool Expand { get; set; }
    public bool Sortable { get; set; }
  }

  public class GridView : Control
  {
    readonly List<(GridColumn column, int part)> parts = new List<(GridColumn, int)>();
    IEnumerable dataStore;
    List<object> items = new List<object>();

    public GridView() : base(new WF.DataGridView
    {
      AllowUserToAddRows = false, AllowUserToDeleteRows = false, RowHeadersVisible = false,
      SelectionMode = WF.DataGridViewSelectionMode.FullRowSelect, AutoGenerateColumns = false,
      EditMode = WF.DataGridViewEditMode.EditOnKeystrokeOrF2, MinimumSize = new System.Drawing.Size(100, 120)
    })
    {
      Columns = new ColumnCollection { Owner = this };
      Grid.SelectionChanged += (s, e) => SelectionChanged?.Invoke(this, EventArgs.Empty);
      Grid.CellValueChanged += Grid_CellValueChanged;
      Grid.CurrentCellDirtyStateChanged += (s, e) =>
      {
        if (Grid.CurrentCell is WF.DataGridViewCheckBoxCell)
          Grid.CommitEdit(WF.DataGridViewDataErrorContexts.Commit);
      };
      Grid.KeyDown += (s, e) => KeyDown?.Invoke(this, new KeyEventArgs(e.KeyCode == WF.Keys.Delete ? Keys.Delete : Keys.None));
    }

    WF.DataGridView Grid => (WF.DataGridView)ControlObject;
    public ColumnCollection Columns { get; }
    public bool AllowMultipleSelection { set => Grid.MultiSelect = value; }
    public bool ShowHeader { set => Grid.ColumnHeadersVisible = value; }
    public int SelectedRow => Grid.SelectedRows.Count > 0 ? Grid.SelectedRows[0].Index : -1;
    public event EventHandler<EventArgs> SelectionChanged;
    public event EventHandler<KeyEventArgs> KeyDown;

    public class ColumnCollection
    {
      internal GridView Owner;
      public void Add(GridColumn column) => Owner.AddColumn(column);
    }

    void AddColumn(GridColumn column)
    {
      var columns = column.DataCell.CreateColumns();
      for (int i = 0; i < columns.Length; i++)
      {
        columns[i].HeaderText = i == columns.Length - 1 ? column.HeaderText : "";
        columns[i].ReadOnly |= !column.Editable;
        columns[i].SortMode = WF.DataGridViewColumnSortMode.NotSortable;
        if (column.Expand && i == columns.Length - 1)
          columns[i].AutoSizeMode = WF.DataGridViewAutoSizeColumnMode.Fill;
        parts.Add((column, i));
        Grid.Columns.Add(columns[i]);
      }
    }

    public IEnumerable DataStore
    {
      get => dataStore;
      set
      {
        if (dataStore is INotifyCollectionChanged old)
          old.CollectionChanged -= DataStore_CollectionChanged;
        dataStore = value;
        if (dataStore is INotifyCollectionChanged notify)
          notify.CollectionChanged += DataStore_CollectionChanged;
        Reload();
      }
    }

    void DataStore_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e) => Reload();

    bool loading;
    void Reload()
    {
      loading = true;
      items = dataStore?.Cast<object>().ToList() ?? new List<object>();
      Grid.Rows.Clear();
      foreach (var item in items)
        Grid.Rows.Add(parts.Select(p => p.column.DataCell.GetValue(item, p.part)).ToArray());
      Grid.ClearSelection();
      loading = false;
      SelectionChanged?.Invoke(this, EventArgs.Empty);
    }

    void Grid_CellValueChanged(object sender, WF.DataGridViewCellEventArgs e)
    {
      if (loading || e.RowIndex < 0 || e.RowIndex >= items.Count)
        return;
      var part = parts[e.ColumnIndex];
      part.column.DataCell.SetValue(items[e.RowIndex], part.part, Grid.Rows[e.RowIndex].Cells[e.ColumnIndex].Value);
    }
  }

  public class Window : Control
  {
    protected Window(WF.Form form) : base(form) { }
    protected WF.Form Form => (WF.Form)ControlObject;
    public string Title { get => Form.Text; set => Form.Text = value; }
    public Icon Icon { set { if (value?.ControlObject is System.Drawing.Bitmap b) Form.Icon = System.Drawing.Icon.FromHandle(b.GetHicon()); } }
    Control content;
    public Control Content
    {
      get => content;
      set
      {
        content = value;
        Form.Controls.Clear();
        value.ControlObject.Dock = WF.DockStyle.Fill;
        Form.Controls.Add(value.ControlObject);
      }
    }
    public void Close() => Form.Close();
  }

  public class Form : Window
  {
    public Form() : base(new WF.Form()) { }
  }

  public class Dialog : Window
  {
    /// <summary>
    /// Every dialog opens at a fixed 420 by 300 pixels, whereas Eto sizes a dialog to its content
    /// when no size is given.
    /// </summary>
    public Dialog() : base(new WF.Form { StartPosition = WF.FormStartPosition.CenterParent, Width = 420, Height = 300 }) { }
    public void ShowModal(Control owner)
    {
      if (owner?.ControlObject is WF.Form parent)
        Form.ShowDialog(parent);
      else
        Form.ShowDialog();
    }
  }

  public abstract class MenuItem
  {
    internal abstract WF.ToolStripItem Item { get; }
  }

  public class ButtonMenuItem : MenuItem
  {
    readonly WF.ToolStripMenuItem item = new WF.ToolStripMenuItem();
    // The handler runs once the menu's click has returned, so a command it starts finds the menu closed.
    public ButtonMenuItem(EventHandler<EventArgs> click) { item.Click += (s, e) => item.Owner.BeginInvoke((Action)(() => click(this, EventArgs.Empty))); }
    public string Text { get => item.Text; set => item.Text = value; }
    internal override WF.ToolStripItem Item => item;
  }

  public class ContextMenu
  {
    public WF.ContextMenuStrip ControlObject { get; } = new WF.ContextMenuStrip();
    public ContextMenu() { Items = new MenuItemCollection { Menu = this }; }
    public MenuItemCollection Items { get; }
    internal static ContextMenu LastShown; // for the tests, which pick from the menu shown
    public void Show()
    {
      LastShown = this;
      ControlObject.Show(WF.Cursor.Position);
    }

    public class MenuItemCollection
    {
      internal ContextMenu Menu;
      public void Add(MenuItem item) => Menu.ControlObject.Items.Add(item.Item);
    }
  }
}
