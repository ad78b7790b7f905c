/*
 * Lays out the text of a CADMText as CADText pieces in mText.block. Loaded has TextParsing cut one
 * formatted piece at a time from the prepared string and adds each non-empty piece.
 * DivisionString, SplitingText and ReCalcOffset wrap plain pieces to rectWidth and mark a piece
 * that opens a line with point.X 0; MakeFraction handles stacked pieces. LevelingString then takes
 * the block line by line and sets each point1 from line height, indents and raised or lowered
 * kind. Last, the block is offset for align and mText.matrix is built. Fields such as I, vText and
 * vLen are working state that these steps share.
 */
using System;
using System.Collections;

namespace CADImport
{
    public partial class MTextLoad
    {
    /// <summary>
    /// Text being parsed, as returned by CADConst.SetTextStr; vIndex is the parse position in it
    /// and vLength its length.
    /// </summary>
    private string S;
    private SFPoint vPt;
    private CADText vText;
    private float X;
    private float Y;
    private int vIndex;
    private int vLength;
    private int vCountLevel;
    private ArrayList vLevelText;
    /// <summary>
    /// Width already used on the current output line, summed from Box.right - point.X of its
    /// pieces; reset to 0 whenever a piece opens a new line.
    /// </summary>
    private float vLen;
    private bool vIsfmUnderline;
    /// <summary>
    /// Set by CarryString and kept, with the shift summed in vCarryY, until a piece with text takes
    /// it over; Loaded drops empty pieces, so the shift has to pass on to the next piece.
    /// </summary>
    private bool vCarry;
    private float vCarryY;
    /// <summary>
    /// Value returned by TextParsing.Parse for the current piece; CarryString divides offsetY by
    /// it, and only when it is above 0.
    /// </summary>
    private int vCarryCount;
    /// <summary>
    /// Offset per counted step that PIsChangeLevel recorded first; 0 means nothing is recorded yet.
    /// </summary>
    private float vChangeLevelHeigth1;
    private float vChangeLevelHeigth2;
    /// <summary>
    /// After Loaded it holds the parse data of the last piece; MakePosY reuses it as scratch for
    /// the offset it computes.
    /// </summary>
    private TextParse vTextParse;
    private CADConverter AConverter;
    /// <summary>
    /// Shared index: Leveling and MakePosX use it for the piece being placed, and MakeFraction as a
    /// character position, in separate phases.
    /// </summary>
    private int I;
    /// <summary>
    /// Bounds of the line being levelled, set by FindIndexs: the first index is included, the last
    /// is not.
    /// </summary>
    private int vFirstIndex;
    private int vLastIndex;
    /// <summary>
    /// Tallest height on that line; csFraction and csHiWord pieces count at twice their height, and
    /// it is -1 before any piece counts.
    /// </summary>
    private float vMaxHeigth;
    /// <summary>
    /// Vertical base for the next line, lowered by Leveling after each line.
    /// </summary>
    private float vPosY;
    /// <summary>
    /// Set for the first line and for a line whose first piece carries a vertical offset, cleared
    /// after each line; MakePosX adds a positive paramPI only while it is set.
    /// </summary>
    private bool vIsNewParagraph;
    private float vOffsetYSum;
    private float vLineSpacing;
    private float vLowHeight;
    private int vPosSlash;
    private int vCountSpace;
    /// <summary>
    /// Lower half made by MakeFraction, added to the block right after its numerator.
    /// </summary>
    private CADText vDenominator;
    /// <summary>
    /// True when '/' splits the piece, which underlines the numerator; '^' stacks without the
    /// underline.
    /// </summary>
    private bool vIsFraction;
    private string vStrOrg;
    private string vStr;
    private CADMText mText;

