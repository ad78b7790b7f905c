using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using CADImport;
using Xunit;

public class GeometryTests
{
	const string LTypes = "0 SECTION 2 TABLES 0 TABLE 2 LTYPE 0 LTYPE 2 DASHED 70 0 73 2 40 1.5 49 1 49 -0.5 0 LTYPE 2 FINE 70 0 73 2 40 0.0002 49 0.0001 49 -0.0001 0 ENDTAB ";

	static CADConverter Load(string AEntities, string ATables = "")
	{
		return Dxf.Load((ATables == "" ? "" : ATables + " 0 ENDSEC ") + "0 SECTION 2 ENTITIES " + AEntities + " 0 ENDSEC 0 EOF");
	}

	static T Ent<T>(CADConverter C, int I) where T : CADEntity
	{
		return (T)C.entities.entities[I];
	}

	static void Near(float AExpected, float AActual, float ATolerance = 0.02f)
	{
		Assert.True(Math.Abs(AExpected - AActual) <= ATolerance, "expected " + AExpected + ", got " + AActual);
	}

	static void Box(FRect R, float L, float B, float Rt, float T, float ATolerance = 0.02f)
	{
		Near(L, R.left, ATolerance);
		Near(B, R.bottom, ATolerance);
		Near(Rt, R.right, ATolerance);
		Near(T, R.top, ATolerance);
	}

	static SFPoint V(CADPolyLine P, int I)
	{
		return ((CADVertex)P.entities[I < 0 ? P.entities.Count + I : I]).point;
	}

