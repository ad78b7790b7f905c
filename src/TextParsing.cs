using System;
using System.Collections;

namespace CADImport
{
	/// <summary>
	/// Parse of complex multileveled strings
	/// </summary>
	public class TextParsing
	{
		private const char cnstSlash = '\\';
		private const char cnstVertSlash = '|';
		private const char cnstCommaPoint = ';';
		private const char cnstLeftBracket = '{';
		private const char cnstRigthBracket = '}';
		private const char cnstSpace = ' ';
		private const char cnstCover = '^';
		private const char cnstComma = ',';
		private const char cnstPoint = '.';
		private const float cnstHeigth = 0.083330266f;
		private CADText textObj;
		/// <summary>
		/// Set once SetupLastOptions has copied the inherited style in this Parse call, so the copy
		/// runs at most once per segment.
		/// </summary>
		private bool vSetupLastOptinos;
		/// <summary>
		/// True once this segment has recorded its level in ALevelText, so the same segment is
		/// never pushed twice.
		/// </summary>
		private bool vIsChangeLevel;
		private int vIndexTextModel;
		/// <summary>
		/// Set by the U code handler; it stops the Parse loop so the appended character closes the
		/// segment.
		/// </summary>
		private bool vDone;
		/// <summary>
		/// Number of line breaks applied by PEnter during the current call; Parse returns it.
		/// </summary>
		private int Res;
		/// <summary>
		/// Cursor into S shared by every handler.
		/// </summary>
		private int I;
		private string S;
		private CADBlock ABlock;
		/// <summary>
		/// Stack of indices into ABlock.entities marking where each nesting level began; the top
		/// entry names the entity whose style is inherited.
		/// </summary>
		private ArrayList ALevelText;
		private int vLengthS = 0;
		public TextParsing(CADText AText)
		{
			// Every handler writes into this one CADText.
			textObj = AText;
		}
		/// <summary>
		/// Parses with the CADConst.N format and returns -1 when the text does not convert, so -1
		/// means no value.
		/// </summary>
		public float StringToFloat(String AStr)
		{
			try
			{
				return Convert.ToSingle(AStr, CADConst.N);
            }
            catch
            {
				return -1;
			}
		}
		private void PAlign()
		{
			I++;
			if (S[I] == '1')
				textObj.vAlign = TVAlign.csVABottom;
			else if (S[I] == '2')
				textObj.vAlign = TVAlign.csVATop;
			else
				textObj.vAlign = TVAlign.csVACenter ;
		}
		private void PParagraph()
		{
			I++;
			textObj.textParse.offsetX = 6 * textObj.height;
		}
		/// <summary>
		/// A break introduced by '|' is ignored. Otherwise offsetY moves down one line, e.g. height
		/// 2 moves it by 2 times winTextHeightFactor, and the break is counted.
		/// </summary>
		private void PEnter()
		{
			if (S[I - 1] == cnstVertSlash)
				return;
			textObj.textParse.offsetY = textObj.textParse.offsetY - 
				CADConst.winTextHeightFactor * textObj.height;
			Res++;
		}
		private bool IsSplitter(int AIndex)
		{
			if ((S[AIndex] == cnstSlash) ||
				(S[AIndex] == cnstCommaPoint) ||
				(S[AIndex] == cnstLeftBracket) ||
				(S[AIndex] == cnstRigthBracket) ||
				(S[AIndex] == cnstVertSlash)
				)
				return true;
			else
				return false;
		}
		public void PFont()
		{
			string vFont = "";
			I++;
			while (I < vLengthS && !IsSplitter(I))
			{
				vFont = vFont + S[I];
				I++;
			}
			I--;
			if (vFont.IndexOf(".shx") == -1)
			{
				textObj.fontName = vFont;
				textObj.winFont = true;
			}
			else
			{
				textObj.fontName = vFont;
				textObj.winFont = false;
			}
		}
		private void PFontBold()
		{
			I++;
			if (S[I] == '1')
				textObj.bold = true;
		}
		public void PFontColor()
		{
			string vColor = "";
			bool vApplyColor = !(S[I - 1] == cnstVertSlash);
			I++;
			while (I < vLengthS && (S[I] != ';'))
			{
				vColor = vColor + S[I];
				I++;
			}
			if (vApplyColor)
				textObj.color = CADConverter.IntToColor(Convert.ToInt32(vColor));
		}
		private void PFontItalic()
		{
			I++;
			if (S[I] == '1')
				textObj.italic = true;
		}
		/// <summary>
		/// Everything up to ';' becomes the fraction text, replacing earlier text. Finding ';' sets
		/// csFraction, which ends Parse's loop; with no ';' the text is kept literally with its \S
		/// prefix put back.
		/// </summary>
		private void PFraction()
		{
			I++;
			textObj.text = "";
			bool isEnd = I < vLengthS && S[I] == ';';
			while (I < vLengthS && !isEnd)
			{
				textObj.text = textObj.text + S[I];
				I++;
				isEnd = I < vLengthS && S[I] == ';';
			}
			if (isEnd)
				textObj.textParse.textPos = CADTextPos.csFraction;
			else
				textObj.text = "\\S" + textObj.text;
			if (!vIsChangeLevel)
			{
				vIsChangeLevel = true;
				ALevelText.Add(ABlock.Count);
			}
        }
        /// <summary>
        /// Reads digits, '.' and ','; an x that stops the number marks it relative. E.g. height 2.5
        /// and \H2x; give h=5, a change of 2.5: point.Y and height grow by 2.5, point1.Y by 2.5 for
        /// center, 1.25 for bottom, not at all for top.
        /// </summary>
        private void PHeight()
        {
            int Cnt = 0;
            bool XWasIt=false;
            

            I++;

            while(I < vLengthS)
            {
                    XWasIt =XWasIt || (S[I] == 'x' || S[I] == 'X');
                    if ( 
                        (S[I] == ';') || 
                        (S[I]!='0' && S[I] != '1' && S[I] != '2' &&  S[I]  != '3' 
                         && S[I] !='4' && S[I] != '5'  && S[I] != '6'  && S[I] != '7'
                         && S[I] !='8' && S[I] != '9'  && S[I] != '.'   && S[I] != ',')  
                       ) break;
			Cnt++;
			I++;
            }
            
			string s = S.Substring(I - Cnt,Cnt);
            // No digits were read, so nothing changes.
            if(s=="") return;

            float h = Convert.ToSingle(s,CADConst.N);

            if(XWasIt) h*=textObj.height;
            if(h == -1) h=textObj.height;
            h-=textObj.height;

            textObj.point.Y = textObj.point.Y + h;
            switch (textObj.vAlign)
            {
                case TVAlign.csVACenter:
                    textObj.point1.Y = textObj.point1.Y + h;
                    break;
                case TVAlign.csVABottom:
                    textObj.point1.Y = textObj.point1.Y + h / 2;
                    break;
            }

            textObj.height = textObj.height+h;

            // Steps back off the ';' so Parse's increment lands on it and the ';' case drops it.
            if ((I < vLengthS) && (S[I] == ';'))
            {
                I--;
            } 
       }
		/// <summary>
		/// Restores height and X from the entity that began the current level and moves Y down by
		/// that height.
		/// </summary>
		private void PLower()
		{
			if (ALevelText.Count > 0)
			{
				vIndexTextModel = (int)ALevelText[ALevelText.Count - 1];
				textObj.height = ((CADText)ABlock.entities[vIndexTextModel]).height;
				textObj.point.X = ((CADText)ABlock.entities[vIndexTextModel]).point.X;
				textObj.point.Y = textObj.point.Y - textObj.height;
            }
        }
		public void PReadForFutureVersions()
		{
            string st;
		int I1 = I + 1;
		while (I1 < S.Length)
		{
			if ((S[I1] == cnstSlash) || (S[I1] == cnstCommaPoint))
				break;
			I1++;
		}
		st = S.Substring(I + 1, I1 - I - 1);
			if (st.Length > 0)
				StringToFloat(st);
			I = I1;
		}
		/// <summary>
		/// Reads pi&lt;a&gt;,l&lt;b&gt;,t&lt;c&gt;; where I+=2 passes 'pi' and each I1+=2 passes a
		/// comma and its letter. E.g. \pi1.5,l2,t3; gives PI from 1.5, PL from 2 and PT from 3,
		/// each times the same factor; a missing part gives -1 before scaling.
		/// </summary>
		public void PTagPI()
		{//форматирование букв и символов  Tpi
            string s = "", t;
            I += 2;
            while (I < vLengthS && (S[I] != ';'))
            {
                s = s + S[I];
                I++;
            }
            int I1 = 0;
            t = "";
            while (I1 < s.Length && (s[I1] != ','))
            {
                t = t + s[I1];
                I1++;
            }
            I1 += 2;
			textObj.textParse.paramPI = 0.99996316f * StringToFloat(t);
			t = "";
			while (I1 < s.Length && (s[I1] != ','))
			{
				t = t + s[I1];
				I1++;
			}
			I1 += 2;
			textObj.textParse.paramPL = 0.99996316f * StringToFloat(t);
			t = "";
			for (; I1 < s.Length; I1++)
			{
				if (s[I1] == ',')
					break;
				if (s[I1] == ';')
					break;
				t = t + s[I1];
            }
			textObj.textParse.paramPT = 0.99996316f * StringToFloat(t);
        }
        private void PTagPT()
        {//форматирование букв и символов  PT
            string s = "";
            I += 2;
            while (I < vLengthS && (S[I] != ';'))
            {
                s = s + S[I];
                I++;
            }
            // Only the part before the first comma is used as the PT value.
            int I1 = s.IndexOf(',');	//Search for ',' symbol
			if(I1 >-1)
				s = s.Remove(I1);		//and delete it with what follows

			textObj.textParse.paramPT = 0.99996316f * StringToFloat(s);
        }
		/// <summary>
		/// Needs a comma. When the character after it is not a digit, the PT value starts two
		/// characters later, or three if tz appears, and is cut at the next comma. E.g. \pl1,t2;
		/// gives PL 1 and PT 2. With a digit after the comma s stays empty, so PT gets -1 scaled.
		/// </summary>
		public void PTagPL()
		{//работа с символами PL, следует учитывать, что завершение трока 
			//необязательно символом ';'
			string s = "",t ="";
			I += 2;
			while ((I < vLengthS) && (S[I] != ';'))
			{
				t = t + S[I];
				I++;
			}
			int I1 = t.IndexOf(',');
			if (I1 > -1)
			{
				if ((t[I1 + 1] != '0') && (t[I1 + 1] != '1') && (t[I1 + 1] != '2') && (t[I1 + 1] != '3') &&
					(t[I1 + 1] != '4') && (t[I1 + 1] != '5') && (t[I1 + 1] != '6') && (t[I1 + 1] != '7') &&
					(t[I1 + 1] != '8') && (t[I1 + 1] != '9'))
				{
					if (t.IndexOf("tz") == -1)
						s = t.Substring(I1 + 2, t.Length - I1 - 2);
					else
						s = t.Substring(I1 + 3, t.Length - I1 - 3);
				}
				int I2 = s.IndexOf(',');
				if (I2 > -1)
				{
					s = s.Remove(I2);
				}
				textObj.textParse.paramPT = 0.99996316f * StringToFloat(s);
				textObj.textParse.paramPL = 0.99996316f * StringToFloat(t.Remove(I1));
			}
		}
        private bool PUnicode()
        {//Этот метод выполняет задание unicode символа
            I++;
            string s = S.Substring(I, 5);
            bool result = ((s == "+2205"));
            if (result)
            {
                I += 4;
                textObj.fontName = "Symbol";
				textObj.text += Convert.ToChar(198);
                textObj.winFont = true;
			}
			else
            {
                I += 4;
                textObj.text = textObj.text+Convert.ToChar(Convert.ToInt32(s.Substring(1), 16));
                result = true;
                vIsChangeLevel = true;
                ALevelText.Add(ABlock.Count);
            }
            return result;
        }
		private void PWeigth()
		{//Этот метод выполняет задания ширины строки
			string vTxt = "";
			int I1 = I + 1;
			while (I1 < S.Length)
			{
				if (S[I1] == cnstSlash)
					break;
				if (S[I1] == cnstCommaPoint)
					break;
				I1++;
			}
			vTxt = S.Substring(I + 1, I1 - I - 1);
			// A width ending in x is relative to the current one; a width that does not read
			// (StringToFloat gives -1) leaves it.
			string vNum = vTxt.TrimEnd('x', 'X');
			float W = StringToFloat(vNum);
			if (W >= 0)
				textObj.scale = vNum.Length < vTxt.Length ? textObj.scale * W : W;
			I = I1;
		}
		private void PMCode()
		{
			return;
        }
		private void PMakeTextOption()
		{
			I++;
			char c = S.ToUpper()[I];

			switch(c)
			{
				case 'A': PAlign();return;			//Align
				case 'B': PFontBold();return;		//FontBold
				case 'C': PFontColor();return;		//FontColor
				case 'F': PFont();return;			//Font
				case 'H': PHeight();return;			//Height
				case 'I': PFontItalic();return;		//FontItalic
				case 'L': if (S[I] == 'L') textObj.underline = true; else textObj.underline = false; return;//L
				case 'M': PMCode();return;			//M
				case 'P':
					if(S[I] == 'P') PEnter();
					else
						if(I < vLengthS)
						switch(S.ToUpper()[I+1])
						{					//PL PI PT
							case 'L': PTagPL();break;		//PL
							case 'I': PTagPI();break;		//PI
							case 'T': PTagPT();break;		//PT
						}
					return;
				case 'S': PFraction();return;				//S
				case 'T': PReadForFutureVersions();return;	//T
				case 'U': vDone = PUnicode();return;			//U
				case 'W': PWeigth();return;					//W
				case '$': PLower();return;					//$
				case 'D': break;
				case 'E': break;
				case 'G': break;
				case 'J': break;
				case 'K': break;
				case 'N': break;
				case 'Q': break;
				case 'R': break;
				case 'V': break;
				case 'O': return;
			}

			// For codes without a handler and unknown characters, a backslash that introduced them
			// is kept as literal text, and a second backslash is stepped over.
			if ((I > 1) & (S[I-1] == '\\'))
			{
				textObj.text = textObj.text + cnstSlash;
				if ((S[I] == cnstSlash)) I++;
			}
		}
		/// <summary>
		/// Copies style from the entity on top of ALevelText, once per Parse, and only when that
		/// index lies inside ABlock.
		/// </summary>
		private void SetupLastOptions()
		{
			vIndexTextModel = -1;
			if (ALevelText.Count > 0)
				vIndexTextModel = (int)ALevelText[ALevelText.Count - 1];
			if ((vIndexTextModel > -1) && !vSetupLastOptinos && vIndexTextModel < ABlock.Count)
			{
				CADText ct = (CADText)ABlock.entities[vIndexTextModel];
				textObj.height = ct.height;
				textObj.scale = ct.style.widthFactor;
				textObj.layer = ct.layer;
				textObj.winFont = ct.winFont;
				textObj.height = ct.height;
				textObj.vAlign = ct.vAlign;
				textObj.hAlign = ct.hAlign;
				textObj.obliqueAngle = ct.obliqueAngle;
				textObj.hAlign = ct.hAlign;
				textObj.color = ct.color;
				textObj.fontName = ct.fontName; ;
				vSetupLastOptinos = true;
				// A fraction's numerator is underlined as its bar, which is not the text's own underline.
				textObj.underline = ct.underline && ct.textParse.textPos != CADTextPos.csFraction;
			}
		}
		/// <summary>
		/// True when the entity at the top level index holds only spaces. An index at or past
		/// ABlock.Count counts as empty text and also gives true; with no levels the result is
		/// false.
		/// </summary>
		private bool IsLastOnlySpace()
		{
			bool isOnlySpace = false;
			if (ALevelText.Count > 0)
			{
				isOnlySpace = true;
				int i = (int)ALevelText[ALevelText.Count-1];
				if(ABlock.Count<i)
					i = ABlock.Count;
				string s = "";
				if(i<ABlock.Count)
					s = ((CADText)ABlock.entities[i]).text;
				for (int I1 = 0; I1 < s.Length; I1++)
				{
					if (s[I1] != cnstSpace)
					{
						isOnlySpace = false;
						break;
					}
				}
			}
			return isOnlySpace;
		}
		/// <summary>
		/// Starts at aI and leaves aI where the next call resumes: on the code, '{' or '^' that
		/// ended this segment, or just past '}'.
		/// </summary>
		public int Parse(string aS, ref int aI, ArrayList aLevelText, CADBlock aBlock)
		{
			S = aS;
			I = aI;
			ABlock = aBlock;
			ALevelText = aLevelText;
			vSetupLastOptinos = false;
			Res = 0;
			textObj.text = "";
			vDone = false;
			vIsChangeLevel = false;
			vLengthS = S.Length;
			// Runs until the string ends, a fraction sets textPos, or a Unicode code sets vDone.
			for (; I < vLengthS && (textObj.textParse.textPos == CADTextPos.csNone) && !vDone; I++)
			{
				#region
				switch (S[I])
				{
					case cnstSlash:
					case cnstVertSlash:
					{						
                        	if (textObj.text.Length ==0)
						{
							SetupLastOptions();
							PMakeTextOption();
							continue;
                        }
                        else
                            if (I + 1 < vLengthS && (S[I + 1] != cnstSlash ))
                            {
                              if (!vIsChangeLevel)
                              { 
                              vIsChangeLevel = true; 
									if (!IsLastOnlySpace())
										ALevelText.Add(ABlock.Count);
									else
										ALevelText[ALevelText.Count - 1] = ABlock.Count;
                                 }
								End(ref Res);
								aS = S;
								aI = I;
								aBlock = ABlock;
								aLevelText = ALevelText;
								return Res;
							}
							else
							{
								// A doubled backslash, or one at the end, becomes one literal
								// backslash.
								I++;
								textObj.text = textObj.text + cnstSlash;
							}
				            break;
					}
					case cnstLeftBracket:
					{	//соз-ся отдельный текст там                         
                       	if (textObj.text.Length  >0)
						{
							End(ref Res);
							aS = S;
							aI = I;
							aBlock = ABlock; 
							aLevelText = ALevelText;
							return Res;
                        } 
                        else
                        {
                            // A brace at the very start of the string adds no level.
                            if (I > 0 ) 
                            {
                                SetupLastOptions();
                                if (!vIsChangeLevel)
                                {
                                    vIsChangeLevel = true;
								    ALevelText.Add(ABlock.Count);
                                }
                            }
                        } 
                        break;
                    }
					case cnstRigthBracket:
					{
						// Steps past '}' and pops the level it closes before ending.
						I++;
                        if (ALevelText.Count > 0) 
							ALevelText.RemoveAt(ALevelText.Count - 1);
						End(ref Res);
						aS = S;
						aI = I;
						aBlock = ABlock; 
						aLevelText = ALevelText;
						return Res;
					}
					case cnstCover:
					{ 
						if (textObj.text.Length == 0)
						{
							if (I + 1 < vLengthS && S.ToUpper()[I + 1] == 'I')
								PParagraph();
							else
								textObj.text = textObj.text + S[I];
						}
						else
							if (I + 1 < vLengthS && S[I + 1] == 'I')
							{
								End(ref Res);
								aS = S;
								aI = I;
								aBlock = ABlock;
								aLevelText = ALevelText;
								return Res;
							}
							else
								textObj.text = textObj.text + S[I];
						break;
					}
					case ']':
					{
						textObj.text = textObj.text + S[I];
						break;
					}
					case cnstCommaPoint:
					{
						break;
					}
					default:
					{
						textObj.text = textObj.text + S[I];	
                        break;						
					}
				}
				#endregion	
			}	//while
			End(ref Res);
			aS = S;
			aI = I;
			aBlock = ABlock;
			aLevelText = ALevelText;
			return Res;
		}
		private void End(ref int Result)
		{
			if(!vSetupLastOptinos)
				SetupLastOptions();
			if (Result == 1)
			{//5000
				textObj.textParse.offsetY = 0;
				Result = 0;
				PEnter();
			}
		}
	}
}
