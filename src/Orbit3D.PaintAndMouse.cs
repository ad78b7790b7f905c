/*
 * The other part of Orbit3D: it draws the orbit on its parent (a big circle about the centre of
 * the client area and four small circles on it at the top, bottom, left and right) and turns the
 * CADImage as the left mouse button is dragged, about the axis named by the region where the drag
 * began: inside the big circle X and Y, on the top and bottom circles X, on the left and right
 * circles Y, outside Z.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace CADImport
{
	public partial class Orbit3D
	{
		/// <summary>
		/// Degrees the drawing turns for a pixel of mouse movement about X or Y.
		/// </summary>
		private const float degreesPerPixel = 0.5f;

		public Orbit3D()
		{
			color = Color.Green;
			visible = true;
		}

		/// <summary>
		/// Sizes the circles from the parent's client area, places them about its centre and
		/// draws them in color.
		/// </summary>
		public virtual void OnPaint(object sender, PaintEventArgs e)
		{
			if (Parent == null)
				return;
			Rectangle R = Parent.ClientRectangle;
			width = R.Width;
			height = R.Height;
			bigRadius = Math.Min(width, height) * 3 / 8;
			smallRadius = Math.Max(bigRadius / 10, 3);
			SetPtCenter(new SFPoint(R.Left + width / 2, R.Top + height / 2, 0));
			if (!visible)
				return;
			using (Pen P = new Pen(color))
			{
				DrawCircle(e.Graphics, P, ptCenter, bigRadius);
				for (int I = 0; I < 2; I++)
				{
					DrawCircle(e.Graphics, P, ptHoriz[I], smallRadius);
					DrawCircle(e.Graphics, P, ptVert[I], smallRadius);
				}
			}
		}

		private static void DrawCircle(Graphics G, Pen P, SFPoint C, int Radius)
		{
			G.DrawEllipse(P, C.X - Radius, C.Y - Radius, 2 * Radius, 2 * Radius);
		}

		/// <summary>
		/// The left button starts a drag: the point is remembered and the region under it chooses
		/// the axis.
		/// </summary>
		public virtual void OnMouseDown(object sender, MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Left && cADImage != null)
			{
				mouseCoords = new SFPoint(e.X, e.Y, 0);
				isMouseDown = true;
				SetCursorState(e.X, e.Y);
			}
		}

		/// <summary>
		/// While the button is down, turns the drawing by the movement since the last point and
		/// has the parent repaint; otherwise shows the cursor of the region under the mouse.
		/// </summary>
		public virtual void OnMouseMove(object sender, MouseEventArgs e)
		{
			if (!isMouseDown || cADImage == null)
			{
				SetCursorState(e.X, e.Y);
				return;
			}
			float DX = e.X - mouseCoords.X;
			float DY = e.Y - mouseCoords.Y;
			switch (currentState)
			{
				case s3DStates.stateXY:
					cADImage.Rotate(Axes.axisX, DY * degreesPerPixel);
					cADImage.Rotate(Axes.axisY, DX * degreesPerPixel);
					break;
				case s3DStates.stateX:
					cADImage.Rotate(Axes.axisX, DY * degreesPerPixel);
					break;
				case s3DStates.stateY:
					cADImage.Rotate(Axes.axisY, DX * degreesPerPixel);
					break;
				case s3DStates.stateZ:
					float A = ScreenAngle(new SFPoint(e.X, e.Y, 0)) - ScreenAngle(mouseCoords);
					if (A > 180)
						A -= 360;
					else if (A < -180)
						A += 360;
					cADImage.Rotate(Axes.axisZ, A);
					break;
			}
			mouseCoords = new SFPoint(e.X, e.Y, 0);
			Parent.Invalidate();
		}

		/// <summary>
		/// Angle in degrees of the point about ptCenter as seen on the screen (y up), so that the
		/// drawing turns with the mouse going round the orbit.
		/// </summary>
		private float ScreenAngle(SFPoint P)
		{
			return (float)(Math.Atan2(ptCenter.Y - P.Y, P.X - ptCenter.X) * 180 / Math.PI);
		}
	}
}
