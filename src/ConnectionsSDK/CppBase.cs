/*
 * Contract for disposable wrappers holding a native pointer and flags.
 */
using System;

namespace ConnectionsUI.ConnectionsSDK {
  interface CppBase : IDisposable {
    IntPtr CppPtr { get; set; }
    bool CanDelete { get; set; }
    bool Disposed { get; set; }
  }
}
