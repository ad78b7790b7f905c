/*
 * Renders CAD entities with GDI+ onto the shared static Graphics `gr`, turning drawing coordinates
 * into pixels through one transform held in `draw.matrix`. After loading, `Load` stores the
 * default viewport and picks a layout; the `CurrentLayout` setter runs `SetExtentsParameters`,
 * which fills the bordered extents and the `center` point. `ApplyScale` then derives scale factors
 * from the extents and the target size and builds `draw.matrix`, which `GetPoint` uses to project
 * every point. `SetDraw` attaches one draw handler per entity by its type name, and `DrawEntity`
 * sets visibility and colour before calling `Ent.Draw`. The handlers share `pen`, `draw` and the
 * scratch lists `poly` and `intPoints`, so `gr` and the matrix must be set before any entity is
 * drawn.
 */
using System;
using System.Collections;
using System.IO;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;

namespace CADImport
{


	
	public partial class CADImage
	{
		/// <summary>
		/// Static, so every instance draws to the same surface; each draw handler writes here, and
		/// `SaveToFile` and `SaveToStream` draw to their own bitmap through `Draw`.
		/// </summary>
		public static Graphics gr;
		/// <summary>
		/// One pen is reused for all entities: `DrawEntity` sets its colour and `ApplyPen` sets its
		/// width, so any other setting changed by a handler stays on it for the next entity.
		/// </summary>
		private Pen pen;

		public Color backgroundColor;

		public int cBFormat;

		public byte charset;

		public FRect drawingBox;

		public bool isDraw3DAxes;

		public bool isProcessMessages;

		public bool isShowBackground;

		public bool isShowLineWeight;

		public bool isWithoutBorder;

		public bool lineScaled;

		/// <summary>
		/// Pen width used when the computed line weight is below 1, and for every entity when
		/// `lineScaled` is false.
		/// </summary>
		public int nullWidth;

		public bool stretch;

		/// <summary>
		/// Multiplier applied to the pixel line weight in `ApplyPen`; the product is rounded to a
		/// whole width.
		/// </summary>
		public float lineWeightScale;

		public FRect viewRectangle;

		public bool textVisible;

		public CADBorderType borderType;

		public float borderSize;

		private float angleDefault;

		private SFPoint vPortDefault;

		/// <summary>
		/// Midpoint of the layout box, set in `SetExtentsParameters`; `SetMatrix` builds the
		/// transform around it, and `ApplyScale` shifts it to the middle of the target.
		/// </summary>
		private SFPoint center;

		private Brush brush;

		/// <summary>
		/// Entries of the form "color=weight", parsed by `ApplyPen` to override the width for pens
		/// of that colour.
		/// </summary>
		private System.Collections.ArrayList colorToLineWeight;

		public CADConverter converter;

		private CADLayout currentLayout;

		public Color defaultColor;

		/// <summary>
		/// Current drawing state; its matrix is what `GetPoint` projects with, and `HCoef` and
		/// `Angle` read and write its scale and angle.
		/// </summary>
		private CADIterate draw;

		private CADDrawMode drawMode;

		/// <summary>
		/// `dX` and `dY` are pixel shifts computed in `ApplyScale`; their final values move
		/// `center` to the middle of the target.
		/// </summary>
		private int dX;

		private int dY;

		public FRect extents;

		private Font font;

		/// <summary>
		/// Flat list of projected coordinates (x0, y0, x1, y1, ...) filled by `CreateIntList`.
		/// </summary>
		private System.Collections.ArrayList intPoints;

		private SFPoint[] iPoints;

		/// <summary>
		/// Flat scratch list of projected coordinates used by the mesh, arrow and face drawers;
		/// each of them clears it when done, and the mesh drawers expect it to be empty on entry.
		/// </summary>
		private System.Collections.ArrayList poly;

		private bool isPolyPolyLine;

		private FRect pureExtents;

		private CADMatrix rots;

		/// <summary>
		/// Offset and per-axis scale from `ApplyScale`; the scale feeds `SetMatrix` and `CBounds`.
		/// </summary>
		private Scaling scaling;

		public bool useWinEllipse;

		/// <summary>
		/// `xMin`..`yMax` are the extents including the border, set by `SetExtentsParameters`;
		/// `AbsWidth` and `AbsHeight` fall back to them when `drawingBox` is a bad rect.
		/// </summary>
		public float xMax;

		public float xMin;

		public float yMax;

		public float yMin;

		private float zMax;

		private float zMin;

		private float zoom;

		private SolidBrush canvBrush;

		private EventHandler progressHandlers;

		public FRect clientRect;
		#region Event
		public event EventHandler ProgressEvent
		{
			// `Delegate.Combine` and `Delegate.Remove` keep all subscribers in the one multicast
			// field that `OnProgress` invokes; removing an absent handler leaves the field
			// unchanged.
			add { progressHandlers = (EventHandler)Delegate.Combine(progressHandlers, value); }
			remove { progressHandlers = (EventHandler)Delegate.Remove(progressHandlers, value); }
		}

		#endregion
		/// <summary>
		/// Index is into the converter's layout list; an index outside it makes the `ArrayList`
		/// indexer throw.
		/// </summary>
		public CADLayout GetLayout(int Index)
		{
			return (CADLayout)converter.layouts[Index];
		}

		/// <summary>
		/// Vertical scale of the current drawing state; `DrawText` multiplies the text height by it
		/// to get the font size.
		/// </summary>
		protected float HCoef
		{
			get
			{
				return draw.scale.Y;
			}
			set
			{
				draw.scale.Y = value;
			}
		}

		protected float Angle
		{
			get
			{
				return draw.angle;
			}
			set
			{
				draw.angle = value;
			}
		}

		private int minCADSize;

		public bool isCrossoverMatrix;

		public double rotate;

		/// <summary>
		/// Handlers get only the sender; `DoProgress` passes the `ProgressStage` value in that
		/// slot, so subscribers see the stage rather than a source object.
		/// </summary>
		virtual public void OnProgress(object Sender)
		{
			if (progressHandlers != null) progressHandlers(Sender);
		}

		public FRect PictureRect
		{
			get
			{
				return clientRect;
			}
		}

		private void BeginRead(object Sender)
		{
			DoProgress(ProgressStage.psStarting);
		}

		private void EndRead(object Sender)
		{
			if (progressHandlers == null)
				return;
			DoProgress(ProgressStage.psEnding);
		}

		public void DoRead(object Sender)
		{
			DoProgress(ProgressStage.psRunning);
		}

		/// <summary>
		/// No-op when nobody is subscribed, so reading code can report progress without checking
		/// first.
		/// </summary>
		private void DoProgress(ProgressStage Stage)
		{
			if (progressHandlers == null) return;
			OnProgress(Stage);
		}

		private void Progress(object Sender, ProgressStage Stage, byte PercentDone,
			bool RedrawNow, FRect R, string Msg){}

		/// <summary>
		/// Count of points handed to `BoxPoint`; only the first eight are stored.
		/// </summary>
		private int index;


		
		private void EntityCreated(object Sender)
		{
			SetDraw((CADEntity)Sender);
		}
		/// <summary>
		/// Chooses the draw handler by searching the text of the entity's `ToString()` for type
		/// names, top to bottom, and stops at the first match; `CADArc` is tested before
		/// `CADCircle`, and `CADPoint` shares the line handler. An entity that matches none gets no
		/// handler, and calling this twice for one entity subscribes its handler twice.
		/// </summary>
		public void SetDraw(CADEntity Entity)
		{
			if (Entity.ToString().IndexOf("CADText") != -1 || Entity.ToString().IndexOf("CADAttdef") != -1 || Entity.ToString().IndexOf("CADAttrib") != -1)
			{
				Entity.DrawEvent += new EventHandler(this.DrawText);
				return;
			}
			else
				if (Entity.ToString().IndexOf("CAD3dFace") != -1)
			{
				Entity.DrawEvent += new EventHandler(this.Draw3dFace);
				return;
			}
			else
				if (Entity.ToString().IndexOf("CADSolid") != -1)
			{
				Entity.DrawEvent += new EventHandler(this.DrawSolid);
				return;
			}
			else
				if (Entity.ToString().IndexOf("CADEllipse") != -1)
			{
				Entity.DrawEvent += new EventHandler(this.DrawEllipse);
				return;
			}
			else
				if (Entity.ToString().IndexOf("CADArc") != -1)
			{
				Entity.DrawEvent += new EventHandler(this.DrawArc);
				return;
			}
			else
				if (Entity.ToString().IndexOf("CADCircle") != -1)
			{
				Entity.DrawEvent += new EventHandler(this.DrawCircle);
				return;
			}
			else
				if (Entity.ToString().IndexOf("CADLine") != -1 || Entity.ToString().IndexOf("CADPoint") != -1)
			{
				Entity.DrawEvent += new EventHandler(this.DrawLine);
				return;
			}
			else
				if (Entity.ToString().IndexOf("CADPolyLine") != -1 || Entity.ToString().IndexOf("CADLWPolyLine") != -1)
			{
				Entity.DrawEvent += new EventHandler(this.DrawPolyLine);
				return;
			}
			else
				if (Entity.ToString().IndexOf("CADSpline") != -1)
			{
				Entity.DrawEvent += new EventHandler(this.DrawSpline);
				return;
			}
			else
				if (Entity.ToString().IndexOf("CADLeader") != -1)
			{
				Entity.DrawEvent += new EventHandler(this.DrawLeader);
				return;
			}
			else
				if (Entity.ToString().IndexOf("CADInsert") != -1 || Entity.ToString().IndexOf("CADDimension") != -1 || Entity.ToString().IndexOf("CADMText") != -1)
			{				
				Entity.DrawEvent += new EventHandler(this.DrawInsert);
			}
		}


