/*
 * A dockable panel that lists one document's connections in an editable grid. Beside the grid is
 * an area that shows the editor registered for the selected connection's type, plus a button that
 * shows its widget. PanelShown records the document serial number, subscribes to connection and
 * control events, and rebuilds the list; PanelHidden and PanelClosing only unsubscribe. Add,
 * remove and change events keep the rows and the active editor up to date. Delete removes the
 * selected connection, and the add button lists the registered commands. ConnectionsDisplayConduit
 * reads SelectedConnection to choose what to highlight.
 */
using System;
using ConnectionsUI.ConnectionsSDK;
using Eto.Drawing;
using Eto.Forms;
using Rhino;
using Rhino.UI;
using Rhino.UI.Controls;
using System.Collections.ObjectModel;
using System.Runtime.InteropServices;

namespace ConnectionsUI
{
  /// <summary>
  /// One grid row. Setting Name renames the matching connection as well as the row.
  /// </summary>
  public class ConnectionsManagerItem
  {
    public Guid ConnectionId = Guid.Empty;
    private string name = "";
    public string Name
    {
      get
      {
        return name;
      }
      set
      {
        // The lookup uses the DocSerial and ConnectionId already on the item. If no connection is
        // found, only the local name changes.
        var connections = new Connections(DocSerial);
        var connection = connections.FromId(this.ConnectionId);
        if (connection is not null)
          connection.Name = value;
        name = value;
      }
    }
    public Guid TypeId = Guid.Empty;

    public Image Image;

    public uint DocSerial;
  }

  /// <summary>
  /// A fixed Guid that identifies this panel type to Rhino's panel system.
  /// </summary>
  [Guid("4A985C3A-AD29-4F8D-927F-6629DD8D355A")]
  public class ConnectionsPanel : Panel, IPanel
  {
    private GridView connectionsView;
    private ObservableCollection<ConnectionsManagerItem> connectionsCollection;
    private Panel connectionUiHolder;
    private Button showWidgetButton;
    ImageButton addConnectionButton;

    private const int connectionIconSize = 18;

    private ConnectionPanel? activePanel = null;

    /// <summary>
    /// SelectedRow is -1 when nothing is selected, and this then returns Guid.Empty, which callers
    /// treat as no selection.
    /// </summary>
    public Guid SelectedConnection
    {
      get
      {
        if (connectionsView.SelectedRow != -1)
          return connectionsCollection[connectionsView.SelectedRow].ConnectionId;
        else
          return Guid.Empty;
      }
    }

    public ConnectionsPanel()
    {
      this.connectionsView = new GridView();
      this.connectionsCollection = new ObservableCollection<ConnectionsManagerItem>();
      this.connectionUiHolder = new Panel();
      this.showWidgetButton = new Button();
      this.addConnectionButton = new ImageButton();

      connectionsView.AllowMultipleSelection = false;
      connectionsView.ShowHeader = false;
      // A single editable column. Edited text goes through the setter lambda to
      // ConnectionsManagerItem.Name, which renames the connection itself.
      connectionsView.Columns.Add(new GridColumn
      {
        DataCell = new ImageTextCell
        {
          TextBinding = Binding.Delegate<ConnectionsManagerItem, string>(c => c.Name, (c, s) => c.Name = s),
          ImageBinding = Binding.Delegate<ConnectionsManagerItem, Image>(c => c.Image, null)
        },
        Expand = true,
        Editable = true,
        Sortable = false,
      });

      // Binding to an ObservableCollection lets rows appear and disappear as items are added to or
      // removed from connectionsCollection.
      connectionsView.DataStore = connectionsCollection;

      addConnectionButton.Image = Rhino.Resources.Assets.Rhino.Eto.Bitmaps.Get(Rhino.Resources.ResourceIds.AddItemPng);

      showWidgetButton.Text = "Show widget";
      // Stays disabled until a selected connection reports SupportsWidget.
      showWidgetButton.Enabled = false;

      connectionsView.Width = 200;

      var layout = new TableLayout()
      {
        Padding = 2,
        Spacing = new Size(5, 5),
        Rows = {
          new TableRow(showWidgetButton),
          new TableRow(connectionUiHolder) }
      };

      var viewLayout = new TableLayout()
      {
        Padding = 2,
        Spacing = new Size(5, 5),
        Rows = {
          new TableRow(
            new TableLayout
            {
              Padding = 2,
              Spacing = new Size(5, 5),
              Rows =
              {
                new TableRow(addConnectionButton, null),
              }
            },
            null),
          new TableRow(connectionsView, layout)
        },
      };

      this.Content = viewLayout;
    }

