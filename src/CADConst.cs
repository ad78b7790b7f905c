/*
 * Shared geometry and style helpers for imported drawing entities. Boxes are FRect values with Y
 * pointing up, so a valid box has top >= bottom, and BadRect is an inverted box that ExpandFRect
 * and UnionFRect grow into real extents. Matrix helpers treat rows 0–2 as the X, Y and Z axes and
 * row 3 as the translation. EntColor and EntLayer resolve "by layer" and "by block" settings by
 * walking up the chain of owning inserts. SetTextStr applies the macro table in macroStrings and
 * then replaces percent codes in text.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;

namespace CADImport
{
	/// <summary>
	/// z1 belongs to the top-left corner and z2 to the bottom-right corner, so the box also spans a
	/// Z range.
	/// </summary>
	public struct FRect
	{
		public float left;
		public float top;
		public float z1;
		public float right;
		public float bottom;
		public float z2;

		public SFPoint TopLeft
		{
			get { return new SFPoint(left, top, z1); }
			set
			{
				left = value.X;
				top = value.Y;
				z1 = value.Z;
			}
		}
		public SFPoint BottomRight
		{
			get { return new SFPoint(right, bottom, z2); }
			set
			{
				right = value.X;
				bottom = value.Y;
				z2 = value.Z;
			}
		}
		/// <summary>
		/// Sets the four edges in the order left, top, right, bottom, and sets both Z values to
		/// zero.
		/// </summary>
		public FRect(float x1, float x2, float x3, float x4)
		{
			left = x1;
			top = x2;
			right = x3;
			bottom = x4;
			z1 = 0;
			z2 = 0;
		}

		public FRect(float aLeft, float aTop, float aZ1, float aRight, float aBottom, float aZ2)
		{
			left = aLeft;
			top = aTop;
			z1 = aZ1;
			right = aRight;
			bottom = aBottom;
			z2 = aZ2;
	    }

		/// <summary>
		/// Grows the box in X and Y only. It keeps top as the smaller Y and bottom as the larger Y,
		/// which is the opposite of the static ExpandFRect.
		/// </summary>
		public void ExpandRect(SFPoint P)
		{
			if (left> P.X)
				left = P.X;
			if (top> P.Y)
				top = P.Y;
			if (right< P.X)
				right = P.X;
			if (bottom< P.Y)
				bottom = P.Y;
		}
	}

	public struct SFPoint
	{
		public float X, Y, Z;
		public SFPoint(float X,float Y, float Z)
		{
			this.X = X;
			this.Y = Y;
			this.Z = Z;
		}
	}

	public class Scaling
	{
		public SFPoint offset, scale;
		public int DX, DY;
	}
	public class sgHElem
	{
		public float X, Y;
		public float X1, Y1;
		public CADHatchType hatchType;
		public float bulge;
		public float radius;
		public float startAngle;
		public float endAngle;
		public bool counterClockWise;
		public bool outerMost;
		public CADEntity entity;
		
	}

	public class HatchPatternData
	{
		public float	lineAngle;
		public SFPoint	baseP;
		public SFPoint offset;
		public int	dashNum;
		public float	dashLen;
		public sgLines lines;
		public bool	 isDash;
	}

	public class CADConst
	{
		public static int CF_CAD;
		/// <summary>
		/// These integer codes mark colours that are taken from the block or the layer, or that are
		/// unset. The colour sentinels below are built from the codes' names so that EntColor can
		/// compare against them with ==.
		/// </summary>
		public static readonly int byBlock = 1073741823 ;
		public static readonly int byLayer = 805306367 ; // 0x2FFFFFFF
		public static readonly int none = 536870911 ; //0x1FFFFFFF;
		public static readonly System.Drawing.Color clByBlock = System.Drawing.Color.FromName("" + byBlock);
		public static readonly System.Drawing.Color clByLayer = System.Drawing.Color.FromName("" + byLayer);
		public static readonly System.Drawing.Color clNone = System.Drawing.Color.FromName("" + none);
		public static readonly double Illegal					= -9.382356058112E13;
		public static readonly float  accuracy					= 0.000001f;
		public static readonly string sTextStyleStandardName	= "STANDARD";
		public static readonly int    iDefaultNumberOfCircleParts = 47;
		public static readonly byte   iDefaultNumberOfSplineParts = 24;
		/// <summary>
		/// Holds entries of the form "name=value". SetTextStr uses them to rewrite text before it
		/// handles percent codes.
		/// </summary>
		public static ArrayList  macroStrings  = new ArrayList();
		public static readonly float  one_64					= 1.5625E-2f;  //0x3C800000
		public static sgLines		  StdLines = new sgLines();
		public static readonly string sModelSpace				= "*MODEL_SPACE";
		public static readonly string sModel					= "Model";
		public static readonly string sPaperSpace				= "*PAPER_SPACE";
		public static readonly string sLayout					= "Layout1";
		public static readonly byte	  DEFAULT_CHARSET			= 1;
		public static readonly string  sActiveVPort				= "*ACTIVE";
		public static readonly int	 iMaxNumDottedLines			   = 1000;
		public static readonly float	winTextHeightFactor			= 1.6f;        //0x3FCCCCCD
		/// <summary>
		/// Sentinel returned by GetYByX and GetXByY when there is no crossing inside the box.
		/// </summary>
		public static readonly float	BadSingValue				= -2.4444444E7f;
		public static readonly float	winTextYOffsetFactor		= 0.27f;          //0x3E8A3D71
		public static NumberFormatInfo  N							= new System.Globalization.NumberFormatInfo();

		/// <summary>
		/// The starting colour is the polyline's pen colour, the pen entity's colour or the text
		/// colour. A ByLayer colour on a layer other than "0" takes the layer pen's colour. Any
		/// ByBlock colour, or a ByLayer colour on layer "0", is resolved through the chain of
		/// inserts. For example, a ByBlock line inside an insert whose colour is red comes out red.
		/// Anything still unresolved at the end becomes clNone.
		/// </summary>
		public static Color EntColor(CADEntity E, CADInsert Ins)
		{
			Color Result = clNone;
			CADEntity Ent = E;
			CADInsert Insert = Ins;
			if (Ent is CADPolyLine)
			{
				Result = ((CADPolyLine)Ent).pen.Pen.Color;
			}
			if (Ent is CADPenEntity)
			{
				Result = ((CADPenEntity) Ent).Pen.Color;
			}
			if (Ent is CADText)
			{
				Result = ((CADText) (Ent)).color;
			}
			// If the entity has no layer, the raw colour is returned without resolving by-layer or
			// by-block.
			if (E.layer == null)
			{
				return Result;
			}
			if ((Result == clByLayer) && (Ent.layer.name != "0"))
			{
				Result = Ent.layer.Pen.Color;
			}
			if (Result == clByLayer || Result == clByBlock)
			{
				if ((Insert != null) && ((Result != clByLayer) || (Ent.layer.name == "0")))
				{
					// Each pass resolves ByBlock from the current insert, including that insert's
					// own layer when the insert is ByLayer. A ByLayer value is carried up to the
					// outermost insert, which has no owner, and that insert's layer colour is
					// used.
					while (true)
					{
						if (Result == clByBlock)
						{
							Result = Insert.color;
							if (Result == clByLayer && Insert.layer.name != "0")
							{
								Result = Insert.layer.Pen.Color;
							}
							if (!((Result == clByBlock) || Result == clByLayer))
							{
								break;
							}
						}

						if ((Insert.owner==null) && (Result == clByLayer))
						{
							Result = Insert.layer.Pen.Color;
							break;
						}
						Insert = Insert.owner;
						if (Insert == null)
						{
							break;
						}
					}
				}
				else if (Result == clByLayer)
				{
					// This branch is reached when there is no insert and the entity is ByLayer on
					// layer "0". Layer "0"'s own pen colour is then used.
					Result = Ent.layer.Pen.Color;
				}
			}
			if ((Result == clByLayer || Result == clByBlock))
			{
				Result = clNone;
			}
			return Result;
		}

		public static double Radian(double Angle)
		{
			return Angle * Math.PI / 180;
		}

		public static void ReplaceNToDiameter(string S)
		{
			if (S.IndexOf("n") == 0)
			{
				S = S.Replace("n", "\\U+2205");
			}
		}

		/// <summary>
		/// The container moves (0,0) to (x,y) by a translation, which also holds for x or y <= 0
		/// and under Mono, where mapping an x by y rectangle onto another did neither. The
		/// rotation in degrees therefore turns the text about its anchor point, and the text is
		/// drawn into a box sized by MeasureString.
		/// </summary>
		public static void Draw_String(System.Drawing.Graphics g, string val, float x, float  y, float rotate,Font f1,Color cl)
		{
			SizeF s = g.MeasureString(val,f1);
			GraphicsContainer gc = g.BeginContainer();
			g.TranslateTransform(x, y);
			g.RotateTransform(rotate);
			using (SolidBrush b = new SolidBrush(cl))
				g.DrawString(val,f1, b, new RectangleF(0,0,s.Width,s.Height));
			g.EndContainer(gc);
		}

		/// <summary>
		/// Every minimum is set to +1e20 and every maximum to -1e20, so IsBadRect reports true. The
		/// first ExpandFRect call then collapses the box onto that point.
		/// </summary>
		public static FRect BadRect()
		{
			FRect R;
			R =  new FRect(1E20f,-1e20f,-1e20f,1e20f);
			R.z1 =  1E20f;
			R.z2 = -1E20f;
			return R;
		}

		/// <summary>
		/// Returns true for any extrusion direction other than exactly (0,0,1).
		/// </summary>
		public static bool Extruded(SFPoint P)
		{
			return ((P.X!= 0) || (P.Y!= 0) || (P.Z!= 1));
		}

		public static void DoExtrusion(ref SFPoint P, SFPoint Extr)
		{
			CADExtrusion.DoExtrusion(ref P , Extr);
		}

		/// <summary>
		/// Rotates about the origin, counter-clockwise for positive degrees, and leaves Z
		/// unchanged. For example, (1,0) at 90 degrees becomes about (0,1).
		/// </summary>
		public static SFPoint RotateFPoint(SFPoint P, float Angle)
		{
			float S, C;
			SFPoint result;
			Angle = (float) Radian(Angle);
			S = (float)Math.Sin(Angle);
			C = (float)Math.Cos(Angle);
			result.X = C * P.X - S * P.Y;
			result.Y = S * P.X + C * P.Y;
			result.Z = P.Z;

			return result;
		} 

		public static void OffsetFRect(ref FRect R, float DX, float DY, float DZ)
		{
			R.left += DX;
			R.top += DY;
			R.right += DX;
			R.bottom += DY;
			R.z1 += DZ;
			R.z2 += DZ;
		}

		private static void DoPoint(float X, float Y, float Z, ref FRect R1,   double C, double S)
		{
			ExpandFRect(ref R1, new SFPoint((float) (X * C - Y * S), (float)(X * S + Y * C),Z));
		}

		/// <summary>
		/// Rotates all eight corners and replaces R with their bounding box. For example, the unit
		/// box at 90 degrees becomes left -1, right 0, bottom 0, top 1. An angle of zero returns R
		/// unchanged.
		/// </summary>
		public static void RotateFRect(ref FRect R, float Angle)
		{
			FRect R1;
			double C, S;
			if (Angle== 0)
				return;
			
			Angle = (float) Radian(Angle);
			S = Math.Sin(Angle);
			C = Math.Cos(Angle);
			R1 = BadRect();
			DoPoint(R.left, R.top, R.z1, ref R1, C, S);
			DoPoint(R.right, R.top, R.z1, ref R1, C, S);
			DoPoint(R.left, R.bottom, R.z1, ref R1, C, S);
			DoPoint(R.right, R.bottom, R.z1, ref R1, C, S);
			DoPoint(R.left, R.top, R.z2, ref R1, C, S);
			DoPoint(R.right, R.top, R.z2, ref R1, C, S);
			DoPoint(R.left, R.bottom, R.z2, ref R1, C, S);
			DoPoint(R.right, R.bottom, R.z2, ref R1, C, S);
			R = R1;
		}

		/// <summary>
		/// Uses Y pointing up: top keeps the largest Y and bottom the smallest. Z grows between z1
		/// (the minimum) and z2 (the maximum).
		/// </summary>
		public static void ExpandFRect(ref FRect R, SFPoint P)
		{
			if (R.left > P.X)
				R.left = P.X;
			if (R.top < P.Y)
				R.top = P.Y;
			if (R.z1 > P.Z)
				R.z1 = P.Z;
			if (R.right < P.X)
				R.right = P.X;
			if (R.bottom > P.Y)
				R.bottom = P.Y;
			if (R.z2 < P.Z)
				R.z2 = P.Z;
	    }

		/// <summary>
		/// A bad Src leaves Dst unchanged. When Dst starts as BadRect, the result equals Src.
		/// </summary>
		public static void UnionFRect(ref FRect Dst, FRect Src)
		{
			if (IsBadRect(Src))
				return;
			ExpandFRect(ref Dst, new SFPoint(Src.left, Src.top, Src.z1));
			ExpandFRect(ref Dst, new SFPoint(Src.right, Src.bottom, Src.z2));
		}

		/// <summary>
		/// Besides inverted boxes, this is true for BadRect. A single point, with equal edges,
		/// still counts as valid.
		/// </summary>
		public static bool IsBadRect(FRect ARect)
		{
			if ((ARect.right < ARect.left) || (ARect.top < ARect.bottom) || (ARect.z2 < ARect.z1))
				return true;
			return false;
		}

		/// <summary>
		/// Runs only while both scales are still zero, so scales that are already set are kept. The
		/// X scale is the length of matrix row 0 and the Y scale the length of row 1. X is negated
		/// when the two rows form a mirrored basis. The angle is row 0's direction in degrees. The
		/// work is done on a local copy, which is written back through P.
		/// </summary>
		public static void DoScale2D(ref CADIterate P)
		{
			if ((P.scale.X != 0) || (P.scale.Y != 0))
				return;
			SFPoint AX, AY;
			CADIterate p = P;
			AY = new SFPoint(p.matrix.data[1, 0], p.matrix.data[1, 1], p.matrix.data[1, 2]);
			AX = new SFPoint(p.matrix.data[0, 0], p.matrix.data[0, 1], p.matrix.data[0, 2]);
			p.scale.X = (float) Math.Sqrt(AX.X * AX.X + AX.Y * AX.Y);
			p.scale.Y = (float) Math.Sqrt(AY.X * AY.X + AY.Y * AY.Y);
			if (Math.Abs(p.scale.X) < 0.0000000001)
				p.scale.X = 0;
            if (AX.X * AY.Y < AX.Y * AY.X)
                p.scale.X = -p.scale.X;
			p.angle = (float)(57.29577951308232 * Math.Atan2(AX.Y, AX.X));
			P = p;
		}

		/// <summary>
		/// Applies the row-vector transform and rounds to whole units. For example, (1.4, 2.6, 0)
		/// with an identity matrix gives (1, 3). Z is left at zero.
		/// </summary>
		public static SFPoint GetPoint(SFPoint P, CADMatrix matrix)
		{
			SFPoint result = new SFPoint();
		
			result.X = (float) Math.Round(P.X * matrix.data[0,0] + P.Y * matrix.data[1,0] + P.Z * matrix.data[2,0] + matrix.data [3,0]);
			result.Y = (float) Math.Round(P.X * matrix.data[0,1] + P.Y * matrix.data[1,1] + P.Z * matrix.data[2,1] + matrix.data [3,1]);
			return result;
		}

		/// <summary>
		/// Left 0, top 1, right 1, bottom 0, with flat Z.
		/// </summary>
		public static FRect UnitRect()
		{
			FRect R;
			R = new FRect(0,1,1,0);
			R.z1 = 0;
			R.z2 = 0;
			return R;
		}

		/// <summary>
		/// A missing layer or layer "0" inherits the insert's layer. A dimension always supplies
		/// its own layer.
		/// </summary>
		public static CADLayer EntLayer(CADEntity E, CADInsert Ins)
		{
			CADLayer Result = E.layer;
			if ((((Result == null) || (Result.name == "0")) && (Ins != null)) || Ins is CADDimension)
			{
				Result = Ins.RealLayer();
			}
			return Result;
		}

		public static float Degree(float ARadian)
		{
			return (float)((ARadian * 180) / Math.PI);
		}

		public static void GetSinglePts(SFPoint[] APts, ArrayList AList)
		{
			AList.Clear();
			for (int I=0; I<APts.Length; I++)
			{
				AList.Add(APts[I]);
			}
		}

		/// <summary>
		/// True as soon as any off-diagonal entry of the upper 3×3 is non-zero, so skew also
		/// counts. Scaling alone gives false.
		/// </summary>
		public static bool IsRotated(CADMatrix M)
		{
			int i,j;
			bool res = false;
			for (i=0; i<3;i++)
			{
				for (j=0; j<3;j++)
				{
					if (i!=j)
					{
						res = !(M.data[i,j]==0); 
						if (res)
						{
							return res;
						}
					}
				}
			}
			return res;
		}

		/// <summary>
		/// Transforms only two corners of the first box and re-sorts them. The result is -1 if
		/// either box is bad or they do not overlap, 0 if they overlap (touching edges count), and
		/// 1 if ARect fully contains the transformed first box.
		/// </summary>
		public static int IntersectRects(FRect AFirstRect, FRect ARect, CADMatrix AMatrix)
		{
			FRect TmpFirstRect;
			int result = -1;

			if (IsBadRect(AFirstRect) || IsBadRect(ARect))
				return result;
			TmpFirstRect = AFirstRect;
			TmpFirstRect.TopLeft = AMatrix.PtXMat(TmpFirstRect.TopLeft);
			TmpFirstRect.BottomRight = AMatrix.PtXMat(TmpFirstRect.BottomRight);
			if (TmpFirstRect.left> TmpFirstRect.right)
				SwapSGFloats(ref TmpFirstRect.left, ref TmpFirstRect.right);
			if (TmpFirstRect.bottom> TmpFirstRect.top)
				SwapSGFloats(ref TmpFirstRect.top, ref TmpFirstRect.bottom);
			if ((ARect.left<= TmpFirstRect.right) && ( 
				ARect.right>= TmpFirstRect.left) && 
				(ARect.bottom<= TmpFirstRect.top) && 
				(ARect.top>= TmpFirstRect.bottom))
			{
				result = 0;
				if ((ARect.left<= TmpFirstRect.left) && (
					ARect.right>= TmpFirstRect.right) && 
					(ARect.bottom<= TmpFirstRect.bottom) && 
					(ARect.top>= TmpFirstRect.top))
					result = 1;
			}
			return result;
		}

		public static void SwapSGFloats(ref float A, ref float B)
		{
			float Tmp;
			Tmp = A;
			A = B;
			B = Tmp;
		}
		public static void SwapInts(ref int A, ref int B)
		{
			int Tmp;
			Tmp = A;
			A = B;
			B = Tmp;
		}

		/// <summary>
		/// Returns the segment's Y where it strictly crosses the vertical line at X. For example,
		/// (0,0)-(10,10) at X=5 gives 5. The sentinel is returned when an endpoint lies on the
		/// line, when the segment misses the line, or when the crossing is outside the box's Y
		/// range.
		/// </summary>
		private static float GetYByX(float X, SFPoint APt1, SFPoint APt2, FRect ARect)
		{
			float result;
			result = BadSingValue;
			if (((APt1.X> X) && (APt2.X< X)) || ((APt1.X< X) && (APt2.X> X)))
			{
				result = 
					APt1.Y + (APt2.Y - APt1.Y) *
					(X - APt1.X) / (APt2.X - APt1.X);
			}
			if ((result< ARect.bottom) || (result> ARect.top))
				result = BadSingValue;
			return result;
		}

		private static float GetXByY(float Y, SFPoint APt1, SFPoint APt2, FRect ARect)
		{
			float result;
			result = BadSingValue;
			if (((APt1.Y> Y) && (APt2.Y< Y)) || ((APt1.Y< Y) && (APt2.Y> Y)))
			{
				result = 
					APt1.X + (APt2.X - APt1.X) * (Y - APt1.Y) 
					/ (APt2.Y - APt1.Y);
			}
			if ((result> ARect.right) || (result< ARect.left))
				result = BadSingValue;
			return result;
		}

		/// <summary>
		/// Both points are transformed, then clipped edge by edge in the order left, right, bottom,
		/// top. Each clip shortens the segment that the next edge test sees. The result is true
		/// only if the segment strictly crosses at least one edge within the box. A segment wholly
		/// inside or wholly outside gives false.
		/// </summary>
		public static bool GetLineInViewPort(ref SFPoint APt1, ref SFPoint APt2, FRect ARect, CADMatrix AMatrix)
		{
			float teil;
			bool result = false;
			if (IsBadRect(ARect))
				return result;
			if (ARect.left> ARect.right )
				SwapSGFloats(ref ARect.left, ref ARect.right);
			if (ARect.bottom> ARect.top )
				SwapSGFloats(ref ARect.bottom, ref ARect.top);
			APt1 = AMatrix.PtXMat(APt1);
			APt2 = AMatrix.PtXMat(APt2);
			teil = GetYByX(ARect.left, APt1, APt2, ARect);
			if (teil!= BadSingValue)
			{
				if (APt1.X< ARect.left)
				{
					APt1.X = ARect.left;
					APt1.Y = teil;
				}
				else
				{
					APt2.X = ARect.left;
					APt2.Y = teil;
				}
				result = true;
			}
			teil = GetYByX(ARect.right, APt1, APt2, ARect);
			if (teil!= BadSingValue)
			{
				if (APt2.X> ARect.right)
				{
					APt2.X = ARect.right;
					APt2.Y = teil;
				}
				else
				{
					APt1.X = ARect.right;
					APt1.Y = teil;
				}
				result = true;
			}
			teil = GetXByY(ARect.bottom, APt1, APt2, ARect);
			if (teil!= BadSingValue)
			{
				if (APt1.Y< ARect.bottom)
				{
					APt1.Y = ARect.bottom;
					APt1.X = teil;
				}
				else
				{
					APt2.Y = ARect.bottom;
					APt2.X = teil;
				}
				result = true;
			}
			teil = GetXByY(ARect.top, APt1, APt2, ARect);
			if (teil!= BadSingValue)
			{
				if (APt2.Y> ARect.top)
				{
					APt2.Y = ARect.top;
					APt2.X = teil;
				}
				else
				{
					APt1.Y = ARect.top;
					APt1.X = teil;
				}
				result = true;
			}
			return result;
		}

		/// <summary>
		/// A polyline is judged by its pen. Anything that is not a pen line with a non-solid
		/// pattern is solid. For example, ticks 1 and 0.2 give a ratio of 0.2, which is a dash. A
		/// zero first tick, or a larger gap ratio, gives a dot.
		/// </summary>
		public static PenStyle EntStyle(CADEntity E)
		{
		  float solid, space;
		  sgLines AStyle;
		  PenStyle result = PenStyle.psSolid;

		  if (E is CADPolyLine)
		  {
			  E = ((CADPolyLine)E).pen;
		  }
		  if (!(E is CADPenLine))
		  {
			 return result;
		  }
		  AStyle = ((CADPenLine) E).lines;
		  if (AStyle == null)
		  {
			  return result;
		  }
		  if (AStyle.IsSolid())
		  {
			 return result;
		  }
		  solid = (float) AStyle.ticks[0];
		  space = (float) AStyle.ticks[1];
		  if ((solid != 0) && (Math.Abs(space / solid) <= 0.25))
		  {
			 result = PenStyle.psDash;
		  }
		  else
		  {
			  result = PenStyle.psDot;
		  }
		  // A dash becomes dash-dot when the third tick is at most one eighth of the dash length.
		  if ((result == PenStyle.psDash) && (AStyle.ticks.Count > 2) && (Math.Abs((float) AStyle.ticks[2] / solid) <= 0.125))
		  {
			  result = PenStyle.psDashDot;
		  }
		  return result;
		}

		/// <summary>
		/// Macro entries are applied first, so percent codes in their values are also converted.
		/// Each whole "name=value" occurrence in the text is replaced by its value part. Entries
		/// that start with "=" are skipped.
		/// </summary>
		public static string SetTextStr(string Value)
		{
			int i;
			string S=Value;
			if (macroStrings != null)
			{
				for (i = 0; i < macroStrings.Count; i++)
				{
					int pos = ((string) macroStrings[i]).IndexOf("=");
					if (pos != 0)
					{
						S = S.Replace((string) macroStrings[i], ((string) macroStrings[i]).Substring(pos + 1));
					}
				}
			}

			S = S.Replace("%%d", "°");
			S = S.Replace("%%p", "±");
			S = S.Replace("%%u", "\\L");
			S = S.Replace("%%127", "?");
			S = S.Replace("%%128", "€");
			S = S.Replace("%%176", "°");
			S = S.Replace("%%179", "?");
			S = S.Replace("%%220", "U");
			S =S.Replace("%%c", "\\U+2205");   // 2205	Empty set
			ReplaceNToDiameter(S);
			return S;
		}

		public static double Sqr(double X)
		{
			return X * X;
		}

		/// <summary>
		/// Gives the index of the last item. A null or empty list returns 0, the same as a
		/// one-element list.
		/// </summary>
		public static int Last(ArrayList aVal)
		{
			if (aVal == null)
				return 0;
			
			if (aVal.Count == 0)
				return 0;
			else
				return (aVal.Count - 1);
		}

		private static void ExpR(ref FRect R, float X, float Y, float Z, CADMatrix AMatrix)
		{
			ExpandFRect(ref R, AMatrix.PtXMat(new SFPoint(X, Y, Z)));
		}

		/// <summary>
		/// Transforms all eight corners and replaces ARect with their axis-aligned bounds in the
		/// target space.
		/// </summary>
		public static void TransRectCorners(ref FRect ARect, CADMatrix AMatrix)
		{
			FRect R = BadRect();
			ExpR(ref R, ARect.left, ARect.top, ARect.z1, AMatrix) ;
			ExpR(ref R, ARect.left, ARect.top, ARect.z2, AMatrix) ; 
			ExpR(ref R, ARect.left, ARect.bottom, ARect.z1, AMatrix);
			ExpR(ref R, ARect.left, ARect.bottom, ARect.z2, AMatrix);
			ExpR(ref R, ARect.right, ARect.top, ARect.z1, AMatrix) ;
			ExpR(ref R, ARect.right, ARect.top, ARect.z2, AMatrix) ;
			ExpR(ref R, ARect.right, ARect.bottom, ARect.z1, AMatrix);
			ExpR(ref R, ARect.right, ARect.bottom, ARect.z2, AMatrix);
			ARect = R;
		}

		public static void TextParms(ref CADIterate P)
		{
			DoScale2D(ref P);
		}

		public static void FreeRecordList(ArrayList aList)
		{
			aList.Clear();
			aList = null;
		}
	}
}
