/*
 * Loads at Rhino startup and wires up the connections feature. It registers named callbacks that
 * expose the Kangaroo wrapper functions and two UI helpers by string name, and hooks the native
 * connection event watcher. It then pairs each connection type id with a panel object and each
 * command with a display label, and registers the per-document Connections panel. The static
 * Instance is set in the constructor, so it is available before OnLoad runs, and GetSvgString
 * answers name-based requests for SVG icons.
 */
using ConnectionsUI.Commands;
using Rhino;
using Rhino.PlugIns;
using Rhino.Runtime;
using Rhino.UI;
using Rhino.UI.Controls;
using Rhino.UI.Forms;
using System.Reflection;

namespace ConnectionsUI
{
    public class ConnectionsUIPlugIn : Rhino.PlugIns.PlugIn
    {
        /// <summary>
        /// Holds the display conduit created near the end of OnLoad; it is null until then.
        /// </summary>
        private ConnectionsDisplayConduit conduit;
        public ConnectionsUIPlugIn()
        {
            // Captures the plug-in object so other code can reach it through the static Instance;
            // a later construction would replace it.
            Instance = this;
        }

        public static ConnectionsUIPlugIn Instance { get; private set; }
        /// <summary>
        /// Runs the registrations in order: named callbacks first, then the per-type panels, then
        /// the command labels, then the Connections panel and the conduit, and only then the base
        /// OnLoad, whose result is returned. If any call throws, the steps after it are not
        /// reached.
        /// </summary>
        protected override LoadReturnCode OnLoad(ref string errorMessage)
        {
            SetKangarooFunctions();
            SetUiFunctions();
            // Each connection type id is paired with one panel object created here; the eleven
            // calls cover length, angle, anchor, equal length, equal angle, tangent arc,
            // collinear, length ratio, parallel, perpendicular and on line.
            ConnectionPanels.RegisterPanel(ConnectionsSDK.Connections.LengthConnectionId, new LengthConnectionPanel());
            ConnectionPanels.RegisterPanel(ConnectionsSDK.Connections.AngleConnectionId, new AngleConnectionPanel());
            ConnectionPanels.RegisterPanel(ConnectionsSDK.Connections.AnchorConnectionId, new AnchorConnectionPanel());
            ConnectionPanels.RegisterPanel(ConnectionsSDK.Connections.EqualLengthConnectionId, new EqualLengthConnectionPanel());
            ConnectionPanels.RegisterPanel(ConnectionsSDK.Connections.EqualAngleConnectionId, new EqualAngleConnectionPanel());
            ConnectionPanels.RegisterPanel(ConnectionsSDK.Connections.TangentArcConnectionId, new TangentArcConnectionPanel());
            ConnectionPanels.RegisterPanel(ConnectionsSDK.Connections.CollinearConnectionId, new CollinearConnectionPanel());
            ConnectionPanels.RegisterPanel(ConnectionsSDK.Connections.LengthRatioConnectionId, new LengthRatioConnectionPanel());
            ConnectionPanels.RegisterPanel(ConnectionsSDK.Connections.ParallelConnectionId, new ParallelConnectionPanel());
            ConnectionPanels.RegisterPanel(ConnectionsSDK.Connections.PerpendicularConnectionId, new PerpendicularConnectionPanel());
            ConnectionPanels.RegisterPanel(ConnectionsSDK.Connections.OnLineConnectionId, new OnLineConnectionPanel());
            // Pairs a display label with the English name of the matching connection command, one
            // for each panel type registered above.
            ConnectionPanels.AddCommand("Length", LengthConnectionCmd.Instance.EnglishName);
            ConnectionPanels.AddCommand("Angle", AngleConnectionCmd.Instance.EnglishName);
            ConnectionPanels.AddCommand("Anchor", AnchorConnectionCmd.Instance.EnglishName);
            ConnectionPanels.AddCommand("Equal Length", EqualLengthConnectionCmd.Instance.EnglishName);
            ConnectionPanels.AddCommand("Equal Angle", EqualAngleConnectionCmd.Instance.EnglishName);
            ConnectionPanels.AddCommand("Tangent Arc", TangentArcConnectionCmd.Instance.EnglishName);
            ConnectionPanels.AddCommand("Collinear", CollinearConnectionCmd.Instance.EnglishName);
            ConnectionPanels.AddCommand("Length Ratio", LengthRatioConnectionCmd.Instance.EnglishName);
            ConnectionPanels.AddCommand("Parallel", ParallelConnectionCmd.Instance.EnglishName);
            ConnectionPanels.AddCommand("Perpendicular", PerpendicularConnectionCmd.Instance.EnglishName);
            ConnectionPanels.AddCommand("On Line", OnLineConnectionCmd.Instance.EnglishName);
            // PanelType.PerDoc makes Rhino keep a separate Connections panel instance for each
            // open document; the icon comes from Rhino's built-in resource ids.
            Panels.RegisterPanel(this, typeof(ConnectionsPanel), "Connections", null, Rhino.Resources.ResourceIds.ConnectionsWindowsSvg, PanelType.PerDoc);
            // The conduit is created last, after every callback, panel and command label is
            // registered.
            conduit = new ConnectionsDisplayConduit();
            return base.OnLoad(ref errorMessage);
        }

