using System;
using System.Collections;


namespace CADImport
{
    // Summary:
    //     Defines settings for linetype.
    public class sgLines
    {
        public ArrayList ticks;
        public double scale;
        private int index;
        public float patternLength;

        public sgLines()
        {
            ticks = new ArrayList();
            scale = 1.0;
            patternLength = 0.0F;
        }

        private void Reset()
        {
            index = 0;
        }

        //
        // Summary:
        //     Assign settings with existing settings for linetype.
        //
        // Parameters:
        //   ASource:
        //     linetype.
        public void Assign(sgLines ASource)
        {
            scale = ASource.scale;
            index = ASource.index;
            patternLength = ASource.patternLength;
            ticks = (ArrayList)ASource.ticks.Clone();
        }

        //
        // Summary:
        //     Method IsSolid return true if line type is solid.
        public bool IsSolid()
        {
            bool result = false;
            if (ticks.Count <= 1)
            {
                result = true;
            }
            return result;
        }

        //
        // Summary:
        //     Draws a line from Pt1 to Pt2.
        //
        // Parameters:
        //   Pt1:
        //     Starting coordinate for line.
        //
        //   Pt2:
        //     Ending coordinate for line.
        //
        //   DottedSingPts:
        //     Array of points.
        public void Line(SFPoint Pt1, SFPoint Pt2, ArrayList DottedSingPts)
        {
            if (IsSolid()) { throw new Exception(string.Format("TsgLines.Line: FTicks.Count <= 1")); }
            Reset();
            if (DottedSingPts.Count > 0) { throw new Exception(string.Format("TsgLines.Line: DottedSingPts.Count > 0")); }
            AddLine(Pt1, Pt2, DottedSingPts);
        }

        //
        // Summary:
        //     Hatch line.
        //
        // Parameters:
        //   Pt1:
        //     Starting coordinate for line.
        //
        //   Pt2:
        //     Ending coordinate for line.
        //
        //   BasePt:
        //     Starting point coordinate.
        //
        //   DottedSingPts:
        //     Array of points.
        public void HatchLine(SFPoint Pt1, SFPoint Pt2, SFPoint BasePt, ArrayList DottedSingPts
            )
        {
            if (IsSolid()) { throw new Exception(string.Format("TsgLines.Line: FTicks.Count <= 1")); }
            Reset();
            if (DottedSingPts.Count > 0) { throw new Exception(string.Format("TsgLines.Line: DottedSingPts.Count > 0")); }
            AddHatchLine(Pt1, Pt2, BasePt, DottedSingPts);
        }

        //
        // Summary:
        //     Draws a plolygon with linetype.
        //
        // Parameters:
        //   SingPts:
        //     Array of points.
        //
        //   DottedSingPts:
        //     Array of points with line type.
        //
        //   Close:
        //     If true add a poligon point.
        public void Poly(ArrayList SingPts, ArrayList DottedSingPts, bool Close)
        {
            if (IsSolid()) { throw new Exception(string.Format("TsgLines.Line: FTicks.Count <= 1")); }
            Reset();
            if (DottedSingPts.Count > 0) { throw new Exception(string.Format("TsgLines.Line: DottedSingPts.Count > 0")); }
            AddPoly(SingPts, DottedSingPts, Close);
        }

        //
        // Summary:
        //     Draws a curve with linetype.
        //
        // Parameters:
        //   SingPts:
        //     Array of points.
        //
        //   DottedSingPts:
        //     Array of points with line type.
        //
        //   Close:
        //     If true add a curve point.
        public void Curve(ArrayList SingPts, ArrayList DottedSingPts, bool Close)
        {
            if (IsSolid()) { throw new Exception(string.Format("TsgLines.Line: FTicks.Count <= 1")); }
            Reset();
            if (DottedSingPts.Count > 0) { throw new Exception(string.Format("TsgLines.Line: DottedSingPts.Count > 0")); }
            AddCurve(SingPts, DottedSingPts, Close);
        }

        public void Check()
        {
            for (int i = 0; i < ticks.Count; i++)
            {
                if (ticks[i] != null)
                {
                    return;
                }
            }
            ticks.Clear();
        }