		/// <summary>
		/// The converter starts with an empty source; `Load` sets the real path later.
		/// </summary>
		private CADConverter CreateConverter()
		{
			return new CADConverter("");
		}


		#region Property

		public System.Collections.ArrayList ColorToLineWeight
		{
			get
			{
				return colorToLineWeight;
			}
		}

		/// <summary>
		/// Setting a layout also switches the converter's paper space and recomputes extents,
		/// treating the box as 3D unless the layout's space is `csUndefined`; assigning null throws
		/// when `paperSpace` is read.
		/// </summary>
		public CADLayout CurrentLayout
		{
			get
			{
				return currentLayout;
			}
			set
			{
				currentLayout = value;
				converter.paperSpace = currentLayout.paperSpace;
				SetExtentsParameters(currentLayout.Box, !(currentLayout.cADSpace == CADSpace.csUndefined));
			}
		}

		public System.Collections.ArrayList Layouts
		{
			get
			{
				return converter.layouts;
			}
		}

		public Color DefaultColor
		{
			get
			{
				return defaultColor;
			}
			set
			{
				if (defaultColor != value)
				{
					defaultColor = value;
				}
			}
		}

		public CADDrawMode DrawMode
		{
			get
			{
				return drawMode;
			}
			set
			{
				if (drawMode != value)
				{
					drawMode = value;
				}
			}
		}

		public FRect PureExtents
		{
			get
			{
				return pureExtents;
			}
		}

		#endregion Property



		/// <summary>
		/// Acts only when `canvBrush` is the very `Brushes.White` instance (a reference
		/// comparison); black mode swaps in the default colour and gray mode swaps in gray.
		/// </summary>
		private void ApplyBrush()
		{
			if (canvBrush == Brushes.White)
				switch (drawMode)
				{
					case CADDrawMode.dmNormal:
						break;
					case CADDrawMode.dmBlack:
						canvBrush = new SolidBrush(defaultColor);
						break;
					case CADDrawMode.dmGray:
						canvBrush = new SolidBrush(Color.Gray);
						break;
				}
		}
		/// <summary>
		/// Derives the pixel scale from the current extents and the target size. Example: extents
		/// 0..100 by 0..50 into 400x400 gives factors 4 and 8; without `stretch` both become 4, the
		/// smaller, so the picture keeps its aspect ratio.
		/// </summary>
		private void ApplyScale(int AWidth, int AHeight)
		{
			SFPoint APt;
			float DX, DY;
			// `DX`, `DY`, `crossX` and `crossY` are reused: first the box edges, then the spans,
			// then the scale factors.
			DX = extents.left; //current box
			DY = extents.right;
			float crossX, crossY;
			crossX = extents.bottom;
			crossY = extents.top;

			scaling.offset.X = -DX;
			scaling.offset.Y = -crossX;
			DY = DY - DX;
			crossY = crossY - crossX;

			// A zero-size target becomes 1 pixel, and a zero span falls back to the target size,
			// so the factor on that axis becomes 1 instead of dividing by zero.
			if (AWidth == 0)
				AWidth = 1;
			if (AHeight == 0)
				AHeight = 1;

			if (DY == 0)
				DY = AWidth;
			if (crossY == 0)
				crossY = AHeight;

			DX = AWidth / DY;
			crossX = AHeight / crossY;
			if (!stretch)
			{
				if (Math.Abs(DX) > Math.Abs(crossX))
					DX = crossX;
				if (Math.Abs(crossX) > Math.Abs(DX))
					crossX = DX;
			}

			scaling.scale.X = DX;
			scaling.scale.Y = crossX;
			// The Z scale takes the smaller of the two magnitudes, so depth is never stretched
			// more than either screen axis.
			scaling.scale.Z = DX;
			if (Math.Abs(DX) > Math.Abs(crossX))
				scaling.scale.Z = crossX;
			scaling.DX = 0;
			scaling.DY = AHeight;


			dX = scaling.DX + (int)Math.Round(scaling.offset.X * scaling.scale.X);
			dY = scaling.DY - (int)Math.Round(scaling.offset.Y * scaling.scale.Y);

			// Model space with no paper-space block also applies the view twist; this is the same
			// choice as in `GetRealImageMatrix`.
			if (converter.paperSpace == PaperSpace.psMODELSPACE && currentLayout.paperSpaceBlock == null)
				draw.matrix = CADMatrix.MatXMat(converter.viewTwistMatrix, currentLayout.rotMatrix);
			else
				draw.matrix = currentLayout.rotMatrix;
			SetMatrix();

			APt = GetPoint(center);

			// `>> 1` halves the target size; subtracting the projected centre gives the shift that
			// puts `center` in the middle of the target.
			dX = (int)((AWidth >> 1) - APt.X);
			dY = (int)((AHeight >> 1) - APt.Y);
		}


		/// <summary>
		/// Multiplies the point as a row vector by the 4x4 matrix, with row 3 as the translation,
		/// and drops Z. Results are rounded to whole pixels, so nearby points can coincide, which
		/// is why the callers test for equal ends.
		/// </summary>
		private SFPoint GetPoint(SFPoint P)
		{
			return new SFPoint
			{
				X = (float)Math.Round(P.X * draw.matrix.data[0, 0] + P.Y * draw.matrix.data[1, 0] + P.Z * draw.matrix.data[2, 0] + draw.matrix.data[3, 0]),
				Y = (float)Math.Round(P.X * draw.matrix.data[0, 1] + P.Y * draw.matrix.data[1, 1] + P.Z * draw.matrix.data[2, 1] + draw.matrix.data[3, 1])
			};
		}

		/// <summary>
		/// Solid lines draw one segment from `point` to `point1`. Dashed lines read `dottedSingPts`
		/// as start/end pairs, skip an odd trailing point, and an exception stops the rest of the
		/// line silently.
		/// </summary>
		public void DrawLine(object sender)
		{
			ApplyPen(sender);
			SFPoint APt;
			SFPoint APt2;

			if (((CADLine)sender).lines.IsSolid())
			{
				// рисует непрерывную линию
				APt = GetPoint(((CADLine)sender).point);
				APt2 = GetPoint(((CADLine)sender).point1);
				// Both ends on one pixel (a point among them) still draw a pixel.
				if (APt.X == APt2.X && APt.Y == APt2.Y)
					APt2.X = APt2.X + 1;
				gr.DrawLine(pen, APt.X, APt.Y, APt2.X, APt2.Y);
			}
			else
			{
				try
				{
					for (int i = 0; i < ((CADLine)sender).dottedSingPts.Count; i += 2)
					{
						if (i < ((CADLine)sender).dottedSingPts.Count - 1)
						{
							APt = GetPoint((SFPoint)((CADLine)sender).dottedSingPts[i]);
							APt2 = GetPoint((SFPoint)((CADLine)sender).dottedSingPts[i + 1]);
							if (APt.X == APt2.X && APt.Y == APt2.Y)
							{
								// A dash that collapsed to one pixel gets an extra one-pixel
								// diagonal stroke before the empty segment is drawn.
								gr.DrawLine(pen, APt.X, APt.Y + 1, APt2.X + 1, APt2.Y);
							}
							gr.DrawLine(pen, APt.X, APt.Y, APt2.X, APt2.Y);
						}

					}
				}
				catch { };
			}
		}

