/*
 * Holds the native library file name used by every DllImport declaration.
 */
namespace ConnectionNativeMethods
{
  public class Import
  {
    public const string lib = "Connections.rhp";
  }
}