    /// <summary>
    /// Keeps the MText whose block the later calls fill; nothing is built until Loaded runs.
    /// </summary>
    public MTextLoad(CADMText mTextVal)
            {
                mText = mTextVal;
            }

    
    /// <summary>
    /// Gives a new piece the look of ATextBase and marks it as inside the MText; its parse data
    /// gets offsetY 0 and textPos csNone so it is laid out as plain text. Callers replace the
    /// copied text afterwards.
    /// </summary>
    private void CopyTextOptions(CADText ATextBase, CADText AText)
    {
        AText.paperSpace = ATextBase.paperSpace;
        AText.SetStyle(ATextBase.style);
        AText.layer = ATextBase.layer;
        AText.height = ATextBase.height;
        AText.vAlign = ATextBase.vAlign;
        AText.hAlign = ATextBase.hAlign;
        AText.winFont = ATextBase.winFont;
        AText.color = ATextBase.color;
        AText.fontName = ATextBase.fontName;
        AText.text = ATextBase.text;
        AText.insideMText = true;
        AText.textParse = ATextBase.textParse;
        AText.textParse.offsetY = 0f;
        AText.textParse.textPos = CADTextPos.csNone;
        AText.thickness = ATextBase.thickness;
        AText.obliqueAngle = ATextBase.obliqueAngle;
    }

    /// <summary>
    /// Line gap for a text height: winTextYOffsetFactor times AHeight. For align 7 the gap is
    /// negated, or 0 when lineSpacing is 2.
    /// </summary>
    private float GetLineSpacing(float AHeight)
        {
            float result = CADConst.winTextYOffsetFactor * AHeight;
            if ( mText.align == 7 ) {
                if ( mText.lineSpacing != 2 ) {
                    result = -result;
                }
                else {
                    result = 0f;
                }
            }
            return result;
        }

    /// <summary>
    /// Height used for fraction and raised pieces: winTextHeightFactor times AHeight. For align 7
    /// it is the negated line spacing, so +winTextYOffsetFactor times AHeight, or 0 when
    /// lineSpacing is 2.
    /// </summary>
    private float GetWinHeigth(float AHeight)
    {
        float result = CADConst.winTextHeightFactor * AHeight;
        if ( mText.align == 7 ) {
            if ( mText.lineSpacing != 2 ) {
                result = -GetLineSpacing(AHeight);
            }
            else {
                result = 0f;
            }
        }
        return result;
    }


    /// <summary>
    /// Moves the piece after AIndex to the start of a new line by zeroing its X positions and
    /// reloading it; the caller's AIndex is advanced too. Nothing moves when AIndex was the last
    /// piece.
    /// </summary>
    public void ReCalcOffset(ref int AIndex)
    {
        AIndex++;
        if ( AIndex < mText.block.Count )
            {
                CADText nextPiece = (CADText)mText.block.entities[AIndex];
                nextPiece.point1.X = 0f;
                nextPiece.point.X = 0f;
                nextPiece.Loaded(AConverter);
            }
    }
    

    /// <summary>
    /// Grows vStr by the next step of vTextString from vPosSpace: either a run of non-space
    /// characters or a single space. vStrCpy keeps vStr as it was, so the caller can step back when
    /// the grown text is too wide. On "ab cd" after LoadFirstWord ("ab", position 2), calls give
    /// "ab ", then "ab cd", then false with vStrCpy "ab cd".
    /// </summary>
    public bool AddText(string vTextString, ref string vStrCpy, ref string vStr, ref int vPosSpace)
    {
        bool added = false;
        vStrCpy = vStr;
        int textLength = vTextString.Length;
        while ( vPosSpace < textLength && vTextString[vPosSpace] != ' ' ) {
            added = true;
            vStr += vTextString[vPosSpace];
            vPosSpace++;
        }
        if ( vPosSpace < textLength ) {
            added = true;
            vStr += vTextString[vPosSpace];
        }
        // Steps past the space just taken, or past the end, which makes the next call add nothing.
        vPosSpace++;
        return added;
    }


    
        /// <summary>
        /// Sets vStr to vTextString up to the first space after its first word, keeping leading
        /// spaces, and leaves vPosSpace on that space or at the end; "  ab cd" gives "  ab" and
        /// position 4. vStrCpy is not touched.
        /// </summary>
        private void LoadFirstWord(string vTextString, ref string vStrCpy, ref string vStr, ref int vPosSpace)
        {
            vStr = vTextString;
            vPosSpace = 0;
            bool inWord = false;
            while ( vPosSpace < vStr.Length ) {
                if ( vStr[vPosSpace] != ' ' ) {
                    inWord = true;
                }
                else if ( inWord ) {
                    break;
                }
                vPosSpace++;
            }
            vStr = vStr.Remove(vPosSpace, vStr.Length - vPosSpace);
        }
        

