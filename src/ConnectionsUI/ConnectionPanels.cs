/*
 * A process-wide static registry with two parts. The first holds one shared editor panel per
 * connection type id and is looked up when a connection is selected. The second maps connection
 * display names to command strings and supplies the items of the add-connection menu.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ConnectionsUI.ConnectionsSDK;

namespace ConnectionsUI
{
  public static class ConnectionPanels
  {
    private static Dictionary<Guid, ConnectionPanel> panels = new Dictionary<Guid, ConnectionPanel>();

    private static Dictionary<string, string> commands = new ();

    public static void RegisterPanel(Guid connectionTypeId, ConnectionPanel panel)
    {
      // Null panels are ignored. Dictionary.Add throws if a type id is registered twice.
      if (panel is not null)
        panels.Add(connectionTypeId, panel);
    }

    public static ConnectionPanel? GetPanelForType(Guid connectionTypeId)
    {
      if (panels.TryGetValue(connectionTypeId, out var panel))
        return panel;
      else
        return null;
    }

    public static void AddCommand(string connectionName, string commandName)
    {
      // Assigning by key means a name that is added again replaces its earlier command.
      commands[connectionName] = commandName;
    }

    public static KeyValuePair<string, string>[] GetCommands()
    {
      return commands.ToArray();
    }
  }
}