		/// <summary>
		/// Without `useWinEllipse` the circle goes through `DrawPolyLine` and its vertices.
		/// Otherwise the radius is scaled by client width over `AbsWidth`: a client 800 wide over a
		/// drawing width of 200 gives 4, so radius 10 becomes a 40 px radius in an 80 px box.
		/// </summary>
		public void DrawCircle(object sender)
		{
			if (!useWinEllipse)
			{
				DrawPolyLine(sender);
				return;
			}
			ApplyPen(((CADCircle)sender).pen);
			SFPoint APt;
			float R = ((CADCircle)sender).radius;

			float w = (clientRect.right - clientRect.left) / AbsWidth();
			R = R * w;
			APt = GetPoint(((CADCircle)sender).Point);
			APt.X = APt.X - R;
			APt.Y = APt.Y - R;

			gr.DrawEllipse(pen, APt.X, APt.Y, R * 2, R * 2);
		}

		/// <summary>
		/// Draws only axis-aligned ellipses. When `radPt.X` is 0 the horizontal radius is
		/// `radius*ratio` and the vertical one is `radius`; otherwise it is the reverse. The
		/// rotation `angle`, in radians, is converted to degrees and added to both end angles
		/// instead of rotating the shape.
		/// </summary>
		public void DrawEllipse(object sender)
		{
			if (!useWinEllipse)
			{
				DrawPolyLine(sender);
				return;
			}
			ApplyPen(((CADEllipse)sender).pen);
			SFPoint APt;
			float R;
			float R2;

			if (((CADEllipse)sender).radPt.X == 0)
			{
				R = Math.Abs(((CADEllipse)sender).radius * ((CADEllipse)sender).ratio);
				R2 = ((CADEllipse)sender).radius;
			}
			else
			{
				R = ((CADEllipse)sender).radius;
				R2 = Math.Abs(((CADEllipse)sender).radius * ((CADEllipse)sender).ratio);
			}

			APt = GetPoint(((CADEllipse)sender).Point);

			float w = (clientRect.right - clientRect.left) / AbsWidth();
			R = R * w;
			R2 = R2 * w;
			APt.X = APt.X - R;
			APt.Y = APt.Y - R2;

			float sa = ((CADEllipse)sender).startAngle;
			float end_a = ((CADEllipse)sender).endAngle;

			// An end angle of 0 or 360 means a closed ellipse; any other end draws an arc with
			// sweep end minus start, e.g. 30..120 draws from -30 with sweep -90.
			if (end_a == 0 || end_a == 360)   // полная
			{
				gr.DrawEllipse(pen, APt.X, APt.Y, R * 2, R2 * 2);
				return;
			}

			sa = sa + (float)(((CADEllipse)sender).angle * 180 / Math.PI);
			end_a = end_a + (float)(((CADEllipse)sender).angle * 180 / Math.PI);


			end_a = end_a - sa;


			if (((CADEllipse)sender).angle == 0)
			{
				// Y points up in the picture, as in DrawArc, so the angles turn the other way.
				gr.DrawArc(pen, APt.X, APt.Y, R * 2, R2 * 2, -sa, -end_a);
			}
			else
			{
				gr.DrawArc(pen, APt.X, APt.Y, R * 2, R2 * 2, -sa, -end_a);
			}
		}

		/// <summary>
		/// Angles are negated because picture Y points up. Example: start 30, end 120 gives start
		/// -30 and sweep -90.
		/// </summary>
		public void DrawArc(object sender)
		{
			if (!useWinEllipse)
			{
				DrawPolyLine(sender);
				return;
			}
			ApplyPen(((CADArc)sender).pen);
			SFPoint APt;
			float R = ((CADArc)sender).radius;

			float w = (clientRect.right - clientRect.left) / AbsWidth();
			R = R * w;
			APt = GetPoint(((CADArc)sender).Point);
			APt.X = APt.X - R;
			APt.Y = APt.Y - R;

			float sa = -((CADArc)sender).startAngle;
			float end_a = -((CADArc)sender).endAngle;

			// When the arc crosses 0 degrees, e.g. 300 to 60, the negated start -300 becomes 60
			// and the sweep becomes -60-60 = -120, which keeps the sweep negative; left at -300
			// the sweep would be +240 and trace the other side of the circle.
			if (((CADArc)sender).endAngle < (((CADArc)sender).startAngle))
				sa = Conversion_Angle(sa);


			end_a = end_a - sa;

			gr.DrawArc(pen, APt.X, APt.Y, R * 2, R * 2, sa, end_a);
		}


		/// <summary>
		/// Adds 360 until the value is non-negative: -30 becomes 330 and -720 becomes 0; values of
		/// 360 or more are returned unchanged.
		/// </summary>
		public float Conversion_Angle(float Val)
		{
			while (Val < 0)
				Val += 360;
			return Val;
		}

		/// <summary>
		/// Measures with a temporary font whose em size is the text height (Arial unless `winFont`
		/// is set) and disposes it after measuring.
		/// </summary>
		public static SizeF TextSize(CADText Text)
		{
			SizeF Result;
			Font font;
			if (!Text.winFont)
			{
				font = new Font("Arial", Text.height);
			}
			else
			{
				font = new Font(Text.fontName, Text.height);
			}
			Result = measureGraphics.MeasureString(Text.text, font, PointF.Empty, measureFormat);
			font.Dispose();
			return Result;
		}

		/// <summary>
		/// Does nothing when text is hidden, the scale is 0, the text is blank, or `TextParms`
		/// leaves `draw.scale.X` at 0. `draw` is put back only at the end of the try block, so the
		/// return after `TextParms` and the catch leave `draw` as `TextParms` set it.
		/// </summary>
		public void DrawText(object sender)
		{
			if (!this.textVisible)
				return;

			CADIterate savedDraw = draw;
			SFPoint APt;
			string S;
			float scale, H, HW;
			float WbyH;
			Font font;
			CADText aText = (CADText)sender;
			try
			{

				// The start point goes through the matrix without `GetPoint`'s rounding, so text
				// can sit at fractional pixels.
				APt = draw.matrix.PtXMat(aText.startPoint);
				S = aText.text;
				scale = aText.scale;
				if (scale == 0 || S.Trim() == "")
					return;
				CADConst.TextParms(ref draw);

				if (draw.scale.X == 0)
					return;
				H = Math.Abs(aText.height);
				// Font size = round(`winTextHeightFactor` * |height| * `HCoef` / 1.6), raised to
				// at least 1 so the `Font` constructor gets a positive size.
				HW = Math.Abs((float)Math.Round(CADConst.winTextHeightFactor * H * HCoef / 1.6f));
				WbyH = Math.Abs((float)Math.Round(0.64f * H * scale * HCoef / 1.6f));
				if (HW == 0)
					HW = 1;

				ApplyText();

				// Text rotation is taken relative to the drawing's own angle; zero draws directly,
				// and any other value is passed negated because picture Y points up.
				float angle = aText.rotation - converter.fParams.angle;

				FontStyle fStyle = 0;
				if (aText.bold)
					fStyle |= FontStyle.Bold;
				if (aText.italic)
					fStyle |= FontStyle.Italic;
				if (aText.underline)
					fStyle |= FontStyle.Underline;

				if (aText.winFont)
				{
					font = new Font(aText.fontName, HW, fStyle);
				}
				else
				{
					font = new Font("Arial", HW, fStyle);
				}

				if (angle == 0)
					using (SolidBrush B = new SolidBrush(this.pen.Color))
						gr.DrawString(S, font, B, APt.X, APt.Y);
				else
					CADConst.Draw_String(gr, S, APt.X, APt.Y, -angle, font, this.pen.Color);
				font.Dispose();
				draw = savedDraw;
			}
			catch
			{
			}
		}


		/// <summary>
		/// Text colour is the default colour in every mode except gray.
		/// </summary>
		private Color ApplyText()
		{
			switch (drawMode)
			{
				case CADDrawMode.dmNormal:
					return defaultColor;

				case CADDrawMode.dmBlack:
					return defaultColor;

				case CADDrawMode.dmGray:
					return Color.Gray;
				default:
					return defaultColor;
			}
		}