    bool eventWatchersAttached = false;
    /// <summary>
    /// The flag makes attaching and detaching idempotent. Repeated PanelShown calls therefore never
    /// subscribe a handler twice, which would run it twice per event.
    /// </summary>
    private void AttachEventWatchers(bool attach)
    {
      if (attach && !eventWatchersAttached)
      {
        ConnectionsEventWatcher.OnConnectionAdded += ConnectionsEventWatcher_OnConnectionAdded;
        ConnectionsEventWatcher.OnConnectionRemoved += ConnectionsEventWatcher_OnConnectionRemoved;
        ConnectionsEventWatcher.OnConnectionChanged += ConnectionsEventWatcher_OnConnectionChanged;
        connectionsView.SelectionChanged += ConnectionsView_SelectionChanged;
        connectionsView.KeyDown += ConnectionsView_KeyDown;
        showWidgetButton.Click += ShowWidgetButton_Click;
        addConnectionButton.Click += AddConnectionButton_Click;

        eventWatchersAttached = true;
      }
      else if (!attach && eventWatchersAttached)
      {
        ConnectionsEventWatcher.OnConnectionAdded -= ConnectionsEventWatcher_OnConnectionAdded;
        ConnectionsEventWatcher.OnConnectionRemoved -= ConnectionsEventWatcher_OnConnectionRemoved;
        ConnectionsEventWatcher.OnConnectionChanged -= ConnectionsEventWatcher_OnConnectionChanged;
        connectionsView.SelectionChanged -= ConnectionsView_SelectionChanged;
        connectionsView.KeyDown -= ConnectionsView_KeyDown;
        showWidgetButton.Click -= ShowWidgetButton_Click;
        addConnectionButton.Click -= AddConnectionButton_Click;

        eventWatchersAttached = false;
      }
    }

    private void AddConnectionButton_Click(object? sender, EventArgs e)
    {
      // A new menu is built on each click from the current registry. Each item is labelled with
      // the connection name and runs its command string as a script in this panel's document.
      var commands = ConnectionPanels.GetCommands();
      var menu = new ContextMenu();

      foreach (var command in commands)
      {
        var menuItem = new ButtonMenuItem((_, _) =>
        {
          RhinoApp.RunScript(docSerialNumber, command.Value, true);
        });
        menuItem.Text = command.Key;
        menu.Items.Add(menuItem);
      }

      menu.Show();
    }

    /// <summary>
    /// Removes the first row whose id matches and stops there. Nothing happens if the id is not
    /// listed.
    /// </summary>
    private void ConnectionsEventWatcher_OnConnectionRemoved(object sender, ConnectionsEventArgs e)
    {
      for (int i = 0; i < connectionsCollection.Count; i++)
      {
        var item = connectionsCollection[i];
        if (item.ConnectionId == e.Connection.Id)
        {
          connectionsCollection.RemoveAt(i);
          break;
        }
      }
    }

    private void ConnectionsView_KeyDown(object? sender, KeyEventArgs e)
    {
      var id = this.SelectedConnection;

      // Only the connection is removed here. Its grid row goes away when OnConnectionRemoved finds
      // a matching id.
      if (id != Guid.Empty && e.Key == Keys.Delete)
      {
        var connections = new Connections(docSerialNumber);
        connections.Remove(id);
      }
    }