	[Fact]
	public void CircleArcAndEllipseAreOutlinesWithTheirBoxes()
	{
		CADConverter C = Load(@"0 CIRCLE 10 50 20 45 30 0 40 5
			0 ARC 10 0 20 0 40 2 50 0 51 90
			0 ELLIPSE 10 70 20 25 30 0 11 8 21 0 31 0 40 0.5 41 0 42 3.14159265
			0 ELLIPSE 10 0 20 0 11 0 21 3 40 0.5 41 0 42 6.28318531");
		CADCircle Circle = Ent<CADCircle>(C, 0);
		Assert.True(Circle.closed);
		Assert.Equal(CADConst.iDefaultNumberOfCircleParts, Circle.entities.Count);
		Box(Circle.Box, 45, 40, 55, 50);
		CADArc Arc = Ent<CADArc>(C, 1);
		Assert.False(Arc.closed);
		Near(2, V(Arc, 0).X);
		Near(2, V(Arc, -1).Y);
		Box(Arc.Box, 0, 0, 2, 2);
		CADEllipse Half = Ent<CADEllipse>(C, 2);
		Near(8, Half.radius);
		Near(180, Half.endAngle);
		Near(78, V(Half, 0).X);
		Near(62, V(Half, -1).X);
		Box(Half.Box, 62, 25, 78, 29);
		// A whole ellipse along Y: angle 90 degrees, end parameter 360, closed.
		CADEllipse Whole = Ent<CADEllipse>(C, 3);
		Assert.True(Whole.closed);
		Near(360, Whole.endAngle);
		Near((float)(Math.PI / 2), Whole.angle);
		Box(Whole.Box, -1.5f, -3, 1.5f, 3);
	}

	[Fact]
	public void ExtrudedEntitiesEndInWorldCoordinates()
	{
		CADConverter C = Load(@"0 ARC 10 -70 20 45 30 0 40 5 210 0 220 0 230 -1 50 0 51 90
			0 CIRCLE 10 -90 20 45 30 0 40 4 210 0 220 0 230 -1
			0 ELLIPSE 10 50 20 0 30 0 11 8 21 0 31 0 210 0 220 0 230 -1 40 0.5 41 0 42 3.14159265
			0 LWPOLYLINE 90 2 70 0 210 0 220 0 230 -1 10 -100 20 40 40 2 41 0 10 -110 20 40
			0 SOLID 10 -120 20 40 30 0 11 -130 21 40 31 0 12 -125 22 50 32 0 210 0 220 0 230 -1
			0 POINT 10 5 20 6 30 7 210 0 220 0 230 -1");
		// The arc turns the other way seen from +Z, so its world angles are 90 to 180.
		CADArc Arc = Ent<CADArc>(C, 0);
		Near(70, Arc.Point.X);
		Near(90, Arc.startAngle);
		Near(180, Arc.endAngle);
		Box(Arc.Box, 65, 45, 70, 50);
		Assert.Equal(90f, Ent<CADCircle>(C, 1).Point.X);
		// An ellipse's centre is a world point already; its normal -Z puts the half below.
		CADEllipse Ellipse = Ent<CADEllipse>(C, 2);
		Assert.Equal(50f, Ellipse.Point.X);
		Box(Ellipse.Box, 42, -4, 58, 0);
		// The width outline moves with the vertices and widens the box.
		CADLWPolyLine Taper = Ent<CADLWPolyLine>(C, 3);
		Near(100, ((SFPoint)Taper.arrows[0]).X);
		Box(Taper.Box, 100, 39, 110, 41);
		CADSolid Solid = Ent<CADSolid>(C, 4);
		Assert.Equal(Solid.point2, Solid.point3);
		Near(125, Solid.point3.X);
		Box(Solid.Box, 120, 40, 130, 50);
		// A point is a world point whatever its normal.
		CADPoint Pt = Ent<CADPoint>(C, 5);
		Assert.Equal(new SFPoint(5, 6, 7), Pt.point);
		Assert.Equal(Pt.point, Pt.point1);
	}

	[Fact]
	public void LWPolyLineReadsBulgesWidthsAndElevation()
	{
		CADConverter C = Load(@"0 LWPOLYLINE 90 2 70 0 38 3 10 0 20 0 42 1 10 10 20 0
			0 LWPOLYLINE 90 2 70 0 43 2 10 20 20 0 10 30 20 0");
		CADLWPolyLine Bulged = Ent<CADLWPolyLine>(C, 0);
		Assert.True(Bulged.entities.Count > 2);
		Box(Bulged.Box, 0, -5, 10, 0);
		Assert.Equal(3f, Bulged.Box.z1);
		Assert.Equal(3f, Bulged.Box.z2);
		Box(Ent<CADLWPolyLine>(C, 1).Box, 19, -1, 31, 1);
		// Without all arcs as curves the box and the width outline still take every vertex.
		C = new CADConverter("");
		C.allArcsAsCurves = false;
		C.LoadFromString(Dxf.Text("0 SECTION 2 ENTITIES 0 LWPOLYLINE 90 2 70 0 10 0 20 0 40 2 41 0 10 10 20 0 0 ENDSEC 0 EOF"));
		Assert.Equal(4, Ent<CADLWPolyLine>(C, 0).arrows.Count);
		Box(Ent<CADLWPolyLine>(C, 0).Box, 0, -1, 10, 1);
	}

	[Fact]
	public void SplinesFollowTheirCurve()
	{
		// A cubic Bezier with weights, and a spline through four fit points.
		CADConverter C = Load(@"0 SPLINE 70 8 71 3 72 8 73 4 74 0 43 0.0000001 40 0 40 0 40 0 40 0 40 1 40 1 40 1 40 1
			10 0 20 20 30 0 41 1 10 3 20 30 30 0 41 1 10 7 20 10 30 0 41 1 10 10 20 20 30 0 41 1
			0 SPLINE 70 8 71 3 72 0 73 0 74 4 11 20 21 20 31 0 11 25 21 28 31 0 11 30 21 20 31 0 11 35 21 28 31 0
			0 SPLINE 70 8 71 3 72 0 73 0 74 3 12 0 22 1 32 0 13 1 23 -1 33 0 11 0 21 0 31 0 11 10 21 0 31 0 11 20 21 0 31 0");
		CADSpline Bezier = Ent<CADSpline>(C, 0);
		Assert.Null(Bezier.arrows);
		Assert.Contains(Bezier.dottedSingPts.Cast<SFPoint>(), P => Math.Abs(P.X - 5) < 0.01 && Math.Abs(P.Y - 20) < 0.01);
		Box(Bezier.Box, 0, 17.113f, 10, 22.887f);
		// The natural cubic through the fit points: half way along the first span it is at
		// (22.5, 26), and it rises above the second point to 28.115.
		CADSpline Fit = Ent<CADSpline>(C, 1);
		SFPoint Mid = V(Fit, CADConst.iDefaultNumberOfSplineParts / 2);
		Near(22.5f, Mid.X, 0.001f);
		Near(26, Mid.Y, 0.001f);
		Assert.Equal(new SFPoint(35, 28, 0), V(Fit, -1));
		Box(Fit.Box, 20, 19.885f, 35, 28.115f, 0.005f);
		// Through three points on a level line, leaving upwards and coming down from the left.
		CADSpline Tangents = Ent<CADSpline>(C, 2);
		Assert.Equal((CADConst.iDefaultNumberOfSplineParts + 1) * 2, Tangents.entities.Count);
		Assert.True(V(Tangents, 1).Y > 2 * Math.Abs(V(Tangents, 1).X), "leaves upwards");
		Assert.True(V(Tangents, -2).Y > 0 && V(Tangents, -2).X < 20, "comes down from the left");
	}

	[Fact]
	public void DashedCurvesAreCutIntoDashesAlongThem()
	{
		CADConverter C = Load(@"0 CIRCLE 6 DASHED 10 0 20 0 30 0 40 5
			0 SPLINE 6 DASHED 70 8 71 3 72 8 73 4 74 0 40 0 40 0 40 0 40 0 40 1 40 1 40 1 40 1
			10 0 20 20 30 0 10 3 20 30 30 0 10 7 20 10 30 0 10 10 20 20 30 0
			0 ARC 6 FINE 10 0 20 0 40 5 50 0 51 180", LTypes);
		CADCircle Circle = Ent<CADCircle>(C, 0);
		float Drawn = 0;
		for (int I = 0; I + 1 < Circle.dottedSingPts.Count; I += 2)
		{
			SFPoint A = (SFPoint)Circle.dottedSingPts[I], B = (SFPoint)Circle.dottedSingPts[I + 1];
			Near(5, (float)Math.Sqrt(A.X * A.X + A.Y * A.Y));
			Drawn += (float)Math.Sqrt((A.X - B.X) * (A.X - B.X) + (A.Y - B.Y) * (A.Y - B.Y));
		}
		// Dash 1 and gap 0.5: two thirds of the 31.4 long circle are drawn.
		Near(2 * 31.4f / 3, Drawn, 1);
		CADSpline Spline = Ent<CADSpline>(C, 1);
		Assert.True(Spline.dottedSingPts.Count > Spline.polyPoints.Count);
		Assert.All(Spline.dottedSingPts.Cast<SFPoint>(), P => Assert.InRange(P.Y, 17.1f, 22.9f));
		// Pieces too long for the dashes are drawn whole, the last one too.
		CADArc Fine = Ent<CADArc>(C, 2);
		Assert.Equal(V(Fine, -1), Fine.dottedSingPts[Fine.dottedSingPts.Count - 1]);
		// A line type given through Lines is the one the line is cut by.
		CADLine L = new CADLine();
		L.point1 = new SFPoint(10, 0, 0);
		L.Lines = C.LinesByName("DASHED");
		L.Loaded(C);
		Assert.True(L.dottedSingPts.Count > 2);
	}

	const string DimStyles = "0 SECTION 2 TABLES 0 TABLE 2 DIMSTYLE 0 DIMSTYLE 2 STANDARD 70 0 41 1.5 0 DIMSTYLE 2 BIG 70 0 41 4 0 ENDTAB";

	[Fact]
	public void LeaderArrowIsABlockAtItsTipTurnedAlongTheLine()
	{
		CADConverter C = Load(@"0 LEADER 3 STANDARD 71 1 72 0 10 10 20 0 30 0 10 20 20 0 30 0
			0 LEADER 3 BIG 71 1 72 1 10 0 20 0 10 5 20 5 10 10 20 5 10 15 20 0
			0 LEADER 71 1 1001 ACAD 1000 DSTYLE 1002 { 1070 41 1040 2 1070 40 1040 3 1002 } 10 0 20 0 10 0 20 10
			0 LEADER 71 0 10 0 20 0 10 5 20 5", DimStyles);
		// Pointing to -X along a level line: the arrow turns by 180 degrees, not 0.
		CADLeader Level = Ent<CADLeader>(C, 0);
		Assert.IsType<CADSolid>(Level.insert.block.entities[0]);
		Assert.Equal(new SFPoint(10, 0, 0), Level.insert.point);
		Assert.Equal(1.5f, Level.insert.scale.X);
		Near(180, Level.insert.angle);
		Assert.Equal(Level.layer, Level.insert.layer);
		// The box takes in the arrow, 1.5 long and 0.5 wide.
		Box(Level.Box, 10, -0.25f, 20, 0.25f);
		CADLeader Curved = Ent<CADLeader>(C, 1);
		Assert.Equal(4f, Curved.insert.scale.X);
		Near(-135, Curved.insert.angle);
		Assert.True(Curved.dottedSingPts.Count > 4);
		// Arrow size 2 and scale 3 from the extended data.
		CADLeader Own = Ent<CADLeader>(C, 2);
		Assert.Equal(6f, Own.insert.scale.X);
		Near(-90, Own.insert.angle);
		Assert.Null(Ent<CADLeader>(C, 3).insert.block);
		// Walking the arrow leaves the converter's count of inserts as it was.
		Level.Invoke(C, E => { });
		Assert.Equal(0, C.inserts);
	}

	[Fact]
	public void SolidTraceFaceAndPointBoxes()
	{
		CADConverter C = Load(@"0 SOLID 10 0 20 0 30 0 11 10 21 0 31 0 12 0 22 10 32 0 13 10 23 10 33 0
			0 TRACE 10 0 20 0 11 4 21 0 12 0 22 4
			0 3DFACE 10 0 20 0 30 0 11 10 21 0 31 0 12 10 22 10 32 5 13 0 23 10 33 5 70 2
			0 POINT 10 5 20 6");
		CADSolid Solid = Ent<CADSolid>(C, 0);
		Assert.Equal(new SFPoint(0, 0, 1), Solid.extrusion);
		Box(Solid.Box, 0, 0, 10, 10, 0);
		Assert.Equal(new SFPoint(0, 4, 0), Ent<CADSolid>(C, 1).point3);
		CAD3dFace Face = Ent<CAD3dFace>(C, 2);
		Assert.Equal(2, Face.flags);
		Assert.Equal(5f, Face.Box.z2);
		Box(Ent<CADPoint>(C, 3).Box, 5, 6, 5, 6, 0);
	}

	[Fact]
	public void HatchBoundaryPathsGiveItsBox()
	{
		// A polyline path with a bulge, and a path of line, arc, elliptic arc and spline edges.
		CADConverter C = Load(@"0 HATCH 10 0 20 0 30 0 210 0 220 0 230 1 2 SOLID 70 1 71 0 91 2
			92 2 72 1 73 1 93 4 10 0 20 0 42 1 10 10 20 0 10 10 20 10 10 0 20 10 97 0
			92 1 93 4 72 1 10 20 20 40 11 30 21 40
			72 2 10 30 20 45 40 5 50 270 51 90 73 1
			72 3 10 25 20 50 11 5 21 0 40 0.4 50 0 51 180 73 1
			72 4 94 3 73 0 74 0 95 8 96 4 40 0 40 0 40 0 40 0 40 1 40 1 40 1 40 1 10 20 20 50 10 12 20 46 10 12 20 44 10 20 20 40
			97 0 75 0 76 1 98 1 10 25 20 45
			0 HATCH 10 0 20 0 30 2 210 0 220 0 230 -1 2 SOLID 70 1 91 1 92 2 72 0 73 1 93 3 10 0 20 0 10 10 20 0 10 10 20 10 97 0
			0 HATCH 2 SOLID 70 1 91 0");
		CADHatch Hatch = Ent<CADHatch>(C, 0);
		Box(Hatch.Box, 0, -5, 35, 52);
		Box(((CADLayout)C.layouts[0]).Box, -10, -5, 35, 52);
		FRect Extruded = Ent<CADHatch>(C, 1).Box;
		Box(Extruded, -10, 0, 0, 10, 0);
		Assert.Equal(-2f, Extruded.z1);
		Assert.True(CADConst.IsBadRect(Ent<CADHatch>(C, 2).Box));
	}

	// White points at (0,0) and (100,100) give the scale of the picture.
	const string Picture = @"0 POINT 62 7 10 0 20 0 0 POINT 62 7 10 100 20 100
		0 POINT 62 1 10 10 20 50
		0 ELLIPSE 62 4 10 50 20 50 30 0 11 20 21 0 31 0 40 0.5 41 0 42 3.14159265
		0 ARC 62 6 10 -50 20 20 30 0 40 10 50 0 51 90 210 0 220 0 230 -1
		0 LWPOLYLINE 62 3 90 2 70 0 10 0 20 90 40 4 41 0 10 20 20 90
		0 POLYLINE 62 5 66 1 70 16 71 2 72 2 0 VERTEX 10 80 20 0 70 64 0 VERTEX 10 80 20 20 70 64
		0 VERTEX 10 100 20 0 70 64 0 VERTEX 10 100 20 20 70 64 0 SEQEND
		0 3DFACE 62 2 10 70 20 70 11 90 21 70 12 90 22 90 13 70 23 90 70 2
		0 LEADER 62 30 71 1 10 10 20 10 10 30 20 10";

	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void EachKindIsDrawnInItsPlace(bool AWinEllipse)
	{
		CADImage Img = new CADImage();
		Img.Load(Dxf.File("0 SECTION 2 TABLES 0 TABLE 2 DIMSTYLE 0 DIMSTYLE 2 STANDARD 70 0 41 6 0 ENDTAB 0 ENDSEC 0 SECTION 2 ENTITIES " + Picture + " 0 ENDSEC 0 EOF"));
		Img.useWinEllipse = AWinEllipse;
		Bitmap Bmp = Dxf.Draw(Img, 300, 300);
		List<Point> White = Dxf.Pixels(Bmp, Color.White);
		int X0 = White.Min(P => P.X), X1 = White.Where(P => P.X > 150).Min(P => P.X), Y0 = White.Max(P => P.Y), Y1 = White.Min(P => P.Y);
		Func<float, int> PX = X => X0 + (int)Math.Round(X * (X1 - X0) / 100), PY = Y => Y0 + (int)Math.Round(Y * (Y1 - Y0) / 100);
		Func<int, Func<Point, bool>, Color, bool> Only = (N, F, Col) => { List<Point> L = Dxf.Pixels(Bmp, Col); return L.Count >= N && L.All(F); };
		Assert.True(Only(1, P => Math.Abs(P.X - PX(10)) <= 1 && Math.Abs(P.Y - PY(50)) <= 1, Color.FromArgb(255, 0, 0)), "point");
		Assert.True(Only(20, P => P.Y <= PY(50) + 1 && P.X >= PX(30) - 1 && P.X <= PX(70) + 1, Color.FromArgb(0, 255, 255)), "elliptic arc above its centre");
		Assert.True(Only(10, P => P.X <= PX(50) + 1 && P.Y <= PY(20) + 1 && P.X >= PX(40) - 1, Color.FromArgb(255, 0, 255)), "extruded arc: upper left quarter");
		Assert.True(Only(20, P => P.X >= PX(80) - 1 && P.Y >= PY(20) - 1, Color.FromArgb(0, 0, 255)), "mesh in its place");
		List<Point> Face = Dxf.Pixels(Bmp, Color.FromArgb(255, 255, 0));
		Assert.Contains(Face, P => P.X == PX(70) && P.Y == PY(80));
		Assert.DoesNotContain(Face, P => Math.Abs(P.X - PX(90)) <= 1 && Math.Abs(P.Y - PY(80)) <= 5);
		// The arrow's filled head lies right of its tip at (10,10), and is several pixels high.
		List<Point> Leader = Dxf.Pixels(Bmp, CADConverter.IntToColor(30));
		Assert.DoesNotContain(Leader, P => P.X < PX(10) - 1);
		Assert.True(Leader.Count(P => P.X == PX(15)) >= 3, "arrow head");
		Assert.Equal(1, Leader.Count(P => P.X == PX(25)));
	}
}
