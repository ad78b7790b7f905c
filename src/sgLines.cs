/*
 * Turns a line, a hatch line, a polyline or a curve into a point list for a dashed linetype,
 * stepping through a repeating pattern of tick lengths. The public Line, HatchLine, Poly and Curve
 * methods each reject a solid pattern and a non-empty output list, reset the shared tick index,
 * then hand off to a private builder. The builders measure the path in units divided by scale,
 * move through ticks with the shared index and append points to DottedSingPts, which fill up as
 * pairs of segment ends. A path of zero length, or one that would need more than
 * CADConst.iMaxNumDottedLines pattern repeats, is emitted as plain segments instead. HatchLine
 * ties the pattern phase to a base point, and Curve carries the pattern across vertices where Poly
 * restarts it on each segment.
 */
using System;
using System.Collections;


namespace CADImport
{
    // Summary:
    //     Defines settings for linetype.
    public class sgLines
    {
        /// <summary>
        /// Pattern held as boxed floats; each magnitude is one step along the path. AddHatchLine
        /// places an end point only for a tick that is zero or positive, and adds a point wherever
        /// the product of neighbouring ticks is zero or negative.
        /// </summary>
        public ArrayList ticks;
        /// <summary>
        /// Every measured length is divided by scale, so a tick covers tick times scale drawing
        /// units: a tick of 0.5 with scale 2 spans 1.0.
        /// </summary>
        public double scale;
        /// <summary>
        /// Position in ticks, shared by the builders and their point helpers; AddLine and AddCurve
        /// set it to -1 so that their first point moves it onto tick 0.
        /// </summary>
        private int index;
        /// <summary>
        /// Sum of absolute tick values; AddLine, AddHatchLine and AddCurve each recompute it before
        /// use, so a value from SetPatternLength or Assign is replaced there.
        /// </summary>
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
            // The list is cloned, so adding or removing ticks on either object later leaves the
            // other's list unchanged.
            ticks = (ArrayList)ASource.ticks.Clone();
        }

        //
        // Summary:
        //     Method IsSolid return true if line type is solid.
        public bool IsSolid()
        {
            // A pattern of one tick or none has nothing to alternate, so it counts as solid and
            // the four drawing methods throw for it.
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
            // Callers must draw solid patterns themselves and pass a fresh output list; both cases
            // throw before any point is added.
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
            // Same checks as Line; the pattern phase then comes from BasePt instead of from either
            // end of the line.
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
            // Same checks as Line; with Close, SingPts itself gets a copy of its first point
            // appended before drawing.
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
            // Same checks as Line; AddCurve can append a closing point to SingPts and removes
            // repeated points from it, so the caller's list changes.
            if (IsSolid()) { throw new Exception(string.Format("TsgLines.Line: FTicks.Count <= 1")); }
            Reset();
            if (DottedSingPts.Count > 0) { throw new Exception(string.Format("TsgLines.Line: DottedSingPts.Count > 0")); }
            AddCurve(SingPts, DottedSingPts, Close);
        }

        /// <summary>
        /// Clears the pattern when every entry is null, which makes IsSolid true; a single non-null
        /// entry leaves the list as it is.
        /// </summary>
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

        /// <summary>
        /// Stored as is; each builder overwrites it with the tick sum before drawing.
        /// </summary>
        public void SetPatternLength(float Value)
        {
            patternLength = Value;
        }