        /// <summary>
        /// Cuts the piece at AIndexSplit so the part left on the current line fits rectWidth after
        /// vLen, growing it a space or word at a time with AddText. The rest is appended as a new
        /// piece that opens a new line. Because it goes at the end of the block that DivisionString
        /// is still walking, the rest is measured and split again if needed.
        /// </summary>
        private void SplitingText(int AIndexSplit)
    {
        int splitPos = 0;
        string fittedText = "";
        string partText = "";
        string originalText = "";
        bool startsNewWord = true;
        // A piece that does not open a line continues a word unless the previous piece ends with a
        // space; only a piece that starts a new word may first move to a new line whole.
        if ( ((CADText)mText.block.entities[AIndexSplit]).point.X != 0f && AIndexSplit - 1 >= 0 && AIndexSplit - 1 < mText.block.Count ) {
            CADText prevPiece = (CADText)mText.block.entities[AIndexSplit - 1];
            startsNewWord = prevPiece.text[prevPiece.text.Length - 1] == ' ';
        }
        CADText piece = (CADText)mText.block.entities[AIndexSplit];
        // A piece of one character is not cut.
        if ( piece.text.Length <= 1 ) {
            return;
        }
        originalText = piece.text;
        LoadFirstWord(originalText, ref fittedText, ref partText, ref splitPos);
        piece.text = partText;
        piece.Loaded(AConverter);
        if ( startsNewWord ) {
            // If even the first word does not fit after what the line already holds, the piece
            // opens a new line, where the whole width is free.
            if ( mText.rectWidth < vLen + (piece.Box.right - piece.Box.left) ) {
                piece.point.X = 0f;
                piece.point1.X = 0f;
                piece.point1.Y = 0f;
                vLen = 0f;
                piece.Loaded(AConverter);
            }
            startsNewWord = false;
            // Each pass adds a space or a word and reloads the piece before its Box width is read.
            // The loop ends at the first text that is too wide or when the text runs out, and
            // fittedText then holds the last text that fitted.
            while ( mText.rectWidth > vLen + (piece.Box.right - piece.Box.left) && AddText(originalText, ref fittedText, ref partText, ref splitPos) ) {
                piece.text = partText;
                piece.Loaded(AConverter);
            }
        } else {
            while ( mText.rectWidth > vLen + (piece.Box.right - piece.Box.left) && AddText(originalText, ref fittedText, ref partText, ref splitPos) ) {
                piece.text = partText;
                piece.Loaded(AConverter);
            }
        }
        // When the last attempt ends in a space it is measured again and kept if it fits.
        if ( partText[partText.Length - 1] == ' ' ) {
            piece.text = partText;
            piece.Loaded(AConverter);
            if ( mText.rectWidth > vLen + (piece.Box.right - piece.Box.left) ) {
                fittedText = partText;
            }
        }
        // Empty when the first word alone was too wide; that word then stays by itself on the line
        // even though it overflows.
        if ( fittedText.Length == 0 ) {
            fittedText = partText;
        }
        piece.text = fittedText;
        piece.Loaded(AConverter);
        // Skips the spaces after the fitted part so the rest does not start with them; "ab cd"
        // fitted as "ab" gives splitPos 2 and rest "cd".
        splitPos = fittedText.Length - 1;
        partText = originalText;
        while ( splitPos + 1 < partText.Length && partText[splitPos + 1] == ' ' ) {
            splitPos++;
            if ( partText.Length == splitPos + 1 ) {
                break;
            }
        }
        partText = partText.Remove(0, splitPos + 1);
        // The rest takes the look of the piece and gets zero X positions and point1.Y, so it opens
        // a line; it is passed to OnCreate before it is added to the block.
        if ( partText.Length > 0 ) {
            CADText restPiece = new CADText();
            CopyTextOptions(piece, restPiece);
            restPiece.text = partText;
            restPiece.point.X = 0f;
            restPiece.point1.X = 0f;
            restPiece.point1.Y = 0f;
            // Falls back to the MText's converter when the field has not been set.
            if ( AConverter == null ) {
                AConverter = mText.converter;
            }
            AConverter.OnCreate(restPiece);
            mText.block.AddEntity(restPiece);
            restPiece.Loaded(AConverter);
        }
    }
    

