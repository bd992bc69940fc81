using System;
using System.IO;
using System.Windows.Forms;
using ConnectionsUI;
using Rhino;
using Rhino.PlugIns;

namespace ConnectionsHost
{
  static class Program
  {
    // Loads the plug-in as the host does, opens one document and shows the window.
    // A script file given as argument is run line by line first.
    [STAThread]
    static void Main(string[] args)
    {
      PlugIn.LoadPlugIn(typeof(ConnectionsUIPlugIn).Assembly);
      var window = new HostWindow(RhinoDoc.Create(null));
      if (args.Length > 0)
      {
        foreach (var line in File.ReadAllLines(args[0]))
          window.Execute(line);
      }
      if (!window.Exited)
        Application.Run(window.Form);
    }
  }
}