        /// <summary>
        /// Places a point at fraction Cur/Len of the offset (DX, DY, DZ) from Pt1, then advances
        /// index; passing the last tick wraps it to 0 and adds one finished pattern to
        /// counterPatterns, which AddLine compares with PatternCount.
        /// </summary>
        private void AddPt(SFPoint Pt1, ArrayList DottedSingPts, ref SFPoint PSingPt, float DX, float DY, float DZ,
            ref int counterPatterns, float Cur, float Len)
        {
            PSingPt = new SFPoint();
            // Cur and Len are both divided by scale, so their ratio still picks the right spot on
            // the unscaled offset.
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

            float DX = Pt2.X - Pt1.X;
            float DY = Pt2.Y - Pt1.Y;
            float DZ = Pt2.Z - Pt1.Z;
            // Len is in pattern units; DX, DY and DZ stay in drawing units.
            float Len = (float)(Math.Sqrt(DX * DX + DY * DY + DZ * DZ) / scale);
            patternLength = 0.0F;
            for (int i = 0; i < ticks.Count; i++)
            {
                patternLength += Math.Abs((float)ticks[i]);
            }
            // A zero patternLength with a nonzero Len gives an infinite ratio in float division,
            // so it also takes this plain-segment branch.
            if (Len == 0.0F || Len / patternLength > CADConst.iMaxNumDottedLines)
            {
                if (Len == 0.0F)
                {
                    Pt2 = Pt1;
                }
                PSingPt = Pt1;
                DottedSingPts.Add(PSingPt);
                PSingPt = Pt2;
                DottedSingPts.Add(PSingPt);
                return;
            }
            float Cur = 0.0F;
            index = -1;
            bool First = true;
            int counterPatterns = 0;
            // Whole patterns that fit; the remainder is split between the first and last dash.
            // Example: ticks 0.5 and -0.25, patternLength 0.75, Len 2.0 gives PatternCount 2,
            // remainder 0.5 and EndDash (0.5 + 0.5) / 2 = 0.5.
            int PatternCount = SGFloor(Len / patternLength);
            float EndDash = ((float)ticks[0] + (Len - PatternCount * patternLength)) / 2.0F;
            if (PatternCount == 0)
            {
                // A line shorter than one pattern becomes a single dash over its full length.
                EndDash = Len;
            }
            // Starts at Pt1; index goes from -1 to 0, so the loop always sees index != -1.
            AddPt(Pt1, DottedSingPts, ref PSingPt, DX, DY, DZ, ref counterPatterns, Cur, Len);
            for (; ; )
            {
                // The first pass and the pass after the last whole pattern use EndDash in place of
                // tick 0. Tracing the example: points at 0, 0.5, 0.75, 1.25, 1.5 and 2.0, giving
                // dashes 0-0.5, 0.75-1.25 and 1.5-2.0 with equal ends.
                if ((First || counterPatterns == PatternCount) && index != -1)
                {
                    // With a zero first tick, a repeated point gives a zero-length pair; at the
                    // last pattern, or when only one fits, two points at Len end the output.
                    if ((float)ticks[0] == 0.0F)
                    {
                        AddPt(Pt1, DottedSingPts, ref PSingPt, DX, DY, DZ, ref counterPatterns, Cur, Len);
                        if (counterPatterns == PatternCount || PatternCount == 1)
                        {
                            Cur = Len;
                            AddPt(Pt1, DottedSingPts, ref PSingPt, DX, DY, DZ, ref counterPatterns, Cur, Len);
                            AddPt(Pt1, DottedSingPts, ref PSingPt, DX, DY, DZ, ref counterPatterns, Cur, Len);
                            break;
                        }
                        counterPatterns++;
                        Cur += Math.Abs((float)ticks[index]);
                    }
                    Cur += EndDash;
                    First = false;
                }
                else
                {
                    Cur += Math.Abs((float)ticks[index]);
                }
                // Clamping keeps the last point on Pt2 even when the final step overshoots.
                if (Cur > Len)
                {
                    Cur = Len;
                }
                AddPt(Pt1, DottedSingPts, ref PSingPt, DX, DY, DZ, ref counterPatterns, Cur, Len);
                // Ends once Cur reaches Len within CADConst.accuracy.
                if (Math.Abs(Cur - Len) < CADConst.accuracy)
                {
                    break;
                }
            }
        }

