/*
 * Static relay that turns native connection callbacks into .NET events. Three delegate fields
 * point at private handlers. When one of those handlers is invoked with native pointers, it wraps
 * them in event args and raises the matching event with a null sender. The public events only
 * forward subscriptions to the private backing events.
 */
using System;

namespace ConnectionsUI.ConnectionsSDK
{
    static class ConnectionsEventWatcher
    {
        /// <summary>
        /// Backing event for OnConnectionAdded; the public event's accessors add handlers here and
        /// remove them from here.
        /// </summary>
        private static event EventHandler<ConnectionsEventArgs> onConnectionAdded;
        public static event EventHandler<ConnectionsEventArgs> OnConnectionAdded
        {
            add => onConnectionAdded += value;
            remove => onConnectionAdded -= value;
        }

        private static event EventHandler<ConnectionsEventArgs> onConnectionRemoved;
        public static event EventHandler<ConnectionsEventArgs> OnConnectionRemoved
        {
            add => onConnectionRemoved += value;
            remove => onConnectionRemoved -= value;
        }

        private static event EventHandler<ConnectionEventArgs> onConnectionChanged;
        public static event EventHandler<ConnectionEventArgs> OnConnectionChanged
        {
            add { onConnectionChanged += value; }
            remove { onConnectionChanged -= value; }
        }

        /// <summary>
        /// Static fields keep these delegate objects reachable for the life of the program, which
        /// matters if they are handed to native code as callbacks.
        /// </summary>
        internal static ConnectionNativeMethods.UnsafeNativeMethods.ConnectionsChangedProc ConnectionAddedProc = OnConnectionAddedFunc;
        internal static ConnectionNativeMethods.UnsafeNativeMethods.ConnectionsChangedProc ConnectionRemovedProc = OnConnectionRemovedFunc;
        internal static ConnectionNativeMethods.UnsafeNativeMethods.ConnectionChangedProc ConnectionChangedProc = OnConnectionChangedFunc;

        static void OnConnectionAddedFunc(IntPtr Connections, IntPtr Connection)
        {
            // Args are built only when a handler is subscribed, so no wrappers are allocated
            // otherwise.
            if (onConnectionAdded != null)
            {
                // sender is always null because the class is static; handlers get all their data
                // from the args.
                onConnectionAdded(null, new ConnectionsEventArgs(Connections, Connection));
            }
        }

        static void OnConnectionRemovedFunc(IntPtr Connections, IntPtr Connection)
        {
            if (onConnectionRemoved != null)
            {
                onConnectionRemoved(null, new ConnectionsEventArgs(Connections, Connection));
            }
        }

        static void OnConnectionChangedFunc(IntPtr Connection)
        {
            if (onConnectionChanged != null)
            {
                // Same pattern as above but with a single connection pointer and no list.
                onConnectionChanged(null, new ConnectionEventArgs(Connection));
            }
        }
    }

    public class ConnectionsEventArgs
    {
        public readonly Connections Connections;
        public readonly Connection Connection;

        public ConnectionsEventArgs(IntPtr connectionsPtr, IntPtr connectionPtr)
        {
            // Wraps the native list through the internal pointer constructor, whose CanDelete is
            // always false. Connection is null when its type id is not one that ConnectionFromPtr
            // knows.
            Connections = new Connections(connectionsPtr);
            Connection = Connections.ConnectionFromPtr(connectionPtr);
        }
    }

    public class ConnectionEventArgs
    {
        public readonly Connection Connection;
        public ConnectionEventArgs(IntPtr connectionPtr)
        {
            // Uses the same lookup as above, so Connection can be null for an unrecognised type.
            Connection = Connections.ConnectionFromPtr(connectionPtr);
        }
    }
}
