/*
 * A light-blue flow panel that shows a number as its label and, once the control is created, adds
 * a delete button after it; clicking that button disposes the whole panel.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace PrilaNor._0
{
    public class CustomPanelBox : FlowLayoutPanel
    {
        private const Int32 gap = 3;

        public Button buttonInside = new Button();
        public Label label = new Label();

        public CustomPanelBox(int label_text)
        {
            this.BackColor = Color.LightSkyBlue;
            this.BorderStyle = BorderStyle.None;

            // Tab order follows the number shown, so panels built from 1, 2, 3 tab in that order.
            this.TabIndex = label_text;

            this.Controls.Add(label);
            label.AutoSize = true;
            label.Text = label_text.ToString();
            label.Location = new Point(1, 1);
            label.ForeColor = Color.Black;
            label.Margin = new Padding(1,3,1,3);

            // The starting size is just the label's; AutoSize, turned on after the button is
            // added, lets the panel grow to fit both.
            this.Size = new System.Drawing.Size(label.Width, label.Height);
        }

        protected override void OnControlAdded(ControlEventArgs e)
        {
            
        }
        protected override void OnCreateControl()
        {
            buttonInside.ForeColor = Color.Black;
            // The button is square, with its side taken from the panel's current height, which is
            // the label height set in the constructor.
            buttonInside.Size = new Size(this.Height, this.Height);
            buttonInside.Margin = new Padding(1, 3, 3, 3);
            buttonInside.FlatStyle = FlatStyle.Flat;
            buttonInside.BackgroundImage = Properties.Resources.DropBox_delete;
            buttonInside.BackgroundImageLayout = ImageLayout.Zoom;
            buttonInside.Click += buttonInside_Click;
            this.Controls.Add(buttonInside);

            this.AutoSize = true;
        }
        void buttonInside_Click(object sender, EventArgs e)
        {
            // Disposing the panel removes it from its parent's controls and disposes the label and
            // button with it.
            Dispose();
        }
    }
}
