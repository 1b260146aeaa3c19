/*
 * A PictureBox whose OnPaint draws one of eight layouts, chosen by the public type field, in place
 * of the base drawing. Callers set Image, text, fontName, fontSize and type before the control
 * first paints. Modes other than 3 read Image without a null check, and modes 0 and 4 to 7 also
 * draw text. Mouse enter and leave flip isMoveIn and invalidate the control, so the next paint
 * switches to the hover image or brush. Mode 3 draws a six-row label and value panel from
 * languageBase and infoValues. As it does so, it stores scheduleBox and targetBox, which the two
 * get...Info methods copy out to callers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace PrilaNor._0
{
    class PictureBoxClass : PictureBox
    {
        /// <summary>
        /// Modes 0 and 4 to 7 draw this; wrapping splits it on single spaces, so each word is
        /// measured and placed separately.
        /// </summary>
        public string text;
        public string fontName;
        public int fontSize;
        /// <summary>
        /// Selects the layout in OnPaint, from 0 to 7; any other value draws nothing there, since
        /// base.OnPaint is not called.
        /// </summary>
        public int type;
        /// <summary>
        /// Scratch position that each mode overwrites while drawing; it carries no meaning between
        /// paints.
        /// </summary>
        public Point textPos;
        /// <summary>
        /// Read only for wrapped lines in mode 6; the single-line path of mode 6 draws in black.
        /// </summary>
        public Color fontColor;
        /// <summary>
        /// Mode 3 values by row: file count, file size as an Int64 string, encryption and compress
        /// flags compared with "YES", and schedule text.
        /// </summary>
        public List<string> infoValues;
        /// <summary>
        /// Supplies the translated row labels and Yes/No words for mode 3; its language field also
        /// sets extra spacing for values 0 and 4.
        /// </summary>
        public Language languageBase;
        public Rectangle scheduleBox;
        public Rectangle targetBox;
        /// <summary>
        /// True while the pointer is over the control; every mode except 2, 3 and 6 uses it to
        /// choose its image or text brush.
        /// </summary>
        bool isMoveIn;

        /// <summary>
        /// Light brush for hovered text in modes 0, 4 and 5, and for mode 0 text when the control
        /// is disabled; bMoveOut is used only for mode 0 text otherwise.
        /// </summary>
        public SolidBrush bMoveIn = new SolidBrush(Color.FromArgb(173, 228, 251));
        public SolidBrush bMoveOut = new SolidBrush(Color.FromArgb(39, 170, 225));

        public PictureBoxClass()
        {
            BackColor = Color.Transparent;
        }
        protected override void OnPaint(PaintEventArgs e)
        {
            if (type == 0)
            {
                // Mode 0 centres the image horizontally at the top and stacks the words of text
                // beneath it.
                e.Graphics.DrawImage(Image, (this.Size.Width - Image.Size.Width) / 2, 0);                              //structure/button
                // This second Graphics is used only for MeasureString and is disposed at the end
                // of the branch; drawing itself goes through e.Graphics.
                Graphics g = CreateGraphics();
                Font font = new Font(fontName, fontSize);
                string[] strList = text.Split(' ');
                int y = Image.Height;
                for (int i = 0; i < strList.Length; i++)
                {
                    SizeF size = g.MeasureString(strList[i], font);
                    // Each word is centred on its own: with a control 100 wide and a word
                    // measuring 40, X = 30.
                    textPos.X = (this.Width - System.Convert.ToInt16(size.Width)) / 2;
                    textPos.Y = y;
                    if (isMoveIn || !this.Enabled) e.Graphics.DrawString(strList[i], font, bMoveIn, textPos);
                    else e.Graphics.DrawString(strList[i], font, bMoveOut, textPos);
                    // Each word takes a new line one font height lower, however short it is.
                    y += font.Height;
                }
                g.Dispose();
            }
            else if (type == 1)                                                //structure/ScrList
            {
                // Modes 1, 2 and 7 resize the control to the image during paint, so any size set
                // by the layout is overridden.
                this.Size = Image.Size;

                // Image serves as the hover picture and InitialImage as the normal one, so both
                // must be set for this mode.
                if (isMoveIn) e.Graphics.DrawImage(Image, 0, 0);
                else e.Graphics.DrawImage(InitialImage, 0, 0);
            }
            else if (type == 2)                                                //structure/stBackground
            {
                this.Size = Image.Size;
                e.Graphics.DrawImage(Image, 0, 0);
            }
            else if (type == 3)                                                    //more information's textbox
            {
                if (Image != null)
                {
                    this.Size = Image.Size;
                    e.Graphics.DrawImage(Image, 0, 0);
                }
                // Labels are drawn in bold, while the value's X offset comes from measuring the
                // label in the regular font.
                Font fNorm = new Font(fontName, fontSize);
                Font fBold = new Font(fontName, fontSize, FontStyle.Bold);
                // These are lookup keys passed to ReadString, not the text that is shown.
                string[] names = { "File count", "File size", "Encryption", "Compress", "Schedule", "Destination" };
                // Rows start at Y = 10 and move down 20 each, so file count through schedule land
                // at 10, 30, 50, 70 and 90.
                textPos.Y = 10;
                for (int i = 0; i < 6; i++)
                {
                    textPos.X = 10;
                    string name = languageBase.ReadString(names[i], true);
                    name = name + " : ";
                    e.Graphics.DrawString(name, fBold, Brushes.Black, textPos);
                    Graphics g = CreateGraphics();
                    SizeF size = g.MeasureString(name, fNorm);
                    textPos.X = textPos.X + System.Convert.ToInt16(size.Width);
                    // Languages 0 and 4 leave an extra 10 pixels between label and value, and
                    // Spanish adds 2 more on the first row.
                    if (languageBase.language == 0 || languageBase.language == 4)
                    {
                        textPos.X += 10;
                    }
                    // A non-empty infoValues must hold at least five entries, since indices 0 to 4 are
                    // read; index 5 is never read.
                    if (infoValues != null && infoValues.Count > 0)
                    {
                        switch (i)
                        {
                            case 0:
                                if (languageBase.language == 4)                                    // Espanol
                                {
                                    textPos.X += 2;
                                }
                                e.Graphics.DrawString(infoValues[i], fNorm, Brushes.Black, textPos);
                                break;
                            case 1:
                                // Convert.ToInt64 throws if this entry is not a whole number,
                                // which stops the rest of the panel from drawing.
                                Int64 filesize = System.Convert.ToInt64(infoValues[1]);
                                e.Graphics.DrawString(PublicLibrary.FormatFileSize(filesize), fNorm, Brushes.Black, textPos);
                                break;
                            case 2:
                            case 3:
                                // The comparison is case-sensitive, so anything other than exactly
                                // "YES", including "yes", shows the translated No.
                                e.Graphics.DrawString(infoValues[i] == "YES" ? languageBase.ReadString("Yes", true) : languageBase.ReadString("No", true), fNorm, Brushes.Black, textPos);
                                break;
                            case 4:
                                e.Graphics.DrawString(infoValues[i], fNorm, Brushes.Black, textPos);
                                textPos.X = 10;
                                textPos.Y += 20;
                                // From the schedule row at Y = 90 the extra 20 gives Y = 110 here;
                                // the box has zero height and spans the width less 10 on each
                                // side.
                                scheduleBox = new Rectangle(10, textPos.Y, this.Size.Width - 20, 0);
                                textPos.Y += 10;
                                break;
                            case 5:
                                textPos.Y += 20;
                                // From the destination row at Y = 140 this gives Y = 160; like
                                // scheduleBox it has zero height, so only its position and width
                                // carry meaning.
                                targetBox = new Rectangle(10, textPos.Y, this.Size.Width - 20, 0);
                                break;
                        }
                        textPos.Y += 20;

                    }
                    else
                    {
                        // The extra 30 keeps the destination label at Y = 140 whether or not infoValues
                        // has data, matching the 20 + 10 added by case 4.
                        if(i == 4)
                        {
                            textPos.Y += 30;
                        }
                        textPos.Y += 20;
                    }
                    g.Dispose();
                }

            }
            else if (type == 4)                                        //Management buttons
            {
                // Mode 4 centres the image vertically at the left edge, and text goes to its right
                // in a column Image width plus 10 narrower than the control.
                e.Graphics.DrawImage(Image, 0, (this.Size.Height - Image.Size.Height) / 2);//structure/btn_get_archive_info
                Graphics g = CreateGraphics();
                Font font = new Font(fontName, fontSize);
                SizeF size = g.MeasureString(text, font);
                // Greedy word wrap: each word is appended to a trial line, and when the trial line
                // exceeds the column the current line is pushed and the word starts a new one. A
                // word wider than the column still gets a line of its own and is never broken.
                if(size.Width > (this.Size.Width - Image.Size.Width - 10))
                {
                    string[] strList = text.Split(' ');
                    List<string> lines = new List<string>();
                    string line="";
                    string candidate="";
                    for (int i = 0; i < strList.Length; i++)
                    {
                        // The space is added before the overflow test, so a pushed line keeps that
                        // trailing space.
                        if (line.Length != 0) line += ' ';
                        candidate = line;
                        candidate += strList[i];
                        size = g.MeasureString(candidate, font);
                        if (size.Width > (this.Size.Width - Image.Size.Width - 10))
                        {
                            // When the first word already overflows, line is empty, so no blank
                            // line is added.
                            if (line.Length != 0) lines.Add(line);
                            line = strList[i];
                        }
                        else
                        {
                            line += strList[i];
                        }
                    }
                    if (line.Length != 0) lines.Add(line);
                    // The block of lines is centred vertically: height 60, font height 15 and two
                    // lines give y = (60 - 30) / 2 = 15.
                    int y = (this.Size.Height - (font.Height*lines.Count)) / 2;

                    for (int i = 0; i < lines.Count; i++)
                    {
                        size = g.MeasureString(lines[i], font);
                        textPos.X = Image.Size.Width+10;
                        textPos.Y = y;
                        if (isMoveIn) e.Graphics.DrawString(lines[i], font, bMoveIn, textPos);
                        else e.Graphics.DrawString(lines[i], font, new SolidBrush(Color.Black), textPos);
                        y += font.Height;
                        
                    }
                }
                else{
                    textPos.X = Image.Size.Width+10;
                    textPos.Y = (this.Size.Height - font.Height) / 2;
                    if (isMoveIn) e.Graphics.DrawString(text, font, bMoveIn, textPos);
                    else e.Graphics.DrawString(text, font, new SolidBrush(Color.Black), textPos);
                }
                g.Dispose();
            }
            else if (type == 5)                                        //Button "Return"
            {
                // Mode 5 centres the image at the top and puts the text 20 pixels below it.
                e.Graphics.DrawImage(Image, (this.Size.Width - Image.Size.Width) / 2, 0);         //structure/GetArchive/btn_return
                Graphics g = CreateGraphics();
                Font font = new Font(fontName, fontSize);
                SizeF size = g.MeasureString(text, font);
                // The decision to wrap uses the width minus the image and 10, while lines are then
                // filled up to the control width minus 10 and drawn left-aligned at X = 0, 5
                // pixels apart.
                if (size.Width > (this.Size.Width - Image.Size.Width - 10))
                {
                    string[] strList = text.Split(' ');
                    List<string> lines = new List<string>();
                    string line = "";
                    string candidate = "";
                    for (int i = 0; i < strList.Length; i++)
                    {
                        if (line.Length != 0) line += ' ';
                        candidate = line;
                        candidate += strList[i];
                        size = g.MeasureString(candidate, font);
                        if (size.Width > (this.Size.Width - 10))
                        {
                            if (line.Length != 0) lines.Add(line);
                            line = strList[i];
                        }
                        else
                        {
                            line += strList[i];
                        }
                    }
                    if (line.Length != 0) lines.Add(line);
                    int y = Image.Height + 20;

                    for (int i = 0; i < lines.Count; i++)
                    {
                        size = g.MeasureString(lines[i], font);
                        textPos.X = 0;
                        textPos.Y = y;
                        if (isMoveIn) e.Graphics.DrawString(lines[i], font, bMoveIn, textPos);
                        else e.Graphics.DrawString(lines[i], font, new SolidBrush(Color.Black), textPos);
                        y += font.Height + 5;
                    }
                }
                else
                {
                    // A single line is centred over the image width rather than the control width.
                    textPos.X = (Image.Size.Width - System.Convert.ToInt16(size.Width)) / 2;
                    textPos.Y = Image.Height + 20;
                    if (isMoveIn) e.Graphics.DrawString(text, font, bMoveIn, textPos);
                    else e.Graphics.DrawString(text, font, new SolidBrush(Color.Black), textPos);
                }
                g.Dispose();
            }
            else if (type == 6)                                            //general button upper image
            {
                // Mode 6 draws the text over an image that sets the control's size; wrapped lines
                // start at X = 5 in fontColor and are spaced font height plus 5.
                this.Size = Image.Size;
                e.Graphics.DrawImage(Image, 0, 0);
                Graphics g = CreateGraphics();
                Font font = new Font(fontName, fontSize);
                SizeF size = g.MeasureString(text, font);
                if (size.Width > (this.Size.Width - 10))
                {
                    string[] strList = text.Split(' ');
                    List<string> lines = new List<string>();
                    string line = "";
                    string candidate = "";
                    for (int i = 0; i < strList.Length; i++)
                    {
                        if (line.Length != 0) line += ' ';
                        candidate = line;
                        candidate += strList[i];
                        size = g.MeasureString(candidate, font);
                        if (size.Width > (this.Size.Width - 10))
                        {
                            if (line.Length != 0) lines.Add(line);
                            line = strList[i];
                        }
                        else
                        {
                            line += strList[i];
                        }
                    }
                    if (line.Length != 0) lines.Add(line);
                    // This start leaves one extra font height out of the centring, which raises
                    // the block: image 100 high, font height 20 and two lines give y = (100 - 40 -
                    // 20) / 2 = 20.
                    int y = (Image.Height - lines.Count * font.Height - font.Height) / 2;

                    for (int i = 0; i < lines.Count; i++)
                    {
                        size = g.MeasureString(lines[i], font);
                        textPos.X = 5;
                        textPos.Y = y;
                        e.Graphics.DrawString(lines[i], font, new SolidBrush(fontColor), textPos);
                        y += font.Height + 5;
                    }
                }
                else
                {
                    textPos.X = (Image.Size.Width - System.Convert.ToInt16(size.Width)) / 2;
                    textPos.Y = (Image.Height - font.Height) / 2;
                    e.Graphics.DrawString(text, font, new SolidBrush(Color.Black), textPos);
                }
                g.Dispose();
            }
            else if (type == 7)                                                //General button background image
            {
                // Mode 7 swaps between Image on hover and InitialImage otherwise, and draws the
                // text white on hover and black otherwise.
                this.Size = Image.Size;

                if (isMoveIn) e.Graphics.DrawImage(Image, 0, 0);
                else e.Graphics.DrawImage(InitialImage, 0, 0);

                Graphics g = CreateGraphics();
                Font font = new Font(fontName, fontSize);
                SizeF size = g.MeasureString(text, font);
                if (size.Width > (this.Size.Width - 10))
                {
                    string[] strList = text.Split(' ');
                    List<string> lines = new List<string>();
                    string line = "";
                    string candidate = "";
                    for (int i = 0; i < strList.Length; i++)
                    {
                        if (line.Length != 0) line += ' ';
                        candidate = line;
                        candidate += strList[i];
                        size = g.MeasureString(candidate, font);
                        if (size.Width > (this.Size.Width - 10))
                        {
                            if (line.Length != 0) lines.Add(line);
                            line = strList[i];
                        }
                        else
                        {
                            line += strList[i];
                        }
                    }
                    if (line.Length != 0) lines.Add(line);
                    int y = (Image.Height - lines.Count * font.Height) / 2;

                    for (int i = 0; i < lines.Count; i++)
                    {
                        size = g.MeasureString(lines[i], font);
                        textPos.X = (Image.Size.Width - System.Convert.ToInt16(size.Width)) / 2;
                        textPos.Y = y;
                        if (isMoveIn) e.Graphics.DrawString(lines[i], font, new SolidBrush(Color.White), textPos);
                        else e.Graphics.DrawString(lines[i], font, new SolidBrush(Color.Black), textPos);
                        y += font.Height;
                    }

                }
                else
                {
                    textPos.X = (Image.Size.Width - System.Convert.ToInt16(size.Width)) / 2;
                    textPos.Y = (Image.Height - font.Height) / 2;
                    if (isMoveIn) e.Graphics.DrawString(text, font, new SolidBrush(Color.White), textPos);
                    else e.Graphics.DrawString(text, font, new SolidBrush(Color.Black), textPos);
                }

                g.Dispose();
            }

        }

        protected override void OnMouseEnter(EventArgs e)
        {
            isMoveIn = true;
            // Redrawing the whole client area makes OnPaint run again with the new hover state.
            this.Invalidate(this.ClientRectangle);
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            isMoveIn = false;
            this.Invalidate(this.ClientRectangle);
        }

        /// <summary>
        /// Both boxes hold what the last mode 3 paint with data computed. Before that, or when
        /// infoValues is empty, they keep their earlier value, initially an empty Rectangle.
        /// </summary>
        public void getScheduleBoxInfo(ref Rectangle box)
        {
            box = scheduleBox;
        }
        public void getTargetBoxInfo(ref Rectangle box)
        {
            box = targetBox;
        }
    
    }
}
