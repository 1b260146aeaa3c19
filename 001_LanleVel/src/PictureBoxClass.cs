/*
 * Turns a PictureBox into an image button with a centred, word-wrapped caption and a hover state.
 * Entering and leaving the control flip isMoveIn and invalidate it. OnPaint then draws Image with
 * a white caption while hovered, or InitialImage with a black caption otherwise. text, fontName,
 * fontSize and both images must be set before the first paint, since OnPaint reads all of them.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;

namespace LanleVel
{
    class PictureBoxClass : PictureBox
    {
        public string text;
        public string fontName;
        public int fontSize;
        public Point textPos;
        /// <summary>
        /// True only while the pointer is over the control; it selects both the image and the
        /// caption colour.
        /// </summary>
        private bool isMoveIn;

        public SolidBrush bMoveIn = new SolidBrush(Color.FromArgb(173, 228, 251));
        public SolidBrush bMoveOut = new SolidBrush(Color.FromArgb(39, 170, 225));

        public PictureBoxClass() 
        {
            this.BackColor = Color.Transparent;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            // The control takes its image's size on every paint, so code that reads Size before
            // the first paint sees the default PictureBox size.
            this.Size = this.Image.Size;

            if (isMoveIn)
            {
                e.Graphics.DrawImage(this.Image, 0, 0);
            }
            else
            {
                e.Graphics.DrawImage(this.InitialImage, 0, 0);
            }

            Graphics g = this.CreateGraphics();
            Font font = new Font(fontName, fontSize);
            SizeF size = g.MeasureString(this.text, font);

            // Text wraps once it is wider than the control minus a 10-pixel allowance.
            if (size.Width > (this.Size.Width - 10))
            {
                // Greedy wrap on spaces. Each word is appended to the current line while the
                // measured line still fits. Otherwise the current line is pushed, together with
                // the trailing space already added, and the word starts a new line. For "Please
                // enter a password", if "Please enter a" overflows, the first line is "Please
                // enter " and the next line starts at "a". A single word wider than the limit
                // still gets a line of its own.
                string[] strArray = this.text.Split(' ');

                List<string> textList = new List<string>();
                string str = "";
                string strCanAdd = "";

                for (int i = 0; i < strArray.Length; i++)
                {
                    if (str.Length != 0)
                    {
                        str += ' ';
                    }

                    strCanAdd = str;
                    strCanAdd += strArray[i];

                    size = g.MeasureString(strCanAdd, font);

                    if (size.Width > (this.Size.Width - 10))
                    {
                        if (str.Length != 0)
                        {
                            textList.Add(str);
                        }
                        str = strArray[i];
                    }
                    else
                    {
                        str += strArray[i];
                    }
                }

                if (str.Length != 0)
                {
                    textList.Add(str);
                }

                // Vertically centres the block using integer division. For example, with a
                // 40-pixel image and two 15-pixel lines, (40 - 30) / 2 = 5, so the lines start at
                // y = 5 and y = 20.
                int lineY = ((this.Image.Height - (textList.Count * font.Height)) / 2);

                for (int j = 0; j < textList.Count; j++)
                {
                    size = g.MeasureString(textList[j], font);
                    // Each line is centred on its own measured width, which Convert.ToInt16 rounds
                    // to the nearest pixel.
                    textPos.X = (this.Image.Size.Width - Convert.ToInt16(size.Width)) / 2;
                    textPos.Y = lineY;
                    if (isMoveIn)
                    {
                        e.Graphics.DrawString(textList[j], font, Brushes.White, textPos);
                    }
                    else
                    {
                        e.Graphics.DrawString(textList[j], font, Brushes.Black, textPos);
                    }
                    lineY += font.Height;
                }
            }
            else
            {
                textPos.X = (this.Image.Size.Width - Convert.ToInt16(size.Width)) / 2;
                // For a single line, the text is centred vertically by the font height alone.
                textPos.Y = (this.Image.Height - font.Height) / 2;
                if (isMoveIn)
                {
                    e.Graphics.DrawString(this.text, font, Brushes.White, textPos);
                }
                else
                {
                    e.Graphics.DrawString(this.text, font, Brushes.Black, textPos);
                }
            }
            g.Dispose();
            font.Dispose();
        }

        protected override void OnMouseEnter(EventArgs e)
        {
            isMoveIn = true;
            // Invalidating queues OnPaint, which then switches to the hover image and the white
            // caption.
            this.Invalidate(this.ClientRectangle);
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            isMoveIn = false;
            this.Invalidate(this.ClientRectangle);
        }
    }
}