        /// <summary>
        /// Makes the remove-connections dialog reachable through the callback name below, so code
        /// holding only that string can open it.
        /// </summary>
        private void SetUiFunctions()
        {
            HostUtils.RegisterNamedCallback("Connections.ShowRemoveConnectionsDlg", RemoveConnectionsDlg.ShowRemovedConnectionsDialog);
        }

        /// <summary>
        /// Asks Rhino to load the plug-in at startup rather than on first use, so the registrations
        /// in OnLoad happen as Rhino starts.
        /// </summary>
        public override PlugInLoadTime LoadTime => PlugInLoadTime.AtStartup;

        /// <summary>
        /// Registers every Kangaroo wrapper function under a fixed Kangaroo-prefixed name, adds the
        /// SVG lookup under a ConnectionsUI name, and then passes the three connection event
        /// procedures to native code. The names are plain strings, so a caller that spells one
        /// differently finds no callback, and renaming one here must be matched on the calling
        /// side.
        /// </summary>
        private void SetKangarooFunctions()
        {
            HostUtils.RegisterNamedCallback("Kangaroo.CreatePhysicalSystem", KangarooWrapper.KangarooWrapper.CreatePhysicalSystem);
            HostUtils.RegisterNamedCallback("Kangaroo.ReleasePhysicalSystem", KangarooWrapper.KangarooWrapper.ReleasePhysicalSystem);
            HostUtils.RegisterNamedCallback("Kangaroo.ReleaseGoal", KangarooWrapper.KangarooWrapper.ReleaseGoal);
            HostUtils.RegisterNamedCallback("Kangaroo.CreateLengthGoal", KangarooWrapper.KangarooWrapper.CreateLengthGoal);
            HostUtils.RegisterNamedCallback("Kangaroo.AddGoalToPhysicalSystem", KangarooWrapper.KangarooWrapper.AddGoalToPhysicalSystem);
            HostUtils.RegisterNamedCallback("Kangaroo.SolvePhysicalSystem", KangarooWrapper.KangarooWrapper.SolvePhysicalSystem);
            HostUtils.RegisterNamedCallback("Kangaroo.GetLengthGoalLine", KangarooWrapper.KangarooWrapper.GetLengthGoalLine);
            HostUtils.RegisterNamedCallback("Kangaroo.CreateAngleGoal", KangarooWrapper.KangarooWrapper.CreateAngleGoal);
            HostUtils.RegisterNamedCallback("Kangaroo.GetAngleGoalLines", KangarooWrapper.KangarooWrapper.GetAngleGoalLines);
            HostUtils.RegisterNamedCallback("Kangaroo.CreateAnchorGoal", KangarooWrapper.KangarooWrapper.CreateAnchorGoal);
            HostUtils.RegisterNamedCallback("Kangaroo.AnchorGoalGetPoint", KangarooWrapper.KangarooWrapper.AnchorGoalGetPoint);
            HostUtils.RegisterNamedCallback("Kangaroo.CreatePolylineLocatorGoal", KangarooWrapper.KangarooWrapper.CreatePolylineLocatorGoal);
            HostUtils.RegisterNamedCallback("Kangaroo.CreateLineLocatorGoal", KangarooWrapper.KangarooWrapper.CreateLineLocatorGoal);
            HostUtils.RegisterNamedCallback("Kangaroo.CreateArcLocatorGoal", KangarooWrapper.KangarooWrapper.CreateArcLocatorGoal);
            HostUtils.RegisterNamedCallback("Kangaroo.CreateMeshLocatorGoal", KangarooWrapper.KangarooWrapper.CreateMeshLocatorGoal);
            HostUtils.RegisterNamedCallback("Kangaroo.GetLocatorGoalPolyline", KangarooWrapper.KangarooWrapper.GetLocatorGoalPolyline);
            HostUtils.RegisterNamedCallback("Kangaroo.GetLocatorGoalLine", KangarooWrapper.KangarooWrapper.GetLocatorGoalLine);
            HostUtils.RegisterNamedCallback("Kangaroo.GetLocatorGoalArc", KangarooWrapper.KangarooWrapper.GetLocatorGoalArc);
            HostUtils.RegisterNamedCallback("Kangaroo.GetLocatorGoalMesh", KangarooWrapper.KangarooWrapper.GetLocatorGoalMesh);
            HostUtils.RegisterNamedCallback("Kangaroo.CreateEqualLengthGoal", KangarooWrapper.KangarooWrapper.CreateEqualLengthGoal);
            HostUtils.RegisterNamedCallback("Kangaroo.GetEqualLengthGoalLines", KangarooWrapper.KangarooWrapper.GetEqualLengthGoalLines);
            HostUtils.RegisterNamedCallback("Kangaroo.CreateEqualAngleGoal", KangarooWrapper.KangarooWrapper.CreateEqualAngleGoal);
            HostUtils.RegisterNamedCallback("Kangaroo.GetEqualAngleGoalLines", KangarooWrapper.KangarooWrapper.GetEqualAngleGoalLines);
            HostUtils.RegisterNamedCallback("Kangaroo.CreateTangentArcGoal", KangarooWrapper.KangarooWrapper.CreateTangentArcGoal);
            HostUtils.RegisterNamedCallback("Kangaroo.GetTangentArcGoalOutput", KangarooWrapper.KangarooWrapper.GetTangentArcGoalOutput);
            HostUtils.RegisterNamedCallback("Kangaroo.CreateCollinearGoal", KangarooWrapper.KangarooWrapper.CreateCollinearGoal);
            HostUtils.RegisterNamedCallback("Kangaroo.GetCollinearGoalOutput", KangarooWrapper.KangarooWrapper.GetCollinearGoalOutput);
            HostUtils.RegisterNamedCallback("Kangaroo.CreateLengthRatioGoal", KangarooWrapper.KangarooWrapper.CreateLengthRatioGoal);
            HostUtils.RegisterNamedCallback("Kangaroo.GetLengthRatioGoalOutput", KangarooWrapper.KangarooWrapper.GetLengthRatioGoalOutput);
            HostUtils.RegisterNamedCallback("Kangaroo.CreateUnsignedAngleGoal", KangarooWrapper.KangarooWrapper.CreateUnsignedAngleGoal);
            HostUtils.RegisterNamedCallback("Kangaroo.GetUnsignedAngleGoalOutput", KangarooWrapper.KangarooWrapper.GetUnsignedAngleGoalOutput);
            HostUtils.RegisterNamedCallback("Kangaroo.CreateParallelGoal", KangarooWrapper.KangarooWrapper.CreateParallelGoal);
            HostUtils.RegisterNamedCallback("Kangaroo.GetParallelGoalOutput", KangarooWrapper.KangarooWrapper.GetParallelGoalOutput);
            HostUtils.RegisterNamedCallback("Kangaroo.CreateOnLineGoal", KangarooWrapper.KangarooWrapper.CreateOnLineGoal);
            HostUtils.RegisterNamedCallback("Kangaroo.GetOnLineGoalOutput", KangarooWrapper.KangarooWrapper.GetOnLineGoalOutput);
            HostUtils.RegisterNamedCallback("ConnectionsUI.GetSvgString", GetSvgString);
            // Hands the added, removed and changed procedures to native code as event hooks, after
            // all the named callbacks above are registered.
            ConnectionNativeMethods.UnsafeNativeMethods.SetEventWatcherHooks(
                ConnectionsSDK.ConnectionsEventWatcher.ConnectionAddedProc,
                ConnectionsSDK.ConnectionsEventWatcher.ConnectionRemovedProc,
                ConnectionsSDK.ConnectionsEventWatcher.ConnectionChangedProc);
        }

        /// <summary>
        /// Answers a named-callback request: reads the resourceId parameter, looks up the matching
        /// SVG in the assembly that holds ImageResources, and writes it back as the svg parameter.
        /// If resourceId is missing, nothing is set and the caller gets no svg value.
        /// </summary>
        public static void GetSvgString(object sender, NamedParametersEventArgs args)
        {
            if (args.TryGetString("resourceId", out string resourceId))
            {
                string svgString = ImageResources.SvgFromResourceId(resourceId, typeof(ImageResources).Assembly);
                args.Set("svg", svgString);
            }
        }
    }
}
