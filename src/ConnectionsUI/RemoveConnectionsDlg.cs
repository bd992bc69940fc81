/*
 * Shows a modal dialog listing connections that reference a deleted object and removes the ones
 * the user leaves checked. ShowRemovedConnectionsDialog handles a named-parameter event: it reads
 * a document serial and connection ids, finds the document, and shows the dialog over the main
 * window. The constructor turns each id into a grid row, and OkBtn_Click reads the same rows back
 * to decide which connections to remove from that document.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using ConnectionsUI.ConnectionsSDK;
using Eto.Drawing;
using Eto.Forms;
using Rhino;
using Rhino.Collections;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Resources;
using Rhino.Runtime;
using Rhino.UI;
using Assets = Rhino.Resources.Assets.Rhino;

namespace ConnectionsUI
{
  class RemoveConnectionsDlg : Dialog
  {
    readonly Label instructionsLabel;
    readonly GridView connectionsView;
    readonly ObservableCollection<GridItem> connectionItems = new ObservableCollection<GridItem>();
    readonly Button okBtn;
    readonly Button cancelBtn;
    readonly RhinoDoc doc;
    public RemoveConnectionsDlg(
      Guid[] idsToCheck,
      RhinoDoc doc)
    {
      instructionsLabel = new Label();
      connectionsView = new GridView();
      okBtn = new Button();
      cancelBtn = new Button();

      Title = "Remove Connections";
      Icon = Assets.Eto.Icons.TryGet(ResourceIds.ConnectionsWindowsSvg, new Size(32, 32));

      this.doc = doc;

      instructionsLabel.Text = "These connections reference a deleted object. Select those to delete.";

      // CheckBoxCell(0) binds to index 0 of each row's values, the editable delete flag that
      // OkBtn_Click reads back.
      connectionsView.Columns.Add(new GridColumn
      {
        DataCell = new CheckBoxCell(0),
        HeaderText = "Delete",
        Editable = true
      });
      connectionsView.Columns.Add(new GridColumn
      {
        DataCell = new TextBoxCell(1),
        HeaderText = "Connection",
        Editable = false,
        Expand = true
      });

      Content = new TableLayout
      {
        Padding = new Padding(2), Spacing = new Size(5, 5), Rows =
        {
          new TableRow(instructionsLabel),
          new TableRow(connectionsView),
          new TableRow(
            new TableLayout
            {
              Padding = new Padding(2), Spacing = new Size(5, 5), Rows =
              {
                new TableRow(new TableCell(cancelBtn, true), new TableCell(okBtn, true))
              }
            })
        }
      };

      okBtn.Text = "OK";
      cancelBtn.Text = "Cancel";
      okBtn.Click += OkBtn_Click;
      cancelBtn.Click += CancelBtn_Click;

      var cons = new Connections(doc);

      foreach (var id in idsToCheck)
      {
        // Ids for which FromId returns null are skipped, so they never appear as rows.
        var con = cons.FromId(id);
        if (con != null)
          connectionItems.Add(new GridItem(new object[]
          {
            true, con.Name, con.Id
          }));
      }

      connectionsView.DataStore = connectionItems;
    }

    void CancelBtn_Click(object sender, EventArgs e)
    {
      // Cancel closes without removing anything.
      Close();
    }

    void OkBtn_Click(object sender, EventArgs e)
    {
      var cons = new Connections(doc);

      foreach (var item in connectionItems)
      {
        // Values is cast back to the object[] built in the constructor. A row is removed only when
        // index 0 is true and index 2 is a Guid.
        var o = ((object[])item.Values)[0];
        if (o is bool isSelected)
        {
          o = ((object[])item.Values)[2];
          if (o is Guid id && isSelected)
          {
            cons.Remove(id);
          }
        }
      }

      Close();
    }

    public static void ShowRemovedConnectionsDialog(
      object sender,
      NamedParametersEventArgs args)
    {
      // Returns silently if the serial is missing, and 131 also skips the dialog when no document
      // matches it.
      if (!args.TryGetUnsignedInt(
        "docSerial", out var serialNumber))
        return;

      var doc = RhinoDoc.FromRuntimeSerialNumber(serialNumber);

      if (args.TryGetGuids("connectionIds", out var ids)
          && doc != null)
      {
        var d = new RemoveConnectionsDlg(ids, doc);
        // ShowModal blocks until OK or Cancel closes the dialog.
        d.ShowModal(RhinoEtoApp.MainWindow);
      }
    }
  }
}
