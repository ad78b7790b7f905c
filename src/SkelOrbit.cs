// SKELETON - to be replaced
using System.Windows.Forms;
namespace CADImport
{
	public partial class Orbit3D
	{
		public virtual void OnPaint(object sender, PaintEventArgs e) { }
		public virtual void OnMouseDown(object sender, MouseEventArgs e) { }
		public virtual void OnMouseMove(object sender, MouseEventArgs e) { }
	}
	public partial class CADImage
	{
		public void Draw(System.Drawing.Graphics g, System.Drawing.Rectangle r) { }
		public void ResetExtents() { }
		public void DrawPoly(System.Collections.ArrayList a) { }
	}
}