    /// <summary>
    /// Wraps the piece just added, and any parts split off from it, to rectWidth. vLen carries the
    /// line width over from earlier pieces unless the new piece already opens a line. An
    /// overflowing piece is broken at its first space by SplitingText. When the piece begins with a
    /// space, the previous piece is broken instead, or, if that one ends with a space, the
    /// overflowing piece just moves to a new line through ReCalcOffset. A piece with no space stays
    /// where it is.
    /// </summary>
    private void DivisionString()
        {
            int index = mText.block.Count - 1;
            if ( ((CADText)mText.block.entities[index]).point.X == 0f ) {
                vLen = 0f;
            }
            while ( index < mText.block.Count ) {
                vLen += ((CADText)mText.block.entities[index]).Box.right - ((CADText)mText.block.entities[index]).point.X;
                if ( vLen > mText.rectWidth ) {
                    int splitIndex = index;
                    vLen -= ((CADText)mText.block.entities[index]).Box.right - ((CADText)mText.block.entities[index]).point.X;
                    int blankPos = ((CADText)mText.block.entities[index]).text.IndexOf(' ');
                    if ( blankPos == 0 && index > 0 ) {
                        splitIndex = index - 1;
                        blankPos = ((CADText)mText.block.entities[splitIndex]).text.IndexOf(' ');
                        int textLength = ((CADText)mText.block.entities[splitIndex]).text.Length;
                        if ( textLength > 0 && ((CADText)mText.block.entities[splitIndex]).text[textLength - 1] == ' ' ) {
                            blankPos = ((CADText)mText.block.entities[splitIndex]).text.Length;
                        }
                    }
                    if ( blankPos > 0 ) {
                        if ( blankPos == ((CADText)mText.block.entities[splitIndex]).text.Length ) {
                            ReCalcOffset(ref splitIndex);
                        }
                        else {
                            SplitingText(splitIndex);
                        }
                        // The running width restarts for the new line.
                        vLen = 0f;
                    }
                }
                index++;
            }
        }
    
        /// <summary>
        /// True when ToLower leaves AStr unchanged, so also for digits, spaces and empty text;
        /// false when any capital is present.
        /// </summary>
        private bool IsLowerCaseString(string AStr)
        {
            return AStr.ToLower() == AStr;
        }
        

    /// <summary>
    /// Compares this piece's offsetY per counted step with the first value recorded. The first call
    /// records that value and clears offsetY. A later value that differs by more than 0.01 clears
    /// the record and sets offsetY to one line spacing, plus the text height when the text has
    /// capitals; an equal value clears offsetY.
    /// </summary>
    private void PIsChangeLevel()
        {
            if ( vChangeLevelHeigth1 == 0f ) {
                vChangeLevelHeigth1 = vText.textParse.offsetY / vCarryCount;
                vText.textParse.offsetY = 0f;
            }
            else {
                vChangeLevelHeigth2 = vText.textParse.offsetY / vCarryCount;
                if ( Math.Abs(vChangeLevelHeigth1 - vChangeLevelHeigth2) > 0.01f ) {
                    vChangeLevelHeigth1 = 0f;
                    vText.textParse.offsetY = GetLineSpacing(vText.height);
                    if ( !IsLowerCaseString(vText.text) ) {
                        vText.textParse.offsetY += vText.height;
                    }
                }
                else {
                    vText.textParse.offsetY = 0f;
                }
            }
        }