		/// <summary>
		/// Each set flag replaces `Result` with `st` plus that one flag, so only the last of
		/// italic, bold and underline survives: italic and bold together give `st|Bold`.
		/// </summary>
		private FontStyle SetFontStyle(FontStyle st, CADText e)
		{
			FontStyle Result = 0;
			if (e.italic)
				Result = st | FontStyle.Italic;
			if (e.bold)
				Result = st | FontStyle.Bold;
			if (e.underline)
				Result = st | FontStyle.Underline;
			return Result;
		}

		/// <summary>
		/// Corners are visited in the order point, point1, point3, point2, so the fill runs around
		/// the outline instead of crossing itself; a `CAD3dFace` is outlined in the order point,
		/// point1, point2, point3 instead.
		/// </summary>
		public void DrawSolid(object sender)
		{
			ApplyPen(sender);

			SFPoint pt1 = GetPoint(((CADSolid)sender).point);
			SFPoint pt2 = GetPoint(((CADSolid)sender).point1);
			SFPoint pt3 = GetPoint(((CADSolid)sender).point3);
			SFPoint pt4 = GetPoint(((CADSolid)sender).point2);

			GraphicsPath paintPath;
			PointF[] pts = new PointF[4] { new PointF(pt1.X, pt1.Y),
			new PointF(pt2.X, pt2.Y),new PointF(pt3.X,pt3.Y),new PointF(pt4.X, pt4.Y)};

			paintPath = new GraphicsPath(pts, new byte[] { (byte)PathPointType.Line,
            (byte)PathPointType.Line,(byte)PathPointType.Line,(byte)PathPointType.Line });

			if (sender is CAD3dFace)
			{
				gr.DrawPolygon(pen, new PointF[4] { new PointF(pt1.X, pt1.Y),
				new PointF(pt2.X, pt2.Y),new PointF(pt4.X, pt4.Y),new PointF(pt3.X,pt3.Y)});
			}
			else
				gr.FillPath(new SolidBrush(pen.Color), paintPath);
		}

		/// <summary>
		/// Projects each point and flattens it into `intPoints`. When the second point of a pair
		/// (odd index) lands on the same pixel as the first, its X moves by 1 so the dash still
		/// shows.
		/// </summary>
		public void CreateIntList(ArrayList DottedSingPts)
		{
			int index;

			SFPoint pt, ptPrev;


			pt = default(SFPoint);

			intPoints.Clear();

			for (index = 0; index < DottedSingPts.Count; index++)
			{
				ptPrev = pt;
				pt = (SFPoint)DottedSingPts[index];
				pt = GetPoint(pt);

				if ((index & 1) != 0 && pt.X == ptPrev.X && pt.Y == ptPrev.Y)
					pt.X = pt.X + 1;

				intPoints.Add(pt.X);
				intPoints.Add(pt.Y);
			}
		}

		/// <summary>
		/// Solid splines are drawn as one connected run of all points; dashed ones as separate
		/// two-point segments. The try/finally clears `isPolyPolyLine` even if projection throws.
		/// </summary>
		private void DrawCurrentSpline(CADSpline vSpline)
		{
			ArrayList dottedSingPts;

			dottedSingPts = vSpline.dottedSingPts;

			if (vSpline.Lines.IsSolid())
			{
				CreateIntList(dottedSingPts);
				DrawPoly(intPoints);
			}
			else
			{
				isPolyPolyLine = true;
				try
				{
					CreateIntList(dottedSingPts);
				}
				finally
				{
					isPolyPolyLine = false;
				}
				DrawPolyPolyLine(intPoints);
			}
		}



		/// <summary>
		/// `Count &gt;&gt; 2` is the number of two-point segments (four numbers each): 10 numbers
		/// give 2 segments, and the trailing pair is ignored.
		/// </summary>
		private void DrawPolyPolyLine(ArrayList IntPoints)
		{
			ArrayList lens = new ArrayList();

			int I;
			int count = IntPoints.Count >> 2;
			if (count == 0)
				return;

			for (I = 0; I < count; I++)
			{
				lens.Add(2);

			}

			PolyPolyline(IntPoints, lens, count);
		}

		/// <summary>
		/// A spline with more fit points than control points is drawn as a polyline from its
		/// vertices; otherwise it is drawn from its `dottedSingPts`.
		/// </summary>
		public void DrawSpline(object sender)
		{
			ApplyPen(((CADSpline)sender).pen);
			poly.Clear();

			CADSpline vSpline = (CADSpline)sender;
			if (vSpline.FitCount > vSpline.ControlCount)
				DrawPolyLine(vSpline);
			else
			{
				DrawCurrentSpline(vSpline);
			}

		}

		/// <summary>
		/// The leader body is drawn first, then its insert, for which `DrawInsert` only records
		/// whether a block exists.
		/// </summary>
		public void DrawLeader(object sender)
		{
			if (!((CADLeader)sender).isSpline)
			{
				DrawPolyLine(sender);
			}
			else
				DrawSpline(sender);
			DrawInsert(((CADLeader)sender).insert);
		}

		/// <summary>
		/// Checks run in order: mesh kinds have their own drawers, and fewer than 2 vertices draw
		/// nothing. A nonzero global width sets the pen to round(|globalW * scale.X|), at least 1:
		/// 0.5 at scale 6 gives 3 px. Wider pens switch to solid with bevel joins and flat caps,
		/// and those settings stay on the shared pen because `ApplyPen` resets only width and
		/// colour.
		/// </summary>
		public void DrawPolyLine(object sender)
		{
			ApplyPen(((CADPolyLine)sender).pen);
			if (((CADPolyLine)sender).IsPolygonMesh)
			{
				DrawPolygonMesh(sender);
				return;
			}
			if (((CADPolyLine)sender).IsPolyFaceMesh)
			{
				DrawPolyFaceMesh(sender);
				return;
			}
			if (((CADPolyLine)sender).entities.Count < 2)
			{
				return;
			}

			if (((CADPolyLine)sender).globalW != 0)
			{
				CADConst.DoScale2D(ref this.draw);


				pen.Width = (float)Math.Round(Math.Abs(((CADPolyLine)sender).globalW * this.draw.scale.X));
				if (this.pen.Width == 0)
					this.pen.Width = 1;
				if (pen.Width > 1)
				{
					this.pen.DashStyle = DashStyle.Solid;
					this.pen.LineJoin = LineJoin.Bevel;
					this.pen.EndCap = LineCap.Flat;
					this.pen.Brush = new SolidBrush(this.pen.Color);
				}

			}

			SFPoint pt;
			int i;
			SFPoint pt2;

			// НЕПРЕРЫВНОЕ
			if (((CADPolyLine)sender).pen.lines.IsSolid())
			{

				pt = GetPoint(((CADVertex)((CADPolyLine)sender).entities[0]).point);

				for (i = 0; i < ((CADPolyLine)sender).entities.Count - 1; i++)
				{
					pt2 = GetPoint(((CADVertex)((CADPolyLine)sender).entities[i + 1]).point);
					gr.DrawLine(pen, pt.X, pt.Y, pt2.X, pt2.Y);
					pt = GetPoint(((CADVertex)((CADPolyLine)sender).entities[i + 1]).point);
				}
				// After the loop `i` is `Count-1`, the last vertex, so closing joins it back to
				// the first.
				if (((CADPolyLine)sender).closed)
				{
					pt = GetPoint(((CADVertex)((CADPolyLine)sender).entities[0]).point);
					pt2 = GetPoint(((CADVertex)((CADPolyLine)sender).entities[i]).point);
					gr.DrawLine(pen, pt.X, pt.Y, pt2.X, pt2.Y);
				}

			}
			else
			//PAINT DASH LINE===============
			{
				try
				{
					for (i = 0; i < ((CADPolyLine)sender).dottedSingPts.Count; i += 2)
					{
						if (i < ((CADPolyLine)sender).dottedSingPts.Count - 1)
						{
							pt = GetPoint((SFPoint)((CADPolyLine)sender).dottedSingPts[i]);
							pt2 = GetPoint((SFPoint)((CADPolyLine)sender).dottedSingPts[i + 1]);
							if (pt.X == pt2.X && pt.Y == pt2.Y)
							{
								// A dash that projects to one pixel is stretched one pixel to the
								// right so it stays visible.
								gr.DrawLine(pen, pt.X, pt.Y, pt2.X + 1, pt2.Y);
							}
							gr.DrawLine(pen, pt.X, pt.Y, pt2.X, pt2.Y);
						}
					}
					// After the loop `i` is the first even index at or past `Count`, so `i-2` is
					// the start of the last pair: with 6 points, index 4.
					if (((CADPolyLine)sender).closed)
					{
						pt = GetPoint((SFPoint)((CADPolyLine)sender).dottedSingPts[0]);
						pt2 = GetPoint((SFPoint)((CADPolyLine)sender).dottedSingPts[i - 2]);
						gr.DrawLine(pen, pt.X, pt.Y, pt2.X, pt2.Y);
					}
				}
				catch
				{ return; }
			}
			// Arrows are drawn after the body; an exception in the dashed loop returns early and
			// skips them.
			if (((CADPolyLine)sender).arrows != null)
				DrawArrows(((CADPolyLine)sender).arrows);
        }

