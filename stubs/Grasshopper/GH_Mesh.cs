// Stand-in for Grasshopper's mesh goo: a mesh value.
using Rhino.Geometry;

namespace Grasshopper.Kernel.Types
{
  public class GH_Mesh
  {
    public GH_Mesh(Mesh mesh) { Value = mesh; }
    public Mesh Value { get; set; }
  }
}