    /// <summary>
    /// Makes the piece open a new line when Parse returned a count above 0. vLen is reset, and the
    /// piece's offsetY, less one line spacing per counted step, is added to vCarryY. While a carry
    /// is pending, the piece takes that summed shift as its offsetY and gets zero X positions; the
    /// carry ends only at a piece with text. For align 7 with lineSpacing not 2 and a count of 2,
    /// an offsetY of 10 first becomes 5 plus one line spacing.
    /// </summary>
    private void CarryString()
        {
            if ( vCarryCount > 0 ) {
                vLen = 0f;
                vCarry = true;
                vText.Loaded(AConverter);
                if ( vText.text.Length > 0 && mText.align == 7 && mText.lineSpacing != 2 ) {
                    vText.textParse.offsetY = vText.textParse.offsetY / vCarryCount * (vCarryCount - 1);
                    vText.textParse.offsetY = vText.textParse.offsetY + GetLineSpacing(vText.height);
                }
                vCarryY += vText.textParse.offsetY;
                vCarryY -= vCarryCount * GetLineSpacing(vText.height);
            }
            if ( vCarry ) {
                if ( vCarryCount > 0 ) {
                    PIsChangeLevel();
                }
                else {
                    vText.textParse.offsetY = 0f;
                }
                vText.textParse.offsetY = vText.textParse.offsetY + vCarryY;
                vText.point.X = 0f;
                vText.point1.X = 0f;
                if ( vText.text.Length > 0 ) {
                    vCarryY = 0f;
                    vCarry = false;
                }
            }
        }
        

    
        /// <summary>
        /// Finds the next line. Starting at vLastIndex, it takes pieces until it meets a second
        /// piece with point.X 0, so the range opens with one such piece and ends before the next.
        /// On the way, vMaxHeigth gets the tallest height, counting csFraction and csHiWord pieces
        /// at double height and other pieces only when they are csNone.
        /// </summary>
        private void FindIndexs()
        {
            bool outsideLine = true;
            vFirstIndex = vLastIndex;
            vMaxHeigth = -1f;
            while ( vLastIndex < mText.block.Count ) {
                vText = (CADText)mText.block.entities[vLastIndex];
                if ( vText.point.X == 0f ) {
                    outsideLine = !outsideLine;
                }
                if ( outsideLine ) {
                    break;
                }
                if ( vText.textParse.textPos == CADTextPos.csFraction || vText.textParse.textPos == CADTextPos.csHiWord ) {
                    if ( vMaxHeigth < 2f * vText.height ) {
                        vMaxHeigth = 2f * vText.height;
                    }
                }
                else {
                    if ( vText.textParse.textPos == CADTextPos.csNone && vMaxHeigth < vText.height ) {
                        vMaxHeigth = vText.height;
                    }
                }
                vLastIndex++;
            }
        }
    

    private void MakePosX()
        {
            if ( I > vFirstIndex ) {
                vText.point1.X = ((CADText)mText.block.entities[I - 1]).Box.right;
            }
            if ( vText.textParse.offsetX != 0f ) {
                vText.point1.X = vText.textParse.offsetX;
                if ( vText.textParse.paramPT > 0f ) {
                    vText.point1.X = vText.textParse.paramPT;
                }
            }
            vText.point.X = 0f;
            if ( I > vFirstIndex && ((CADText)mText.block.entities[I - 1]).textParse.textPos == CADTextPos.csFraction ) {
                vText.point1.X = ((CADText)mText.block.entities[I - 1]).point1.X;
            }
            if ( vText.textParse.paramPT >= 0f && vText.textParse.paramPI >= 0f ) {
                if ( vText.textParse.offsetX != 0f && vText.textParse.paramPL < 0f ) {
                    vText.point1.X = 0f;
                }
                else {
                    vText.point1.X = vText.point1.X + vText.textParse.paramPL;
                }
            }
            if ( vText.textParse.paramPI < 0f ) {
                // A negative paramPI indents by its size, but not on the first piece of a
                // new-paragraph line, and only when that size exceeds offsetX.
                if ( (vIsNewParagraph && I != vFirstIndex || !vIsNewParagraph) && Math.Abs(vText.textParse.paramPI) > vText.textParse.offsetX ) {
                    vText.point1.X = vText.point1.X + Math.Abs(vText.textParse.paramPI);
                }
            }
            else {
                if ( vIsNewParagraph ) {
                    vText.point1.X = vText.point1.X + vText.textParse.paramPI;
                }
            }
        }
        
        
    /// <summary>
    /// Lines the piece up against the tallest piece on its line: a height of 2 with vMaxHeigth 4
    /// and no vOffsetYSum gives offsetY -2, added to vPosY with one line spacing.
    /// </summary>
    private void MakePosY()
        {
            vTextParse.offsetY = vText.height - vMaxHeigth + vOffsetYSum;
            vLineSpacing = GetLineSpacing(vText.height);
            vText.point1.Y = vPosY + vTextParse.offsetY + vLineSpacing;
            vText.point.Y = 0f;
        }