        public void SetPatternLength(float Value)
        {
            patternLength = Value;
        }

        private void AddPt(SFPoint Pt1, ArrayList DottedSingPts, ref SFPoint PSingPt, float DX, float DY, float DZ,
            ref int counterPatterns, float Cur, float Len)
        {
            PSingPt = new SFPoint();
            PSingPt.X = Pt1.X + DX * Cur / Len;
            PSingPt.Y = Pt1.Y + DY * Cur / Len;
            PSingPt.Z = Pt1.Z + DZ * Cur / Len;
            DottedSingPts.Add(PSingPt);
            index += 1;
            if (index > ticks.Count - 1)
            {
                index = 0;
                counterPatterns += 1;
            }
        }

        private void AddLine(SFPoint Pt1, SFPoint Pt2, ArrayList DottedSingPts)
        {
            SFPoint PSingPt = new SFPoint();

            float num = Pt2.X - Pt1.X;
            float num2 = Pt2.Y - Pt1.Y;
            float num3 = Pt2.Z - Pt1.Z;
            float num4 = (float)(Math.Sqrt((double)(num * num + num2 * num2 + num3 * num3)) / scale);
            patternLength = 0.0F;
            for (int i = 0; i < ticks.Count; i++)
            {
                patternLength += Math.Abs((float)ticks[i]);
            }
            if (num4 == 0.0F || num4 / patternLength > CADConst.iMaxNumDottedLines)
            {
                if (num4 == 0.0F)
                {
                    Pt2 = Pt1;
                }
                PSingPt = new SFPoint();
                PSingPt = Pt1;
                DottedSingPts.Add(PSingPt);
                PSingPt = new SFPoint();
                PSingPt = Pt2;
                DottedSingPts.Add(PSingPt);
                return;
            }
            float Cur = 0.0F;
            index = -1;
            bool flag = true;
            int counterPatterns = 0;
            int num5 = SGFloor(num4 / patternLength);
            float num6 = ((float)ticks[0] + (num4 - num5 * patternLength)) / 2.0F;
            if (num5 == 0)
            {
                num6 = num4;
            }
            AddPt(Pt1, DottedSingPts, ref PSingPt, num, num2, num3, ref counterPatterns, Cur, num4);
            for (; ; )
            {
                if ((flag || counterPatterns == num5) && index != -1)
                {
                    if ((float)ticks[0] == 0.0F)
                    {
                        AddPt(Pt1, DottedSingPts, ref PSingPt, num, num2, num3, ref counterPatterns, Cur, num4);
                        if (counterPatterns == num5 || num5 == 1)
                        {
                            Cur = num4;
                            AddPt(Pt1, DottedSingPts, ref PSingPt, num, num2, num3, ref counterPatterns, Cur, num4);
                            AddPt(Pt1, DottedSingPts, ref PSingPt, num, num2, num3, ref counterPatterns, Cur, num4);
                            break;
                        }
                        counterPatterns++;
                        Cur += Math.Abs((float)ticks[index]);
                    }
                    Cur += num6;
                    flag = false;
                }
                else
                {
                    Cur += Math.Abs((float)ticks[index]);
                }
                if (Cur > num4)
                {
                    Cur = num4;
                }
                AddPt(Pt1, DottedSingPts, ref PSingPt, num, num2, num3, ref counterPatterns, Cur, num4);
                if (Math.Abs(Cur - num4) < CADConst.accuracy)
                {
                    break;
                }
            }
        }

        private int SGFloor(float AValue)
        {
            int result = (int)Math.Round((double)AValue);
            if (result > AValue)
            {
                result--;
            }
            return result;
        }

        private void IncFIndex()
        {
            index++;
            if (index > ticks.Count - 1)
            {
                index = 0;
            }
        }

        private void AddPt2(ref SFPoint vPFPoint, ArrayList DottedSingPts, SFPoint Pt1, float vDX, float vDY, float vCur, float vLen)
        {
            vPFPoint = new SFPoint();
            vPFPoint.X = Pt1.X + vDX * vCur / vLen;
            vPFPoint.Y = Pt1.Y + vDY * vCur / vLen;
            vPFPoint.Z = 0.0F;
            DottedSingPts.Add(vPFPoint);
            IncFIndex();
        }

