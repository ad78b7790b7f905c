namespace CADImport
{
///<summary>
///Describes a spline entity.
///</summary>
  using System;
  using System.Collections;
  using System.Drawing;

  public class CADSpline : CADLWPolyLine
  {
    private SFPoint beginningTangent;
    protected ArrayList controls;
    private SFPoint endingTangent;
    private ArrayList fit;
    private bool isByAngles;
    protected ArrayList knots;
    private float len;
    public CADSpline() {
      fit = new ArrayList();
      controls = new ArrayList();
      isByAngles = false;
      knots = new ArrayList();
      numberOfParts = CADConst.iDefaultNumberOfSplineParts;
    }

    public int ControlCount {
      get {
        return controls.Count;
      }
    }

    public int FitCount {
      get {
        return fit.Count;
      }
    }

    private SFPoint GetFitPoint(int Index)
    {
      int n;
      SFPoint cp;
      SFPoint Result = new SFPoint(0,0,0);
      n = FitCount;
      if (Index > n + System.Convert.ToByte(closed))
        return Result;
      if (Index < fit.Count + System.Convert.ToByte(closed))
      {
        if (Index == fit.Count)
          Index = 0;
        Result = ((CADVertex)entities[Index]).point;
        return Result;
      }
      if (!closed && Index > 0)
        Index += 1;
      if (Index >= Count)
        Index -= 1;
      Result = ((CADVertex)entities[Index]).point;
      if (!closed)
        if (Index == 0 || Index == Count - 1)
          return Result;
      if (closed && Index == Count - 1)
        Index = 0;
      else
        Index -= 1;
      cp = ((CADVertex)entities[Index]).point;
      Result.X = (Result.X + cp.X) / 2;
      Result.Y = (Result.Y + cp.Y) / 2;
      Result.Z = (Result.Z + cp.Z) / 2;
      return Result;
    }

    private void AddControl(float X)
    {
      SFPoint p = new SFPoint(X, 0, 0);
      controls.Add(p);
    }

    private void AddFit(float X)
    {
      CADVertex vtx = new CADVertex();
      vtx.point.X = X;
      vtx.point.Z = zValue;
      fit.Add(vtx);
    }

    private void AddKnot(Double X)
    {
      float xf = System.Convert.ToSingle(X);
      knots.Add(xf);
    }

    public override void ReadProperty(CADConverter AConverter)
    {
      SFPoint sfp;
      switch (AConverter.code)
      {
        case 10: //spline control points
          AddControl(AConverter.FloatValue);
          break;
        case 11: //spline fit points
          AddFit(AConverter.FloatValue);
          if (ControlCount < FitCount)
            AConverter.code = 10;
          break;
        case 20:
          sfp = (SFPoint)controls[controls.Count - 1];
          sfp.Y = AConverter.FloatValue;
          controls[controls.Count - 1] = sfp;
          break;
        case 21:
          sfp = ((CADVertex)fit[fit.Count - 1]).point;
          sfp.Y = AConverter.FloatValue;
          ((CADVertex)fit[fit.Count - 1]).point = sfp;
          if (ControlCount < FitCount)
            AConverter.code = 20;
          break;
        //#30 real Z
        case 30:
          sfp = (SFPoint)controls[controls.Count - 1];
          sfp.Z = AConverter.FloatValue;
          controls[controls.Count - 1] = sfp;
          break;
        //#40 real spline knot
        case 40:
          AddKnot(AConverter.FloatValue);
          AConverter.code = 47;
          break;
        //#12, #22, #32 start tangent; #13, #23, #33 end tangent
        case 12: beginningTangent.X = AConverter.FloatValue;
          break;
        case 22: beginningTangent.Y = AConverter.FloatValue;
          break;
        case 32: beginningTangent.Z = AConverter.FloatValue;
          break;
        case 13: endingTangent.X = AConverter.FloatValue;
          break;
        case 23: endingTangent.Y = AConverter.FloatValue;
          break;
        case 33: endingTangent.Z = AConverter.FloatValue;
          break;
        //#41 spline weight
        //#42 tolerance applied to the spline
        case 41:
        case 42: AConverter.code = 47;
          break;
      }
      //#47 entity tolerance
      base.ReadProperty(AConverter);
    }

    ///<summary>
    ///Makes the curve: through the fit points when there are more of them than control points,
    ///else from the control points and knots. The box is then that of the curve.
    ///</summary>
    public override void Loaded(CADConverter AConverter)
    {
      // The points of a spline or leader are world points; 210-230 only give its plane's normal.
      pen.extrusion = new SFPoint(0, 0, 1);
      if (FitCount > ControlCount)
        BuildSplineByAngles();
      base.Loaded(AConverter);
      if (FitCount > ControlCount || knots.Count == 0 || controls.Count == 0)
        return;
      GetSpline();
      box = CADConst.BadRect();
      for (int I = 0; I < polyPoints.Count; I++)
        CADConst.ExpandFRect(ref box, (SFPoint)polyPoints[I]);
      pen.AddThick(ref box);
    }

    protected void BuildSplineByAngles()
    {
      double A00, A01, A10, A11, A20, A21, A30, A31, AA, BX, D0, D1, DynVar0;
      float Delta, DeltaT, DeltaLast, X, X0, X1, KX, H;
      int I, J, Z;
      ArrayList Factors = new ArrayList();
      ArrayList Offsets = new ArrayList();
      ArrayList SecondDerivX = new ArrayList();
      ArrayList SecondDerivY = new ArrayList();
      ArrayList SecondDerivZ = new ArrayList();
      ArrayList SecondDeriv = new ArrayList();
      SFPoint CP0 = new SFPoint(0, 0, 0);
      SFPoint CurvePt = new SFPoint(0, 0, 0);
      SFPoint CP1 = new SFPoint(0, 0, 0);
      CADVertex V1 = new CADVertex();
      AA = System.Math.Sqrt(System.Math.Pow(beginningTangent.X, 2) + System.Math.Pow(beginningTangent.Y, 2));
      if (AA != 0)
      {
        beginningTangent.X = System.Convert.ToSingle(beginningTangent.X / AA);
        beginningTangent.Y = System.Convert.ToSingle(beginningTangent.Y / AA);
      }
      AA = System.Math.Sqrt(System.Math.Pow(endingTangent.X, 2) + System.Math.Pow(endingTangent.Y, 2));
      if (AA != 0)
      {
        endingTangent.X = System.Convert.ToSingle(endingTangent.X / AA);
        endingTangent.Y = System.Convert.ToSingle(endingTangent.Y / AA);
      }
      if (fit.Count < 2) return;
      entities.Clear();
      CP0 = ((CADVertex)(fit.ToArray())[0]).point;
      CP1 = ((CADVertex)(fit.ToArray())[1]).point;
      DeltaT = (float)System.Math.Sqrt(System.Math.Pow(CP1.X - CP0.X, 2) + System.Math.Pow(CP1.Y - CP0.Y, 2) + System.Math.Pow(CP1.Z - CP0.Z, 2));
      CP0 = ((CADVertex)(fit.ToArray())[fit.Count - 2]).point;
      CP1 = ((CADVertex)(fit.ToArray())[fit.Count - 1]).point;
      DeltaLast = (float)System.Math.Sqrt(System.Math.Pow(CP1.X - CP0.X, 2) + System.Math.Pow(CP1.Y - CP0.Y, 2) + System.Math.Pow(CP1.Z - CP0.Z, 2));
      try{
      for (J = 1; J <= 3; J++)
      {
        Factors = new ArrayList();
        Offsets = new ArrayList();
        try
        {
          A00 = 0;
          A01 = 0;
          if (beginningTangent.X == 0 && beginningTangent.Y == 0 && beginningTangent.Z == 0)
          {
            A00 = 0;
            A01 = 0;
            if (fit.Count > 2)
            {
              Factors.Add(A00);
              Offsets.Add(A01);
              A00 = 0;
              A01 = 0;
              switch (J)
              {
                case 1:
                  IEnumerator ie0 = fit.GetEnumerator();
                  ie0.MoveNext();
                  X0 = ((CADVertex)ie0.Current).point.X;
                  ie0.MoveNext();
                  X = ((CADVertex)ie0.Current).point.X;
                  ie0.MoveNext();
                  X1 = ((CADVertex)ie0.Current).point.X;
                  break;
                case 2:
                  IEnumerator ie1 = fit.GetEnumerator();
                  ie1.MoveNext();
                  X0 = ((CADVertex)ie1.Current).point.Y;
                  ie1.MoveNext();
                  X = ((CADVertex)ie1.Current).point.Y;
                  ie1.MoveNext();
                  X1 = ((CADVertex)ie1.Current).point.Y;
                  break;
                default:
                  IEnumerator ie2 = fit.GetEnumerator();
                  ie2.MoveNext();
                  X0 = ((CADVertex)ie2.Current).point.Z;
                  ie2.MoveNext();
                  X = ((CADVertex)ie2.Current).point.Z;
                  ie2.MoveNext();
                  X1 = ((CADVertex)ie2.Current).point.Z;
                  break;
              }
              H = 1;
              Delta = 1;
              A00 = -(H / ((Delta / 3 + H / 3) * 6));
              A01 = 3 * ((X1 - X) / H - (X - X0) / Delta) / (Delta + H);

            }
          }
          else
          {
            switch (J)
            {
              case 1:
                IEnumerator ie3 = fit.GetEnumerator();
                ie3.MoveNext();
                X = ((CADVertex)ie3.Current).point.X;
                ie3.MoveNext();
                X1 = ((CADVertex)ie3.Current).point.X;
                A30 = beginningTangent.X * DeltaT;
                break;
              case 2:
                IEnumerator ie4 = fit.GetEnumerator();
                ie4.MoveNext();
                X = ((CADVertex)ie4.Current).point.Y;
                ie4.MoveNext();
                X1 = ((CADVertex)ie4.Current).point.Y;
                A30 = beginningTangent.Y * DeltaT;
                break;
              default:
                IEnumerator ie5 = fit.GetEnumerator();
                ie5.MoveNext();
                X = ((CADVertex)ie5.Current).point.Z;
                ie5.MoveNext();
                X1 = ((CADVertex)ie5.Current).point.Z;
                A30 = beginningTangent.Z * DeltaT;
                break;
            }
            H = 1;
            A00 = 0;
            A01 = ((X1 - X) / H - A30) * 3 / H;
          }
          Factors.Add(A00);
          Offsets.Add(A01);
          D0 = A00;
          D1 = A01;
          for (I = Factors.Count; I <= fit.Count - 2; I++)
          {
            switch (J)
            {
              case 1:
                IEnumerator ie6 = fit.GetEnumerator(I - 1, 3);
                ie6.MoveNext();
                X0 = ((CADVertex)ie6.Current).point.X;
                ie6.MoveNext();
                X = ((CADVertex)ie6.Current).point.X;
                ie6.MoveNext();
                X1 = ((CADVertex)ie6.Current).point.X;
                break;
              case 2:
                IEnumerator ie7 = fit.GetEnumerator(I - 1, 3);
                ie7.MoveNext();
                X0 = ((CADVertex)ie7.Current).point.Y;
                ie7.MoveNext();
                X = ((CADVertex)ie7.Current).point.Y;
                ie7.MoveNext();
                X1 = ((CADVertex)ie7.Current).point.Y;
                break;
              default:
                IEnumerator ie8 = fit.GetEnumerator(I - 1, 3);
                ie8.MoveNext();
                X0 = ((CADVertex)ie8.Current).point.Z;
                ie8.MoveNext();
                X = ((CADVertex)ie8.Current).point.Z;
                ie8.MoveNext();
                X1 = ((CADVertex)ie8.Current).point.Z;
                break;
            }
            Delta = 1;
            H = 1;
            DynVar0 = 1 / ((Delta * D0) / 6 + (Delta + H) / 3);
            A00 = -(DynVar0 * H) / 6;
            A01 = DynVar0 * ((X1 - X) / H - (X - X0) / Delta - Delta * D1 / 6);
            Factors.Add(A00);
            Offsets.Add(A01);
            D0 = A00;
            D1 = A01;
          }
          switch (J)
          {
            case 1:  SecondDeriv = SecondDerivX;
              break;
            case 2:  SecondDeriv = SecondDerivY;
              break;
            case 3:  SecondDeriv = SecondDerivZ;
              break;
          }
          A10 = 0;
          if (endingTangent.X == 0 && endingTangent.Y == 0 && endingTangent.Z == 0)
          {
            A10 = 0;
            SecondDeriv.Add(A10);
            A10 = A01;
            SecondDeriv.Insert(0, A10);
          }
          else
          {
            switch (J)
            {
              case 1:
                IEnumerator ie9 = fit.GetEnumerator(fit.Count - 2, 2);
                ie9.MoveNext();
                X = ((CADVertex)ie9.Current).point.X;
                ie9.MoveNext();
                X1 = ((CADVertex)ie9.Current).point.X;
                A20 = endingTangent.X * DeltaLast;
                break;
              case 2:
                IEnumerator ie10 = fit.GetEnumerator(fit.Count - 2, 2);
                ie10.MoveNext();
                X = ((CADVertex)ie10.Current).point.Y;
                ie10.MoveNext();
                X1 = ((CADVertex)ie10.Current).point.Y;
                A20 = endingTangent.Y * DeltaLast;
                break;
              default:
                IEnumerator ie11 = fit.GetEnumerator(fit.Count - 2, 2);
                ie11.MoveNext();
                X = ((CADVertex)ie11.Current).point.Z;
                ie11.MoveNext();
                X1 = ((CADVertex)ie11.Current).point.Z;
                A20 = endingTangent.Z * DeltaLast;
                break;
            }
            Delta = 1;
            A10 = (A20 - (X1 - X) / Delta - Delta * A01 / 6) / (Delta * A00 / 6 + Delta / 3);
            SecondDeriv.Add(A10);
          }
          for (I = fit.Count - 1 - SecondDeriv.Count; I >= 0; I--)
          {
            System.Collections.IEnumerator FactorEnum = Factors.GetEnumerator(I, 1);
            FactorEnum.MoveNext();
            A00 = System.Convert.ToDouble(FactorEnum.Current);
            A01 = System.Convert.ToDouble(Offsets.ToArray()[I]);
            A11 = A00 * A10 + A01;
            SecondDeriv.Insert(0, A11);
            A10 = A11;
          }
        }
        catch
        {
          return;
        }
        // The curve is evaluated once the second derivatives of X, Y and Z are all known.
        if (J < 3)
          continue;
        CurvePt = new SFPoint(0, 0, 0);
        try
        {
          for (I = 0; I <= fit.Count - 2; I++)
          {
            CP0 = ((CADVertex)(fit.ToArray()[I])).point;
            CP1 = ((CADVertex)(fit.ToArray()[I+1])).point;
            H = 1;
            A10 = System.Convert.ToDouble(SecondDerivX.ToArray()[I]);
            A11 = System.Convert.ToDouble(SecondDerivX.ToArray()[I+1]);
            A20 = System.Convert.ToDouble(SecondDerivY.ToArray()[I]);
            A21 = System.Convert.ToDouble(SecondDerivY.ToArray()[I+1]);
            A30 = System.Convert.ToDouble(SecondDerivZ.ToArray()[I]);
            A31 = System.Convert.ToDouble(SecondDerivZ.ToArray()[I+1]);
            for (Z = 0; Z <= numberOfParts; Z++)
            {
              V1 = new CADVertex();
              DynVar0 = (double)Z / numberOfParts + I;
              BX = I;
              KX = I + 1;
              CurvePt.X = System.Convert.ToSingle((A10 * System.Math.Pow((KX - DynVar0), 3) + A11 * System.Math.Pow((DynVar0 - BX), 3)) / 6 * H + ((A10 - A11) * H / 6 + (CP1.X - CP0.X) / H) * (DynVar0 - BX) + CP0.X - A10 * H * H / 6);
              CurvePt.Y = System.Convert.ToSingle((A20 * System.Math.Pow((KX - DynVar0), 3) + A21 * System.Math.Pow((DynVar0 - BX), 3)) / 6 * H + ((A20 - A21) * H / 6 + (CP1.Y - CP0.Y) / H) * (DynVar0 - BX) + CP0.Y - A20 * H * H / 6);
              CurvePt.Z = System.Convert.ToSingle((A30 * System.Math.Pow((KX - DynVar0), 3) + A31 * System.Math.Pow((DynVar0 - BX), 3)) / 6 * H + ((A30 - A31) * H / 6 + (CP1.Z - CP0.Z) / H) * (DynVar0 - BX) + CP0.Z - A30 * H * H / 6);
              V1.point = CurvePt;
              entities.Add(V1);
            }
          }
        }

        catch
        {
          return;
        }
      }
      }
      catch
      {}
    }

    private SFPoint GetControlPoint(int Index)
    {
      return (SFPoint)controls[Index];
    }

    protected double Normalize(int N, int I, double Param)
    {
      double N1, D0, A0, D1, Result;
      if (N == 0)
      {
        if ((float)knots[I] <= Param && Param < (float)knots[I+1])
          Result = 1;
        else Result = 0;
      }
      else
      {
        D0 = (float)knots[I + N] - (float)knots[I];
        A0 = (Param - (float)knots[I]) * Normalize(N - 1, I, Param);
        if (D0 == 0) A0 = 0; else A0 /= D0;
        D1 = (float)knots[I + N + 1] - (float)knots[I + 1];
        N1 = ((float)knots[I + N + 1] - Param) * Normalize(N - 1, I + 1, Param);
        if (D1 == 0) N1 = 0; else N1 /= D1;
        Result = A0 + N1;
      }
      return Result;
    }

    protected SFPoint GetNURBS(int Index, double Param)
    {
      int N;
      double R;
      SFPoint SFP =new SFPoint(0,0,0);
      for (N = Index - 3; N <= Index; N++)
      {
        R = Normalize(3, N, Param);
        SFP.X = SFP.X + System.Convert.ToSingle(GetControlPoint(N).X * R);
        SFP.Y = SFP.Y + System.Convert.ToSingle(GetControlPoint(N).Y * R);
        SFP.Z = SFP.Z + System.Convert.ToSingle(GetControlPoint(N).Z * R);
      }
      return SFP;
    }

    protected void GetSpline()
    {
      SFPoint SFP = new SFPoint(0,0,0);
      double Accuracy, CurKnot, Dlt;
      int I;
      int C = ControlCount;
      if (FitCount > C)
        return;
      if (knots.Count == 0)
        return;
      dottedSingPts.Clear();
      Accuracy = 1d / numberOfParts;
      if (FitCount < 2 && C > 4 && GetControlPoint(3).X == GetControlPoint(4).X && GetControlPoint(3).Y == GetControlPoint(4).Y)
        Accuracy = 0.01;

      while (knots.Count - C < 4)
        knots.Add(knots.ToArray()[knots.Count - 1]);

      if ((polyPoints != null) && (polyPoints != dottedSingPts))
        polyPoints.Clear();
      if (Lines.IsSolid())
      {
        polyPoints = dottedSingPts;
      }
      else
      {
        polyPoints = new ArrayList();
      }
      SFP = GetControlPoint(0);
      polyPoints.Add(SFP);
      for (I = 3; I <= C-1; I++)
      {
        CurKnot = (float)knots[I];
        Dlt = Accuracy*System.Math.Abs((float)knots[I+1]-(float)knots[I]);
        while (CurKnot < (float)knots[I+1])
        {
          SFP = GetNURBS(I, CurKnot);
          polyPoints.Add(SFP);
          CurKnot = CurKnot + Dlt;
        }
      }
      SFP = GetControlPoint(C - 1);
      polyPoints.Add(SFP);
      if (! Lines.IsSolid())
        Lines.Curve(polyPoints, dottedSingPts, closed);
    }
  }

  //Leader line
  public class CADLeader : CADSpline
  {
    private bool arrowhead;
    private SFPoint arrowPoint;
    private float arrowScale;
    private float arrowSize;
    private int codeValue;
    private string dimStyleName;
    private float lineAngle;
    private string iDPointer;
    public CADInsert insert = new CADInsert();
    public bool isSpline;

    public SFPoint textPoint;

    public override Color Color
    {
      get
      {
        return base.Color;
      }
      set
      {
        base.Color = value;
        insert.Color = value;
      }
    }

    ///<summary>
    ///Gives the insert the leader's layer and colour and, when the arrowhead flag is set, a block
    ///holding a filled arrow one unit long with its tip at the origin, placed at the first point
    ///and turned along the first segment. Its size is arrowSize (else that of the dimension style
    ///named by code 3, else of STANDARD) times arrowScale when set. Only an insert with that block
    ///is loaded, and its box widens the leader's.
    ///</summary>
    private void LoadInsert(CADConverter AConverter)
    {
      CADBlock B;
      CADSolid S;
      CADDimensionStyle DS = null;
      float Size = arrowSize;
      insert.layer = layer;
      insert.paperSpace = paperSpace;
      insert.Color = Color;
      AConverter.OnCreate(insert);
      if (arrowhead)
      {
        if (Size == 0)
        {
          for (int I = 0; I < AConverter.dimStyles.Count; I++)
          {
            DS = AConverter.dimStyles.entities[I] as CADDimensionStyle;
            if (DS != null && string.Compare(DS.name, dimStyleName == null ? CADConst.sTextStyleStandardName : dimStyleName, true) == 0)
              break;
            DS = null;
          }
          Size = (DS == null ? new CADDimensionStyle() : DS).arrowSize;
        }
        if (arrowScale != 0)
          Size = Size * arrowScale;
        S = new CADSolid();
        AConverter.OnCreate(S);
        S.layer = AConverter.LayerByName("0");
        S.Color = CADConst.clByBlock;
        S.point1 = new SFPoint(-1, 1f / 6, 0);
        S.point2 = new SFPoint(-1, -1f / 6, 0);
        S.point3 = S.point2;
        S.Loaded(AConverter);
        B = new CADBlock();
        B.AddEntity(S);
        B.Loaded(AConverter);
        insert.block = B;
        insert.point = arrowPoint;
        insert.scale = new SFPoint(Size, Size, Size);
        insert.angle = lineAngle;
        insert.Loaded(AConverter);
        CADConst.UnionFRect(ref box, insert.Box);
      }
    }

    public override void Invoke(CADConverter AConverter, CADEntityProc Proc)
    {
      int b;
      base.Invoke(AConverter, Proc);
      b = AConverter.inserts;
      AConverter.inserts = 1;
      insert.Invoke(AConverter, Proc);
      AConverter.inserts = b;
    }

    public override void Loaded(CADConverter AConverter)
    {
      int N;
      double Length;
      float knotPerameter;
      SFPoint FirstPt = new SFPoint(0,0,0);
      SFPoint SFP1 = new SFPoint(0,0,0);
      if (controls.Count < 2)
      {
        base.Loaded(AConverter);
        return;
      }
      FirstPt = (SFPoint)controls[0];
      SFP1 = (SFPoint)controls[controls.Count - 1];
      arrowPoint = FirstPt;
      textPoint = SFP1;
      SFP1 = (SFPoint)controls[1];
      Length = System.Math.Sqrt(System.Math.Pow(arrowPoint.X - SFP1.X, 2) + System.Math.Pow(arrowPoint.Y - SFP1.Y, 2) + System.Math.Pow(arrowPoint.Z - SFP1.Z, 2));
      lineAngle = System.Convert.ToSingle(180 * (arrowPoint.Y < SFP1.Y ? -1 : 1) * System.Math.Acos((arrowPoint.X - SFP1.X) / Length) / System.Math.PI);
      if(isSpline)
      {
        knotPerameter = 0;
        knots.Add(knotPerameter);
        knots.Add(knotPerameter);
        for (N = 1; N <= controls.Count - 1; N++)
        {
          knotPerameter = knotPerameter + System.Convert.ToSingle(System.Math.Sqrt(CADConst.Sqr(((SFPoint)controls[N]).X - ((SFPoint)controls[N - 1]).X) + CADConst.Sqr(((SFPoint)controls[N]).Y - ((SFPoint)controls[N - 1]).Y) + CADConst.Sqr(((SFPoint)controls[N]).Z - ((SFPoint)controls[N - 1]).Z)));
          knots.Add(knotPerameter);
        }
        knots.Add(knotPerameter);
        knots.Add(knotPerameter);
        knots.Add(knotPerameter);
      }
      base.Loaded(AConverter);
      LoadInsert(AConverter);
    }

    public override void ReadProperty(CADConverter AConverter)
    {
      switch (AConverter.code)
      {
        //#3 dim style name
        case 3: dimStyleName = AConverter.fValue;
          return;
        //#71 Arrowhead flag (1/0) 0:disabled 1:enabled
        case 71: arrowhead = (AConverter.IntValue != 0);
          return;
        //#72 Leader creation flag (Data above coordinates 1 : Spline)
        case 72: isSpline = (AConverter.IntValue == 1);
          return;
        //#211 Horizontal direction for leader
        //X value of normal vector for leader
        case 211:
          insert.angle = System.Convert.ToSingle(180 * System.Math.Acos(System.Convert.ToDouble(AConverter.FloatValue)) / System.Math.PI);
          return;
        //#40 real Text/tolerance height used only when a tolerance is attached
        //#41 Real Size for dimensioning arrowheads only when leader is created
        case 40: AConverter.code = 18;
          return;
        case 41: AConverter.code = 18;
          return;
        //#1070 Variable value used when saving. 40 - arrow scale, 41 - arrow size
        case 1070: codeValue = AConverter.IntValue;
          return;
        //#40 real value arrow scale
        //#41 real value arrow size
        case 1040:
        {
          switch (codeValue)
          {
            case 40:
              arrowScale = System.Convert.ToSingle(System.Math.Abs(AConverter.FloatValue));
              break;
            case 41:
              arrowSize = System.Convert.ToSingle(System.Math.Abs(AConverter.FloatValue));
              break;
          }
        }
          return;
        //#1005 An anchor handle pointer
        case 1005: iDPointer = AConverter.fValue;
          return;
      }
      base.ReadProperty(AConverter);
    }

    private CADBlock FindBlockByPointer(CADConverter AConverter, string APointer)
    {
      int I;
      CADBlock Result;
      for (I = 0; I <= AConverter.blocks.entities.Count - 1; I++)
      {
        Result = (CADBlock)AConverter.blocks.entities[I];
        if (Result.handle.CompareTo(APointer.ToUpper()) == 0)
          return Result;
      }
      Result = null;
      return Result;
    }
  }

///<summary>
///Describes a vertex entity.
///</summary>
  public class CADVertex : CADCustomVertex
  {
    ///<summary>
    ///Bulge value.
    ///</summary>
    public float bulge;
    ///<summary>
    ///Ending width of the vertex.
    ///</summary>
    public float endWidth;
    ///<summary>
    ///The vertex flags.
    ///</summary>
    public byte flags;
    ///<summary>
    ///Starting width of the vertex.
    ///</summary>
    public float startWidth;
    ///<summary>
    ///Mesh vertex index.
    ///</summary>
    public int polyFaceVertexIndex1;
    ///<summary>
    ///Mesh vertex index.
    ///</summary>
    public int polyFaceVertexIndex2;
    ///<summary>
    ///Mesh vertex index.
    ///</summary>
    public int polyFaceVertexIndex3;
    ///<summary>
    ///Mesh vertex index.
    ///</summary>
    public int polyFaceVertexIndex4;

    ///<summary>
    ///Reads a vertex property from the specified converter.
    ///</summary>
    ///<param name="AConverter">The CADConverter from which to read.</param>
    public override void ReadProperty(CADConverter AConverter)
    {
      base.ReadProperty(AConverter);
      switch (AConverter.code)
      {
        case 40: startWidth = AConverter.FloatValue; //@startWidth - Real value
          break;
        case 41: endWidth = AConverter.FloatValue; //@endWidth
          break;
        case 42: bulge = AConverter.FloatValue; //@bulge
          break;
        case 70: flags = AConverter.ByteValue; //@flags
          break;
        case 71: polyFaceVertexIndex1 = AConverter.IntValue; //@polyFaceVertexIndex1 - 1-based index of entity
          break;
        case 72: polyFaceVertexIndex2 = AConverter.IntValue; //@polyFaceVertexIndex2
          break;
        case 73: polyFaceVertexIndex3 = AConverter.IntValue; //@polyFaceVertexIndex3
          break;
        case 74: polyFaceVertexIndex4 = AConverter.IntValue; //@polyFaceVertexIndex4
          break;
      }
    }
  }

  ///<summary>
  ///Describes a section.
  ///</summary>
  public class CADSection : CADTable
  {
    public override void ReadProperty(CADConverter AConverter)
    {
      ConvSection S;
      if (name != "" || AConverter.code != 2)
        return;
      name = AConverter.fValue.ToUpper();
      if (name == "TABLES")
        S = ConvSection.csTables;
      else if (name == "BLOCKS")
        S = ConvSection.csBlocks;
      else if (name == "ENTITIES")
        S = ConvSection.csEntities;
      else
        return;
      AConverter.SetSection(S, this);
      if (S == ConvSection.csEntities)
      {
        AConverter.model = 0;
        AConverter.paper = 0;
      }
    }

    public override bool AddEntity(CADEntity E)
    {
      bool result = true;
      if (E is CADLayout)
        return result;
      result = base.AddEntity(E);
      return result;
    }

    public override void Iterate(CADConverter AConverter, CADEntityProc Proc)
    {
      for (int I = 0; I < Count; I++)
      {
        if (((CADEntity)Entities[I]).paperSpace == AConverter.paperSpace)
          ((CADEntity)Entities[I]).Invoke(AConverter, Proc);
      }
    }
  }

  public class CADBlock : CADGroup
  {
    public SFPoint offset;
    public byte flags;
    public string name = "";
    private string softPointerID;
    public int inserts;
    public bool loaded;
    private bool specPaperSpace;
    private int lCount;

    public CADBlock()
    {
      complex = true;
      inserts = -1;
      specPaperSpace = false;
    }

    ///<summary>
    ///Gets the name of the definition.
    ///</summary>
    ///<returns>The name of the definition.</returns>
    public override string EntName()
    {
      string result = name;
      if (result == "")
        result = base.EntName();
      return result;
    }

    public bool SpecPaperSpace
    {
      get
      {
        return specPaperSpace;
      }
    }


    public void ChkBox(CADConverter AConverter)
    {
      if (inserts > 0)
      {
        base.Loaded(AConverter);
        inserts = 0;
      }
    }

    public override void ReadProperty(CADConverter AConverter)
    {
      if (inserts < 0)
        inserts = AConverter.inserts;
      switch (AConverter.code)
      {
        //#1 @xRefPath
        case 1:
          //#3 @comment
        case 3:
          //#4 @description
        case 4:
          break;
        //@name
        case 2: name = AConverter.fValue.Trim();
          break;
        //@handle
        case 5: handle = AConverter.fValue;
          break;
        //@soft pointer duplicate
        case 330: softPointerID = AConverter.fValue.ToUpper();
          break;
        //@offset - X
        case 10: offset.X = AConverter.FloatValue;
          break;
        //@offset - Y
        case 20: offset.Y = AConverter.FloatValue;
          break;
        //@offset - Z
        case 30: offset.Z = AConverter.FloatValue;
          break;
        //@flags
        case 70: flags = AConverter.ByteValue;
          break;
      }
    }

    public override void Loaded(CADConverter AConverter)
    {
      int C;
      if (loaded)
        return;
      C = entities.Count;
      if (inserts < 0)
        inserts = 0;
      if ((AConverter != null) && (name != ""))
        inserts = AConverter.inserts - inserts;
      if ((name.ToUpper().IndexOf(CADConst.sPaperSpace) != -1) && (C > 0))
      {
        specPaperSpace = true;
        paperSpace = 2;
        base.Loaded(AConverter);
        loaded = true;
        return;
      }
      if (inserts == 0)
      {
        base.Loaded(AConverter);
        loaded = true;
      }
    }

    public override bool AddEntity(CADEntity E)
    {
      lCount++;
      bool result = !loaded && !(E is CADSeqend);
      if (result)
        entities.Add(E);
      return result;
    }
  }

  ///<summary>
  ///Describes a pen table.
  ///</summary>
  public class CADPenTableItem : CADPenEntity
  {
    public string name;

    ///<summary>
    ///Gets the name of the definition.
    ///</summary>
    ///<returns>The name of the definition.</returns>
    public override string EntName()
    {
      string result = name;
      if (result == "")
        result = base.EntName();
      return result;
    }

    public override void ReadProperty(CADConverter AConverter)
    {
      base.ReadProperty(AConverter);
      if (AConverter.code == 2) //@Pen table item name
        name = AConverter.fValue;
    }
  }

  /// <summary>
  /// Describes a layer.
  /// </summary>
  public class CADLayer : CADPenTableItem
  {
    //@flags to control frozen, locked, and so on
    public byte flags;
    protected bool used;

    public bool Used
    {
      get
      {
        return used;
      }
      set
      {
        used = value;
      }
    }

    public bool Frozen
    {
      get
      {
        return !((flags & 0x01) == 0);
      }
      set
      {
        flags = System.Convert.ToByte(flags & ~1 | System.Convert.ToByte(value));
      }
    }
    ///<summary>Points to the line type's data.</summary>
    public sgLines lines;
    ///<summary>Specifies if the layer is frozen by default in a new view port.</summary>
    public bool isFrozenByViewPort;
    ///<summary>Specifies if the layer is not excluded from plotting.</summary>
    public bool isPlotting;
    public bool visible;

    ///<summary>Constructor for the CADLayer class.</summary>
    public CADLayer()
    {
      lines = null;
      Pen.Color = CADConst.clByLayer;
      visible = true;
      isPlotting = true;
    }

    ///<summary>
    ///Reads a layer property from the specified converter.
    ///</summary>
    ///<param name="AConverter">The CADConverter from which to read.</param>
    public override void ReadProperty(CADConverter AConverter)
    {
      base.ReadProperty(AConverter);
      switch (AConverter.code)
      {
        //@linetype
        case 6: lines = AConverter.LinesByName(AConverter.fValue);
          break;
        //@flags
        case 70: flags = (byte)AConverter.FloatValue;
          break;
        //@name
        case 2: name = "" + AConverter.fValue;
          break;
        //@color
        case 62: Pen.Color = CADConverter.IntToColor(AConverter.IntValue);
          break;
      }
    }

    ///<summary>
    ///Sets the visibility of the layer from its flags.
    ///</summary>
    ///<param name="AConverter">The CADConverter from which to read.</param>
    public override void Loaded(CADConverter AConverter)
    {
      base.Loaded(AConverter);
      if ((flags & 0x01) == 0)
        visible = true;
      else
        visible = false;
    }
  }

  ///<summary>
  ///Describes a style.
  ///</summary>
  public class CADStyle : CADPenTableItem
  {
    ///<summary>
    ///@bigFont, big font name valid only for shapefiles.
    ///</summary>
    public string bigFont;
    //@flags
    public byte flags;
    ///<summary>
    ///@fixedHeight, fixed-text height. If nonzero, this is the height used, unless the text entity overrides it.
    ///Otherwise, this is the default height, which an entity can override.
    ///</summary>
    public float fixedHeight;
    ///<summary>
    ///@fontName, TTF font file name.
    ///</summary>
    public string fontName;
    ///<summary>
    ///@lastHeightUsed.
    ///</summary>
    public float lastHeightUsed;
    ///<summary>
    ///@obliqueAngle - 0.0, 0.0 - 85.0.
    ///</summary>
    public float obliqueAngle;
    ///<summary>
    ///@primaryFont - font file name.
    ///</summary>
    public string primaryFont;
    ///<summary>
    ///@textGenFlags = 2 - text is backward, 4 - text is upside down.
    ///</summary>
    public byte textGenFlags;
    ///<summary>
    ///@widthFactor (x-scale factor) - 0.01 - 100.0.
    ///</summary>
    public float widthFactor;

    ///<summary>
    ///Constructor for the CADStyle class.
    ///</summary>
    public CADStyle()
    {
      name = CADConst.sTextStyleStandardName;
      bigFont = "";
      flags = 0;
      fixedHeight = 0;
      fontName = "";
      lastHeightUsed = 2.500f;
      obliqueAngle = 0.0f;
      primaryFont = "txt";
      textGenFlags = 0;
      widthFactor = 1.0f;
    }

    ///<summary>
    ///Reads a style property from the specified converter.
    ///</summary>
    ///<param name="AConverter">The CADConverter from which to read.</param>
    public override void ReadProperty(CADConverter AConverter)
    {
      switch (AConverter.code)
      {
        //@primaryFont
        case 3: primaryFont = AConverter.fValue;
          return;
        //@bigFont
        case 4: bigFont = AConverter.fValue;
          return;
        //@fixedHeight
        case 40: fixedHeight = AConverter.FloatValue;
          return;
        //@widthFactor
        case 41: widthFactor = AConverter.FloatValue;
          return;
        //@lastHeightUsed
        case 42: lastHeightUsed = AConverter.FloatValue;
          return;
        //@obliqueAngle
        case 50: obliqueAngle = AConverter.FloatValue;
          return;
        //@flags
        case 70: flags = AConverter.ByteValue;
          return;
        //@textGenFlags
        case 71: textGenFlags = AConverter.ByteValue;
          return;
        //@fontName
        case 1000: fontName = AConverter.fValue;
          return;
      }
      base.ReadProperty(AConverter);
    }

    ///<summary>
    ///Sets the name of the font used in the style.
    ///</summary>
    ///<param name="AConverter">The CADConverter from which to read.</param>
    public override void Loaded(CADConverter AConverter)
    {
      int I;
      base.Loaded(AConverter);
      if (fontName == "")
      {
        I = primaryFont.IndexOf(".");
        if (I != -1)
          fontName = primaryFont.Substring(0, I);
        else
          fontName = "Arial";
      }
    }
  }

  ///<summary>
  ///Describes the dimension style.
  ///</summary>
  public class CADDimensionStyle : CADPenTableItem
  {
    ///<summary>
    ///Arrow size.
    ///</summary>
    public float arrowSize;
    ///<summary>
    ///@dimLineExtendItem (Dimension extension line extension).
    ///</summary>
    public float extLineExt;
    ///<summary>
    ///@dimLineOffsetItem (Dimension extension line offset).
    ///</summary>
    public float extLineOffset;
    public float textOffset;
    public float textHeigth;
    public float sizeCenterMark;

    ///<summary>
    ///Constructor for the CADDimensionStyle class.
    ///</summary>
    public CADDimensionStyle()
    {
      name = CADConst.sTextStyleStandardName;
      arrowSize = 0.18f;
      extLineOffset = 0.0625f;
      extLineExt = 0.18f;
      textHeigth = 0.18f;
      textOffset = 0.0625f;
      sizeCenterMark = 0.18f;
    }


    ///<summary>
    ///Assigns a dimension style entity.
    ///</summary>
    ///<param name="ADimStyle">The style entity to assign to the current entity.</param>
    ///<returns>True if the ADimStyle is not null.</returns>
    public bool Assign(CADDimensionStyle ADimStyle)
    {
      bool result = ADimStyle != null;
      if (result)
      {
        name = ADimStyle.name;
        arrowSize = ADimStyle.arrowSize;
        extLineOffset = ADimStyle.extLineOffset;
        extLineExt = ADimStyle.extLineExt;
        textHeigth = ADimStyle.textHeigth;
        sizeCenterMark = ADimStyle.sizeCenterMark;
        textOffset = ADimStyle.textOffset;
      }
      return result;
    }

    public override void ReadProperty(CADConverter AConverter)
    {
      base.ReadProperty(AConverter);
      switch (AConverter.code)
      {
        //@arrowSize
        case 41: arrowSize = AConverter.FloatValue;
          break;
        //@dimLineOffsetItem Dimension extension line offset (referred to as the extension line offset in this manual)
        case 42: extLineOffset = AConverter.FloatValue;
          break;
        //@dimLineExtendItem Dimension extension line extension (referred to as the extension line extension in this manual)
        case 44: extLineExt = AConverter.FloatValue;
          break;
        //@dimTextHeightItem Dimension text height (nonzero text heights generally provide the best results)
        case 140: textHeigth = AConverter.FloatValue;
          break;
        //@dimCenterMarkSizeItem Dimension center mark size: a zero value indicates no mark, <0 indicates centerline
        case 141: sizeCenterMark = AConverter.FloatValue;
          break;
        //@olOffsetItem text offset
        case 147:
          textOffset = AConverter.FloatValue;
          break;
        case 43:
          break;
      }
    }
  }
}