    /// <summary>
    /// Shifts the piece by its kind: csFraction by the win height, csWord by a line spacing,
    /// csHiWord up and csLowWord down by half the win height. That half is kept in vLowHeight for
    /// Leveling, and other kinds stay where they are.
    /// </summary>
    private void MakeTextPos()
        {
            switch ( vText.textParse.textPos ) {
                case CADTextPos.csFraction:
                    vText.point1.Y = vText.point1.Y + GetWinHeigth(vText.height);
                    break;
                case CADTextPos.csWord:
                    vText.point1.Y = vText.point1.Y + GetLineSpacing(vText.height);
                    break;
                case CADTextPos.csHiWord:
                    vLowHeight = GetWinHeigth(vText.height) / 2f;
                    vText.point1.Y = vText.point1.Y + vLowHeight;
                    break;
                case CADTextPos.csLowWord:
                    vLowHeight = GetWinHeigth(vText.height) / 2f;
                    vText.point1.Y = vText.point1.Y - vLowHeight;
                    break;
            }
        }
        
        
    /// <summary>
    /// Places and reloads each piece of the range from FindIndexs. vPosY then moves to the last
    /// piece's Box.bottom plus vLowHeight, less one line spacing, ready for the next line. A first
    /// piece with a non-zero offsetY, set by CarryString, shifts the whole line and makes it a new
    /// paragraph.
    /// </summary>
    private void Leveling()
        {
            vLowHeight = 0f;
            vOffsetYSum = 0f;
            if ( ((CADText)mText.block.entities[vFirstIndex]).textParse.offsetY != 0f ) {
                vText = (CADText)mText.block.entities[vFirstIndex];
                vOffsetYSum = vText.textParse.offsetY + GetWinHeigth(vText.height);
                vIsNewParagraph = true;
            }
            I = vFirstIndex;
            while ( I < vLastIndex ) {
                vText = (CADText)mText.block.entities[I];
                MakePosX();
                MakePosY();
                MakeTextPos();
                vText.Loaded(AConverter);
                I++;
            }
            vPosY = vText.Box.bottom + vLowHeight;
            vPosY -= GetLineSpacing(vText.height);
            vIsNewParagraph = false;
        }

    /// <summary>
    /// Levels the block line by line from index 0 and vertical base 0; the first line counts as a
    /// new paragraph.
    /// </summary>
    private void LevelingString()
        {
            vFirstIndex = 0;
            vLastIndex = 0;
            vPosY = 0f;
            vIsNewParagraph = true;
            while ( vLastIndex < mText.block.Count && vLastIndex != -1 ) {
                FindIndexs();
                Leveling();
            }
        }

    /// <summary>
    /// Centres a shorter numerator over its denominator with spaces. The count is Math.Round, which
    /// rounds halves to even, of the integer half-difference in length minus 0.5. When the count is
    /// positive, count + 1 spaces go on each side. A 7-character denominator and 3-character
    /// numerator give 4 / 2 = 2, and 1.5 rounds to 2, so 3 spaces each side.
    /// </summary>
    private void Smoothing()
        {
            vCountSpace = (int)Math.Round((vDenominator.text.Length - vText.text.Length) / 2 - 0.5);
            vStr = "";
            for ( int i = 0; i <= vCountSpace; i++ ) {
                vStr += " ";
            }
            if ( vCountSpace < 0 ) {
                vDenominator.text = vDenominator.text + vStr;
                return;
            }
            if ( vCountSpace > 0 ) {
                vText.text = vStr + vText.text + vStr;
            }
        }