        private void AddHatchLine(SFPoint Pt1, SFPoint Pt2, SFPoint BasePt, ArrayList DottedSingPts)
        {
            SFPoint PSingPt = new SFPoint();

            patternLength = 0.0F;
            for (int i = 0; i < ticks.Count; i++)
            {
                patternLength += Math.Abs((float)ticks[i]);
            }
            float num = Pt2.X - Pt1.X;
            float num2 = Pt2.Y - Pt1.Y;
            float num3 = (float)(Math.Sqrt((double)(num * num + num2 * num2)) / scale);
            if (Math.Abs(num3) < 0.0001F || num3 / patternLength > CADConst.iMaxNumDottedLines)
            {
                if (num3 == 0.0F)
                {
                    Pt2 = Pt1;
                }
                PSingPt = new SFPoint();
                PSingPt = Pt1;
                DottedSingPts.Add(PSingPt);
                PSingPt = new SFPoint();
                PSingPt = Pt2;
                DottedSingPts.Add(PSingPt);
                return;
            }
            float num5;
            if (Pt1.X != Pt2.X)
            {
                num5 = (float)Math.Atan((double)((Pt2.Y - Pt1.Y) / (Pt2.X - Pt1.X)));
            }
            else
            {
                num5 = 1.5707963267948966F;
            }
            float num4;
            int num6;
            if (Math.Abs(BasePt.Y - Pt1.Y) < CADConst.accuracy && Math.Abs(BasePt.Y - Pt2.Y) < CADConst.accuracy)
            {
                if (Pt1.X < Pt2.X)
                {
                    num4 = (float)(Math.Sqrt(Math.Pow((double)(Pt1.X - BasePt.X), 2.0) + Math.Pow((double)(Pt1.Y - BasePt.Y), 2.0)) / scale);
                }
                else
                {
                    num4 = (float)(Math.Sqrt(Math.Pow((double)(Pt2.X - BasePt.X), 2.0) + Math.Pow((double)(Pt2.Y - BasePt.Y), 2.0)) / scale);
                }
                if (BasePt.X > Pt1.X || BasePt.X > Pt2.X)
                {
                    num6 = SGFloor(num4 / patternLength) + 1;
                    BasePt.X -= patternLength * (float)num6;
                }
                else
                {
                    num6 = SGFloor(num4 / patternLength);
                    BasePt.X += patternLength * (float)num6;
                }
            }
            else
            {
                if (Pt1.Y < Pt2.Y)
                {
                    num4 = (float)(Math.Sqrt(Math.Pow((double)(Pt1.X - BasePt.X), 2.0) + Math.Pow((double)(Pt1.Y - BasePt.Y), 2.0)) / scale);
                }
                else
                {
                    num4 = (float)(Math.Sqrt(Math.Pow((double)(Pt2.X - BasePt.X), 2.0) + Math.Pow((double)(Pt2.Y - BasePt.Y), 2.0)) / scale);
                }
                if (BasePt.Y > Pt1.Y || BasePt.Y > Pt2.Y)
                {
                    num6 = SGFloor(num4 / patternLength) + 1;
                    if (Math.Abs(num5 - 1.5707963267948966) > CADConst.accuracy)
                    {
                        if (Math.Tan((double)num5) >= 0.0)
                        {
                            BasePt.X -= (float)(patternLength * num6 * Math.Cos((double)num5));
                            BasePt.Y -= (float)(patternLength * num6 * Math.Sin((double)num5));
                        }
                        else
                        {
                            BasePt.X += (float)(patternLength * num6 * Math.Cos((double)num5));
                            BasePt.Y += (float)(patternLength * num6 * Math.Sin((double)num5));
                        }
                    }
                    else
                    {
                        BasePt.Y -= patternLength * (float)num6;
                    }
                }
                else
                {
                    num6 = SGFloor(num4 / patternLength);
                    if (Math.Abs(num5 - 1.5707963267948966) > CADConst.accuracy)
                    {
                        if (Math.Tan((double)num5) >= 0.0)
                        {
                            BasePt.X += (float)(patternLength * num6 * Math.Cos((double)num5));
                            BasePt.Y += (float)(patternLength * num6 * Math.Sin((double)num5));
                        }
                        else
                        {
                            BasePt.X -= (float)(patternLength * num6 * Math.Cos((double)num5));
                            BasePt.Y -= (float)(patternLength * num6 * Math.Sin((double)num5));
                        }
                    }
                    else
                    {
                        BasePt.Y += patternLength * (float)num6;
                    }
                }
            }

            num4 = (float)(Math.Sqrt(Math.Pow((double)(Pt1.X - BasePt.X), 2.0) + Math.Pow((double)(Pt1.Y - BasePt.Y), 2.0)) / scale);
            float num7 = (float)(Math.Sqrt(Math.Pow((double)(Pt2.X - BasePt.X), 2.0) + Math.Pow((double)(Pt2.Y - BasePt.Y), 2.0)) / scale);
            if (num4 > num7)
            {
                num4 = num7;
                SFPoint sfpoint = Pt1;
                Pt1 = Pt2;
                Pt2 = sfpoint;
                num = Pt2.X - Pt1.X;
                num2 = Pt2.Y - Pt1.Y;
            }
            float num8 = 0.0F;
            if (patternLength != num4)
            {
                int i = -1;
                float num9 = 0.0F;
                do
                {
                    i++;
                    if (i > ticks.Count - 1)
                    {
                        return;
                    }
                    num9 += Math.Abs((float)ticks[i]);
                }
                while ((double)num9 < (double)num4);
                if ((float)ticks[i] >= 0.0F)
                {
                    AddPt2(ref PSingPt, DottedSingPts, Pt1, num, num2, num8, num3);
                }
                num8 = num9 - num4;
                if (num8 >= num3)
                {
                    num8 = num3;
                    if ((float)ticks[i] >= 0.0F)
                    {
                        AddPt2(ref PSingPt, DottedSingPts, Pt1, num, num2, num8, num3);
                    }
                    return;
                }
                if (i != ticks.Count - 1 && (float)ticks[i] * (float)ticks[i + 1] <= 0.0F || i == ticks.Count - 1 && (float)ticks[i] * (float)ticks[0] <= 0.0F)
                {
                    AddPt2(ref PSingPt, DottedSingPts, Pt1, num, num2, num8, num3);
                }
                for (i++; i < ticks.Count; i++)
                {
                    num8 += Math.Abs((float)ticks[i]);
                    if (num8 >= num3)
                    {
                        num8 = num3;
                        if ((float)ticks[i] >= 0.0F)
                        {
                            AddPt2(ref PSingPt, DottedSingPts, Pt1, num, num2, num8, num3);
                        }
                        return;
                    }
                    if (i != ticks.Count - 1 && (float)ticks[i] * (float)ticks[i + 1] <= 0.0F || i == ticks.Count - 1 && (float)ticks[i] * (float)ticks[0] <= 0.0F)
                    {
                        AddPt2(ref PSingPt, DottedSingPts, Pt1, num, num2, num8, num3);
                    }
                }
            }
            else if ((float)ticks[0] >= 0.0F)
            {
                AddPt2(ref PSingPt, DottedSingPts, Pt1, num, num2, num8, num3);
            }
            index = 0;
            do
            {
                num8 += Math.Abs((float)ticks[index]);
                if (Math.Abs(num8 - num3) < CADConst.accuracy || num8 > num3)
                {
                    num8 = num3;
                    if ((float)ticks[index] >= 0.0F)
                    {
                        AddPt2(ref PSingPt, DottedSingPts, Pt1, num, num2, num8, num3);
                    }
                    break;
                }
                if (index != ticks.Count - 1 && (float)ticks[index] * (float)ticks[index + 1] <= 0.0F || index == ticks.Count - 1 && (float)ticks[index] * (float)ticks[0] <= 0.0F)
                {
                    AddPt2(ref PSingPt, DottedSingPts, Pt1, num, num2, num8, num3);
                }
                else
                {
                    IncFIndex();
                }
            }
            while (Math.Abs(num8 - num3) >= CADConst.accuracy);
        }

