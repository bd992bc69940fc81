// Stand-in for Eto.Drawing: sizes, paddings and images, handed on to System.Drawing.
namespace Eto.Drawing
{
  public struct Size
  {
    public int Width, Height;
    public Size(int width, int height) { Width = width; Height = height; }
  }

  public struct Padding
  {
    public int Left, Top, Right, Bottom;
    public Padding(int all) { Left = Top = Right = Bottom = all; }
    public static implicit operator Padding(int all) => new Padding(all);
    internal System.Windows.Forms.Padding ToWinForms() => new System.Windows.Forms.Padding(Left, Top, Right, Bottom);
  }

  public class Image
  {
    public System.Drawing.Image ControlObject { get; }
    public Image(System.Drawing.Image image) { ControlObject = image; }
  }

  public class Bitmap : Image
  {
    public Bitmap(System.Drawing.Bitmap bitmap) : base(bitmap) { }
  }

  public class Icon : Image
  {
    public Icon(System.Drawing.Bitmap bitmap) : base(bitmap) { }
  }
}