    /// <summary>
    /// Reshapes the current piece around its first '/', or failing that its first '^'. Text before
    /// the separator stays in this piece as csHiWord. If a non-space follows, it becomes a
    /// denominator piece added right after at the same point, and this piece becomes csFraction. A
    /// separator at the start gives a csLowWord piece with leading spaces and '^' removed. With no
    /// separator the piece is csWord. For csFraction and csWord, X ends at the right edge of the
    /// wider half or of the piece.
    /// </summary>
    private void MakeFraction()
        {
            vIsFraction = true;
            vPosSlash = vText.text.IndexOf('/');
            if ( vPosSlash == -1 ) {
                vIsFraction = false;
                vPosSlash = vText.text.IndexOf('^');
            }
            if ( vPosSlash != -1 ) {
                vStrOrg = vText.text;
                if ( vPosSlash > 0 ) {
                    vText.text = vStrOrg.Substring(0, vPosSlash);
                    vText.textParse.textPos = CADTextPos.csHiWord;
                    vText.Loaded(AConverter);
                    vStrOrg = vStrOrg.Remove(0, vPosSlash + 1);
                    vPosSlash = 0;
                    I = 0;
                    // vPosSlash becomes one past the first non-space after the separator, or stays
                    // 0 when there is none; for "x^ 2" the rest is " 2", vPosSlash is 2 and the
                    // denominator Substring(1) is "2".
                    while ( I < vStrOrg.Length ) {
                        if ( vStrOrg[I] != ' ' ) {
                            vPosSlash = I + 1;
                            break;
                        }
                        I++;
                    }
                }
                else {
                    vPosSlash = 0;
                    vText.textParse.textPos = CADTextPos.csLowWord;
                    I = 0;
                    if ( I < vText.text.Length ) {
                        while ( I < vText.text.Length && (vText.text[I] == ' ' || vText.text[I] == '^') ) {
                            vText.text = vText.text.Remove(0, 1);
                        }
                    }
                }
                if ( vPosSlash > 0 ) {
                    vText.textParse.textPos = CADTextPos.csFraction;
                    vDenominator = new CADText();
                    vDenominator.textParse = default(TextParse);
                    CopyTextOptions(vText, vDenominator);
                    vDenominator.point = vText.point;
                    vDenominator.point1 = vText.point1;
                    vDenominator.text = vStrOrg.Substring(vPosSlash - 1);
                    AConverter.OnCreate(vDenominator);
                    mText.block.AddEntity(vDenominator);
                }
                if ( vIsFraction ) {
                    vText.underline = true;
                }
                if ( vText.textParse.textPos == CADTextPos.csFraction ) {
                    Smoothing();
                    vDenominator.Loaded(AConverter);
                    vText.Loaded(AConverter);
                    if ( vText.Box.right > vDenominator.Box.right ) {
                        X = vText.Box.right;
                    }
                    else {
                        X = vDenominator.Box.right;
                    }
                }
            }
            else {
                vText.textParse.textPos = CADTextPos.csWord;
                X = vText.Box.right;
            }
        }
        
    /// <summary>
    /// Cross product A × B; (1,0,0) × (0,1,0) gives (0,0,1).
    /// </summary>
    private SFPoint CProduct(SFPoint A, SFPoint B)
        {
            return new SFPoint
            {
                X = A.Y * B.Z - A.Z * B.Y,
                Y = A.Z * B.X - A.X * B.Z,
                Z = A.X * B.Y - A.Y * B.X
            };
        }

