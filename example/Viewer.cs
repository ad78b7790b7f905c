/*
 * A short viewer of the library. "Viewer FILE.dxf OUT.png" draws FILE into an 800x600 picture;
 * "Viewer FILE.dxf" shows FILE in a window where dragging the mouse turns it through an Orbit3D.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using CADImport;

static class Viewer
{
	[STAThread]
	static int Main(string[] args)
	{
		if (args.Length == 0)
		{
			Console.Error.WriteLine("usage: Viewer FILE.dxf [OUT.png]");
			return 1;
		}
		CADImage Img = new CADImage();
		Img.Load(args[0]);
		if (args.Length > 1)
		{
			Img.clientRect = new FRect(0, 0, 800, 600);
			Img.SaveToFile(args[1], ImageFormat.Png);
			return 0;
		}
		Form F = new Form();
		F.Text = args[0];
		F.ClientSize = new Size(800, 600);
		F.BackColor = Color.Black;
		F.Paint += (S, E) => Img.Draw(E.Graphics, F.ClientRectangle);
		F.Resize += (S, E) => F.Invalidate();
		Orbit3D Orbit = new Orbit3D();
		Orbit.cADImage = Img;
		Orbit.SetParent(F);
		Orbit.Enable3dOrbit();
		Application.Run(F);
		return 0;
	}
}
