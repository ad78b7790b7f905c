using System;
using System.Drawing;
using System.Windows.Forms;
using CADImport;
using Xunit;

public class OrbitTests
{
	// A red 10 x 10 square.
	const string Square = @"0 SECTION 2 ENTITIES
		0 LINE 62 1 10 0 20 0 11 10 21 0 0 LINE 62 1 10 10 20 0 11 10 21 10
		0 LINE 62 1 10 10 20 10 11 0 21 10 0 LINE 62 1 10 0 20 10 11 0 21 0
		0 ENDSEC 0 EOF";

	/// <summary>
	/// A control that raises its paint and mouse events as Windows Forms does for a program.
	/// </summary>
	class View : Control
	{
		public void PaintOn(Bitmap ABmp)
		{
			using (Graphics G = Graphics.FromImage(ABmp))
				OnPaint(new PaintEventArgs(G, ClientRectangle));
		}

		public void Down(int X, int Y, MouseButtons AButton = MouseButtons.Left)
		{
			OnMouseDown(new MouseEventArgs(AButton, 1, X, Y, 0));
		}

		public void MoveTo(int X, int Y, bool ADown = true)
		{
			OnMouseMove(new MouseEventArgs(ADown ? MouseButtons.Left : MouseButtons.None, 0, X, Y, 0));
		}

		public void Up(int X, int Y)
		{
			OnMouseUp(new MouseEventArgs(MouseButtons.Left, 1, X, Y, 0));
		}
	}

	/// <summary>
	/// A 200 x 200 view that draws the square with an orbit on it, painted once: the big circle
	/// has its centre at (100, 100) and a radius of 75.
	/// </summary>
	static View Make(out CADImage AImg, out Orbit3D AOrbit)
	{
		CADImage Img = new CADImage();
		Img.Load(Dxf.File(Square));
		View V = new View();
		V.ClientSize = new Size(200, 200);
		V.Paint += (S, E) => Img.Draw(E.Graphics, V.ClientRectangle);
		AOrbit = new Orbit3D();
		AOrbit.cADImage = Img;
		AOrbit.SetParent(V);
		Assert.True(AOrbit.Enable3dOrbit());
		V.PaintOn(new Bitmap(200, 200));
		AImg = Img;
		return V;
	}

	static float[,] Rot(CADImage AImg)
	{
		return AImg.CurrentLayout.rotMatrix.data;
	}

	/// <summary>
	/// The axes that the layout's rotation turns about: X moves [1,2], Y [0,2], Z [0,1].
	/// </summary>
	static string Axes(CADImage AImg)
	{
		float[,] M = Rot(AImg);
		return (Math.Abs(M[1, 2]) > 1e-4 ? "X" : "") + (Math.Abs(M[0, 2]) > 1e-4 ? "Y" : "") + (Math.Abs(M[0, 1]) > 1e-4 ? "Z" : "");
	}

	static int RedColumns(Bitmap ABmp)
	{
		int N = 0;
		for (int X = 0; X < ABmp.Width; X++)
			for (int Y = 0; Y < ABmp.Height; Y++)
				if (ABmp.GetPixel(X, Y).ToArgb() == Color.FromArgb(255, 0, 0).ToArgb())
				{
					N++;
					break;
				}
		return N;
	}

	[Fact]
	public void DrawsTheOrbitOnTheDrawingAndADragTurnsTheDrawing()
	{
		CADImage Img;
		Orbit3D Orbit;
		View V = Make(out Img, out Orbit);
		Bitmap Before = new Bitmap(200, 200);
		V.PaintOn(Before);
		Assert.Equal(75, Orbit.BigRadius);
		foreach (Point P in new[] { new Point(175, 100), new Point(25, 100), new Point(100, 25), new Point(100, 175 + Orbit.SmallRadius) })
			Assert.Equal(Color.Green.ToArgb(), Before.GetPixel(P.X, P.Y).ToArgb());

		Cursor Old = V.Cursor;
		V.MoveTo(100, 100, false);
		Cursor Inside = V.Cursor;
		V.MoveTo(100, 25, false);
		Assert.NotSame(Old, Inside);
		Assert.NotSame(Inside, V.Cursor);
		Assert.NotSame(Cursors.Default, V.Cursor);

		V.Down(100, 100);
		V.MoveTo(140, 100);
		V.Up(140, 100);
		Assert.Equal("Y", Axes(Img));
		Assert.Equal(Math.Cos(20 * Math.PI / 180), Rot(Img)[0, 0], 4);
		Bitmap After = new Bitmap(200, 200);
		V.PaintOn(After);
		// Turned 20 degrees about Y the square is drawn narrower, with the orbit still on it.
		Assert.InRange(RedColumns(After), 1, RedColumns(Before) - 3);
		Assert.Equal(Color.Green.ToArgb(), After.GetPixel(175, 100).ToArgb());
	}

	[Theory]
	[InlineData(100, 100, "XY")]  // inside the big circle
	[InlineData(100, 25, "X")]    // top circle, half inside the big one
	[InlineData(104, 180, "X")]   // bottom circle
	[InlineData(20, 102, "Y")]    // left circle, outside the big one
	[InlineData(176, 98, "Y")]    // right circle
	[InlineData(190, 10, "Z")]    // outside
	[InlineData(100, 183, "Z")]   // just past the bottom circle
	public void TheRegionWhereTheDragBeginsChoosesTheAxes(int X, int Y, string AAxes)
	{
		CADImage Img;
		Orbit3D Orbit;
		View V = Make(out Img, out Orbit);
		V.MoveTo(X, Y, false);
		V.Down(X, Y);
		V.MoveTo(X - 12, Y + 9);
		Assert.Equal(AAxes, Axes(Img));
	}

	[Fact]
	public void OutsideTheDrawingTurnsWithTheMouseAboutTheCentre()
	{
		CADImage Img;
		Orbit3D Orbit;
		View V = Make(out Img, out Orbit);
		// From the right to the bottom: a quarter turn clockwise on the screen, -90 degrees with y up.
		V.Down(190, 100);
		V.MoveTo(100, 190);
		Assert.Equal(-1, Rot(Img)[0, 1], 4);
		Assert.Equal(-90, Img.rotate, 3);
		// Across the left of the centre, where the screen angle jumps from -180 to 180.
		V.MoveTo(10, 101);
		V.MoveTo(10, 99);
		Assert.Equal(-180 + 0.6366 - 1.2732, Img.rotate, 2);
	}

	[Fact]
	public void OnlyALeftDragTurnsItAndTheAxesStayThoseOfThePressUntilDisabled()
	{
		CADImage Img;
		Orbit3D Orbit;
		View V = Make(out Img, out Orbit);
		V.Down(100, 100, MouseButtons.Right);
		V.MoveTo(130, 130);
		Assert.False(Orbit.isMouseDown);
		Assert.Equal("", Axes(Img));

		// Pressed inside, the drag goes on about X and Y when the mouse leaves the big circle.
		V.Down(100, 100);
		V.MoveTo(195, 195);
		Assert.Equal("XY", Axes(Img));
		V.Up(195, 195);
		float[,] M = Rot(Img);
		V.MoveTo(100, 100);
		Assert.Same(M, Rot(Img));

		Assert.True(Orbit.Disable3dOrbit());
		Assert.Same(Cursors.Default, V.Cursor);
		V.Down(100, 100);
		V.MoveTo(150, 150);
		Assert.False(Orbit.isMouseDown);
		Assert.Same(M, Rot(Img));
	}
}
