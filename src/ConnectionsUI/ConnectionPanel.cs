/*
 * Base class for per-type connection editors. SetConnection stores the connection's document
 * serial number and id, then hands the connection to the subclass's ConnectionToUi. Later edits go
 * through UpdateConnection, which finds the connection again from those stored values.
 */
using System;
using ConnectionsUI.ConnectionsSDK;
using Eto.Forms;

namespace ConnectionsUI
{
  public abstract class ConnectionPanel : Panel
  {
    private Guid connectionId = Guid.Empty;
    private uint docSerialNumber;

    protected abstract void ConnectionToUi(Connection connection);

    public void SetConnection(Connection connection)
    {
      docSerialNumber = connection.DocSerialNumber;
      connectionId = connection.Id;
      ConnectionToUi(connection);
    }

    /// <summary>
    /// Returns false without running action when no connection has the stored id or it is not of
    /// type T. Otherwise it applies the action and then solves the document's connections. Before
    /// SetConnection is called the stored id is Guid.Empty.
    /// </summary>
    protected bool UpdateConnection<T>(Action<T> action) where T : Connection
    {
      var connections = new Connections(docSerialNumber);
      var connection = connections.FromId(connectionId) as T;

      if (connection is not null)
      {
        action(connection);
        connections.Solve();
        return true;
      }
      else
      {
        return false;
      }
    }
  }
}