		/// <summary>
		/// Each arrow is four points (eight numbers), so `poly.Count &gt;&gt; 3` arrows: 12 points
		/// give 24 numbers and 3 arrows, each drawn as an open four-point run.
		/// </summary>
		private void DrawArrows(ArrayList arrows)
		{
			if (arrows.Count == 0)
			{
				return;
			}

			int I;
			int cn;
			SFPoint pt;
			ArrayList lens = new ArrayList();

			poly.Clear();

			for (I = 0; I < arrows.Count; I++)
			{
				pt = GetPoint((SFPoint)arrows[I]);
				poly.Add(pt.X);
				poly.Add(pt.Y);
			}

			cn = poly.Count >> 3;
			if (poly.Capacity < poly.Count + cn)
				poly.Capacity = poly.Count + cn;

			for (I = 0; I < cn; I++)
			{
				lens.Add(4);
			}

			PolyPolyline(poly, lens, lens.Count);
			poly.Clear();
		}

		/// <summary>
		/// Draws an M-by-N mesh, M rows of N points each. Solid meshes build every row run and then
		/// every column run in `poly`, ending with M row lengths and N column lengths. Example:
		/// M=2, N=3, both open, gives lengths [3,3,2,2,2]. Dashed meshes become two-point segments.
		/// </summary>
		public void DrawPolygonMesh(object sender)
		{
			int I, J, M, N;
			int N2, IT;
			ArrayList lens = new ArrayList();

			M = ((CADPolyLine)sender).meshM;
			N = ((CADPolyLine)sender).meshN;

			SFPoint pt;
			ArrayList polyPts;
			if (((CADPolyLine)sender).Lines.IsSolid())
				polyPts = ((CADPolyLine)sender).polyPoints;
			else
				polyPts = ((CADPolyLine)sender).dottedSingPts;

			for (I = 0; I < polyPts.Count; I++)
			{
				pt = GetPoint((SFPoint)polyPts[I]);
				poly.Add(pt.X);
				poly.Add(pt.Y);

				if (((CADPolyLine)sender).Lines.IsSolid())
					if ((I + 1) % N == 0 && ((CADPolyLine)sender).IsMeshNClosed)
					{
						// After the row's last point, `Count - 2N` indexes the row's first X; once
						// that X is appended `Count` has grown by one, so the same expression now
						// indexes the first Y.
						poly.Add(poly[poly.Count - (N << 1)]);
						poly.Add(poly[poly.Count - (N << 1)]);
					}
			}

			if (((CADPolyLine)sender).Lines.IsSolid())
			{
				N2 = poly.Count;

				for (I = 0; I < N; I++)
				{
					J = I << 1;
					while (J < N2)
					{
						poly.Add(poly[J]);
						poly.Add(poly[J + 1]);
						// The stride skips one row, 2N numbers, plus 2 more when each row carries
						// its closing point; `Convert.ToByte(bool)` gives 0 or 1.
						J += (N << 1) + 2 * Convert.ToByte(((CADPolyLine)sender).IsMeshNClosed);
					}
					if (((CADPolyLine)sender).IsMeshMClosed)
					{
						J = I << 1;
						poly.Add(poly[J]);
						poly.Add(poly[J + 1]);
					}
				}

				N2 = poly.Count;

				for (I = 0; I < M; I++)
				{
					lens.Add(N + Convert.ToByte(((CADPolyLine)sender).IsMeshNClosed));
				}
				for (I = 0; I < N; I++)
				{
					lens.Add(M + Convert.ToByte(((CADPolyLine)sender).IsMeshMClosed));
				}
				IT = M + N;
			}
			else
			{
				// DASH
				if (((CADPolyLine)sender).IsMeshNClosed)
				{
					int vn = polyPts.Count;

					// `vn / M` is integer division, so `ns` is the number of points per row with
					// any remainder dropped.
					int ns = (int)Math.Round((float)(vn / M));

					for (J = 1; J < M; J++)
					{
						for (I = 0; I < ns - 1; I++)
						{
							// Pairs each point of a row with the point `ns` earlier, in the
							// previous row, adding connecting segments between rows.
							IT = (ns * J) + I;

							pt = GetPoint((SFPoint)polyPts[IT]);
							poly.Add(pt.X);
							poly.Add(pt.Y);
							IT = IT - ns;
							pt = GetPoint((SFPoint)polyPts[IT]);
							poly.Add(pt.X);
							poly.Add(pt.Y);
						}
					}
				}

				N2 = poly.Count;

				IT = N2 >> 2;
				for (I = 1; I <= IT; I++)
				{
					lens.Add(2);
				}
			}

			PolyPolyline(poly, lens, IT);
			poly.Clear();
		}

		private int GetVertexIndex(int AItemIndex, object e)
		{
			return (int)((CADPolyLine)e).PolyFaceVertexIndexes[AItemIndex];
		}


		/// <summary>
		/// Appends the point only for a negative index whose magnitude is a valid 1-based vertex;
		/// an index of 0 or one past the vertex count instead closes the face back to its first
		/// point.
		/// </summary>
		private void DoFaceByVertex(int AVertexIndex, object e, int prevCount)
		{
			SFPoint pt;

			int vi = GetVertexIndex(AVertexIndex, e);
			if (vi < 0 && Math.Abs(vi) <= ((CADPolyLine)e).polyPoints.Count)
			{
				pt = GetPoint((SFPoint)((CADPolyLine)e).polyPoints[Math.Abs(vi) - 1]);
				poly.Add(pt.X);
				poly.Add(pt.Y);
			}
			SetClosed((vi == 0 || (vi > ((CADPolyLine)e).polyPoints.Count)), prevCount);

		}

		private void DoFace(int ASubIndex, int I, object e, int prevCount)
		{
			DoFaceByVertex(I + ASubIndex, e, prevCount);
			DoFaceByVertex(I, e, prevCount);
		}

		/// <summary>
		/// Repeats the face's first X and Y, found at `prevCount`, so at least one point must have
		/// been added since then.
		/// </summary>
		private void SetClosed(bool AFlag, int prevCount)
		{
			if (AFlag)
			{
				poly.Add(poly[prevCount]);
				poly.Add(poly[prevCount + 1]);
			}
		}

		/// <summary>
		/// Reads vertex indexes four per face and projects the valid 1-based positive ones. Faces
		/// with 2 or 3 valid points get extra points from `DoFace`, faces with 4 are closed back to
		/// their start, and a face left with a single point is removed. Example: indexes 1,2,3,4
		/// give 5 points. Any exception clears `poly` without drawing.
		/// </summary>
		public void DrawPolyFaceMesh(object sender)
		{
			ArrayList lens = new ArrayList();

			try
			{
				{
					int sizePoly, VI, I, subIndex;
					SFPoint pt;

					for (I = 0; I < ((CADPolyLine)sender).PolyFaceVertexIndexes.Count; I += 4)
					{
						sizePoly = poly.Count;
						for (subIndex = 0; subIndex < 4; subIndex++)
						{
							VI = GetVertexIndex(I + subIndex, sender);
							if (VI >= 1 && VI <= ((CADPolyLine)sender).polyPoints.Count)
							{
								pt = GetPoint((SFPoint)((CADPolyLine)sender).polyPoints[VI - 1]);
								poly.Add(pt.X);
								poly.Add(pt.Y);
							}
						}
						if (poly.Count > sizePoly)
						{
							int vn = (poly.Count - sizePoly) >> 1;
							if (vn == 2 || vn == 3) DoFace(vn, I, sender, sizePoly);
							SetClosed((vn == 4), sizePoly);
							if (poly.Count - sizePoly > 2)
							{
								lens.Add((poly.Count - sizePoly) >> 1);
							}
							else
							{
								poly.RemoveAt(sizePoly);
								poly.RemoveAt(sizePoly);
							}
						}
					}
				}
				PolyPolyline(poly, lens, lens.Count);
				poly.Clear();
			}
			catch { poly.Clear(); }
		}

