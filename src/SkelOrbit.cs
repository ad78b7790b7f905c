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
}