    private void ConnectionsEventWatcher_OnConnectionChanged(object sender, ConnectionEventArgs e)
    {
      // Only the selected connection's editor is refreshed; changes to other connections leave the
      // editor alone.
      if (this.SelectedConnection == e.Connection.Id)
      {
        activePanel?.SetConnection(e.Connection);
      }
    }

    private void ShowWidgetButton_Click(object? sender, EventArgs e)
    {
      var row = connectionsView.SelectedRow;

      if (row != -1)
      {
        var item = connectionsCollection[row];
        var connections = new Connections(docSerialNumber);
        var connection = connections.FromId(item.ConnectionId);

        if (connection is not null)
        {
          // Redrawing afterward makes the widget appear in the views.
          connection.ShowWidget();
          var doc = RhinoDoc.FromRuntimeSerialNumber(docSerialNumber);
          doc?.Views.Redraw();
        }
      }
    }

    private void ConnectionsView_SelectionChanged(object sender, EventArgs e)
    {
      var row = connectionsView.SelectedRow;
      var rowSelected = row != -1;
      // Reset first, so that an unregistered type or a missing connection leaves the editor area
      // empty and the widget button off.
      showWidgetButton.Enabled = false;

      activePanel = null;

      if (rowSelected)
      {
        var item = connectionsCollection[row];
        var connections = new Connections(docSerialNumber);
        var connection = connections.FromId(item.ConnectionId);
        var panel = ConnectionPanels.GetPanelForType(item.TypeId);

        if (panel is not null && connection is not null)
        {
          // Editor instances come from the shared registry, so one object serves every connection
          // of its type and is re-targeted through SetConnection.
          activePanel = panel;
          activePanel.SetConnection(connection);
          showWidgetButton.Enabled = connection.SupportsWidget;
        }
      }

      connectionUiHolder.Content = activePanel;
      var rhinoDoc = RhinoDoc.FromRuntimeSerialNumber(docSerialNumber);
      // Redraw so the display conduit highlights the newly selected connection.
      rhinoDoc?.Views.Redraw();
    }

    private void ConnectionsEventWatcher_OnConnectionAdded(object sender, ConnectionsEventArgs e)
    {
      // Connections from other documents are ignored. The icon is rendered at 18 by 18 and
      // converted to an Eto image.
      if (e.Connections.DocSerialNumber == docSerialNumber)
      {
        var item = new ConnectionsManagerItem
        {
          ConnectionId = e.Connection.Id,
          Name = e.Connection.Name,
          TypeId = e.Connection.TypeId,
          DocSerial = docSerialNumber,
          Image = EtoExtensions.ToEto(e.Connection.GetIcon(new System.Drawing.Size(connectionIconSize, connectionIconSize))),
        };

        connectionsCollection.Add(item);
      }
    }

    /// <summary>
    /// Serial number of the document whose connections are listed. Each IPanel callback sets it
    /// before anything else.
    /// </summary>
    uint docSerialNumber;
    private void BuildCollection()
    {
      // Clearing first keeps the list from doubling each time the panel is shown again.
      connectionsCollection.Clear();

      foreach (var connection in new Connections(docSerialNumber))
      {
        var item = new ConnectionsManagerItem
        {
          ConnectionId = connection.Id,
          Name = connection.Name,
          TypeId = connection.TypeId,
          DocSerial = docSerialNumber,
          Image = EtoExtensions.ToEto(connection.GetIcon(new System.Drawing.Size(connectionIconSize, connectionIconSize))),
        };

        connectionsCollection.Add(item);
      }
    }

    public void PanelClosing(uint documentSerialNumber, bool onCloseDocument)
    {
      docSerialNumber = documentSerialNumber;
      // Only unsubscribes; the rows already listed stay in the collection.
      AttachEventWatchers(false);
    }

    public void PanelHidden(uint documentSerialNumber, ShowPanelReason reason)
    {
      docSerialNumber = documentSerialNumber;
      AttachEventWatchers(false);
    }

    public void PanelShown(uint documentSerialNumber, ShowPanelReason reason)
    {
      docSerialNumber = documentSerialNumber;
      AttachEventWatchers(true);
      BuildCollection();
    }
  }
}