		/// <summary>
		/// Walks `coords` in order, taking `lens[i]` points per run. It stops when the data runs
		/// out at the start of a run; a run that reaches past the end makes the indexer throw.
		/// Entries must be boxed floats, because unboxing needs the exact type.
		/// </summary>
		private void PolyPolyline(ArrayList coords, ArrayList lens, int cn)
		{
			PointF[] list;
			int i, k;

			k = 0;

			for (i = 0; i < cn; i++)
			{
				if (k >= coords.Count) return;
				list = new PointF[(int)lens[i]];

				int j = 0;
				for (int I = 0; I < (int)lens[i] * 2; I += 2)
				{
					list[j].X = (float)coords[k];
					list[j].Y = (float)coords[k + 1];
					j++;
					k += 2;
				}
				gr.DrawLines(pen, list);
			}

		}


		private void Edge(SFPoint F1, SFPoint F2, Graphics G)
		{
			SFPoint P1, P2;
			P1 = GetPoint(F1);
			P2 = GetPoint(F2);
			G.DrawLine(pen, P1.X, P1.Y, P2.X, P2.Y);
		}

		/// <summary>
		/// Each set bit in `flags` hides one edge: bit 1 point→point1, bit 2 point1→point2, bit 4
		/// point2→point3, bit 8 point3→point. Flags 5 draws only point1→point2 and point3→point.
		/// </summary>
		public void Draw3dFace(object sender)
		{
			ApplyPen(sender);

			if ((((CAD3dFace)sender).flags & 1) == 0)
				Edge(((CAD3dFace)sender).point, ((CAD3dFace)sender).point1, gr);
			if ((((CAD3dFace)sender).flags & 2) == 0)
				Edge(((CAD3dFace)sender).point1, ((CAD3dFace)sender).point2, gr);
			if ((((CAD3dFace)sender).flags & 4) == 0)
				Edge(((CAD3dFace)sender).point2, ((CAD3dFace)sender).point3, gr);
			if ((((CAD3dFace)sender).flags & 8) == 0)
				Edge(((CAD3dFace)sender).point3, ((CAD3dFace)sender).point, gr);
		}

		/// <summary>
		/// Font size is the client width over 25, and the text is centred horizontally on the
		/// projected `center`.
		/// </summary>
		private void DrawDemo(string AName)
		{
			SFPoint pt;
			float FntH;
			Font Fnt;
			pt = GetPoint(center);
			FntH = (clientRect.right - clientRect.left) / 25;

			Fnt = new Font("Times New Roman", FntH);
			gr.DrawString(AName, Fnt, new SolidBrush(Color.Red), pt.X - gr.MeasureString(AName, Fnt).Width / 2, pt.Y);
		}

		/// <summary>
		/// Only when the insert has a block, stores 1 in `draw.additional` if the current matrix is
		/// rotated and 0 if not.
		/// </summary>
		public void EnterInsert(object Sender)
		{
			if (((CADInsert)Sender).enters)
				draw.additional = Convert.ToByte(CADConst.IsRotated(draw.matrix));
		}

		/// <summary>
		/// Draws nothing itself; it only marks whether the insert has a block to enter.
		/// </summary>
		public void DrawInsert(object sender)
		{
			((CADInsert)sender).enters = (((CADInsert)sender).block != null);
		}

		/// <summary>
		/// An entity on no layer or on layer "0" inside an insert takes the insert's real layer. It
		/// is visible when its own flag is set and the layer is absent, visible, or is "0" with the
		/// entity being an insert (`&amp;&amp;` binds before `||`).
		/// </summary>
		private bool IsVisible(CADEntity Entity)
		{
			CADLayer Layer;
			Layer = CADConst.EntLayer(Entity, draw.insert);

			if (Layer == null || Layer.name == "0")
			{
				if (this.draw.insert != null)
					Layer = this.draw.insert.RealLayer();
			}


			return Entity.visibility && (Layer == null || Layer.visible || Layer.name == "0" && Entity is CADInsert);
		}
		/// <summary>
		/// Hidden entities are skipped. A colour of `clNone`, or black mode, falls back to the
		/// default colour. While the converter is plotting, only entities on no layer or on a
		/// plotting layer reach `Ent.Draw`.
		/// </summary>
		protected void DrawEntity(CADEntity Ent)
		{
			bool visible = IsVisible(Ent);
			if (!visible)
				return;
			this.pen.Color = CADConst.EntColor(Ent, draw.insert);
			if (pen.Color == CADConst.clNone || drawMode == CADDrawMode.dmBlack)
			{
				pen.Color = defaultColor;
			}
			if (pen.Color == CADConst.clNone || drawMode == CADDrawMode.dmBlack)
				this.pen.Color = defaultColor;

			if (Ent.layer == null // if null it draws
				|| converter == null || (converter != null && !converter.isPlotting)
				|| (Ent.layer != null && converter != null && converter.isPlotting && Ent.layer.isPlotting))
				Ent.Draw();

		}


		/// <summary>
		/// The axis end is `center` plus the axis vector, projected; the line starts at the already
		/// projected centre and the label sits at the end in a 6 pt font.
		/// </summary>
		private void DrawAxis(string AName, SFPoint AAxis, Color AColor, SFPoint PtCntr)
		{
			SFPoint pt;
			pt = GetPoint(new SFPoint(
				center.X + AAxis.X,
				center.Y + AAxis.Y,
				center.Z + AAxis.Z));

			pen.Color = AColor;


			gr.DrawLine(pen, PtCntr.X, PtCntr.Y, pt.X, pt.Y);
			gr.DrawString(AName, new Font("Times New Roman", 6), new SolidBrush(AColor), pt.X, pt.Y);
		}

		/// <summary>
		/// Axis length is a quarter of the smaller of `AbsWidth` and `AbsHeight`, at least 1: 200
		/// by 80 gives 20. Afterwards the pen keeps width 2 and colour aqua.
		/// </summary>
		public void Draw3DAxes()
		{
			SFPoint ptCntr;
			float AxLength;
			AxLength = AbsWidth();
			if (AxLength > AbsHeight())
				AxLength = AbsHeight();
			AxLength = AxLength / 4;
			if (AxLength <= 0)
				AxLength = 1;

			ptCntr = GetPoint(center);
			pen.Width = 2;


			DrawAxis("X", new SFPoint(AxLength, 0, 0), Color.Red, ptCntr);
			DrawAxis("Y", new SFPoint(0, AxLength, 0), Color.FromArgb(68, 235, 140), ptCntr);
			DrawAxis("Z", new SFPoint(0, 0, AxLength), Color.Blue, ptCntr);
			this.pen.Color = Color.Aqua;
		}

		/// <summary>
		/// A valid `drawingBox` takes precedence over the bordered extents.
		/// </summary>
		public float AbsHeight()
		{
			float Result;
			Result = yMax - yMin;
			if (!(CADConst.IsBadRect(drawingBox)))
			{
				Result = drawingBox.top - drawingBox.bottom;
			}
			return Result;
		}

		public float AbsWidth()
		{
			float Result;
			Result = xMax - xMin;
			if (!(CADConst.IsBadRect(drawingBox)))
			{
				Result = drawingBox.right - drawingBox.left;
			}
			return Result;
		}

