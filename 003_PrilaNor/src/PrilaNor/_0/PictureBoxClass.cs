/*
 * Draws a transparent picture box in one of eight layouts chosen by the type field: image buttons
 * with centred or word-wrapped captions, hover image swaps, and a six-row backup info panel.
 * Callers set the public fields (text, fontName, fontSize, images, type, and for the panel also
 * infoValues and languageBase) before the control paints. Mouse enter and leave flip a private hover
 * flag and repaint, and OnPaint reads that flag to pick brushes or swap images. While painting the
 * panel it records two zero-height rectangles, which callers read back through getScheduleBoxInfo
 * and getTargetBoxInfo.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace PrilaNor._0
{
    class PictureBoxClass : PictureBox
    {
        /// <summary>
        /// Caption drawn by types 0 and 4 to 7. Types 4 to 7 wrap it on single spaces, while type 0
        /// puts every word on its own line.
        /// </summary>
        public string text;
        public string fontName;
        public int fontSize;
        /// <summary>
        /// Selects the layout in OnPaint, from 0 to 7. Any other value paints nothing at all.
        /// </summary>
        public int type;
        /// <summary>
        /// Scratch position overwritten before each draw call in OnPaint. Afterwards it only holds
        /// the last text origin used.
        /// </summary>
        public Point textPos;
        /// <summary>
        /// Read only by the wrapped-text path of type 6.
        /// </summary>
        public Color fontColor;
        /// <summary>
        /// Values for the type 3 panel rows, by index: 0 is the file count shown as is, 1 is a byte
        /// count parsed as Int64, 2 and 3 are compared with YES, and 4 is the schedule text. When
        /// null or empty, only the labels are drawn; otherwise indices 0 to 4 must exist.
        /// </summary>
        public List<string> infoValues;
        /// <summary>
        /// Supplies the localized labels for type 3 and must be set before that type paints.
        /// </summary>
        public Language languageBase;
        /// <summary>
        /// Light brush for hover text in types 0, 4 and 5; type 0 also uses it when the control is
        /// disabled. The darker bMoveOut is used only by type 0 otherwise.
        /// </summary>
        public SolidBrush bMoveIn = new SolidBrush(Color.FromArgb(0xAD, 0xE4, 0xFB));
        public SolidBrush bMoveOut = new SolidBrush(Color.FromArgb(0x27, 0xAA, 0xE1));
        /// <summary>
        /// Zero-height rectangles spanning the panel width less a 10 px margin on each side. They
        /// are set only while type 3 paints with infoValues values and stay empty until then.
        /// </summary>
        public Rectangle scheduleBox;
        public Rectangle targetBox;
        /// <summary>
        /// True while the mouse is over the control; read by types 0, 1, 4, 5 and 7.
        /// </summary>
        bool isMoveIn = false;

        public PictureBoxClass()
        : base()
        {
            // Transparent, so the parent's background shows around the images and text.
            BackColor = Color.Transparent;

        }

        /// <summary>
        /// Draws everything itself without calling base.OnPaint, so the PictureBox's own image
        /// drawing and its Paint event handlers don't run. Every branch uses Image without a check,
        /// except types 3 and 4, which test it for null. Types 1 and 7 also need InitialImage.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {

            if (type == 0)
            {
                // The image is centred horizontally at the top, and the caption words stack
                // beneath it starting at the image height.
                e.Graphics.DrawImage(Image, (Size.Width - Image.Size.Width) / 2, 0);
                Graphics g = this.CreateGraphics();
                Font font = new Font(fontName, fontSize);
                // Every space-separated word gets its own centred line, so "Start backup" becomes
                // two lines.
                string[] strs = text.Split(' ');
                int y = Image.Height;
                for (int i = 0; i < strs.Length; ++i)
                {
                    SizeF size = g.MeasureString(strs[i], font);
                    // Centres each word: in a 100 px wide control, a 40 px word starts at x 30.
                    textPos.X = (Width - Convert.ToInt16(size.Width)) / 2;
                    textPos.Y = y;
                    // The light brush marks both hover and disabled states; otherwise the darker
                    // brush is used.
                    if (isMoveIn || !Enabled)
                        e.Graphics.DrawString(strs[i], font, bMoveIn, textPos);
                    else
                        e.Graphics.DrawString(strs[i], font, bMoveOut, textPos);

                    y += font.Height;
                }
                g.Dispose();
            }
            else if (type == 1)
            {
                // Resizes the control to Image on every paint, so InitialImage is shown within
                // Image's bounds when the mouse is not over the control.
                Size = Image.Size;
                if (isMoveIn)
                    e.Graphics.DrawImage(Image, 0, 0);
                else
                    e.Graphics.DrawImage(InitialImage, 0, 0);
            }
            else if (type == 2)
            {
                // Static image with no hover response.
                Size = Image.Size;
                e.Graphics.DrawImage(Image, 0, 0);
            }
            else if (type == 3)
            {
                if (Image != null)
                {
                    Size = Image.Size;
                    e.Graphics.DrawImage(Image, 0, 0);
                }
                // Labels are drawn bold but measured with the regular font to place the value that
                // follows them.
                Font fontNormal = new Font(fontName, fontSize);
                Font fontBold = new Font(fontName, fontSize, FontStyle.Bold);
                // Keys passed to ReadString. Their order fixes which infoValues index fills each row.
                string[] names = { "File count", "File size", "Encryption", "Compress", "Schedule", "Destination" };
                // Rows are 20 px apart starting at y 10, so rows 0 to 4 sit at 10, 30, 50, 70 and
                // 90. The schedule row adds 30 px more, putting the last row at 140 both with and
                // without infoValues.
                textPos.Y = 10;
                for (int i = 0; i < 6; ++i)
                {
                    textPos.X = 10;
                    string name = languageBase.ReadString(names[i], true);
                    name += " : ";
                    e.Graphics.DrawString(name, fontBold, Brushes.Black, textPos);
                    Graphics g = CreateGraphics();
                    SizeF size = g.MeasureString(name, fontNormal);
                    textPos.X += Convert.ToInt16(size.Width);
                    // Adds an extra 10 px gap after the label when the language is ko or ja; ja
                    // gets 2 px more on the file count row.
                    if (languageBase.language == Language.Type.ko || languageBase.language == Language.Type.ja)
                        textPos.X += 10;
                    if (infoValues != null && infoValues.Count > 0)
                    {
                        switch (i)
                        {
                            case 0:
                                {
                                    if (languageBase.language == Language.Type.ja)
                                        textPos.X += 2;
                                    e.Graphics.DrawString(infoValues[i], fontNormal, Brushes.Black, textPos);
                                    break;
                                }
                            case 1:
                                {
                                    // Convert.ToInt64 throws a FormatException if the entry isn't
                                    // a whole number. The parsed byte count is then formatted by
                                    // PublicLibrary.FormatFileSize.
                                    Int64 filesize = Convert.ToInt64(infoValues[1]);
                                    e.Graphics.DrawString(PublicLibrary.FormatFileSize(filesize), fontNormal, Brushes.Black, textPos);
                                    break;
                                }
                            case 2:
                            case 3:
                                {
                                    // Any value other than exactly YES, including lower-case yes,
                                    // shows the localized No.
                                    e.Graphics.DrawString(languageBase.ReadString(infoValues[i] == "YES" ? "Yes" : "No", true), fontNormal, Brushes.Black, textPos);
                                    break;
                                }
                            case 4:
                                {
                                    // After the schedule text, the row advances 20 px, records
                                    // scheduleBox there and adds 10 px more. Starting from y 90,
                                    // the box lands at 110 and the next row at 140.
                                    e.Graphics.DrawString(infoValues[i], fontNormal, Brushes.Black, textPos);
                                    textPos.X = 10;
                                    textPos.Y += 20;
                                    scheduleBox = new Rectangle(10, textPos.Y, Size.Width - 20, 0);
                                    textPos.Y += 10;
                                    break;
                                }
                            case 5:
                                {
                                    // No value is drawn for the destination row; only targetBox is
                                    // recorded 20 px below the label, which puts it at y 160 in
                                    // the trace above.
                                    textPos.Y += 20;
                                    targetBox = new Rectangle(10, textPos.Y, Size.Width - 20, 0);

                                    break;
                                }
                        }
                        textPos.Y += 20;
                    }
                    else
                    {
                        // Without values, the same extra 30 px after the schedule row keeps the
                        // destination label at 140.
                        if (i == 4)
                            textPos.Y += 30;
                        textPos.Y += 20;
                    }
                    g.Dispose();
                }
            }
            else if (type == 4)   //update block
            {
                // Update block. With an image, the image is centred vertically at the left and the
                // text sits 10 px to its right; without one, the text starts at x 78 and uses a
                // blue tone when not hovered.
                if (Image != null)
                {
                    e.Graphics.DrawImage(Image, 0, (Size.Height - Image.Size.Height) / 2);
                    Graphics g = this.CreateGraphics();
                    Font font = new Font(fontName, fontSize);
                    SizeF size = g.MeasureString(text, font);
                    // Wraps only when the whole caption is wider than the space to the right of
                    // the image.
                    if (size.Width > Size.Width - Image.Size.Width - 10)        //two line
                    {
                        string[] words = text.Split(' ');
                        List<string> lines = new List<string>();
                        string line = "";
                        string candidate = "";
                        // Greedy wrap: line holds the text being built, and each word is tried on
                        // it. If a word makes it too wide, line is committed with its
                        // trailing space and the word starts a new line. With room for "Back up"
                        // only, "Back up now" yields "Back up " and "now". A single word wider
                        // than the limit still gets a line of its own.
                        for (int i = 0; i < words.Length; ++i)
                        {
                            if (line.Length != 0)
                                line += ' ';
                            candidate = line;
                            candidate += words[i];
                            size = g.MeasureString(candidate, font);
                            if (size.Width > Size.Width - Image.Size.Width - 10)
                            {
                                if (line.Length != 0)
                                    lines.Add(line);
                                line = words[i];
                            }
                            else
                                line += words[i];
                        }
                        if (line.Length != 0)
                            lines.Add(line);

                        // Centres the block of lines vertically: in a 60 px high control with 15
                        // px lines, two lines start at y 15.
                        int y = (Size.Height - font.Height * lines.Count) / 2;
                        for (int i = 0; i < lines.Count; ++i)
                        {
                            size = g.MeasureString(lines[i], font);
                            textPos.X = Image.Size.Width + 10;
                            textPos.Y = y;
                            if (isMoveIn)
                                e.Graphics.DrawString(lines[i], font, bMoveIn, textPos);
                            else
                                e.Graphics.DrawString(lines[i], font, new SolidBrush(Color.Black), textPos);
                            y += font.Height;
                        }
                    }
                    else
                    {
                        textPos.X = Image.Size.Width + 10;
                        textPos.Y = (Size.Height - font.Height) / 2;
                        if (isMoveIn)
                            e.Graphics.DrawString(text, font, bMoveIn, textPos);
                        else
                            e.Graphics.DrawString(text, font, new SolidBrush(Color.Black), textPos);
                    }
                    g.Dispose();
                }
                else
                {
                    Graphics g = CreateGraphics();
                    Font font = new Font(fontName, fontSize);
                    SizeF size = g.MeasureString(text, font);
                    // The same wrap without an image, measured against the width right of x 78,
                    // where the lines are drawn.
                    if (size.Width > Size.Width - 78)    //two line
                    {
                        string[] words = text.Split(' ');
                        List<string> lines = new List<string>();
                        string line = "";
                        string candidate = "";
                        for (int i = 0; i < words.Length; ++i)
                        {
                            if (line.Length != 0)
                                line += ' ';
                            candidate = line;
                            candidate += words[i];
                            size = g.MeasureString(candidate, font);
                            if (size.Width > Size.Width - 78)
                            {
                                if (line.Length != 0)
                                    lines.Add(line);
                                line = words[i];
                            }
                            else
                                line += words[i];
                        }
                        if (line.Length != 0)
                            lines.Add(line);

                        int y = (Size.Height - font.Height * lines.Count) / 2;
                        for (int i = 0; i < lines.Count; ++i)
                        {
                            size = g.MeasureString(lines[i], font);
                            textPos.X = 78;
                            textPos.Y = y;
                            if (isMoveIn)
                                e.Graphics.DrawString(lines[i], font, bMoveIn, textPos);
                            else
                                e.Graphics.DrawString(lines[i], font, new SolidBrush(Color.FromArgb(0, 129, 179)), textPos);
                            y += font.Height;
                        }
                    }
                    else
                    {
                        textPos.X = 78;
                        textPos.Y = (Size.Height - font.Height) / 2;
                        if (isMoveIn)
                            e.Graphics.DrawString(text, font, bMoveIn, textPos);
                        else
                            e.Graphics.DrawString(text, font, new SolidBrush(Color.FromArgb(0, 129, 179)), textPos);
                    }
                    g.Dispose();
                }
            }
            else if (type == 5)
            {
                // Image centred at the top; the text starts 20 px below it.
                e.Graphics.DrawImage(Image, (Size.Width - Image.Size.Width) / 2, 0);
                Graphics g = this.CreateGraphics();
                Font font = new Font(fontName, fontSize);
                SizeF size = g.MeasureString(text, font);
                // The whole-caption test subtracts the image width, but each word is then fitted
                // against the control width less 10 px.
                if (size.Width > Size.Width - Image.Size.Width - 10)        //two line
                {
                    string[] words = text.Split(' ');
                    List<string> lines = new List<string>();
                    string line = "";
                    string candidate = "";
                    for (int i = 0; i < words.Length; ++i)
                    {
                        if (line.Length != 0)
                            line += ' ';
                        candidate = line;
                        candidate += words[i];
                        size = g.MeasureString(candidate, font);
                        if (size.Width > Size.Width - 10)
                        {
                            if (line.Length != 0)
                                lines.Add(line);
                            line = words[i];
                        }
                        else
                            line += words[i];
                    }
                    if (line.Length != 0)
                        lines.Add(line);

                    // Wrapped lines are left-aligned at x 0 and spaced 5 px more than the font
                    // height.
                    int y = Image.Height + 20;
                    for (int i = 0; i < lines.Count; ++i)
                    {
                        size = g.MeasureString(lines[i], font);
                        textPos.X = 0;
                        textPos.Y = y;
                        if (isMoveIn)
                            e.Graphics.DrawString(lines[i], font, bMoveIn, textPos);
                        else
                            e.Graphics.DrawString(lines[i], font, new SolidBrush(Color.Black), textPos);
                        y += font.Height + 5;
                    }
                }
                else
                {
                    // A single line is centred on the image width, not on the control width.
                    textPos.X = (Image.Size.Width - Convert.ToInt16(size.Width)) / 2;
                    textPos.Y = Image.Height + 20;
                    if (isMoveIn)
                        e.Graphics.DrawString(text, font, bMoveIn, textPos);
                    else
                        e.Graphics.DrawString(text, font, new SolidBrush(Color.Black), textPos);
                }
                g.Dispose();
            }
            else if (type == 6)
            {
                // The control resizes to the image. Wrapped lines start at x 5 in fontColor, while
                // a single line is centred in black.
                Size = Image.Size;
                e.Graphics.DrawImage(Image, 0, 0);
                Graphics g = this.CreateGraphics();
                Font font = new Font(fontName, fontSize);
                SizeF size = g.MeasureString(text, font);
                if (size.Width > Size.Width - 10)        //two line
                {
                    string[] words = text.Split(' ');
                    List<string> lines = new List<string>();
                    string line = "";
                    string candidate = "";
                    for (int i = 0; i < words.Length; ++i)
                    {
                        if (line.Length != 0)
                            line += ' ';
                        candidate = line;
                        candidate += words[i];
                        size = g.MeasureString(candidate, font);
                        if (size.Width > Size.Width - 10)
                        {
                            if (line.Length != 0)
                                lines.Add(line);
                            line = words[i];
                        }
                        else
                            line += words[i];
                    }
                    if (line.Length != 0)
                        lines.Add(line);

                    // Starts one line height above true centre: for a 100 px image, two 15 px
                    // lines start at y 27.
                    int y = (Image.Height - lines.Count * font.Height - font.Height) / 2;
                    for (int i = 0; i < lines.Count; ++i)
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
                    textPos.X = (Image.Size.Width - Convert.ToInt16(size.Width)) / 2;
                    textPos.Y = (Image.Height - font.Height) / 2;
                    e.Graphics.DrawString(text, font, new SolidBrush(Color.Black), textPos);
                }
                g.Dispose();
            }
            else if (type == 7)
            {
                // Swaps images on hover as in type 1, with text centred over the image: white on
                // hover, black otherwise.
                Size = Image.Size;
                if (isMoveIn)
                    e.Graphics.DrawImage(Image, 0, 0);
                else
                    e.Graphics.DrawImage(InitialImage, 0, 0);
                Graphics g = this.CreateGraphics();
                Font font = new Font(fontName, fontSize);
                SizeF size = g.MeasureString(text, font);
                if (size.Width > Size.Width - 10)        //two line
                {
                    string[] words = text.Split(' ');
                    List<string> lines = new List<string>();
                    string line = "";
                    string candidate = "";
                    for (int i = 0; i < words.Length; ++i)
                    {
                        if (line.Length != 0)
                            line += ' ';
                        candidate = line;
                        candidate += words[i];
                        size = g.MeasureString(candidate, font);
                        if (size.Width > Size.Width - 10)
                        {
                            if (line.Length != 0)
                                lines.Add(line);
                            line = words[i];
                        }
                        else
                            line += words[i];
                    }
                    if (line.Length != 0)
                        lines.Add(line);

                    int y = (Image.Height - lines.Count * font.Height) / 2;
                    for (int i = 0; i < lines.Count; ++i)
                    {
                        size = g.MeasureString(lines[i], font);
                        // Centres each wrapped line on its own measured width.
                        textPos.X = (Image.Size.Width - Convert.ToInt16(size.Width)) / 2;
                        textPos.Y = y;
                        if (isMoveIn)
                            e.Graphics.DrawString(lines[i], font, new SolidBrush(Color.White), textPos);
                        else
                            e.Graphics.DrawString(lines[i], font, new SolidBrush(Color.Black), textPos);
                        y += font.Height;
                    }
                }
                else
                {
                    textPos.X = (Image.Size.Width - Convert.ToInt16(size.Width)) / 2;
                    textPos.Y = (Image.Height - font.Height) / 2;
                    if (isMoveIn)
                        e.Graphics.DrawString(text, font, new SolidBrush(Color.White), textPos);
                    else
                        e.Graphics.DrawString(text, font, new SolidBrush(Color.Black), textPos);
                }
                g.Dispose();
            }
        }

        /// <summary>
        /// Sets the hover flag and repaints the whole client area, so OnPaint picks the hover
        /// brushes or images.
        /// </summary>
        protected override void OnMouseEnter(EventArgs e)
        {
            isMoveIn = true;
            Invalidate(ClientRectangle);
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            isMoveIn = false;
            Invalidate(ClientRectangle);
        }

        /// <summary>
        /// Copies the rectangle recorded by the last type 3 paint; it is empty before such a paint.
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
