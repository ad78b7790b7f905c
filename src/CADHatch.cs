/*
 * Turns a hatch's group codes, read one at a time, into boundary point paths and a bounding
 * rectangle. ReadProperty is called once per code and keeps state in hatchType and curType between
 * calls. It appends sgHElem edge records to the last list in polylines and pattern-line records to
 * hatchPatternData, and it forwards codes to a CADSpline while a spline edge is open. Loaded must
 * run after the last code. It builds the extrusion matrix, expands circles, ellipses and bulged
 * segments into points through DoBulges, replaces splines through DoSplines, and then computes box
 * from every remaining point.
 */
namespace CADImport;

using System;
using System.Collections;

public class CADHatch : CADPenLine {
  /// <summary>
  /// Count from code 91. While it is zero, codes 10, 20 and 30 set elevation instead of boundary
  /// points.
  /// </summary>
  private int boundaryPathsNumber;
  private int boundType;
  private FRect box;
  /// <summary>
  /// Path list opened by the last code 72. Null means the next code 72 starts a new path; it is
  /// null at first and after each code 92.
  /// </summary>
  private ArrayList curType;
  private SFPoint elevation;
  private ArrayList ellipses;
  private string gradientName;
  private string hatchName;
  private ArrayList hatchPatternData;
  /// <summary>
  /// Kind of edge being read. Codes 10, 11, 20 and 21 fill elements only when it holds a matching
  /// kind. htStop, set after a polyline vertex's Y, after code 73 on arcs and by code 97, stops
  /// that filling and ends spline forwarding.
  /// </summary>
  private CADHatchType hatchType;
  /// <summary>
  /// Set only when CADConst.Extruded accepts the extrusion; when set, Loaded maps each point
  /// through it before growing box.
  /// </summary>
  private CADMatrix matrix;
  private bool outerMost;
  private ArrayList parsedLines;
  /// <summary>
  /// Vertices still expected from code 93; code 10 creates an element only while it is positive.
  /// </summary>
  private int pointCount;
  /// <summary>
  /// One ArrayList per boundary path holding sgHElem records in read order; Loaded expands them in
  /// place into vertex points.
  /// </summary>
  private ArrayList polylines;
  private int pttNumLines;
  private bool solid;
  /// <summary>
  /// True once code 91 gives a positive count; otherwise Loaded clears the paths and box stays
  /// BadRect.
  /// </summary>
  private bool valid;
  public CADHatch() {
    polylines = new ArrayList();
    hatchPatternData = new ArrayList();
  }
  public override FRect Box {
    get { return box; }
  }
  /// <summary>
  /// Resetting curType makes the next code 72 open a fresh path list instead of appending to the
  /// previous one.
  /// </summary>
  private void ClearCurValues() {
    curType = null;
  }
  /// <summary>
  /// Handles one code per call after base.ReadProperty. The first switch stores header, edge and
  /// pattern values; the second sends codes 10 and 20 to boundary elements or codes 10 to 30 to
  /// elevation; the last block passes the same code to an open spline. Most edge codes update the
  /// last element of the last path, so they do nothing until code 72, 10 or 11 has created one.
  /// </summary>
  public override void ReadProperty(CADConverter AConverter) {
    var arr = default(ArrayList);
    var h = default(sgHElem);
    var num = 0;
    var num2 = 0;
    base.ReadProperty(AConverter);
    switch (AConverter.code) {
      case 470:
        gradientName = AConverter.fValue;
        break;
      case 91:
        boundaryPathsNumber = AConverter.IntValue;
        valid = boundaryPathsNumber > 0;
        break;
      case 92:
        boundType = AConverter.IntValue;
        // Bit 16 of the path flags marks an outermost path; the value is copied into every element
        // that codes 10 and 11 create afterwards.
        outerMost = (AConverter.IntValue & 16) > 0;
        ClearCurValues();
        break;
      case 93:
        pointCount = AConverter.IntValue;
        break;
      case 97:
        hatchType = CADHatchType.htStop;
        break;
      case 421:
        break;
      case 72: {
        // Only the first edge type of a path opens a list, later edge types append to the same
        // list; htNone marks a path whose edge type is not yet known.
        if (curType == null) {
          arr = [];
          polylines.Add(arr);
          curType = arr;
          hatchType = CADHatchType.htNone;
        }
        switch (AConverter.IntValue) {
          case 1:
            hatchType = CADHatchType.htPolyline;
            break;
          case 2:
            hatchType = CADHatchType.htCircle;
            break;
          case 3:
            hatchType = CADHatchType.htEllipse;
            break;
          case 4: {
            hatchType = CADHatchType.htSpline;
            h = new sgHElem {
              entity = new CADSpline(),
              hatchType = CADHatchType.htSpline,
              bulge = 0f
            };
            // The spline element is added to the last path at once; the block at the end of this
            // method then feeds its entity the following codes.
            num = CADConst.Last(polylines);
            ((ArrayList)polylines[num]).Add(h);
            break;
          }
        }
        break;
      }
      case 11: {
        // With htPolyline, code 11 adds a vertex element and sets its X. With htEllipse, it sets
        // X1 on the element made by code 10; AddEllipse reads X1 and Y1 as the major axis vector
        // from the center.
        if (hatchType == CADHatchType.htPolyline) {
          h = new sgHElem {
            hatchType = hatchType,
            bulge = 0f,
            outerMost = outerMost
          };
          num = CADConst.Last(polylines);
          if (polylines.Count > 0) {
            ((ArrayList)polylines[num]).Add(h);
            num2 = CADConst.Last((ArrayList)polylines[num]);
            if (num2 >= 0)
              ((sgHElem)((ArrayList)polylines[num])[num2]).X = AConverter.FloatValue;
          }
        }
        if (hatchType == CADHatchType.htEllipse) {
          num = CADConst.Last(polylines);
          if (polylines.Count > 0 && ((ArrayList)polylines[num]).Count > 0) {
            num2 = CADConst.Last((ArrayList)polylines[num]);
            ((sgHElem)((ArrayList)polylines[num])[num2]).X1 = AConverter.FloatValue;
          }
        }
        break;
      }
      case 21: {
        if (hatchType == CADHatchType.htPolyline) {
          num = CADConst.Last(polylines);
          if (polylines.Count > 0 && ((ArrayList)polylines[num]).Count > 0) {
            num2 = CADConst.Last((ArrayList)polylines[num]);
            ((sgHElem)((ArrayList)polylines[num])[num2]).Y = AConverter.FloatValue;
          }
          // After a code-11 vertex gets its Y, htStop blocks further points until the next code
          // 72.
          hatchType = CADHatchType.htStop;
        }
        if (hatchType == CADHatchType.htEllipse) {
          num = CADConst.Last(polylines);
          if (polylines.Count > 0 && ((ArrayList)polylines[num]).Count > 0) {
            num2 = CADConst.Last((ArrayList)polylines[num]);
            ((sgHElem)((ArrayList)polylines[num])[num2]).Y1 = AConverter.FloatValue;
          }
        }
        break;
      }
      case 2:
        hatchName = AConverter.fValue;
        break;
      case 42: {
        num = CADConst.Last(polylines);
        if (polylines.Count > 0 && ((ArrayList)polylines[num]).Count > 0) {
          num2 = CADConst.Last((ArrayList)polylines[num]);
          ((sgHElem)((ArrayList)polylines[num])[num2]).bulge = AConverter.FloatValue;
        }
        break;
      }
      // For an ellipse this value is used by AddEllipse as the ratio of minor to major axis, not
      // as a length.
      case 40: {
        num = CADConst.Last(polylines);
        if (polylines.Count > 0 && ((ArrayList)polylines[num]).Count > 0) {
          num2 = CADConst.Last((ArrayList)polylines[num]);
          ((sgHElem)((ArrayList)polylines[num])[num2]).radius = AConverter.FloatValue;
        }
        break;
      }
      case 50: {
        num = CADConst.Last(polylines);
        if (polylines.Count > 0 && ((ArrayList)polylines[num]).Count > 0) {
          num2 = CADConst.Last((ArrayList)polylines[num]);
          ((sgHElem)((ArrayList)polylines[num])[num2]).startAngle = AConverter.FloatValue;
        }
        break;
      }
      case 51: {
        num = CADConst.Last(polylines);
        if (polylines.Count > 0 && ((ArrayList)polylines[num]).Count > 0) {
          num2 = CADConst.Last((ArrayList)polylines[num]);
          ((sgHElem)((ArrayList)polylines[num])[num2]).endAngle = AConverter.FloatValue;
        }
        break;
      }
      case 73: {
        num = CADConst.Last(polylines);
        if (polylines.Count > 0 && ((ArrayList)polylines[num]).Count > 0) {
          num2 = CADConst.Last((ArrayList)polylines[num]);
          ((sgHElem)((ArrayList)polylines[num])[num2]).counterClockWise = AConverter.IntValue == 1;
        }
        // Code 73 is the last field of a circle or ellipse edge, so reading stops there.
        if (hatchType == CADHatchType.htEllipse || hatchType == CADHatchType.htCircle) {
          hatchType = CADHatchType.htStop;
        }
        break;
      }
      case 70:
        // Bit 1 of code 70 marks a solid fill.
        solid = (AConverter.IntValue & 1) > 0;
        break;
      case 47:
        break;
      case 52:
        break;
      case 78:
        pttNumLines = AConverter.IntValue;
        break;
      case 53: {
        // Each code 53 starts a new pattern line. Codes 43 to 46, 79 and 49 then fill the newest
        // one and are ignored while none exists.
        var hp = new HatchPatternData();
        hatchPatternData.Add(hp);
        num = CADConst.Last(hatchPatternData);
        ((HatchPatternData)hatchPatternData[num]).lineAngle = AConverter.FloatValue;
        break;
      }
      case 43: {
        if (hatchPatternData.Count == 0)
          break;
        num = CADConst.Last(hatchPatternData);
        ((HatchPatternData)hatchPatternData[num]).baseP.X = AConverter.FloatValue;
        break;
      }
      case 44: {
        if (hatchPatternData.Count == 0)
          break;
        num = CADConst.Last(hatchPatternData);
        ((HatchPatternData)hatchPatternData[num]).baseP.Y = AConverter.FloatValue;
        break;
      }
      case 45: {
        if (hatchPatternData.Count == 0)
          break;
        num = CADConst.Last(hatchPatternData);
        ((HatchPatternData)hatchPatternData[num]).offset.X = AConverter.FloatValue;
        break;
      }
      case 46: {
        if (hatchPatternData.Count == 0)
          break;
        num = CADConst.Last(hatchPatternData);
        ((HatchPatternData)hatchPatternData[num]).offset.Y = AConverter.FloatValue;
        break;
      }
      case 79: {
        if (hatchPatternData.Count == 0)
          break;
        num = CADConst.Last(hatchPatternData);
        ((HatchPatternData)hatchPatternData[num]).dashNum = AConverter.IntValue;
        // A positive dash count gives the line a new sgLines to collect dash lengths; zero or less
        // removes it, so code 49 then only sets dashLen.
        if (AConverter.IntValue > 0) {
          num = CADConst.Last(hatchPatternData);
          ((HatchPatternData)hatchPatternData[num]).lines = new sgLines();
          ((HatchPatternData)hatchPatternData[num]).isDash = true;
        }
        else {
          num = CADConst.Last(hatchPatternData);
          ((HatchPatternData)hatchPatternData[num]).isDash = false;
          ((HatchPatternData)hatchPatternData[num]).lines = null;
        }
        break;
      }
      case 49: {
        if (hatchPatternData.Count == 0)
          break;
        num = CADConst.Last(hatchPatternData);
        ((HatchPatternData)hatchPatternData[num]).dashLen = AConverter.FloatValue;
        // ticks collects every code-49 length in read order, while dashLen keeps only the latest.
        if (((HatchPatternData)hatchPatternData[num]).lines != null)
          ((HatchPatternData)hatchPatternData[num]).lines.ticks.Add(AConverter.FloatValue);
        break;
      }
      case 210:
        extrusion.X = AConverter.FloatValue;
        break;
      case 220:
        extrusion.Y = AConverter.FloatValue;
        break;
      case 230:
        extrusion.Z = AConverter.FloatValue;
        break;
    }
    // Codes read before code 91 describe the elevation point; codes read after it build boundary
    // elements.
    if (boundaryPathsNumber > 0) {
      switch (AConverter.code) {
        case 10:
          // A new element is made only for point-based kinds, while vertices remain expected and a
          // path exists. It records the current hatchType so that DoBulges can tell circle and
          // ellipse centers from vertices.
          if ((hatchType == CADHatchType.htNone || hatchType == CADHatchType.htPolyline || hatchType == CADHatchType.htCircle || hatchType == CADHatchType.htEllipse) && (pointCount > 0 && polylines.Count > 0 && hatchType != CADHatchType.htSpline)) {
            h = new sgHElem {
              hatchType = hatchType,
              bulge = 0f,
              outerMost = outerMost
            };
            num = CADConst.Last(polylines);
            ((ArrayList)polylines[num]).Add(h);
            num2 = CADConst.Last((ArrayList)polylines[num]);
            if (num2 >= 0)
              ((sgHElem)((ArrayList)polylines[num])[num2]).X = AConverter.FloatValue;
          }
          break;
        case 20:
          if (hatchType == CADHatchType.htNone || hatchType == CADHatchType.htPolyline) {
            num = CADConst.Last(polylines);
            if (polylines.Count > 0 && ((ArrayList)polylines[num]).Count > 0) {
              if (pointCount > 0) {
                num2 = CADConst.Last((ArrayList)polylines[num]);
                ((sgHElem)((ArrayList)polylines[num])[num2]).Y = AConverter.FloatValue;
              }
              // The count drops for each Y received, so after the expected number of vertices,
              // code 10 adds no more elements.
              pointCount--;
            }
          }
          num = CADConst.Last(polylines);
          // Circles and ellipses take their center Y here; their X came from code 10.
          if ((hatchType == CADHatchType.htCircle || hatchType == CADHatchType.htEllipse) && polylines.Count > 0 && ((ArrayList)polylines[num]).Count > 0) {
            num2 = CADConst.Last((ArrayList)polylines[num]);
            ((sgHElem)((ArrayList)polylines[num])[num2]).Y = AConverter.FloatValue;
          }
          break;
      }
    }
    else {
      switch (AConverter.code) {
        case 10:
          elevation.X = AConverter.FloatValue;
          break;
        case 20:
          elevation.Y = AConverter.FloatValue;
          break;
        case 30:
          elevation.Z = AConverter.FloatValue;
          break;
      }
    }
    // While a spline is open, every code is forwarded to its entity, including the code 72 that
    // created it.
    if (hatchType == CADHatchType.htSpline) {
      num = CADConst.Last(polylines);
      if (polylines.Count > 0 && ((ArrayList)polylines[num]).Count > 0) {
        num2 = CADConst.Last((ArrayList)polylines[num]);
        var entity = ((sgHElem)((ArrayList)polylines[num])[num2]).entity;
        if (entity != null)
          entity.ReadProperty(AConverter);
      }
    }
  }
  /// <summary>
  /// Turns the read edges into plain point paths and computes box. The closing check and the box
  /// loop expect circles, ellipses, bulges and splines to be points already, so the order of these
  /// steps matters.
  /// </summary>
  public override void Loaded(CADConverter AConverter) {
    var path = default(ArrayList);
    if (CADConst.Extruded(extrusion)) {
      // Combines a unit scale placed at the elevation point with the extrusion matrix, so points
      // are moved into the extruded plane.
      matrix = CADMatrix.MatXMat(CADMatrix.StdMat(new SFPoint(1f, 1f, 1f), elevation), CADMatrix.MatFromExtr(extrusion, 0f));
    }
    if (!valid) {
      polylines.Clear();
      box = CADConst.BadRect();
      return;
    }
    base.Loaded(AConverter);
    DoBulges();
    DoSplines(AConverter);
    // A path left with exactly two points whose X and Y both differ by more than CADConst.accuracy
    // gets a copy of its first point appended. Example: (0,0),(5,3) becomes (0,0),(5,3),(0,0);
    // (0,0),(5,0) is left unchanged because the Y values match.
    for (var i = 0; i < polylines.Count; i++) {
      path = (ArrayList)polylines[i];
      if (path.Count == 0)
        continue;
      if (((sgHElem)path[path.Count - 1]).hatchType != CADHatchType.htCircle && ((sgHElem)path[path.Count - 1]).hatchType != CADHatchType.htEllipse && ((sgHElem)path[path.Count - 1]).hatchType != CADHatchType.htSpline && Math.Abs(((sgHElem)path[0]).X - ((sgHElem)path[path.Count - 1]).X) > CADConst.accuracy && Math.Abs(((sgHElem)path[0]).Y - ((sgHElem)path[path.Count - 1]).Y) > CADConst.accuracy && path.Count == 2) {
        var closeElem = new sgHElem {
          X = ((sgHElem)path[0]).X,
          Y = ((sgHElem)path[0]).Y,
          hatchType = CADHatchType.htNone
        };
        path.Add(closeElem);
      }
    }
    box = CADConst.BadRect();
    for (var i = 0; i < polylines.Count; i++) {
      path = (ArrayList)polylines[i];
      for (var j = 0; j < path.Count; j++) {
        var p = new SFPoint(((sgHElem)path[j]).X, ((sgHElem)path[j]).Y, 0);
        CADConst.ExpandFRect(ref box, matrix == null ? p : matrix.PtXMat(p));
      }
    }
    // A bottom still equal to BadRect's is taken to mean no point was added, so box is left as
    // BadRect.
    if (box.bottom == CADConst.BadRect().bottom)
      return;
    // Normalizes the rectangle so that left ≤ right and top ≥ bottom.
    if (box.left > box.right)
      CADConst.SwapSGFloats(ref box.left, ref box.right);
    if (box.top < box.bottom)
      CADConst.SwapSGFloats(ref box.top, ref box.bottom);
  }
  /// <summary>
  /// Returns the direction from (X0,Y0) to (X,Y) in radians within [0, 2π). Example: (0,-1) seen
  /// from the origin gives 3π/2 instead of -π/2.
  /// </summary>
  private float Angle(float X, float Y, float X0, float Y0) {
    var angle = (float)Math.Atan2(Y - Y0, X - X0);
    if (angle < 0.0)
      angle += (float)(Math.PI * 2.0);
    return angle;
  }
  /// <summary>
  /// Inserts arc points into vList directly after Index and leaves the last one in vHelem. The
  /// center comes from X,Y and the angles are in degrees. The caller removes the circle element
  /// afterwards.
  /// </summary>
  public void AddCircle(sgHElem ACircle, int Index, ArrayList vList, ref sgHElem vHelem) {
    var num = default(double);
    // A clockwise arc is rebuilt as a counterclockwise one over negated angles. Start 0 and end 90
    // become start -90 and end 0.
    if (!ACircle.counterClockWise) {
      num = ACircle.endAngle;
      ACircle.endAngle = -ACircle.startAngle;
      ACircle.startAngle = (float)-num;
    }
    num = ACircle.radius;
    double radiusY = ACircle.radius;
    var center = new SFPoint {
      X = ACircle.X,
      Y = ACircle.Y
    };
    var rotSin = 0.0;
    var rotCos = 1.0;
    // Both angles are brought near [-180, 180], and the end is moved past the start. Example:
    // start 370 and end 10 become 10 and 10; because end ≤ start, end becomes 370, which gives a
    // full circle.
    var angle = ACircle.startAngle - Math.Round(ACircle.startAngle / 360f) * 360.0;
    var endAngle = ACircle.endAngle - Math.Round(ACircle.endAngle / 360f) * 360.0;
    if (endAngle <= angle)
      endAngle += 360.0;
    angle = CADConst.Radian(angle);
    endAngle = CADConst.Radian(endAngle);
    // The point count scales with the sweep: a half turn gives iDefaultNumberOfCircleParts points,
    // and there are never fewer than 4.
    var partCount = (int)Math.Round((endAngle - angle) / Math.PI * CADConst.iDefaultNumberOfCircleParts);
    if (partCount < 4)
      partCount = 4;
    // Dividing by partCount-1 puts the first and last points exactly on the two arc ends.
    var step = (endAngle - angle) / (partCount - 1);
    for (var i = 0; i < partCount; i++) {
      var sin = (float)Math.Sin(angle);
      var cos = (float)Math.Cos(angle);
      var x = num * cos;
      var y = radiusY * sin;
      vHelem = new sgHElem {
        hatchType = CADHatchType.htNone,
        X = (float)(center.X + x * rotCos - y * rotSin),
        Y = (float)(center.Y + x * rotSin + y * rotCos)
      };
      // Counterclockwise points keep their generated order. Clockwise points are each inserted at
      // Index+1, which reverses them, so the path runs from the original start toward the original
      // end.
      if (ACircle.counterClockWise)
        vList.Insert(Index + 1 + i, vHelem);
      else
        vList.Insert(Index + 1, vHelem);
      angle += step;
    }
  }
  /// <summary>
  /// Works like AddCircle, but uses an ellipse whose major axis is the X1,Y1 vector and whose minor
  /// axis is that length times radius.
  /// </summary>
  public void AddEllipse(sgHElem ACircle, int Index, ArrayList vList, ref sgHElem vHelem) {
    var num = default(double);
    if (!ACircle.counterClockWise) {
      num = ACircle.endAngle;
      ACircle.endAngle = -ACircle.startAngle;
      ACircle.startAngle = (float)-num;
    }
    var center = new SFPoint {
      X = ACircle.X,
      Y = ACircle.Y
    };
    num = Math.Sqrt(CADConst.Sqr(ACircle.X1) + CADConst.Sqr(ACircle.Y1));
    var minorRadius = num * ACircle.radius;
    // a is the rotation of the major axis; each parametric point (major·cos, minor·sin) is rotated
    // by a and moved to the center.
    var a = Math.Atan2(ACircle.Y1, ACircle.X1);
    var angle = ACircle.startAngle - Math.Round(ACircle.startAngle / 360f) * 360.0;
    var endAngle = ACircle.endAngle - Math.Round(ACircle.endAngle / 360f) * 360.0;
    if (endAngle <= angle)
      endAngle += 360.0;
    angle = CADConst.Radian(angle);
    endAngle = CADConst.Radian(endAngle);
    var partCount = (int)Math.Round((endAngle - angle) / Math.PI * CADConst.iDefaultNumberOfCircleParts);
    if (partCount < 4)
      partCount = 4;
    var step = (endAngle - angle) / (partCount - 1);
    for (var i = 0; i < partCount; i++) {
      var sin = (float)Math.Sin(angle);
      var cos = (float)Math.Cos(angle);
      vHelem = new sgHElem {
        hatchType = CADHatchType.htNone,
        X = (float)(center.X + num * cos * Math.Cos(a) - minorRadius * sin * Math.Sin(a)),
        Y = (float)(center.Y + minorRadius * sin * Math.Cos(a) + num * cos * Math.Sin(a))
      };
      if (ACircle.counterClockWise)
        vList.Insert(Index + 1 + i, vHelem);
      else
        vList.Insert(Index + 1, vHelem);
      angle += step;
    }
  }
  /// <summary>
  /// Replaces each circle and ellipse element with arc points, and adds interior points after each
  /// polyline vertex that has a non-zero bulge.
  /// </summary>
  private void DoBulges() {
    var centerX = default(float);
    var centerY = default(float);
    var arcMidX = default(float);
    var dx = default(float);
    var dy = default(float);
    var scale = default(float);
    var arcMidY = default(float);
    var da1 = default(float);
    var angle = default(float);
    var sin = default(float);
    var cos = default(float);
    var p = default(SFPoint);
    var p2 = default(SFPoint);
    var elem = new sgHElem();
    for (var i = 0; i < polylines.Count; i++) {
      var path = (ArrayList)polylines[i];
      if (path.Count == 0)
        continue;
      // Walking backward means insertions after k never shift elements that are still to be
      // visited.
      for (var k = path.Count - 1; k >= 0; k--) {
        if (((sgHElem)path[k]).hatchType == CADHatchType.htCircle) {
          AddCircle((sgHElem)path[k], k, path, ref elem);
          path.RemoveAt(k);
        }
        else if (((sgHElem)path[k]).hatchType == CADHatchType.htEllipse) {
          AddEllipse((sgHElem)path[k], k, path, ref elem);
          path.RemoveAt(k);
        }
        else if (((sgHElem)path[k]).hatchType == CADHatchType.htPolyline && ((sgHElem)path[k]).bulge != 0.0) {
          p.X = ((sgHElem)path[k]).X;
          p.Y = ((sgHElem)path[k]).Y;
          // The last vertex bulges toward the first vertex, which closes the path.
          if (k < path.Count - 1) {
            p2.X = ((sgHElem)path[k + 1]).X;
            p2.Y = ((sgHElem)path[k + 1]).Y;
          }
          else {
            p2.X = ((sgHElem)path[0]).X;
            p2.Y = ((sgHElem)path[0]).Y;
          }
          // Finds the arc from the chord. arcMid is the chord midpoint moved by bulge times the
          // half-chord, turned 90°. The center lies on the other side of the midpoint, at
          // (1-b²)/(2b) half-chords. Example: p=(1,0), p2=(-1,0), bulge=1 gives arcMid (0,1),
          // scale 0, center (0,0) and radius 1.
          centerX = (p.X + p2.X) / 2f;
          centerY = (p.Y + p2.Y) / 2f;
          scale = ((sgHElem)path[k]).bulge;
          dx = p.X - centerX;
          dy = p.Y - centerY;
          arcMidX = centerX - scale * dy;
          arcMidY = centerY + scale * dx;
          scale = (1f - scale * scale) / 2f / scale;
          centerX += scale * dy;
          centerY -= scale * dx;
          dx = arcMidX - centerX;
          dy = arcMidY - centerY;
          scale = (float)Math.Sqrt(dx * dx + dy * dy);
          da1 = Angle(p.X, p.Y, centerX, centerY);
          angle = Angle(p2.X, p2.Y, centerX, centerY);
          // Positive bulge runs counterclockwise from p to p2 and negative bulge runs clockwise;
          // subtracting 2π keeps the sweep on that side. In the example, start 0 and end π give a
          // step of -π/N.
          if (((sgHElem)path[k]).bulge > 0.0 && da1 > (double)angle)
            da1 = (float)(da1 - (Math.PI * 2.0));
          if (((sgHElem)path[k]).bulge < 0.0 && da1 < (double)angle)
            angle = (float)(angle - (Math.PI * 2.0));
          da1 = (da1 - angle) / CADConst.iDefaultNumberOfCircleParts;
          // N-1 interior points are made from p2's angle back toward p. Each is inserted at k+1,
          // which reverses them, so they run from p to p2 through (0,1) in the example; both
          // endpoints are already in the path.
          for (var j = 0; j < CADConst.iDefaultNumberOfCircleParts - 1; j++) {
            angle += da1;
            sin = (float)Math.Sin(angle);
            cos = (float)Math.Cos(angle);
            elem = new sgHElem {
              hatchType = CADHatchType.htNone,
              X = centerX + scale * cos,
              Y = centerY + scale * sin
            };
            path.Insert(k + 1, elem);
          }
        }
      }
    }
  }
  /// <summary>
  /// Loads each spline entity, splices its polyPoints into the path in place of the spline element,
  /// and removes that element.
  /// </summary>
  public void DoSplines(CADConverter AConverter) {
    for (var i = 0; i < polylines.Count; i++) {
      var path = (ArrayList)polylines[i];
      if (path.Count == 0)
        continue;
      for (var k = path.Count - 1; k >= 0; k--) {
        if (((sgHElem)path[k]).hatchType != CADHatchType.htSpline)
          continue;
        var elem = (sgHElem)path[k];
        elem.entity.Loaded(AConverter);
        var polyPoints = ((CADPolyLine)elem.entity).polyPoints;
        var forward = true;
        // The points stay in order unless the next element lies nearer the first spline point than
        // the last one in both X and Y; if the spline is the final element, they always stay in
        // order.
        if (polyPoints.Count > 1 && k < path.Count - 1) {
          elem = (sgHElem)path[k + 1];
          forward = Math.Abs(elem.X - ((SFPoint)polyPoints[0]).X) > Math.Abs(elem.X - ((SFPoint)polyPoints[polyPoints.Count - 1]).X) && Math.Abs(elem.Y - ((SFPoint)polyPoints[0]).Y) > Math.Abs(elem.Y - ((SFPoint)polyPoints[polyPoints.Count - 1]).Y);
        }
        for (var j = 0; j < polyPoints.Count; j++) {
          elem = new sgHElem {
            hatchType = CADHatchType.htNone,
            X = ((SFPoint)polyPoints[j]).X,
            Y = ((SFPoint)polyPoints[j]).Y
          };
          // Reverse order comes from inserting every point at k+1.
          if (forward)
            path.Insert(k + j + 1, elem);
          else
            path.Insert(k + 1, elem);
        }
        path.RemoveAt(k);
      }
    }
  }
  /// <summary>
  /// Builds a LineWithBaseP from the two endpoints and the base point and appends it to vPoly; the
  /// PLineWBP argument is overwritten without being read.
  /// </summary>
  public void SetPoly(LineWithBaseP PLineWBP, SFPoint vGlobP1, SFPoint vGlobP2, SFPoint vNewBaseP, ArrayList vPoly) {
    PLineWBP = new LineWithBaseP {
      X1 = vGlobP1.X,
      Y1 = vGlobP1.Y,
      X2 = vGlobP2.X,
      Y2 = vGlobP2.Y,
      XB = vNewBaseP.X,
      YB = vNewBaseP.Y
    };
    vPoly.Add(PLineWBP);
  }
}