        private void AddPoly(ArrayList SingPts, ArrayList DottedSingPts, bool Close)
        {
            if (Close)
            {
                SFPoint PSingPt = new SFPoint();
                PSingPt.X = ((SFPoint)SingPts[0]).X;
                PSingPt.Y = ((SFPoint)SingPts[0]).Y;
                PSingPt.Z = ((SFPoint)SingPts[0]).Z;
                SingPts.Add(PSingPt);
            }
            for (int i = 0; i < SingPts.Count - 1; i++)
            {
                SFPoint sfpoint = (SFPoint)SingPts[i];
                SFPoint sfpoint2 = (SFPoint)SingPts[i + 1];
                if (i == 0 || sfpoint.X != sfpoint2.X || sfpoint.Y != sfpoint2.Y || sfpoint.Z != sfpoint2.Z)
                {
                    AddLine(sfpoint, sfpoint2, DottedSingPts);
                }
            }
        }

        private void AddPt3(float Current,
            float SegmentLen, bool ChangeFIndex, ref SFPoint vPFPoint,
            ref int CounterPatterns, ArrayList DottedSingPts,
            float X1, float Y1, float Z1, float DX, float DY, float DZ)
        {
            if (ChangeFIndex)
            {
                index++;
                if (index > ticks.Count - 1)
                {
                    index = 0;
                    CounterPatterns++;
                }
            }
            vPFPoint = new SFPoint();
            vPFPoint.X = X1 + DX * Current / SegmentLen;
            vPFPoint.Y = Y1 + DY * Current / SegmentLen;
            vPFPoint.Z = Z1 + DZ * Current / SegmentLen;
            DottedSingPts.Add(vPFPoint);
        }