		/// <summary>
		/// Builds a rotation in the plane of rows and columns A and B, flipping the sine's sign for
		/// the Y axis, and multiplies it onto the layout's current rotation, so successive calls
		/// accumulate. `Angle` goes through `CADConst.Radian` before `Sin` and `Cos`.
		/// </summary>
		private void DoMat(int A, int B, Axes Axis, float Angle)
		{

			CADMatrix Mtx = new CADMatrix();
			Mtx.IdentityMat();
			float S = (float)Math.Sin(CADConst.Radian(Angle));
			float C = (float)Math.Cos(CADConst.Radian(Angle));
			if (Axis == Axes.axisY)
				S = -S;
			Mtx.data[A, A] = C;
			Mtx.data[B, B] = C;
			Mtx.data[A, B] = S;
			Mtx.data[B, A] = -S;
			currentLayout.SetRotMatrix(CADMatrix.MatXMat(currentLayout.rotMatrix, Mtx));

		}
		/// <summary>
		/// X rotates in plane 1-2, Y in 0-2 and Z in 0-1; only Z also adds to `rotate`, and any
		/// other axis value does nothing. The new rotation reaches `GetPoint` only once
		/// `ApplyScale` rebuilds `draw.matrix`.
		/// </summary>
		public void Rotate(Axes Axis, float Angle)
		{
			switch (Axis)
			{
				case Axes.axisX:
					DoMat(1, 2, Axis, Angle);
					break;

				case Axes.axisY:
					DoMat(0, 2, Axis, Angle);
					break;

				case Axes.axisZ:
					rotate += Angle;

					DoMat(0, 1, Axis, Angle);
					break;
			}
		}

		public SFPoint GetRealImagePoint(SFPoint P)
		{
			return rots.PtXMat(converter.viewTwistMatrix.PtXMat(P));
		}

		private void ExpR(ref FRect R, float X, float Y, float Z, CADMatrix AMatrix)
		{
			CADConst.ExpandFRect(ref R, AMatrix.PtXMat(new SFPoint(X, Y, Z)));
		}

		/// <summary>
		/// Transforms all 8 box corners (both Z levels) and rebuilds the axis-aligned box around
		/// them, starting from an empty `BadRect` that `ExpandFRect` grows.
		/// </summary>
		public void TransRectCorners(ref FRect ARect, CADMatrix AMatrix)
		{
			FRect ARectT;
			ARectT = CADConst.BadRect();

			ExpR(ref ARectT, ARect.left, ARect.top, ARect.z1, AMatrix);
			ExpR(ref ARectT, ARect.left, ARect.top, ARect.z2, AMatrix);
			ExpR(ref ARectT, ARect.left, ARect.bottom, ARect.z1, AMatrix);
			ExpR(ref ARectT, ARect.left, ARect.bottom, ARect.z2, AMatrix);

			ExpR(ref ARectT, ARect.right, ARect.top, ARect.z1, AMatrix);
			ExpR(ref ARectT, ARect.right, ARect.top, ARect.z2, AMatrix);
			ExpR(ref ARectT, ARect.right, ARect.bottom, ARect.z1, AMatrix);
			ExpR(ref ARectT, ARect.right, ARect.bottom, ARect.z2, AMatrix);

			ARect = ARectT;
		}

		/// <summary>
		/// A bad rect becomes the unit rect. Otherwise `center` is taken from the untransformed
		/// box, the box is optionally transformed, and `xMin`/`yMin` first hold the border margins
		/// before becoming the real minima. Example: box 0..100 by 0..50 with `btRatio` 0.05 gives
		/// margins 5 and 2.5, so x runs -5..105 and y runs -2.5..52.5.
		/// </summary>
		public void SetExtentsParameters(FRect ARect, bool AIs3DExtents)
		{
			FRect Extents2;

			if (CADConst.IsBadRect(ARect))
			{
				pureExtents = CADConst.UnitRect();
				xMax = pureExtents.right;
				yMax = pureExtents.top;
				zMax = pureExtents.z2;
				xMin = pureExtents.left;
				yMin = pureExtents.bottom;
				zMin = pureExtents.z1;

				ResetExtents();
				return;
			}
			Extents2 = ARect;

			center.X = 0.5f * (Extents2.right + Extents2.left);
			center.Y = 0.5f * (Extents2.top + Extents2.bottom);
			center.Z = 0.5f * (Extents2.z1 + Extents2.z2);

			if (AIs3DExtents)
			{
				TransRectCorners(ref Extents2, GetRealImageMatrix());
			}

			xMin = 0;
			yMin = 0;
			pureExtents = Extents2;

			if (!(isWithoutBorder))
			{
				switch (borderType)
				{
					case CADBorderType.btRatio:
						xMin = (float)(Extents2.right - Extents2.left) * borderSize;
						yMin = (float)(Extents2.top - Extents2.bottom) * borderSize;

						break;

					case CADBorderType.btGlobal:
						xMin = Math.Abs(borderSize);
						yMin = Math.Abs(borderSize);
						break;
				}
				// With a border, margins of 0 or less (including other border types) become 1;
				// `isWithoutBorder` keeps them at 0, so the extents equal the box.
				if (xMin <= 0)
					xMin = 1;
				if (yMin <= 0)
					yMin = 1;
			}

			if (CADConst.IsBadRect(Extents2))
			{
				pureExtents = CADConst.UnitRect();
				xMax = pureExtents.right;
				yMax = pureExtents.top;
				zMax = pureExtents.z2;
				xMin = pureExtents.left;
				yMin = pureExtents.bottom;
				zMin = pureExtents.z1;
			}
			else
			{
				xMax = Extents2.right + xMin;
				yMax = Extents2.top + yMin;
				zMax = Extents2.z2;

				xMin = Extents2.left - xMin;
				yMin = Extents2.bottom - yMin;
				zMin = Extents2.z1;
			}

			ResetExtents();
		}
		/// <summary>
		/// Model space without a paper-space block combines the view twist with the layout
		/// rotation; otherwise the layout rotation is used alone.
		/// </summary>
		public CADMatrix GetRealImageMatrix()
		{
			if (converter.paperSpace == PaperSpace.psMODELSPACE && null == currentLayout.paperSpaceBlock)
				return CADMatrix.MatXMat(converter.viewTwistMatrix, currentLayout.rotMatrix);
			else
				return currentLayout.rotMatrix;
		}

		/// <summary>
		/// The default viewport is stored before extents are computed, so `RotDefault` can return
		/// to the view as loaded.
		/// </summary>
		public void Load(string path)
		{
			converter.source = path;
			converter.LoadFromFile(path);

			SetDefaultViewPort(converter);

			GetExtents();
		}
		/// <summary>
		/// The first call picks layout 0 (an empty layout list throws); later calls reassign the
		/// current layout so its setter recomputes the extents.
		/// </summary>
		private void GetExtents()
		{
			converter.DoExtents();

			if (currentLayout == null)
			{
				CurrentLayout = (CADLayout)converter.layouts[0];
				return;
			}
			CurrentLayout = currentLayout;
		}

		/// <summary>
		/// The rectangle starts at the projected centre and is inflated on each side by the radius
		/// times `scaling.scale`, rounded and made positive.
		/// </summary>
		private RectangleF CBounds(CADEntity Sender)
		{
			RectangleF Result;
			SFPoint pt = GetPoint(((CADCircle)Sender).Point);

			Result = new RectangleF(pt.X, pt.Y, pt.X, pt.Y);
			Result.Inflate((float)Math.Abs(Math.Round(((CADCircle)Sender).radius * scaling.scale.X)), (float)Math.Abs(Math.Round(((CADCircle)Sender).radius * scaling.scale.Y)));
			return Result;
		}


		/// <summary>
		/// Sets the translation row to the negated projected `center`, then composes, in order, a
		/// unit scale with that point, the `scaling` scale, and, with `isCrossoverMatrix`, a mirror
		/// of Y.
		/// </summary>
		private void SetMatrix()
		{
			SFPoint pt;
			pt = draw.matrix.PtXMat(this.center);
			draw.matrix.data[3, 0] = -pt.X;
			draw.matrix.data[3, 1] = -pt.Y;
			draw.matrix.data[3, 2] = -pt.Z;
			draw.matrix = CADMatrix.MatXMat(draw.matrix, CADMatrix.StdMat(new SFPoint(1, 1, 1), pt));
			draw.matrix = CADMatrix.MatXMat(draw.matrix, CADMatrix.StdMat(scaling.scale, new SFPoint(0, 0, 0)));
			if (isCrossoverMatrix)
				draw.matrix = CADMatrix.MatXMat(draw.matrix, CADMatrix.StdMat(new SFPoint(1, -1, 1), new SFPoint(0, 0, 0)));
			else
				draw.matrix = CADMatrix.MatXMat(draw.matrix, CADMatrix.StdMat(new SFPoint(1, 1, 1), new SFPoint(0, 0, 0)));
		}
		private bool GetIsDrawingRotated()
		{
			if (CADConst.IsRotated(currentLayout.rotMatrix) || CADConst.IsRotated(converter.viewTwistMatrix))
				return true;
			return false;
		}