        /// <summary>
        /// Floor through rounding: 2.6 rounds to 3, which is above 2.6, so 2 is returned; -0.4
        /// rounds to 0 and gives -1.
        /// </summary>
        private int SGFloor(float AValue)
        {
            int result = (int)Math.Round(AValue);
            if (result > AValue)
            {
                result--;
            }
            return result;
        }

        /// <summary>
        /// Wraps index like AddPt does but counts no patterns, as AddHatchLine needs none.
        /// </summary>
        private void IncFIndex()
        {
            index++;
            if (index > ticks.Count - 1)
            {
                index = 0;
            }
        }

        /// <summary>
        /// 2D point for hatching; Z is always 0 and index moves on through IncFIndex.
        /// </summary>
        private void AddPt2(ref SFPoint vPFPoint, ArrayList DottedSingPts, SFPoint Pt1, float vDX, float vDY, float vCur, float vLen)
        {
            vPFPoint = new SFPoint();
            vPFPoint.X = Pt1.X + vDX * vCur / vLen;
            vPFPoint.Y = Pt1.Y + vDY * vCur / vLen;
            vPFPoint.Z = 0.0F;
            DottedSingPts.Add(vPFPoint);
            IncFIndex();
        }

        /// <summary>
        /// Builds a hatch line whose dashes stay in phase with BasePt, so parallel lines from one
        /// base point share a pattern grid: BasePt is shifted by whole patterns to just before the
        /// nearer end, the partial pattern at that end is drawn, then whole patterns follow until
        /// Len.
        /// </summary>
        private void AddHatchLine(SFPoint Pt1, SFPoint Pt2, SFPoint BasePt, ArrayList DottedSingPts)
        {
            SFPoint PSingPt = new SFPoint();

            patternLength = 0.0F;
            for (int i = 0; i < ticks.Count; i++)
            {
                patternLength += Math.Abs((float)ticks[i]);
            }
            float DX = Pt2.X - Pt1.X;
            float DY = Pt2.Y - Pt1.Y;
            // Only X and Y count here; Z is ignored.
            float Len = (float)(Math.Sqrt(DX * DX + DY * DY) / scale);
            // Lengths under 0.0001 take this branch, but Pt2 is replaced by Pt1 only when Len is
            // exactly zero.
            if (Math.Abs(Len) < 0.0001F || Len / patternLength > CADConst.iMaxNumDottedLines)
            {
                if (Len == 0.0F)
                {
                    Pt2 = Pt1;
                }
                PSingPt = Pt1;
                DottedSingPts.Add(PSingPt);
                PSingPt = Pt2;
                DottedSingPts.Add(PSingPt);
                return;
            }
            // Math.Atan returns angles between -pi/2 and pi/2; a vertical line is set to pi/2 to
            // avoid dividing by zero.
            float LineAngle;
            if (Pt1.X != Pt2.X)
            {
                LineAngle = (float)Math.Atan((Pt2.Y - Pt1.Y) / (Pt2.X - Pt1.X));
            }
            else
            {
                LineAngle = 1.5707963267948966F;
            }
            float BaseDist;
            int PatternCount;
            // A horizontal line through BasePt: the distance is taken from the end with the
            // smaller X.
            if (Math.Abs(BasePt.Y - Pt1.Y) < CADConst.accuracy && Math.Abs(BasePt.Y - Pt2.Y) < CADConst.accuracy)
            {
                if (Pt1.X < Pt2.X)
                {
                    BaseDist = (float)(Math.Sqrt(Math.Pow(Pt1.X - BasePt.X, 2.0) + Math.Pow(Pt1.Y - BasePt.Y, 2.0)) / scale);
                }
                else
                {
                    BaseDist = (float)(Math.Sqrt(Math.Pow(Pt2.X - BasePt.X, 2.0) + Math.Pow(Pt2.Y - BasePt.Y, 2.0)) / scale);
                }
                // BasePt is moved along X by whole patterns toward that end. Example with scale 1:
                // ticks 0.5 and -0.25, line from (1,0) to (3,0), base (0,0) gives BaseDist 1,
                // PatternCount 1 and BasePt.X 0.75.
                if (BasePt.X > Pt1.X || BasePt.X > Pt2.X)
                {
                    PatternCount = SGFloor(BaseDist / patternLength) + 1;
                    BasePt.X -= patternLength * PatternCount;
                }
                else
                {
                    PatternCount = SGFloor(BaseDist / patternLength);
                    BasePt.X += patternLength * PatternCount;
                }
            }
            else
            {
                // Other lines measure from the end with the smaller Y and shift BasePt along the
                // line's direction.
                if (Pt1.Y < Pt2.Y)
                {
                    BaseDist = (float)(Math.Sqrt(Math.Pow(Pt1.X - BasePt.X, 2.0) + Math.Pow(Pt1.Y - BasePt.Y, 2.0)) / scale);
                }
                else
                {
                    BaseDist = (float)(Math.Sqrt(Math.Pow(Pt2.X - BasePt.X, 2.0) + Math.Pow(Pt2.Y - BasePt.Y, 2.0)) / scale);
                }
                if (BasePt.Y > Pt1.Y || BasePt.Y > Pt2.Y)
                {
                    PatternCount = SGFloor(BaseDist / patternLength) + 1;
                    // The sign of the tangent picks the direction along the line that lowers Y for
                    // a base above the line and raises it otherwise.
                    if (Math.Abs(LineAngle - 1.5707963267948966) > CADConst.accuracy)
                    {
                        if (Math.Tan(LineAngle) >= 0.0)
                        {
                            BasePt.X -= (float)(patternLength * PatternCount * Math.Cos(LineAngle));
                            BasePt.Y -= (float)(patternLength * PatternCount * Math.Sin(LineAngle));
                        }
                        else
                        {
                            BasePt.X += (float)(patternLength * PatternCount * Math.Cos(LineAngle));
                            BasePt.Y += (float)(patternLength * PatternCount * Math.Sin(LineAngle));
                        }
                    }
                    else
                    {
                        BasePt.Y -= patternLength * PatternCount;
                    }
                }
                else
                {
                    PatternCount = SGFloor(BaseDist / patternLength);
                    if (Math.Abs(LineAngle - 1.5707963267948966) > CADConst.accuracy)
                    {
                        if (Math.Tan(LineAngle) >= 0.0)
                        {
                            BasePt.X += (float)(patternLength * PatternCount * Math.Cos(LineAngle));
                            BasePt.Y += (float)(patternLength * PatternCount * Math.Sin(LineAngle));
                        }
                        else
                        {
                            BasePt.X -= (float)(patternLength * PatternCount * Math.Cos(LineAngle));
                            BasePt.Y -= (float)(patternLength * PatternCount * Math.Sin(LineAngle));
                        }
                    }
                    else
                    {
                        BasePt.Y += patternLength * PatternCount;
                    }
                }
            }

            // Distances are taken again after the shift; swapping makes Pt1 the end nearer BasePt
            // and flips DX and DY, so the walk starts there.
            BaseDist = (float)(Math.Sqrt(Math.Pow(Pt1.X - BasePt.X, 2.0) + Math.Pow(Pt1.Y - BasePt.Y, 2.0)) / scale);
            float BaseDist2 = (float)(Math.Sqrt(Math.Pow(Pt2.X - BasePt.X, 2.0) + Math.Pow(Pt2.Y - BasePt.Y, 2.0)) / scale);
            if (BaseDist > BaseDist2)
            {
                BaseDist = BaseDist2;
                SFPoint SwapPt = Pt1;
                Pt1 = Pt2;
                Pt2 = SwapPt;
                DX = Pt2.X - Pt1.X;
                DY = Pt2.Y - Pt1.Y;
            }
            float Cur = 0.0F;
            // When Pt1 is not exactly one pattern from BasePt, the rest of the pattern that Pt1
            // falls in is drawn first.
            if (patternLength != BaseDist)
            {
                int i = -1;
                float TickSum = 0.0F;
                // Adds ticks until their sum reaches BaseDist, finding the tick that contains Pt1.
                // In the example BaseDist is 0.25, so tick 0 is found with TickSum 0.5.
                do
                {
                    i++;
                    if (i > ticks.Count - 1)
                    {
                        // If BaseDist exceeds the whole pattern sum, nothing more is added.
                        return;
                    }
                    TickSum += Math.Abs((float)ticks[i]);
                }
                while ((double)TickSum < (double)BaseDist);
                if ((float)ticks[i] >= 0.0F)
                {
                    AddPt2(ref PSingPt, DottedSingPts, Pt1, DX, DY, Cur, Len);
                }
                // Cur is what remains of the found tick beyond Pt1: 0.5 - 0.25 = 0.25 in the
                // example.
                Cur = TickSum - BaseDist;
                if (Cur >= Len)
                {
                    Cur = Len;
                    if ((float)ticks[i] >= 0.0F)
                    {
                        AddPt2(ref PSingPt, DottedSingPts, Pt1, DX, DY, Cur, Len);
                    }
                    return;
                }
                // A point goes where the sign changes into the next tick, wrapping from the last
                // tick to tick 0.
                if (i != ticks.Count - 1 && (float)ticks[i] * (float)ticks[i + 1] <= 0.0F || i == ticks.Count - 1 && (float)ticks[i] * (float)ticks[0] <= 0.0F)
                {
                    AddPt2(ref PSingPt, DottedSingPts, Pt1, DX, DY, Cur, Len);
                }
                // Finishes the first pattern; each step may end the line or add a point at a sign
                // change.
                for (i++; i < ticks.Count; i++)
                {
                    Cur += Math.Abs((float)ticks[i]);
                    if (Cur >= Len)
                    {
                        Cur = Len;
                        if ((float)ticks[i] >= 0.0F)
                        {
                            AddPt2(ref PSingPt, DottedSingPts, Pt1, DX, DY, Cur, Len);
                        }
                        return;
                    }
                    if (i != ticks.Count - 1 && (float)ticks[i] * (float)ticks[i + 1] <= 0.0F || i == ticks.Count - 1 && (float)ticks[i] * (float)ticks[0] <= 0.0F)
                    {
                        AddPt2(ref PSingPt, DottedSingPts, Pt1, DX, DY, Cur, Len);
                    }
                }
            }
            else if ((float)ticks[0] >= 0.0F)
            {
                // Pt1 sits exactly on a pattern start, so it is the start point when tick 0 is
                // zero or positive.
                AddPt2(ref PSingPt, DottedSingPts, Pt1, DX, DY, Cur, Len);
            }
            // Whole patterns from tick 0 on. The example yields points at 1, 1.25, 1.5, 2.0, 2.25
            // and 2.75 along X: dashes 1-1.25, 1.5-2.0 and 2.25-2.75.
            index = 0;
            do
            {
                Cur += Math.Abs((float)ticks[index]);
                // Reaching or passing Len ends the line; the end point is kept only for a zero or
                // positive tick.
                if (Math.Abs(Cur - Len) < CADConst.accuracy || Cur > Len)
                {
                    Cur = Len;
                    if ((float)ticks[index] >= 0.0F)
                    {
                        AddPt2(ref PSingPt, DottedSingPts, Pt1, DX, DY, Cur, Len);
                    }
                    break;
                }
                if (index != ticks.Count - 1 && (float)ticks[index] * (float)ticks[index + 1] <= 0.0F || index == ticks.Count - 1 && (float)ticks[index] * (float)ticks[0] <= 0.0F)
                {
                    AddPt2(ref PSingPt, DottedSingPts, Pt1, DX, DY, Cur, Len);
                }
                else
                {
                    // AddPt2 advances index itself, so this keeps index moving on every pass.
                    IncFIndex();
                }
            }
            while (Math.Abs(Cur - Len) >= CADConst.accuracy);
        }

