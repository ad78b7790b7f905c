namespace CADImport;

using System;
using System.Collections;

public class CADHatch : CADPenLine {
  private int boundaryPathsNumber;
  private int boundType;
  private FRect box;
  private ArrayList curType;
  private SFPoint elevation;
  private ArrayList ellipses;
  private string gradientName;
  private string hatchName;
  private ArrayList hatchPatternData;
  private CADHatchType hatchType;
  private CADMatrix matrix;
  private bool outerMost;
  private ArrayList parsedLines;
  private int pointCount;
  private ArrayList polylines;
  private int pttNumLines;
  private bool solid;
  private bool valid;
  public CADHatch() {
    polylines = new ArrayList();
    hatchPatternData = new ArrayList();
  }
  public override FRect Box {
    get { return box; }
  }
  private void ClearCurValues() {
    curType = null;
  }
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
            num = CADConst.Last(polylines);
            ((ArrayList)polylines[num]).Add(h);
            break;
          }
        }
        break;
      }
      case 11: {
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
        if (hatchType == CADHatchType.htEllipse || hatchType == CADHatchType.htCircle) {
          hatchType = CADHatchType.htStop;
        }
        break;
      }
      case 70:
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
    if (boundaryPathsNumber > 0) {
      switch (AConverter.code) {
        case 10:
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
              pointCount--;
            }
          }
          num = CADConst.Last(polylines);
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
  public override void Loaded(CADConverter AConverter) {
    var array = default(ArrayList);
    if (CADConst.Extruded(extrusion)) {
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
    for (var i = 0; i < polylines.Count; i++) {
      array = (ArrayList)polylines[i];
      if (array.Count == 0)
        continue;
      if (((sgHElem)array[array.Count - 1]).hatchType != CADHatchType.htCircle && ((sgHElem)array[array.Count - 1]).hatchType != CADHatchType.htEllipse && ((sgHElem)array[array.Count - 1]).hatchType != CADHatchType.htSpline && Math.Abs(((sgHElem)array[0]).X - ((sgHElem)array[array.Count - 1]).X) > CADConst.accuracy && Math.Abs(((sgHElem)array[0]).Y - ((sgHElem)array[array.Count - 1]).Y) > CADConst.accuracy && array.Count == 2) {
        var helem = new sgHElem {
          X = ((sgHElem)array[0]).X,
          Y = ((sgHElem)array[0]).Y,
          hatchType = CADHatchType.htNone
        };
        array.Add(helem);
      }
    }
    box = CADConst.BadRect();
    for (var i = 0; i < polylines.Count; i++) {
      array = (ArrayList)polylines[i];
      for (var j = 0; j < array.Count; j++) {
        var p = new SFPoint(((sgHElem)array[j]).X, ((sgHElem)array[j]).Y, 0);
        CADConst.ExpandFRect(ref box, matrix == null ? p : matrix.PtXMat(p));
      }
    }
    if (box.bottom == CADConst.BadRect().bottom)
      return;
    if (box.left > box.right)
      CADConst.SwapSGFloats(ref box.left, ref box.right);
    if (box.top < box.bottom)
      CADConst.SwapSGFloats(ref box.top, ref box.bottom);
  }
  private float Angle(float X, float Y, float X0, float Y0) {
    var num = (float)Math.Atan2(Y - Y0, X - X0);
    if (num < 0.0)
      num += (float)(Math.PI * 2.0);
    return num;
  }
  public void AddCircle(sgHElem ACircle, int Index, ArrayList vList, ref sgHElem vHelem) {
    var num = default(double);
    if (!ACircle.counterClockWise) {
      num = ACircle.endAngle;
      ACircle.endAngle = -ACircle.startAngle;
      ACircle.startAngle = (float)-num;
    }
    num = ACircle.radius;
    double num2 = ACircle.radius;
    var center = new SFPoint {
      X = ACircle.X,
      Y = ACircle.Y
    };
    var num3 = 0.0;
    var num4 = 1.0;
    var num5 = ACircle.startAngle - Math.Round(ACircle.startAngle / 360f) * 360.0;
    var num6 = ACircle.endAngle - Math.Round(ACircle.endAngle / 360f) * 360.0;
    if (num6 <= num5)
      num6 += 360.0;
    num5 = CADConst.Radian(num5);
    num6 = CADConst.Radian(num6);
    var num7 = (int)Math.Round((num6 - num5) / Math.PI * CADConst.iDefaultNumberOfCircleParts);
    if (num7 < 4)
      num7 = 4;
    var num8 = (num6 - num5) / (num7 - 1);
    for (var i = 0; i < num7; i++) {
      var num9 = (float)Math.Sin(num5);
      var num10 = (float)Math.Cos(num5);
      var num11 = num * num10;
      var num12 = num2 * num9;
      vHelem = new sgHElem {
        hatchType = CADHatchType.htNone,
        X = (float)(center.X + num11 * num4 - num12 * num3),
        Y = (float)(center.Y + num11 * num3 + num12 * num4)
      };
      if (ACircle.counterClockWise)
        vList.Insert(Index + 1 + i, vHelem);
      else
        vList.Insert(Index + 1, vHelem);
      num5 += num8;
    }
  }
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
    var num2 = num * ACircle.radius;
    var a = Math.Atan2(ACircle.Y1, ACircle.X1);
    var num3 = ACircle.startAngle - Math.Round(ACircle.startAngle / 360f) * 360.0;
    var num4 = ACircle.endAngle - Math.Round(ACircle.endAngle / 360f) * 360.0;
    if (num4 <= num3)
      num4 += 360.0;
    num3 = CADConst.Radian(num3);
    num4 = CADConst.Radian(num4);
    var num5 = (int)Math.Round((num4 - num3) / Math.PI * CADConst.iDefaultNumberOfCircleParts);
    if (num5 < 4)
      num5 = 4;
    var num6 = (num4 - num3) / (num5 - 1);
    for (var i = 0; i < num5; i++) {
      var num7 = (float)Math.Sin(num3);
      var num8 = (float)Math.Cos(num3);
      vHelem = new sgHElem {
        hatchType = CADHatchType.htNone,
        X = (float)(center.X + num * num8 * Math.Cos(a) - num2 * num7 * Math.Sin(a)),
        Y = (float)(center.Y + num2 * num7 * Math.Cos(a) + num * num8 * Math.Sin(a))
      };
      if (ACircle.counterClockWise)
        vList.Insert(Index + 1 + i, vHelem);
      else
        vList.Insert(Index + 1, vHelem);
      num3 += num6;
    }
  }
  private void DoBulges() {
    var num = default(float);
    var num2 = default(float);
    var num3 = default(float);
    var num4 = default(float);
    var num5 = default(float);
    var num6 = default(float);
    var num7 = default(float);
    var num8 = default(float);
    var num9 = default(float);
    var num10 = default(float);
    var num11 = default(float);
    var p = default(SFPoint);
    var p2 = default(SFPoint);
    var helem = new sgHElem();
    for (var i = 0; i < polylines.Count; i++) {
      var arrayList = (ArrayList)polylines[i];
      if (arrayList.Count == 0)
        continue;
      for (var num12 = arrayList.Count - 1; num12 >= 0; num12--) {
        if (((sgHElem)arrayList[num12]).hatchType == CADHatchType.htCircle) {
          AddCircle((sgHElem)arrayList[num12], num12, arrayList, ref helem);
          arrayList.RemoveAt(num12);
        }
        else if (((sgHElem)arrayList[num12]).hatchType == CADHatchType.htEllipse) {
          AddEllipse((sgHElem)arrayList[num12], num12, arrayList, ref helem);
          arrayList.RemoveAt(num12);
        }
        else if (((sgHElem)arrayList[num12]).hatchType == CADHatchType.htPolyline && ((sgHElem)arrayList[num12]).bulge != 0.0) {
          p.X = ((sgHElem)arrayList[num12]).X;
          p.Y = ((sgHElem)arrayList[num12]).Y;
          if (num12 < arrayList.Count - 1) {
            p2.X = ((sgHElem)arrayList[num12 + 1]).X;
            p2.Y = ((sgHElem)arrayList[num12 + 1]).Y;
          }
          else {
            p2.X = ((sgHElem)arrayList[0]).X;
            p2.Y = ((sgHElem)arrayList[0]).Y;
          }
          num = (p.X + p2.X) / 2f;
          num2 = (p.Y + p2.Y) / 2f;
          num6 = ((sgHElem)arrayList[num12]).bulge;
          num4 = p.X - num;
          num5 = p.Y - num2;
          num3 = num - num6 * num5;
          num7 = num2 + num6 * num4;
          num6 = (1f - num6 * num6) / 2f / num6;
          num += num6 * num5;
          num2 -= num6 * num4;
          num4 = num3 - num;
          num5 = num7 - num2;
          num6 = (float)Math.Sqrt(num4 * num4 + num5 * num5);
          num8 = Angle(p.X, p.Y, num, num2);
          num9 = Angle(p2.X, p2.Y, num, num2);
          if (((sgHElem)arrayList[num12]).bulge > 0.0 && num8 > (double)num9)
            num8 = (float)(num8 - (Math.PI * 2.0));
          if (((sgHElem)arrayList[num12]).bulge < 0.0 && num8 < (double)num9)
            num9 = (float)(num9 - (Math.PI * 2.0));
          num8 = (num8 - num9) / CADConst.iDefaultNumberOfCircleParts;
          for (var j = 0; j < CADConst.iDefaultNumberOfCircleParts - 1; j++) {
            num9 += num8;
            num10 = (float)Math.Sin(num9);
            num11 = (float)Math.Cos(num9);
            helem = new sgHElem {
              hatchType = CADHatchType.htNone,
              X = num + num6 * num11,
              Y = num2 + num6 * num10
            };
            arrayList.Insert(num12 + 1, helem);
          }
        }
      }
    }
  }
  public void DoSplines(CADConverter AConverter) {
    for (var i = 0; i < polylines.Count; i++) {
      var arrayList = (ArrayList)polylines[i];
      if (arrayList.Count == 0)
        continue;
      for (var num = arrayList.Count - 1; num >= 0; num--) {
        if (((sgHElem)arrayList[num]).hatchType != CADHatchType.htSpline)
          continue;
        var h = (sgHElem)arrayList[num];
        h.entity.Loaded(AConverter);
        var polyPoints = ((CADPolyLine)h.entity).polyPoints;
        var flag = true;
        if (polyPoints.Count > 1 && num < arrayList.Count - 1) {
          h = (sgHElem)arrayList[num + 1];
          flag = Math.Abs(h.X - ((SFPoint)polyPoints[0]).X) > Math.Abs(h.X - ((SFPoint)polyPoints[polyPoints.Count - 1]).X) && Math.Abs(h.Y - ((SFPoint)polyPoints[0]).Y) > Math.Abs(h.Y - ((SFPoint)polyPoints[polyPoints.Count - 1]).Y);
        }
        for (var j = 0; j < polyPoints.Count; j++) {
          h = new sgHElem {
            hatchType = CADHatchType.htNone,
            X = ((SFPoint)polyPoints[j]).X,
            Y = ((SFPoint)polyPoints[j]).Y
          };
          if (flag)
            arrayList.Insert(num + j + 1, h);
          else
            arrayList.Insert(num + 1, h);
        }
        arrayList.RemoveAt(num);
      }
    }
  }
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
