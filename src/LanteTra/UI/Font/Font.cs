/*
 * Lays out a string as textured quads in a Unity mesh, using glyph metrics parsed from a text
 * mapping for a glyph texture, and keeps a static registry of named fonts plus a default one.
 * SetTextMesh drives the layout: it resets per-call state held in instance fields, counts
 * printable glyphs so the TextMesh arrays can be sized, then walks the text. For each glyph it
 * writes four vertices and six triangle indices, while handling inline tags, line breaks, word
 * wrapping and horizontal alignment. The private helpers all share that layout state, so they only
 * make sense inside that call; the text direction, string preprocessor, tag stack and embed pool
 * are static and shared by every Font. After the walk it applies vertical alignment, commits the
 * arrays to the Mesh, runs embed callbacks and writes the measured size back into the caller's
 * parameters.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using LanteTra.Develop;
using UnityEngine;

namespace LanteTra.UI.Font
{
    public class Font
    {
        /// <summary>
        /// Glyph table indexed directly by the UTF-16 code unit, with 65535 slots filled by the
        /// mapping parser. A null slot means the font has no glyph for that character, and both the
        /// counting pass and the print loop then treat it as not printed.
        /// </summary>
        public FontGlyph[] glyphs;
        /// <summary>
        /// Characters this font has already reported as missing, so each missing character is
        /// logged as a metric event once per Font instance rather than once per render.
        /// </summary>
        private HashSet<char> charNotFound;
        public Dictionary<int, int> kerningDict;
        public FontRenderMode renderMode;
        public int glyphsCount;
        public Texture2D fontTexture;
        /// <summary>
        /// When set, ResetRendererState forces pixel snapping and SetTextMesh shifts every finished
        /// vertex by a fixed amount.
        /// </summary>
        private bool pixelCorrect;
        private FontFaceParams fontFaceParams;
        /// <summary>
        /// Parameters in effect at the character being laid out; starts as the caller's parameters,
        /// is replaced by each opening tag and is restored by each closing one.
        /// </summary>
        private TextParam currentTextParams;
        /// <summary>
        /// Rounds baselines, pen positions and alignment shifts to whole units during layout.
        /// </summary>
        private bool pixelSnap;
        private FontGlyph currentGlyph;
        /// <summary>
        /// Scale from font units, in which the base line is 1, to output units: the char size
        /// value, multiplied by the screen height when its unit is screenHeight. It is recomputed
        /// whenever a tag changes the parameters.
        /// </summary>
        private float charSizeMul;
        private float kerning;
        /// <summary>
        /// Number of quads in the word being printed; together with wordStart this lets
        /// CheckWordWarp_LR move the whole word to the next line.
        /// </summary>
        private int wordLength;
        /// <summary>
        /// Pen x where the current word's first glyph was placed, or 0 once the word has been moved
        /// to start a line.
        /// </summary>
        private float wordStart;
        /// <summary>Index in the text of the current word's first character.</summary>
        private int wordStartChar;
        private string processedText;
        private int processedTextLength;
        private bool isWord;
        /// <summary>
        /// Count of printable glyphs. After the counting pass it is the total; during the print
        /// loop it is the number of quads written so far, which is also the quad slot of the next
        /// glyph.
        /// </summary>
        private int printedCount;
        /// <summary>
        /// Quads on the current line; alignment shifts the last this-many quads, and the count
        /// restarts at every line start.
        /// </summary>
        private int printedOnLine;
        /// <summary>
        /// Pen x position: grows from 0 for left-to-right text and shrinks from the area width for
        /// right-to-left text.
        /// </summary>
        private float totalOffsetX;
        /// <summary>
        /// Y of the current line, growing by baseLineStep at each line break, so later lines have
        /// larger y.
        /// </summary>
        private float currentBaseLine;
        /// <summary>
        /// Line advance: font size times line height times charSizeMul, rounded up when snapping.
        /// </summary>
        private float baseLineStep;
        /// <summary>
        /// Pool index of the first embed placed on the current line, or -1 when there is none;
        /// horizontal alignment shifts embeds from here up to embedsCount and then resets it.
        /// </summary>
        private int embedsLineStart = -1;
        private int embedsCount;
        /// <summary>
        /// These arrays are taken from the current TextMesh by SetActiveMesh, so writes here fill
        /// the TextMesh's own buffers: four vertex slots and six triangle slots per glyph.
        /// </summary>
        private Vector3[] meshVert;
        private Color[] meshColors;
        private int[] meshTriangles;
        private Vector3[] meshNormals;
        private Vector2[] meshUV;
        private TextMesh currentMesh;
        /// <summary>
        /// Returned by Get for a null or unknown name.
        /// </summary>
        private static Font defaultFont;
        /// <summary>
        /// Named fonts registered by AddPixelCorrectFont.
        /// </summary>
        private static Dictionary<string, Font> fontsBase;
        /// <summary>
        /// Shared pool of ten reusable embed objects, refilled from index 0 by every layout call of
        /// any Font.
        /// </summary>
        private static TextEmbed[] embeds;
        /// <summary>
        /// Saved parameters for nested tags; cleared at the start of each layout call.
        /// </summary>
        private static Stack textParamsStak;
        /// <summary>
        /// Optional global transform applied to each text before it is counted and laid out.
        /// </summary>
        private static Func<string, string> stringPreprocess;
        /// <summary>
        /// Global text direction read by every Font; the direction switches handle only leftToRight
        /// and rightToLeft.
        /// </summary>
        private static TextDirection direction;

        /// <summary>
        /// Starts with default face metrics and a null glyph table, so SetTextMesh returns at once
        /// on a Font that never parsed a mapping.
        /// </summary>
        public Font()
        {
            this.fontFaceParams = FontFaceParams.GetDef();
            this.charNotFound = new HashSet<char>();
        }

        /// <summary>
        /// Builds the shared registry, the pool of ten embed objects and the tag stack once, before
        /// any Font member is used.
        /// </summary>
        static Font()
        {
            fontsBase = new Dictionary<string, Font>(10);
            embeds = new TextEmbed[10];
            for (int i = 0; i < embeds.Length; i++)
            {
                embeds[i] = new TextEmbed();
            }
            textParamsStak = new Stack(10);
        }

        /// <summary>
        /// Size from the mapping's info line; when that line precedes the common line it is divided
        /// by the base value, for example 32 with base 26 gives about 1.23 base-line units. It
        /// scales every line step.
        /// </summary>
        public float size
        {
            get
            {
                return this.fontFaceParams.baseSize;
            }
        }

        /// <summary>
        /// Base line in texture pixels as read from the common line, unscaled.
        /// </summary>
        public float sizeBase
        {
            get
            {
                return this.fontFaceParams.baseLine;
            }
        }

        /// <summary>
        /// Fills the glyph table and face metrics from a line-based mapping whose first token names
        /// the record kind and whose other tokens are key=value pairs. Plane sizes are divided by
        /// the common base value so the base line becomes 1, while UVs are pixels divided by the
        /// texture size. Scaling uses whatever base has been read so far, so records before the
        /// common line keep pixel units.
        /// </summary>
        private void ParsePizelCorrectFontData(Texture desTexture, string mapping, bool pixelCorrect = false)
        {
            this.pixelCorrect = pixelCorrect;
            this.glyphs = new FontGlyph[0xffff];
            float scale = 1f;
            float uvScaleX = 1f / desTexture.width;
            float uvScaleY = 1f / desTexture.height;
            string[] lines = mapping.Split(new char[] { '\n' });
            for (int i = 0; i < lines.Length; i++)
            {
                // Splitting on whitespace turns repeated spaces into empty tokens, which contain
                // no '=' and are skipped.
                string[] tokens = lines[i].Split(new char[0]);
                switch (tokens[0])
                {
                    case "info":
                        for (int j = 1; j < tokens.Length; j++)
                        {
                            if (tokens[j].IndexOf('=') != -1)
                            {
                                string[] pair = tokens[j].Split(new char[] { '=' });
                                switch (pair[0])
                                {
                                    case "size":
                                        this.fontFaceParams.baseSize = float.Parse(pair[1]);
                                        break;
                                }
                            }
                        }
                        break;

                    case "common":
                        for (int j = 1; j < tokens.Length; j++)
                        {
                            if (tokens[j].IndexOf('=') != -1)
                            {
                                string[] pair = tokens[j].Split(new char[] { '=' });
                                switch (pair[0])
                                {
                                    case "base":
                                        this.fontFaceParams.baseLine = float.Parse(pair[1]);
                                        // Rescales values already read: a lineHeight of 32 read
                                        // before base=26 becomes about 1.23, and so does an info
                                        // size of 32.
                                        scale = 1f / this.fontFaceParams.baseLine;
                                        this.fontFaceParams.baseLineHeight *= scale;
                                        this.fontFaceParams.baseSize *= scale;
                                        break;

                                    case "lineHeight":
                                        this.fontFaceParams.baseLineHeight = float.Parse(pair[1]) * scale;
                                        break;
                                }
                            }
                        }
                        break;

                    case "page":
                    case "chars":
                    case "kerning":
                    case "kernings":
                        break;

                    // Each field writes into the glyph created by the id field, so id has to come
                    // first within a record; the finished glyph is stored under its code.
                    case "char":
                        {
                            char index = ' ';
                            FontGlyph glyph = null;
                            for (int j = 1; j < tokens.Length; j++)
                            {
                                if (tokens[j].IndexOf('=') == -1)
                                {
                                    continue;
                                }
                                string[] pair = tokens[j].Split(new char[] { '=' });
                                switch (pair[0])
                                {
                                    case "id":
                                        index = (char)int.Parse(pair[1]);
                                        glyph = new FontGlyph(index);
                                        break;

                                    case "x":
                                        glyph.uvPosition.x = float.Parse(pair[1]) * uvScaleX;
                                        break;

                                    case "y":
                                        // Texture V runs upward, so the record's top-down pixel y
                                        // becomes 1 minus y over the height: the glyph's top edge
                                        // in UV space.
                                        glyph.uvPosition.y = 1f - (float.Parse(pair[1]) * uvScaleY);
                                        break;

                                    case "width":
                                        glyph.uvSize.x = float.Parse(pair[1]) * uvScaleX;
                                        // With base 26, a width of 13 pixels becomes 0.5 base-line
                                        // units, while in UV the same 13 pixels are divided by the
                                        // texture width.
                                        glyph.planeSize.x = float.Parse(pair[1]) * scale;
                                        break;

                                    case "height":
                                        glyph.uvSize.y = float.Parse(pair[1]) * uvScaleY;
                                        glyph.planeSize.y = float.Parse(pair[1]) * scale;
                                        break;

                                    case "xoffset":
                                        glyph.planeOffset.x = float.Parse(pair[1]) * scale;
                                        break;

                                    case "yoffset":
                                        glyph.planeOffset.y = float.Parse(pair[1]) * scale;
                                        break;

                                    case "xadvance":
                                        glyph.addX = float.Parse(pair[1]) * scale;
                                        break;
                                }
                            }
                            this.glyphs[index] = glyph;
                            break;
                        }

                    default:
                        // Blank lines give an empty first token and are skipped without logging.
                        if (!string.IsNullOrEmpty(tokens[0]))
                        {
                            Debug.Log("Unknown token " + tokens[0]);
                        }
                        break;
                }
            }
            // Null when the texture passed in is not a Texture2D.
            this.fontTexture = desTexture as Texture2D;
        }

        /// <summary>
        /// Lays out text into textMesh and writes the measured width and height into
        /// par.calculatedSize. The counting pass has to follow preprocessing, because the text may
        /// change, and precede SetActiveMesh, because it sizes the arrays. The position map must be
        /// ready before the loop writes to it; printedCount is then reset and reused as the running
        /// quad index.
        /// </summary>
        public void SetTextMesh(string text, ref TextParam par, TextMesh textMesh, GUI GUIController)
        {
            if (this.glyphs == null)
            {
                return;
            }
            this.ResetRendererState(par, GUIController);
            if (stringPreprocess != null)
            {
                text = stringPreprocess(text);
            }
            this.SetActiveText(text);
            this.PrecalculatePrintedGlyphsCount();
            this.SetActiveMesh(textMesh);
            if (this.currentTextParams.generatePositionMap)
            {
                this.GeneratePositionMap();
            }
            // Since the stack starts empty on every call, its bottom entry is always the
            // parameters that were in effect before the first tag.
            textParamsStak.Clear();
            this.printedCount = 0;
            this.printedOnLine = 0;
            this.ReturnCorrectToLineBegin();
            // Every character is a tag, a line break, a space or tab, or a glyph, and only glyphs
            // create quads. PrecalculatePrintedGlyphsCount must skip exactly the same characters,
            // or the quad count would not match the array sizes.
            for (int i = 0; i < this.processedTextLength; i++)
            {
                char ch = text[i];
                int index = ch;
                // Opening tag. Fields are single letters, each written as letter, one separator
                // character, value, ';' and then a character that is skipped, as in "c=F80;". The
                // value for 'c' and 'a' is 12-bit hex, four bits per channel: F80 is 1, 8/15, 0.
                if ((ch == '<') && ((i < (this.processedTextLength - 1)) && (text[i + 1] == '*')))
                {
                    int tagStart = i + 2;
                    // Scans to the closing '>'; an unterminated tag runs to the last character,
                    // which is then left out of the tag text.
                    while (ch != '>')
                    {
                        if (i >= (this.processedTextLength - 1))
                        {
                            break;
                        }
                        i++;
                        ch = text[i];
                    }
                    // An empty "<*>", or a "<*" that ends the text, only skips over the tag;
                    // nothing is pushed, so a later "</" still pops.
                    if (i > tagStart)
                    {
                        // Fields start from the current parameters, so any field the tag does not
                        // name keeps its enclosing value.
                        TextParam tagParams = this.currentTextParams;
                        string tag = text.Substring(tagStart, i - tagStart);
                        int tagLength = tag.Length;
                        int valueLength = 0;
                        // Fields are read left to right: in c=F80;h=20; the 'c' at 0 finds ';' at
                        // 5, pos becomes 5, and the loop step moves it to 6, where 'h' is read.
                        // Characters that start no known field are passed over one at a time.
                        for (int pos = 0; pos < tagLength; pos++)
                        {
                            try
                            {
                                if (tag[pos] == 'c')
                                {
                                    valueLength = tag.IndexOf(';', pos + 2) - (pos + 2);
                                    int color = Convert.ToInt32(tag.Substring(pos + 2, valueLength), 0x10);
                                    tagParams.textColor = new Color((color >> 8) / 15f, ((color >> 4) & 15) / 15f, (color & 15) / 15f);
                                    pos = pos + valueLength + 2;
                                }
                                else if (tag[pos] == 'a')
                                {
                                    valueLength = tag.IndexOf(';', pos + 2) - (pos + 2);
                                    int color2 = Convert.ToInt32(tag.Substring(pos + 2, valueLength), 0x10);
                                    tagParams.textColor2 = new Color((color2 >> 8) / 15f, ((color2 >> 4) & 15) / 15f, (color2 & 15) / 15f);
                                    pos = pos + valueLength + 2;
                                }
                                else if (tag[pos] == 'h')
                                {
                                    valueLength = tag.IndexOf(';', pos + 2) - (pos + 2);
                                    // h replaces the char size with a decimal value, while s
                                    // multiplies the current size, so h=20;s=1.5; gives 30.
                                    int charHeight = Convert.ToInt32(tag.Substring(pos + 2, valueLength), 10);
                                    tagParams._charSize.value = charHeight;
                                    pos = pos + valueLength + 2;
                                }
                                else if (tag[pos] == 's')
                                {
                                    valueLength = tag.IndexOf(';', pos + 2) - (pos + 2);
                                    float sizeScale = float.Parse(tag.Substring(pos + 2, valueLength));
                                    tagParams._charSize.value *= sizeScale;
                                    pos = pos + valueLength + 2;
                                }
                                else if (tag[pos] == 'o')
                                {
                                    valueLength = tag.IndexOf(';', pos + 2) - (pos + 2);
                                    float lineOffset = float.Parse(tag.Substring(pos + 2, valueLength));
                                    // The vertex builder moves glyphs vertically by this many line
                                    // heights, scaled by charSizeMul.
                                    tagParams.lineOffset = lineOffset;
                                    pos = pos + valueLength + 2;
                                }
                                else if (tag[pos] == 'e')
                                {
                                    // An embed records the current pen position, takes its value
                                    // as its name and is handed to the mesh's embedProcess
                                    // callback. The pen then advances by the embed's width: the
                                    // value itself for value units, or the value times the active
                                    // screen height for screenHeight units. Without a callback,
                                    // the thrown exception is caught below and reported as a
                                    // warning after the embed has already been counted.
                                    if (this.embedsLineStart == -1)
                                    {
                                        this.embedsLineStart = this.embedsCount;
                                    }
                                    TextEmbed embed = embeds[this.embedsCount];
                                    this.embedsCount++;
                                    valueLength = tag.IndexOf(';', pos + 2) - (pos + 2);
                                    embed.position = new Vector2(this.totalOffsetX, this.currentBaseLine);
                                    if (textMesh.embedProcess == null)
                                    {
                                        throw new Exception("On Icon Drow undefined");
                                    }
                                    embed.name = tag.Substring(pos + 2, valueLength = tag.IndexOf(';', pos + 2) - (pos + 2));
                                    textMesh.embedProcess(embed);
                                    Unit unit = embed.width;
                                    if (unit.type == SUnit.value)
                                    {
                                        this.totalOffsetX += unit.value;
                                    }
                                    if (unit.type == SUnit.screenHeight)
                                    {
                                        this.totalOffsetX += unit.value * GUI.active.screenHeight;
                                    }
                                    pos = pos + valueLength + 2;
                                }
                            }
                            catch (Exception exception)
                            {
                                // A bad field is reported and scanning resumes at the next
                                // character of the tag, so the other fields still apply.
                                DevTools.Report("Ошибка парсинга " + tag + "  " + exception, exception.StackTrace, ReportLevel.warning);
                            }
                        }
                        // Saves the parameters being replaced so the matching closing tag can
                        // restore them, then derives the scale and line step from the new ones.
                        textParamsStak.Push(this.currentTextParams);
                        this.currentTextParams = tagParams;
                        this.charSizeMul = this.currentTextParams.charSize.value;
                        if (this.currentTextParams._charSize.type == SUnit.screenHeight)
                        {
                            this.charSizeMul *= GUIController.screenHeight;
                        }
                        this.baseLineStep = (this.size * this.currentTextParams.lineHeight) * this.charSizeMul;
                        if (this.pixelSnap)
                        {
                            this.currentBaseLine = Mathf.Round(this.currentBaseLine);
                            this.baseLineStep = Mathf.Ceil(this.baseLineStep);
                        }
                    }
                    continue;
                }
                // A closing tag is any '<' followed by '/', and the character after '/' is skipped
                // too, as in '</>'. For '<*c=F00;>a<*h=2;>b</>c</>' the opens push P and then T1.
                // The first close pops T1; the second finds one entry left, so it resets to par
                // instead of popping, and that entry stays until the next Clear.
                if ((ch == '<') && ((i < (this.processedTextLength - 1)) && (text[i + 1] == '/')))
                {
                    i += 2;
                    if (textParamsStak.Count > 1)
                    {
                        this.currentTextParams = (TextParam)textParamsStak.Pop();
                    }
                    else
                    {
                        this.currentTextParams = par;
                    }
                    this.charSizeMul = this.currentTextParams._charSize.value;
                    if (this.currentTextParams._charSize.type == SUnit.screenHeight)
                    {
                        this.charSizeMul *= GUIController.screenHeight;
                    }
                    this.baseLineStep = (this.size * this.currentTextParams.lineHeight) * this.charSizeMul;
                    if (this.pixelSnap)
                    {
                        this.currentBaseLine = Mathf.Round(this.currentBaseLine);
                        this.baseLineStep = Mathf.Ceil(this.baseLineStep);
                    }
                }
                else
                {
                    // The glyph is looked up before branching so that a space can advance the pen
                    // by its own glyph's advance.
                    this.currentGlyph = this.glyphs[index];
                    // The finished line is aligned before the pen returns, because alignment uses
                    // the pen position at the line's end; the position map then records the start
                    // of the next line for the newline character.
                    if (ch == '\n')
                    {
                        this.ApplayCurrentLineTextAlign();
                        this.NewlineAndCorretReturn();
                        this.WritePositionMap(i);
                    }
                    else if (ch == '\r')
                    {
                        continue;
                    }
                    else if ((ch == ' ') || (ch == '\t'))
                    {
                        // Spaces and tabs advance the pen when the font has a glyph for them but
                        // make no quad; they end the current word, which is what lets wrapping
                        // break there.
                        if (this.currentGlyph != null)
                        {
                            this.ApplayPrintedCharOffset();
                        }
                        this.ProcessNotWordChar();
                        this.WritePositionMap(i);
                    }
                    else if (this.currentGlyph != null)
                    {
                        // Quad slots come from the running count: the third glyph (printedCount 2)
                        // uses vertices 8 to 11 and triangle indices 12 to 17. The pen advances
                        // after the quad is built, so the position map gets the pen position after
                        // the glyph. The wrap check runs last because it moves quads already
                        // written.
                        this.ProcessWordChar(i);
                        int vertexOffset = this.printedCount * 4;
                        int triangleOffset = this.printedCount * 6;
                        try
                        {
                            this.CalculateKerning();
                            this.CreateGlyphVertexes(vertexOffset);
                            this.ApplyGlyphColorFiling(vertexOffset);
                            this.CreateyGlyphUV(vertexOffset);
                            this.CreateGlyphNormals(vertexOffset);
                            this.CreateGlyphTriangles(vertexOffset, triangleOffset);
                            this.ApplayPrintedCharOffset();
                            this.WritePositionMap(i);
                            this.FinalPrintProcessing(i);
                        }
                        catch (Exception exception)
                        {
                            // Any failure here ends the whole layout, and quads already written
                            // are kept.
                            Debug.LogError("font exp " + this.printedCount + "  " + (this.meshVert.Length / 4) + " " + exception.Message);
                            break;
                        }
                    }
                    else if (!this.charNotFound.Contains(ch))
                    {
                        Metrics.LogEvent("issue", new MetricEventParam("charNotFound", index));
                        this.charNotFound.Add(ch);
                    }
                    // Stops once more than 15000 glyphs have been printed.
                    if (this.printedCount > 0x3a98)
                    {
                        break;
                    }
                }
            }
            // The last line has no newline to trigger its alignment. These final steps use the
            // parameters in effect at the end of the text, which are an unclosed tag's parameters
            // if one is left open.
            this.ApplayCurrentLineTextAlign();
            this.ApplyVerticalAligning();
            if (this.pixelCorrect)
            {
                this.ApplyPixelCorrection();
            }
            this.FinalMeshProcessing();
            this.EmbedsFinalProcessing();
            this.CalculateResultTextBounds(ref par);
        }

        private void SetActiveText(string text)
        {
            this.processedText = text;
            this.processedTextLength = text.Length;
        }

        /// <summary>
        /// Counts the characters that will become quads, skipping line breaks, spaces, tabs, tags
        /// and characters without a glyph in the same way as the print loop; SetActiveMesh sizes
        /// the arrays from this count.
        /// </summary>
        private void PrecalculatePrintedGlyphsCount()
        {
            this.printedCount = 0;
            for (int i = 0; i < this.processedTextLength; i++)
            {
                char ch = this.processedText[i];
                if (((ch != '\n') && (ch != '\r')) && ((ch != ' ') && (ch != '\t')))
                {
                    if ((ch == '<') && ((i < (this.processedTextLength - 1)) && (this.processedText[i + 1] == '*')))
                    {
                        while (ch != '>')
                        {
                            if (i >= (this.processedTextLength - 1))
                            {
                                break;
                            }
                            i++;
                            ch = this.processedText[i];
                        }
                    }
                    else if ((ch == '<') && ((i < (this.processedTextLength - 1)) && (this.processedText[i + 1] == '/')))
                    {
                        i += 2;
                    }
                    else if (this.glyphs[ch] != null)
                    {
                        this.printedCount++;
                    }
                }
            }
        }

        /// <summary>
        /// The map is indexed by character, not by glyph, so it needs one slot per character, and
        /// new or too-short maps get 50 spare slots. A 100-character text gets 150 slots, which are
        /// reused until a text longer than 140 characters arrives.
        /// </summary>
        private void GeneratePositionMap()
        {
            if (this.currentTextParams.charPosition == null)
            {
                this.currentTextParams.charPosition = new Vector2[this.processedTextLength + 50];
            }
            else if (this.currentTextParams.charPosition.Length < (this.processedTextLength + 10))
            {
                Array.Resize<Vector2>(ref this.currentTextParams.charPosition, this.processedTextLength + 50);
            }
            else if (this.currentTextParams.charPosition.Length < (this.processedTextLength / 2))
            {
                Array.Resize<Vector2>(ref this.currentTextParams.charPosition, (this.processedTextLength / 2) + 50);
            }
        }

        /// <summary>
        /// Measures the committed mesh, so the size covers glyph quads only, after every alignment
        /// shift.
        /// </summary>
        private void CalculateResultTextBounds(ref TextParam param)
        {
            this.currentMesh.mesh.RecalculateBounds();
            param.calculatedSize.x = this.currentMesh.mesh.bounds.size.x;
            param.calculatedSize.y = this.currentMesh.mesh.bounds.size.y;
        }

        /// <summary>
        /// Runs each embed's finalProcessing once every position, including alignment shifts, is
        /// final.
        /// </summary>
        private void EmbedsFinalProcessing()
        {
            for (int i = 0; i < this.embedsCount; i++)
            {
                TextEmbed embed = embeds[i];
                if (embed.finalProcessing != null)
                {
                    embed.finalProcessing(embed);
                }
            }
        }

        /// <summary>
        /// Clears the per-call layout state and derives the starting scale and line step from the
        /// caller's parameters. For example, a charSize of 20 in value units, a font size of 1.23
        /// and a line height of 1 give a step of 24.6, which snapping rounds up to 25. pixelCorrect
        /// forces snapping even when the parameters do not ask for it.
        /// </summary>
        private void ResetRendererState(TextParam textParam, GUI GUIController)
        {
            this.currentBaseLine = 0f;
            this.baseLineStep = 0f;
            this.kerning = 0f;
            this.wordLength = 0;
            this.wordStart = 0f;
            this.isWord = false;
            this.totalOffsetX = 0f;
            this.embedsLineStart = -1;
            this.embedsCount = 0;
            this.pixelSnap = textParam.pixelSnap;
            this.currentTextParams = textParam;
            this.charSizeMul = textParam.charSize.value;
            if (textParam.charSize.type == SUnit.screenHeight)
            {
                this.charSizeMul *= GUIController.screenHeight;
            }
            float fontSize = this.size;
            this.baseLineStep = (fontSize * this.currentTextParams.lineHeight) * this.charSizeMul;
            if (this.pixelCorrect)
            {
                this.pixelSnap = true;
            }
            if (this.pixelSnap)
            {
                this.currentBaseLine = Mathf.Round(this.currentBaseLine);
                this.baseLineStep = Mathf.Ceil(this.baseLineStep);
            }
        }

        private void CalculateKerning()
        {
            this.kerning = 0f;
            this.totalOffsetX += this.kerning;
        }

        /// <summary>
        /// Advances the pen by the glyph's advance width in output units, to the right or to the
        /// left depending on the direction.
        /// </summary>
        private void ApplayPrintedCharOffset()
        {
            switch (direction)
            {
                case TextDirection.leftToRight:
                    this.totalOffsetX += this.currentGlyph.addX * this.charSizeMul;
                    return;

                case TextDirection.rightToLeft:
                    this.totalOffsetX -= this.currentGlyph.addX * this.charSizeMul;
                    return;
            }
        }

        /// <summary>
        /// Moves down one line step and returns the pen; the new line y is rounded when snapping so
        /// later lines stay on whole units.
        /// </summary>
        private void NewlineAndCorretReturn()
        {
            this.currentBaseLine += this.baseLineStep;
            if (this.pixelSnap)
            {
                this.currentBaseLine = Mathf.Round(this.currentBaseLine);
            }
            this.ReturnCorrectToLineBegin();
        }

        /// <summary>
        /// Right-to-left lines start at the area's right edge and move left.
        /// </summary>
        private void ReturnCorrectToLineBegin()
        {
            this.printedOnLine = 0;
            this.wordStart = 0f;
            switch (direction)
            {
                case TextDirection.leftToRight:
                    this.totalOffsetX = 0f;
                    return;

                case TextDirection.rightToLeft:
                    this.totalOffsetX = this.currentTextParams.areaSize.x;
                    return;
            }
        }

        /// <summary>
        /// Counts the quad just written, then lets left-to-right text wrap; right-to-left text is
        /// never wrapped here.
        /// </summary>
        private void FinalPrintProcessing(int charIndex)
        {
            this.printedCount++;
            switch (direction)
            {
                case TextDirection.leftToRight:
                    this.CheckWordWarp_LR(charIndex);
                    break;
            }
        }

        /// <summary>
        /// Shifts every written vertex, four per glyph, by the same amount in x and y.
        /// </summary>
        private void ApplyPixelCorrection()
        {
            for (int i = 0; i < (this.printedCount << 2); i++)
            {
                this.meshVert[i].x += 0.65f;
                this.meshVert[i].y += 0.65f;
            }
        }

        /// <summary>
        /// UVs follow the vertex order of CreateGlyphVertexes (bottom-left, top-left, top-right,
        /// bottom-right), with uvPosition as the top-left corner in UV space.
        /// </summary>
        private void CreateyGlyphUV(int vertexIndexOffset)
        {
            this.meshUV[vertexIndexOffset] = new Vector2(this.currentGlyph.uvPosition.x, this.currentGlyph.uvPosition.y - this.currentGlyph.uvSize.y);
            this.meshUV[vertexIndexOffset + 1] = new Vector2(this.currentGlyph.uvPosition.x, this.currentGlyph.uvPosition.y);
            this.meshUV[vertexIndexOffset + 2] = new Vector2(this.currentGlyph.uvPosition.x + this.currentGlyph.uvSize.x, this.currentGlyph.uvPosition.y);
            this.meshUV[vertexIndexOffset + 3] = new Vector2(this.currentGlyph.uvPosition.x + this.currentGlyph.uvSize.x, this.currentGlyph.uvPosition.y - this.currentGlyph.uvSize.y);
        }

        /// <summary>
        /// All normals point along negative z.
        /// </summary>
        private void CreateGlyphNormals(int vertexIndexOffset)
        {
            this.meshNormals[vertexIndexOffset] = Vector3.back;
            this.meshNormals[vertexIndexOffset + 1] = Vector3.back;
            this.meshNormals[vertexIndexOffset + 2] = Vector3.back;
            this.meshNormals[vertexIndexOffset + 3] = Vector3.back;
        }

        /// <summary>
        /// Two triangles, 0-1-2 and 0-2-3, cover the quad with the same winding.
        /// </summary>
        private void CreateGlyphTriangles(int vertexIndexOffset, int triangleIndexOffset)
        {
            this.meshTriangles[triangleIndexOffset] = vertexIndexOffset;
            this.meshTriangles[triangleIndexOffset + 1] = vertexIndexOffset + 1;
            this.meshTriangles[triangleIndexOffset + 2] = vertexIndexOffset + 2;
            this.meshTriangles[triangleIndexOffset + 3] = vertexIndexOffset;
            this.meshTriangles[triangleIndexOffset + 4] = vertexIndexOffset + 2;
            this.meshTriangles[triangleIndexOffset + 5] = vertexIndexOffset + 3;
        }

        /// <summary>
        /// solid paints all four corners textColor, and verticalGradient paints the top corners
        /// textColor and the bottom ones textColor2. none and any other value leave the colors
        /// array as it was.
        /// </summary>
        private void ApplyGlyphColorFiling(int vertexIndexOffset)
        {
            FontColorFilling colorFilling = this.currentTextParams.colorFilling;
            if (colorFilling != FontColorFilling.none)
            {
                if (colorFilling != FontColorFilling.solid)
                {
                    if (colorFilling != FontColorFilling.verticalGradient)
                    {
                        return;
                    }
                }
                else
                {
                    this.meshColors[vertexIndexOffset] = this.currentTextParams.textColor;
                    this.meshColors[vertexIndexOffset + 1] = this.currentTextParams.textColor;
                    this.meshColors[vertexIndexOffset + 2] = this.currentTextParams.textColor;
                    this.meshColors[vertexIndexOffset + 3] = this.currentTextParams.textColor;
                    return;
                }
                this.meshColors[vertexIndexOffset + 1] = this.currentTextParams.textColor;
                this.meshColors[vertexIndexOffset + 2] = this.currentTextParams.textColor;
                this.meshColors[vertexIndexOffset] = this.currentTextParams.textColor2;
                this.meshColors[vertexIndexOffset + 3] = this.currentTextParams.textColor2;
            }
        }

        /// <summary>
        /// Binds the layout arrays to the TextMesh's buffers. They are reused when the glyph count
        /// equals the mesh's stored count; otherwise new ones are allocated from printedCount.
        /// Seven glyphs need 28 vertex, UV, normal and color slots and 42 triangle indices.
        /// </summary>
        private void SetActiveMesh(TextMesh mesh)
        {
            this.currentMesh = mesh;
            this.meshVert = this.currentMesh.vert;
            this.meshUV = this.currentMesh.uv;
            this.meshNormals = this.currentMesh.normal;
            this.meshColors = this.currentMesh.cols;
            this.meshTriangles = this.currentMesh.tris;
            if (this.currentMesh.charCount != this.printedCount)
            {
                this.meshVert = this.currentMesh.vert = new Vector3[this.printedCount * 4];
                this.meshUV = this.currentMesh.uv = new Vector2[this.printedCount * 4];
                this.meshNormals = this.currentMesh.normal = new Vector3[this.printedCount * 4];
                this.meshColors = this.currentMesh.cols = new Color[this.printedCount * 4];
                this.meshTriangles = this.currentMesh.tris = new int[this.printedCount * 6];
                this.currentMesh.charCount = this.printedCount;
            }
        }

        /// <summary>
        /// Clear comes first so the mesh's old triangle indices are not checked against a shorter
        /// vertex array. Arrays of 60000 or more vertices (15000 glyphs) are not committed, and the
        /// mesh keeps its previous content.
        /// </summary>
        private void FinalMeshProcessing()
        {
            if (this.meshVert.Length < 0xea60)
            {
                Mesh mesh = this.currentMesh.mesh;
                mesh.Clear();
                mesh.vertices = this.meshVert;
                mesh.normals = this.meshNormals;
                mesh.triangles = this.meshTriangles;
                mesh.colors = this.meshColors;
                mesh.uv = this.meshUV;
            }
            else
            {
                Debug.Log("more then 60 000");
            }
        }

        /// <summary>
        /// Ends the current word so the next glyph starts a new one.
        /// </summary>
        private void ProcessNotWordChar()
        {
            if (this.isWord)
            {
                this.isWord = false;
                this.wordLength = 0;
                this.wordStart = 0f;
            }
        }

        /// <summary>
        /// The first glyph after a space or tab, or the first glyph in the text, starts a word and
        /// records its pen x and character index for wrapping. Every glyph also counts toward the
        /// current line.
        /// </summary>
        private void ProcessWordChar(int charIndex)
        {
            if (!this.isWord)
            {
                this.isWord = true;
                this.wordLength = 1;
                this.wordStart = this.totalOffsetX;
                this.wordStartChar = charIndex;
            }
            else
            {
                this.wordLength++;
            }
            this.printedOnLine++;
        }

        private void CreateGlyphVertexes(int vertexIndexOffset)
        {
            float left = 0f;
            float right = 0f;
            float top = 0f;
            float bottom = 0f;
            Vector2 offset = this.currentGlyph.planeOffset * this.charSizeMul;
            switch (direction)
            {
                case TextDirection.leftToRight:
                    if (this.pixelSnap)
                    {
                        // Snapping rounds the line y, the pen and the offsets; the scaled width
                        // and height are added unrounded.
                        float lineY = Mathf.Round(this.currentBaseLine + ((this.currentTextParams.lineOffset * this.currentTextParams.lineHeight) * this.charSizeMul));
                        left = Mathf.Round(this.totalOffsetX) + Mathf.Round(offset.x);
                        right = left + (this.currentGlyph.planeSize.x * this.charSizeMul);
                        top = lineY + Mathf.Round(offset.y);
                        bottom = top + (this.currentGlyph.planeSize.y * this.charSizeMul);
                    }
                    else
                    {
                        float lineY = this.currentBaseLine + ((this.currentTextParams.lineOffset * this.currentTextParams.lineHeight) * this.charSizeMul);
                        left = this.totalOffsetX + offset.x;
                        right = left + (this.currentGlyph.planeSize.x * this.charSizeMul);
                        top = lineY + offset.y;
                        bottom = top + (this.currentGlyph.planeSize.y * this.charSizeMul);
                    }
                    break;

                case TextDirection.rightToLeft:
                    if (this.pixelSnap)
                    {
                        float lineY = Mathf.Round(this.currentBaseLine + ((this.currentTextParams.lineOffset * this.currentTextParams.lineHeight) * this.charSizeMul));
                        // Mirrors the left-to-right layout: the right edge sits the glyph's right
                        // bearing to the left of the pen.
                        float rightBearing = Mathf.Round((this.currentGlyph.addX * this.charSizeMul - offset.x) - this.currentGlyph.planeSize.x * this.charSizeMul);
                        right = Mathf.Round(this.totalOffsetX) - rightBearing;
                        left = right - Mathf.Round(this.currentGlyph.planeSize.x * this.charSizeMul);
                        top = lineY + Mathf.Round(offset.y);
                        bottom = top + (this.currentGlyph.planeSize.y * this.charSizeMul);
                    }
                    else
                    {
                        // For example, an advance of 12, an x offset of 1 and a width of 10 give a
                        // right bearing of 1. With the pen at 100 the quad spans 89 to 99, and the
                        // pen then moves to 88.
                        float lineY = this.currentBaseLine + ((this.currentTextParams.lineOffset * this.currentTextParams.lineHeight) * this.charSizeMul);
                        float rightBearing = (this.currentGlyph.addX * this.charSizeMul - offset.x) - this.currentGlyph.planeSize.x * this.charSizeMul;
                        right = this.totalOffsetX - rightBearing;
                        left = right - (this.currentGlyph.planeSize.x * this.charSizeMul);
                        top = lineY + offset.y;
                        bottom = top + (this.currentGlyph.planeSize.y * this.charSizeMul);
                    }
                    break;
            }
            // The bottom corners carry the larger y, because lines advance toward larger y.
            this.meshVert[vertexIndexOffset] = new Vector3(left, bottom, 0f);
            this.meshVert[vertexIndexOffset + 1] = new Vector3(left, top, 0f);
            this.meshVert[vertexIndexOffset + 2] = new Vector3(right, top, 0f);
            this.meshVert[vertexIndexOffset + 3] = new Vector3(right, bottom, 0f);
        }

        /// <summary>
        /// Stores the pen position after the character, together with the line y, at that
        /// character's index; the Vector3's z is dropped on the way into the Vector2 array.
        /// </summary>
        private void WritePositionMap(int charIndex)
        {
            if (this.currentTextParams.generatePositionMap)
            {
                this.currentTextParams.charPosition[charIndex] = new Vector3(this.totalOffsetX, this.currentBaseLine, 0f);
            }
        }

        /// <summary>
        /// Adds a shift to an entry already written; used when a wrapped word moves.
        /// </summary>
        private void WritePositionMap(int charIndex, Vector2 offset)
        {
            if (this.currentTextParams.generatePositionMap)
            {
                this.currentTextParams.charPosition[charIndex] += offset;
            }
        }

        private void ApplayCurrentLineTextAlign()
        {
            switch (direction)
            {
                case TextDirection.leftToRight:
                    this.ApplayCurrentLineTextAlign_LR();
                    return;

                case TextDirection.rightToLeft:
                    this.ApplayCurrentLineTextAlign_RL();
                    return;
            }
        }

        /// <summary>
        /// Center or right alignment shifts the last printedOnLine quads by half or all of the
        /// unused width. With an area of 200 and a line ending at pen 150, the shift is 25 or 50.
        /// Spaces that advanced the pen count as used width, and left alignment needs no shift.
        /// Embeds placed since embedsLineStart move with the line.
        /// </summary>
        private void ApplayCurrentLineTextAlign_LR()
        {
            if ((this.currentTextParams.align == TextAlign.center) || (this.currentTextParams.align == TextAlign.right))
            {
                if (this.printedOnLine == 0)
                {
                    return;
                }
                Vector3 lineShift = new Vector3((this.currentTextParams.areaSize.x - this.totalOffsetX) * ((this.currentTextParams.align == TextAlign.center) ? 0.5f : 1f), 0f);
                if (this.pixelSnap)
                {
                    lineShift.x = Mathf.RoundToInt(lineShift.x);
                }
                for (int i = this.printedCount - this.printedOnLine; i < this.printedCount; i++)
                {
                    int vertexIndex = i * 4;
                    this.meshVert[vertexIndex] += lineShift;
                    this.meshVert[vertexIndex + 1] += lineShift;
                    this.meshVert[vertexIndex + 2] += lineShift;
                    this.meshVert[vertexIndex + 3] += lineShift;
                }
                if (this.embedsLineStart != -1)
                {
                    Vector2 embedShift = new Vector2(lineShift.x, lineShift.y);
                    for (int j = this.embedsLineStart; j < this.embedsCount; j++)
                    {
                        embeds[j].position += embedShift;
                    }
                    this.embedsLineStart = -1;
                }
            }
        }

        /// <summary>
        /// Right-to-left lines end with the pen at their left edge, so left or center alignment
        /// moves them left by all or half of that gap: a pen of 50 gives -50 or -25.
        /// </summary>
        private void ApplayCurrentLineTextAlign_RL()
        {
            if ((this.currentTextParams.align == TextAlign.center) || (this.currentTextParams.align == TextAlign.left))
            {
                if (this.printedOnLine == 0)
                {
                    return;
                }
                Vector3 lineShift = new Vector3(-this.totalOffsetX * ((this.currentTextParams.align == TextAlign.center) ? 0.5f : 1f), 0f);
                if (this.pixelSnap)
                {
                    lineShift.x = Mathf.RoundToInt(lineShift.x);
                    lineShift.y = Mathf.RoundToInt(lineShift.y);
                    lineShift.z = Mathf.RoundToInt(lineShift.z);
                }
                for (int i = this.printedCount - this.printedOnLine; i < this.printedCount; i++)
                {
                    int vertexIndex = i * 4;
                    this.meshVert[vertexIndex] += lineShift;
                    this.meshVert[vertexIndex + 1] += lineShift;
                    this.meshVert[vertexIndex + 2] += lineShift;
                    this.meshVert[vertexIndex + 3] += lineShift;
                }
                if (this.embedsLineStart != -1)
                {
                    Vector2 embedShift = new Vector2(lineShift.x, lineShift.y);
                    for (int j = this.embedsLineStart; j < this.embedsCount; j++)
                    {
                        embeds[j].position += embedShift;
                    }
                    this.embedsLineStart = -1;
                }
            }
        }

        /// <summary>
        /// Middle or bottom alignment shifts every quad and embed by half or all of the unused
        /// height, measured to the bottom of the last line; top needs no shift. For an area height
        /// of 100 and two lines of step 25, the text ends at 50, so bottom shifts by 50 and middle
        /// by 25.
        /// </summary>
        private void ApplyVerticalAligning()
        {
            switch (this.currentTextParams.valign)
            {
                case TextVAlign.bottom:
                    {
                        // currentBaseLine is the top of the last line, so one line step is added
                        // to reach its bottom.
                        float y = this.currentTextParams.areaSize.y - (this.currentBaseLine + this.baseLineStep);
                        if (this.pixelSnap)
                        {
                            y = Mathf.RoundToInt(y);
                        }
                        for (int i = 0; i < (this.printedCount << 2); i++)
                        {
                            this.meshVert[i].y += y;
                        }
                        for (int j = 0; j < this.embedsCount; j++)
                        {
                            embeds[j].position.y += y;
                        }
                        return;
                    }
            }
            if (this.currentTextParams.valign == TextVAlign.middle)
            {
                float offsetY = (this.currentTextParams.areaSize.y - (this.currentBaseLine + this.baseLineStep)) * 0.5f;
                if (this.pixelSnap)
                {
                    offsetY = Mathf.RoundToInt(offsetY);
                }
                for (int k = 0; k < (this.printedCount << 2); k++)
                {
                    this.meshVert[k].y += offsetY;
                }
                for (int m = 0; m < this.embedsCount; m++)
                {
                    embeds[m].position.y += offsetY;
                }
            }
        }

        /// <summary>
        /// Moves the current word to a new line when its latest glyph ends past the area width.
        /// This applies only to multiline text and only when the word is not alone on the line, so
        /// an overlong lone word overflows. For width 100, glyphs 20 wide, a space 10 wide and the
        /// text 'aaa bbb', the second b ends at 110. Both b quads shift by (-70, one line), the
        /// previous line is aligned with its pen at 70 over three quads, and the pen continues at
        /// 40.
        /// </summary>
        private void CheckWordWarp_LR(int charIndex)
        {
            if ((this.currentTextParams.multyline && this.isWord) && (this.wordLength != this.printedOnLine))
            {
                if (this.totalOffsetX > this.currentTextParams.areaSize.x)
                {
                    Vector3 offset = new Vector3(-this.wordStart, this.baseLineStep);
                    if (this.pixelSnap)
                    {
                        offset.x = Mathf.RoundToInt(offset.x);
                        offset.y = Mathf.RoundToInt(offset.y);
                        offset.z = Mathf.RoundToInt(offset.z);
                    }
                    for (int i = this.printedCount - this.wordLength; i < this.printedCount; i++)
                    {
                        int vertexIndexOffset = i * 4;
                        this.meshVert[vertexIndexOffset] += offset;
                        this.meshVert[vertexIndexOffset + 1] += offset;
                        this.meshVert[vertexIndexOffset + 2] += offset;
                        this.meshVert[vertexIndexOffset + 3] += offset;
                    }
                    // The position map is indexed by character, from the word's first one to
                    // this one.
                    for (int c = this.wordStartChar; c <= charIndex; c++)
                    {
                        this.WritePositionMap(c, offset);
                    }
                    // Taking the word out of the counts makes the finished line's alignment cover
                    // only its own quads and width; the counts and the pen are then restored for
                    // the new line.
                    float wordWidth = this.totalOffsetX - this.wordStart;
                    this.totalOffsetX -= wordWidth;
                    this.printedCount -= this.wordLength;
                    this.printedOnLine -= this.wordLength;
                    this.ApplayCurrentLineTextAlign();
                    this.NewlineAndCorretReturn();
                    this.printedCount += this.wordLength;
                    this.totalOffsetX = wordWidth;
                    this.printedOnLine = this.wordLength;
                    // A word start of 0 means the word now begins the line, so later glyphs find
                    // wordLength equal to printedOnLine and do not wrap it again.
                    this.wordStart = 0f;
                }
            }
        }

        /// <summary>
        /// Global setting read by every Font's layout.
        /// </summary>
        public static void SetTextDiretcion(TextDirection direction)
        {
            Font.direction = direction;
        }

        public static void SetStringPreprocess(Func<string, string> stringPreprocess)
        {
            Font.stringPreprocess = stringPreprocess;
        }

        /// <summary>
        /// A null name asks for the default font, and an unknown name logs a warning and falls back
        /// to it; in both cases an exception is thrown if no default has been set.
        /// </summary>
        public static Font Get(string name = null)
        {
            if (name == null)
            {
                if (defaultFont == null)
                {
                    throw new Exception("no default font");
                }
                return defaultFont;
            }
            if (!fontsBase.ContainsKey(name))
            {
                Debug.LogWarning("Font '" + name + "' not found");
                if (defaultFont == null)
                {
                    throw new Exception("no default font");
                }
                return defaultFont;
            }
            return fontsBase[name];
        }

        public static void Initialization()
        {
        }

        /// <summary>
        /// Only named fonts are removed; the default font stays set.
        /// </summary>
        public static void UnloadAllFonts()
        {
            fontsBase.Clear();
        }

        /// <summary>
        /// Builds a font from a mapping with pixel correction off. A null name makes it the default
        /// instead of registering it, and a name that is already registered makes Dictionary.Add
        /// throw, so the font is not stored.
        /// </summary>
        public static Font AddPixelCorrectFont(string name, Texture desTexture, string mapping, FontRenderMode renderMode)
        {
            Font font = new Font {
                renderMode = renderMode
            };
            font.ParsePizelCorrectFontData(desTexture, mapping, false);
            if (name != null)
            {
                fontsBase.Add(name, font);
            }
            else
            {
                defaultFont = font;
            }
            return font;
        }

        public static void SetDefault(Font font)
        {
            defaultFont = font;
        }
    }
}