        /// <summary>
        /// Draws each segment with AddLine, so the pattern restarts at every vertex and
        /// patternLength is recomputed each time.
        /// </summary>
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
                SFPoint Pt1 = (SFPoint)SingPts[i];
                SFPoint Pt2 = (SFPoint)SingPts[i + 1];
                // Zero-length segments are skipped, except the first, which still yields two
                // copies of its point.
                if (i == 0 || Pt1.X != Pt2.X || Pt1.Y != Pt2.Y || Pt1.Z != Pt2.Z)
                {
                    AddLine(Pt1, Pt2, DottedSingPts);
                }
            }
        }

        /// <summary>
        /// Like AddPt, but ChangeFIndex false lets corner and end points be added without moving
        /// through the pattern.
        /// </summary>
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

        /// <summary>
        /// Spreads one pattern over the whole polyline: EndDash is based on the total length, Cur
        /// is measured within the current segment and carries its overshoot into the next one.
        /// </summary>
        private void AddCurve(ArrayList SingPts, ArrayList DottedSingPts, bool Close)
        {
            SFPoint PSingPt = new SFPoint();
            bool DrawSolid = false;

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
            float TotalLen = 0.0F;
            ArrayList SegmentLens = new ArrayList();
            // Any exception, such as from an empty SingPts, is swallowed, leaving DottedSingPts
            // with the points added so far.
            try
            {
                // Walks backward, removing points equal to the last kept one; removals below the
                // walk do not shift the points still to be read.
                SFPoint Pt = (SFPoint)SingPts[SingPts.Count - 1];
                for (int i = SingPts.Count - 2; i != -1; i--)
                {
                    SFPoint PrevPt = (SFPoint)SingPts[i];
                    if (Pt.X == PrevPt.X && Pt.Y == PrevPt.Y && Pt.Z == PrevPt.Z)
                    {
                        SingPts.RemoveAt(i);
                    }
                    else
                    {
                        float SegmentLen = (float)(Math.Sqrt((PrevPt.X - Pt.X) * (PrevPt.X - Pt.X) + (PrevPt.Y - Pt.Y) * (PrevPt.Y - Pt.Y) + (PrevPt.Z - Pt.Z) * (PrevPt.Z - Pt.Z)) / scale);
                        // Lengths are stored last segment first, so segment i of the cleaned list
                        // is SegmentLens[Count - 1 - i].
                        SegmentLens.Add(SegmentLen);
                        TotalLen += SegmentLen;
                        Pt = (SFPoint)SingPts[i];
                        // One segment needing too many repeats makes the whole curve plain.
                        if (SegmentLen / patternLength > CADConst.iMaxNumDottedLines)
                        {
                            DrawSolid = true;
                        }
                    }
                }

                // Everything collapsed to one point: it is emitted twice as a zero-length pair.
                if (SingPts.Count < 2)
                {
                    PSingPt = (SFPoint)SingPts[0];
                    DottedSingPts.Add(PSingPt);
                    PSingPt = (SFPoint)SingPts[0];
                    DottedSingPts.Add(PSingPt);
                }
                else if (DrawSolid)
                {
                    // Emits pairs per segment: points p0, p1, p2 give p0, p1, p1, p2.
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
                    // Same end-dash split as AddLine, but over TotalLen.
                    int PatternCount = SGFloor(TotalLen / patternLength);
                    float EndDash = ((float)ticks[0] + (TotalLen - PatternCount * patternLength)) / 2.0F;
                    index = -1;
                    int counterPatterns = 0;
                    int i = 0;
                    Pt = (SFPoint)SingPts[i];
                    SFPoint NextPt = (SFPoint)SingPts[i + 1];
                    float SegmentLen = (float)SegmentLens[SegmentLens.Count - 1 - i];
                    float X1 = Pt.X;
                    float X2 = NextPt.X;
                    float Y1 = Pt.Y;
                    float Y2 = NextPt.Y;
                    float Z1 = Pt.Z;
                    float Z2 = NextPt.Z;
                    float DX = X2 - X1;
                    float DY = Y2 - Y1;
                    float DZ = Z2 - Z1;
                    float Cur = 0.0F;
                    float DoneLen = 0.0F;
                    bool First = true;
                    bool AddTick = true;
                    AddPt3(0.0F, SegmentLen, true,
                        ref PSingPt, ref counterPatterns, DottedSingPts, X1, Y1, Z1, DX, DY, DZ);
                    while (true)
                    {
                        // AddTick is false right after moving to a new segment, so the carried Cur
                        // is tested against that segment without adding another tick.
                        if (AddTick)
                        {
                            if (First || counterPatterns == PatternCount)
                            {
                                if ((float)ticks[0] == 0.0F)
                                {
                                    AddPt3(Cur, SegmentLen, true, ref PSingPt, ref counterPatterns, DottedSingPts,
                                        X1, Y1, Z1, DX, DY, DZ);
                                    // With a zero first tick, the output ends with two copies of
                                    // the last point: X1 is set to it and the offset used is 0.
                                    if (counterPatterns == PatternCount || PatternCount == 1)
                                    {
                                        NextPt = (SFPoint)SingPts[SingPts.Count - 1];
                                        X1 = NextPt.X;
                                        Y1 = NextPt.Y;
                                        Z1 = NextPt.Z;
                                        AddPt3(0.0F, SegmentLen, false, ref PSingPt, ref counterPatterns,
                                            DottedSingPts, X1, Y1, Z1, DX, DY,
                                            DZ);
                                        AddPt3(0.0F, SegmentLen, false, ref PSingPt, ref counterPatterns, DottedSingPts,
                                            X1, Y1, Z1, DX, DY, DZ);
                                        return;
                                    }
                                    counterPatterns++;
                                    Cur += Math.Abs((float)ticks[index]);
                                }
                                Cur += EndDash;
                                First = false;
                            }
                            else
                            {
                                Cur += Math.Abs((float)ticks[index]);
                            }
                        }
                        // The tick ends inside this segment, so its point is placed here and index
                        // moves on.
                        if (Cur < SegmentLen)
                        {
                            AddPt3(Cur, SegmentLen, true, ref PSingPt, ref counterPatterns, DottedSingPts,
                                X1, Y1, Z1, DX, DY, DZ);
                            AddTick = true;
                        }
                        else
                        {
                            // The tick runs past the corner; when First is set or index is even,
                            // the corner is added twice, ending the open pair there and starting
                            // the next one from it.
                            if (First || index % 2 == 0)
                            {
                                AddPt3(SegmentLen, SegmentLen, false, ref PSingPt, ref counterPatterns,
                                    DottedSingPts, X1, Y1,
                                    Z1, DX, DY, DZ);
                                AddPt3(SegmentLen, SegmentLen, false, ref PSingPt,
                                    ref counterPatterns, DottedSingPts, X1, Y1,
                                    Z1, DX, DY, DZ);
                            }
                            DoneLen += SegmentLen;
                            // Stops once the whole length is walked, within CADConst.accuracy.
                            if (Math.Abs(DoneLen - TotalLen) < CADConst.accuracy)
                            {
                                break;
                            }
                            // The overshoot carries into the next segment, which then becomes
                            // current: Cur 1.2 on a segment of 1.0 leaves 0.2 on the next.
                            Cur -= SegmentLen;
                            i++;
                            Pt = (SFPoint)SingPts[i];
                            NextPt = (SFPoint)SingPts[i + 1];
                            SegmentLen = (float)SegmentLens[SegmentLens.Count - 1 - i];
                            X1 = Pt.X;
                            X2 = NextPt.X;
                            Y1 = Pt.Y;
                            Y2 = NextPt.Y;
                            Z1 = Pt.Z;
                            Z2 = NextPt.Z;
                            DX = X2 - X1;
                            DY = Y2 - Y1;
                            DZ = Z2 - Z1;
                            AddTick = false;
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