		private void SetDefaultViewPort(CADConverter AConverter)
		{
			vPortDefault = AConverter.vPort;
			angleDefault = AConverter.angle;
		}
		/// <summary>
		/// Resets the layout rotation to identity and restores the stored viewport and angle before
		/// recomputing extents. A zero viewport vector is replaced by (0,0,1) so it has a
		/// direction.
		/// </summary>
		public void RotDefault()
		{
			CADMatrix temp = new CADMatrix();
			temp.IdentityMat();
			currentLayout.SetRotMatrix(temp);
			if (vPortDefault.X == 0 && vPortDefault.Y == 0 && vPortDefault.Z == 0)
				vPortDefault.Z = 1;
			converter.vPort = vPortDefault;
			converter.angle = angleDefault;
			converter.DoExtents();
		}
		/// <summary>
		/// The bitmap is the client rectangle's size truncated to whole pixels; a zero width or
		/// height makes the `Bitmap` constructor throw. The background contrasts with the default
		/// colour: black behind white, white otherwise.
		/// </summary>
		public void SaveToFile(string FileName, ImageFormat ImgFormat)
		{
			Bitmap Bmp = new Bitmap((int)(clientRect.right - clientRect.left),
				(int)(clientRect.bottom - clientRect.top));
			Graphics g = Graphics.FromImage(Bmp);

			if (defaultColor == Color.White)
			{
				g.FillRectangle(Brushes.Black, 0, 0, Bmp.Width, Bmp.Height);
			}
			else
				g.FillRectangle(Brushes.White, 0, 0, Bmp.Width, Bmp.Height);

			Draw(g, new Rectangle(0, 0, Bmp.Width, Bmp.Height));
			Bmp.Save(FileName, ImgFormat);
			g.Dispose();
			Bmp.Dispose();
		}

		/// <summary>
		/// Same as `SaveToFile` but writes to the caller's stream, which is left open after the
		/// image is written.
		/// </summary>
		public void SaveToStream(Stream aSt, ImageFormat ImgFormat)
		{
			Bitmap Bmp = new Bitmap((int)(clientRect.right - clientRect.left),
				(int)(clientRect.bottom - clientRect.top));
			Graphics g = Graphics.FromImage(Bmp);

			if (defaultColor == Color.White)
			{
				g.FillRectangle(Brushes.Black, 0, 0, Bmp.Width, Bmp.Height);
			}
			else
				g.FillRectangle(Brushes.White, 0, 0, Bmp.Width, Bmp.Height);

			Draw(g, new Rectangle(0, 0, Bmp.Width, Bmp.Height));
			Bmp.Save(aSt, ImgFormat);
			g.Dispose();
			Bmp.Dispose();
		}
		/// <summary>
		/// Maps fractions of the picture (0..1, Y measured from the bottom) back to drawing
		/// coordinates. It takes the offset from the extents centre, rotates it by the transformed
		/// unit X and Y axes, and adds the layout box centre; the result has Z 0. Example: extents
		/// 0..100, fraction 0.25 gives offset 0+25-50 = -25.
		/// </summary>
		public SFPoint GetCADCoords(float AXScaled, float AYScaled)
		{
			SFPoint c = new SFPoint(0, 0, 0);
			SFPoint apt;
			SFPoint bpt;
			apt.X = 0.5f * (currentLayout.Box.right + currentLayout.Box.left);
			apt.Y = 0.5f * (currentLayout.Box.top + currentLayout.Box.bottom);
			apt.Z = 0.5f * (currentLayout.Box.z2 + currentLayout.Box.z1);
			bpt.X = 0.5f * (extents.right + extents.left);
			bpt.Y = 0.5f * (extents.bottom + extents.top);
			bpt.Z = 0.5f * (extents.z2 + extents.z1);
			SFPoint pt1 = GetRealImagePoint(new SFPoint(1, 0, 0));
			SFPoint pt2 = GetRealImagePoint(new SFPoint(0, 1, 0));

			c.X = extents.left + this.AbsWidth() * AXScaled - bpt.X;
			c.Y = extents.bottom + this.AbsHeight() * AYScaled - bpt.Y;
			SFPoint p = new SFPoint();
			p.X = c.X * pt1.X + c.Y * pt1.Y + apt.X;
			p.Y = c.X * pt2.X + c.Y * pt2.Y + apt.Y;
			p.Z = 0;
			return p;
		}

		/// <summary>
		/// `iPoints` needs room for 8 points; later points are only counted, so callers reset
		/// `index` before a new box.
		/// </summary>
		private void BoxPoint(SFPoint P)
		{
			SFPoint pt = GetPoint(P);

			if (index < 8)
				iPoints[index] = pt;
			index++;
		}

		/// <summary>
		/// Text that does not parse as an integer yields `clByLayer`.
		/// </summary>
		private Color SGStringToColor(string aVal)
		{
			int vNum;
			try
			{
				vNum = Convert.ToInt32(aVal);
			}
			catch
			{
				return CADConst.clByLayer;
			}
			return CADConverter.IntToColor(vNum);
		}

		/// <summary>
		/// The width comes from thickness when the line is not dashed, has thickness and
		/// `isShowLineWeight` is on: thickness / (DpiX * 0.0032), so at 96 dpi a pixel is 0.3072
		/// and 0.9 gives 3. Below 1 it becomes `nullWidth`, then it is scaled by `lineWeightScale`.
		/// Matching "color=weight" entries override it, the last match winning, and without
		/// `lineScaled` the width is always `nullWidth`.
		/// </summary>
		private void ApplyPen(object Sender)
		{
			int vLineWeight = 0;



			var dashedLine = Sender is CADPenLine && ((CADPenLine)Sender).Pen.DashStyle != DashStyle.Solid;
			double thickness = ((CADEntity)Sender).Thickness;

			if (Sender is CADPenLine)
			{
				thickness = ((CADPenLine)Sender).thickness;
			}

			if (!dashedLine && thickness != 0 && isShowLineWeight)
			{
				CADConst.TextParms(ref draw);
				float pixSize = gr.DpiX * 0.0032f;
				vLineWeight = (int)Math.Round(thickness / pixSize);
			}

			if (vLineWeight < 1) vLineWeight = nullWidth;

			vLineWeight = (int)Math.Round(lineWeightScale * vLineWeight);


			if (colorToLineWeight.Count > 0)
			{
				for (int I = 0; I < colorToLineWeight.Count; I++)
				{
					// Entries without "=" are skipped, and a weight that fails to parse leaves the
					// width unchanged because the exception is caught.
					int vPos = ((string)colorToLineWeight[I]).IndexOf("=");
					if (vPos != -1)
					{
						Color color = SGStringToColor(((string)colorToLineWeight[I]).Substring(0, vPos).Trim());
						try
						{
							if (pen.Color == color || (pen.Color == CADConst.clNone && color == Color.Black) || (color == CADConst.clNone && pen.Color == defaultColor))
							{
								vLineWeight = (int)Math.Round(Convert.ToSingle((((string)colorToLineWeight[I]).Substring(vPos + 1)).Trim()) / gr.DpiX);
								vLineWeight = (int)Math.Round(lineWeightScale * vLineWeight);
							}

						}
						catch { }

					}
				}
			}


			pen.Width = vLineWeight;

			if (!lineScaled)
				pen.Width = nullWidth;

			// White pens keep their colour in every mode; other colours become the default colour
			// in black mode and gray in gray mode.
			if (pen.Color != Color.White)
			{
				switch (drawMode)
				{
					case CADDrawMode.dmNormal:
						break;

					case CADDrawMode.dmBlack:
						this.pen.Color = defaultColor;
						break;

					case CADDrawMode.dmGray:
						this.pen.Color = Color.Gray;
						break;
				}
			}
		}

		/// <summary>
		/// A zero-length segment at the projected point, using the width that `ApplyPen` set.
		/// </summary>
		private void DrawPoint(object sender)
		{
			ApplyPen(sender);
			SFPoint pt = GetPoint(((CADPoint)sender).point);
			gr.DrawLine(pen, pt.X, pt.Y, pt.X, pt.Y);
		}
	}
}
