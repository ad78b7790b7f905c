/*
 * The other part of CADImage: the constructor makes the converter, joins its notifications and
 * sets the defaults the drawing code reads; Draw fits the current layout into a rectangle and
 * walks its entities through the converter, so that the matrix and insert that GetPoint and
 * DrawEntity read follow the converter's fParams inside inserts.
 */
using System.Collections;
using System.Drawing;

namespace CADImport
{
	public partial class CADImage
	{
		/// <summary>
		/// TextSize measures on a Graphics of its own, so that texts are measured while a drawing
		/// loads, before any Draw and after a Draw's Graphics is gone, and with the spaces they
		/// end with.
		/// </summary>
		private static readonly Graphics measureGraphics = Graphics.FromImage(new Bitmap(1, 1));
		private static readonly StringFormat measureFormat = new StringFormat(StringFormatFlags.MeasureTrailingSpaces);

		public CADImage()
		{
			converter = CreateConverter();
			converter.CreateEvent += new EventHandler(EntityCreated);
			converter.BeginReadEvent += new EventHandler(BeginRead);
			converter.ReadEvent += new EventHandler(DoRead);
			converter.EndReadEvent += new EventHandler(EndRead);
			pen = new Pen(Color.Black, 1);
			poly = new ArrayList();
			intPoints = new ArrayList();
			iPoints = new SFPoint[8];
			scaling = new Scaling();
			rots = new CADMatrix();
			rots.IdentityMat();
			colorToLineWeight = new ArrayList();
			canvBrush = (SolidBrush)Brushes.White;
			drawingBox = CADConst.BadRect();
			extents = CADConst.BadRect();
			textVisible = true;
			isCrossoverMatrix = true;
			nullWidth = 1;
			lineWeightScale = 1;
			defaultColor = Color.White;
			borderType = CADBorderType.btRatio;
			borderSize = 0.02f;
		}

		/// <summary>
		/// Draws the current layout into ARect of AGraphics, fitted to the rectangle and centred
		/// in it.
		/// </summary>
		public void Draw(Graphics AGraphics, Rectangle ARect)
		{
			gr = AGraphics;
			clientRect = new FRect(ARect.Left, ARect.Top, ARect.Right, ARect.Bottom);
			if (currentLayout == null)
				return;
			rots = currentLayout.rotMatrix;
			CurrentLayout = currentLayout;
			ApplyScale(ARect.Width, ARect.Height);
			draw.matrix = CADMatrix.MatXMat(draw.matrix, CADMatrix.StdMat(new SFPoint(1, 1, 1), new SFPoint(ARect.Left + dX, ARect.Top + dY, 0)));
			draw.insert = null;
			draw.scale = new SFPoint(0, 0, 0);
			ApplyBrush();
			converter.fParams = draw;
			converter.Iterate(new CADEntityProc(DrawIterated));
			draw = converter.fParams;
			if (isDraw3DAxes)
				Draw3DAxes();
		}

		private void DrawIterated(CADEntity Ent)
		{
			CADConst.DoScale2D(ref converter.fParams);
			draw = converter.fParams;
			DrawEntity(Ent);
			if (Ent is CADInsert)
				EnterInsert(Ent);
		}

		public void ResetExtents()
		{
			extents = new FRect(xMin, yMax, zMin, xMax, yMin, zMax);
		}

		/// <summary>
		/// Draws the flat list of x, y pixel values that CreateIntList makes as one open line.
		/// </summary>
		public void DrawPoly(ArrayList AIntPoints)
		{
			int N = AIntPoints.Count >> 1;
			if (N < 2)
				return;
			PointF[] Pts = new PointF[N];
			for (int I = 0; I < N; I++)
				Pts[I] = new PointF((float)AIntPoints[2 * I], (float)AIntPoints[2 * I + 1]);
			gr.DrawLines(pen, Pts);
		}
	}
}