    /// <summary>
    /// Rebuilds every piece of mText from its text with AConverter, which all later steps use, then
    /// sets the block offset, angle, matrix and box of mText.
    /// </summary>
    public void Loaded(CADConverter AConverter)
        {
            this.AConverter = AConverter;
            S = CADConst.SetTextStr(mText.text);
            vLevelText = new ArrayList();
            if ( mText.style == null ) {
                mText.style = AConverter.StyleByName(CADConst.sTextStyleStandardName);
            }
            vLength = S.Length;
            vIndex = 0;
            vLevelText.Clear();
            vIsfmUnderline = false; 
            vCarry = false;
            vCarryY = 0f;
            vChangeLevelHeigth1 = 0f;
            vChangeLevelHeigth2 = 0f; 
            X = 0f;
            Y = 0f;
            vLen = 0f;
            vTextParse = default(TextParse);
            while ( vIndex < vLength ) {
                vText = new CADText();
                vText.insideMText = true;
                MakeDefaultCADText();
                vCountLevel = vLevelText.Count;
                TextParsing textParsing = new TextParsing(vText);
                // Parse fills vText from S at vIndex and moves vIndex on; its return value drives
                // CarryString.
                vCarryCount = textParsing.Parse(S, ref vIndex, vLevelText, mText.block); 
                CarryString();
                vTextParse = vText.textParse;
                // A piece without text is dropped; any pending carry waits for the next piece.
                if ( vText.text.Length > 0 ) {
                    vText.paperSpace = mText.paperSpace;
                    AConverter.OnCreate(vText);
                    mText.block.AddEntity(vText);
                    vText.Loaded(AConverter);
                    if ( vText.textParse.textPos == CADTextPos.csNone ) {
                        // Only csNone pieces are wrapped, and only when the MText has a width. The
                        // last block entry is read back because wrapping may have appended split
                        // parts.
                        if ( mText.rectWidth > 0f ) DivisionString();
                        ((CADText)mText.block.entities[mText.block.Count - 1]).Loaded(AConverter);
                        X = ((CADEntity)mText.block.entities[mText.block.Count - 1]).Box.right;
                    }
                    else {
                        MakeFraction();
                    }
                }
                else {
                    vText = null;
                }
            }
            LevelingString();
            vLevelText.Clear();
            vLevelText = null;
            // AdjustChildren runs only for a wrapped MText whose align is not 0, 1, 4 or 7.
            if ( mText.block.Count > 0 && mText.rectWidth > 0f && mText.align != 0 && mText.align != 1 && mText.align != 4 && mText.align != 7 ) {
                mText.AdjustChildren();
            }
            // The block is reloaded from its new pieces before its Box gives the width X and
            // height Y.
            mText.block.loaded = false;
            mText.block.Loaded(AConverter);
            mText.block.inserts = 0;
            X = mText.block.Box.right - mText.block.Box.left;
            Y = mText.block.Box.top - mText.block.Box.bottom;
            // Alignment uses the frame width when the text is narrower: with rectWidth 100 and
            // text 60 wide, align 2 gives offset.X 50.
            if ( X < mText.rectWidth ) {
                X = mText.rectWidth;
            }
            switch ( mText.align ) {
                case 2:
                case 5:
                case 8:
                    mText.block.offset.X = X / 2f;
                    break;
                case 3:
                case 6:
                case 9:
                    mText.block.offset.X = X;
                    break;
                case 10:
                    mText.block.offset.X = 0f;
                    break;
            }
            // Vertical offset: half the height for aligns 4 to 6, the full height for 7 to 9, and
            // for 10 half the height plus half the MText height; other aligns keep the offset they
            // had.
            switch ( mText.align ) {
                case 4:
                case 5:
                case 6:
                    mText.block.offset.Y = -Y / 2f;
                    break;
                case 7:
                case 8:
                case 9:
                    mText.block.offset.Y = -Y;
                    break;
                case 10:
                    mText.block.offset.Y = -Y / 2f - mText.height / 2f;
                    break;
            }
            mText.resolveConverter = null;
            if ( mText.layer == null ) {
                mText.layer = AConverter.LayerByName("0");
            }
            // With point1 set, the extrusion becomes point1 × (extrusion × point1). By the vector
            // triple product, that is the part of the extrusion at right angles to point1, scaled
            // by |point1|². point1 then goes through DoPreExtrusion, and its direction in the
            // plane sets the angle.
            if ( mText.point1.X != CADConst.Illegal && mText.point1.Y != CADConst.Illegal ) {
                vPt = CProduct(mText.extrusion, mText.point1);
                mText.extrusion = CProduct(mText.point1, vPt);
                CADExtrusion.DoPreExtrusion(ref mText.point1, mText.extrusion);
                mText.SetAngle(CADConst.Degree((float)Math.Atan2(mText.point1.Y, mText.point1.X)));
            }
            mText.box = mText.block.box;
            // MatXMat applies its first matrix first, so a point is shifted by the reversed block
            // offset, then scaled, then turned by extrusion and angle, then moved to mText.point.
            mText.matrix = CADMatrix.MatXMat(CADMatrix.StdMat(new SFPoint(1f, 1f, 1f), CADExtrusion.Reverse(mText.block.offset)), CADMatrix.StdMat(mText.scale, new SFPoint(0f, 0f, 0f)));
            mText.matrix = CADMatrix.MatXMat(mText.matrix, CADMatrix.MatFromExtr(mText.extrusion, mText.angle));
            mText.matrix = CADMatrix.MatXMat(mText.matrix, CADMatrix.StdMat(new SFPoint(1f, 1f, 1f), mText.point));
            // Only a box that IsBadRect does not flag is moved into place with the same matrix.
            if ( !CADConst.IsBadRect(mText.box) ) {
                CADConst.TransRectCorners(ref mText.box, mText.matrix);
            }
        }
    }
}