        private void AddCurve(ArrayList SingPts, ArrayList DottedSingPts, bool Close)
        {
            SFPoint PSingPt = new SFPoint();
            bool flag = false;

            patternLength = 0.0F;
            for (int i = 0; i < ticks.Count; i++)
            {
                patternLength += Math.Abs((float)ticks[i]);
            }
            if (Close)
            {
                PSingPt = new SFPoint();
                PSingPt.X = ((SFPoint)SingPts[0]).X;
                PSingPt.Y = ((SFPoint)SingPts[0]).Y;
                PSingPt.Z = ((SFPoint)SingPts[0]).Z;
                SingPts.Add(PSingPt);
            }
            float num = 0.0F;
            ArrayList array = new ArrayList();
            try
            {
                SFPoint sfpoint = (SFPoint)SingPts[SingPts.Count - 1];
                for (int i = SingPts.Count - 2; i != -1; i--)
                {
                    SFPoint sfpoint2 = (SFPoint)SingPts[i];
                    if (sfpoint.X == sfpoint2.X && sfpoint.Y == sfpoint2.Y && sfpoint.Z == sfpoint2.Z)
                    {
                        SingPts.RemoveAt(i);
                    }
                    else
                    {
                        float num2 = (float)(Math.Sqrt((double)((sfpoint2.X - sfpoint.X) * (sfpoint2.X - sfpoint.X) + (sfpoint2.Y - sfpoint.Y) * (sfpoint2.Y - sfpoint.Y) + (sfpoint2.Z - sfpoint.Z) * (sfpoint2.Z - sfpoint.Z))) / scale);
                        array.Add(num2);
                        num += num2;
                        sfpoint = (SFPoint)SingPts[i];
                        if (num2 / patternLength > CADConst.iMaxNumDottedLines)
                        {
                            flag = true;
                        }
                    }
                }

                if (SingPts.Count < 2)
                {
                    PSingPt = new SFPoint();
                    PSingPt = (SFPoint)SingPts[0];
                    DottedSingPts.Add(PSingPt);
                    PSingPt = new SFPoint();
                    PSingPt = (SFPoint)SingPts[0];
                    DottedSingPts.Add(PSingPt);
                }
                else if (flag)
                {
                    for (int i = 0; i < SingPts.Count; i++)
                    {
                        if (i > 1)
                        {
                            PSingPt = (SFPoint)SingPts[i - 1];
                            DottedSingPts.Add(PSingPt);
                        }
                        PSingPt = (SFPoint)SingPts[i];
                        DottedSingPts.Add(PSingPt);
                    }
                }
                else
                {
                    int num3 = SGFloor(num / patternLength);
                    float num4 = ((float)ticks[0] + (num - (float)num3 * patternLength)) / 2.0F;
                    index = -1;
                    int counterPatterns = 0;
                    int i = 0;
                    sfpoint = (SFPoint)SingPts[i];
                    SFPoint sfpoint3 = (SFPoint)SingPts[i + 1];
                    float num2 = (float)array[array.Count - 1 - i];
                    float num5 = sfpoint.X;
                    float num6 = sfpoint3.X;
                    float num7 = sfpoint.Y;
                    float num8 = sfpoint3.Y;
                    float num9 = sfpoint.Z;
                    float num10 = sfpoint3.Z;
                    float num11 = num6 - num5;
                    float num12 = num8 - num7;
                    float num13 = num10 - num9;
                    float num14 = 0.0F;
                    float num15 = 0.0F;
                    bool flag2 = true;
                    bool flag3 = true;
                    AddPt3(0.0F, num2, true,
                        ref PSingPt, ref counterPatterns, DottedSingPts, num5, num7, num9, num11, num12, num13);
                    while (true)
                    {
                        if (flag3)
                        {
                            if (flag2 || counterPatterns == num3)
                            {
                                if ((float)ticks[0] == 0.0F)
                                {
                                    AddPt3(num14, num2, true, ref PSingPt, ref counterPatterns, DottedSingPts,
                                        num5, num7, num9, num11, num12, num13);
                                    if (counterPatterns == num3 || num3 == 1)
                                    {
                                        sfpoint3 = (SFPoint)SingPts[SingPts.Count - 1];
                                        num5 = sfpoint3.X;
                                        num7 = sfpoint3.Y;
                                        num9 = sfpoint3.Z;
                                        AddPt3(0.0F, num2, false, ref PSingPt, ref counterPatterns,
                                            DottedSingPts, num5, num7, num9, num11, num12,
                                            num13);
                                        AddPt3(0.0F, num2, false, ref PSingPt, ref counterPatterns, DottedSingPts,
                                            num5, num7, num9, num11, num12, num13);
                                        return;
                                    }
                                    counterPatterns++;
                                    num14 += Math.Abs((float)ticks[index]);
                                }
                                num14 += num4;
                                flag2 = false;
                            }
                            else
                            {
                                num14 += Math.Abs((float)ticks[index]);
                            }
                        }
                        if (num14 < num2)
                        {
                            AddPt3(num14, num2, true, ref PSingPt, ref counterPatterns, DottedSingPts,
                                num5, num7, num9, num11, num12, num13);
                            flag3 = true;
                        }
                        else
                        {
                            if (flag2 || index % 2 == 0)
                            {
                                AddPt3(num2, num2, false, ref PSingPt, ref counterPatterns,
                                    DottedSingPts, num5, num7,
                                    num9, num11, num12, num13);
                                AddPt3(num2, num2, false, ref PSingPt,
                                    ref counterPatterns, DottedSingPts, num5, num7,
                                    num9, num11, num12, num13);
                            }
                            num15 += num2;
                            if (Math.Abs(num15 - num) < CADConst.accuracy)
                            {
                                break;
                            }
                            num14 -= num2;
                            i++;
                            sfpoint = (SFPoint)SingPts[i];
                            sfpoint3 = (SFPoint)SingPts[i + 1];
                            num2 = (float)array[array.Count - 1 - i];
                            num5 = sfpoint.X;
                            num6 = sfpoint3.X;
                            num7 = sfpoint.Y;
                            num8 = sfpoint3.Y;
                            num9 = sfpoint.Z;
                            num10 = sfpoint3.Z;
                            num11 = num6 - num5;
                            num12 = num8 - num7;
                            num13 = num10 - num9;
                            flag3 = false;
                        }
                    }
                }
            }
            catch
            {
            }
        }
    }
}
