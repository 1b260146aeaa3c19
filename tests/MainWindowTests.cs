/*
 * Opens the main window and pumps messages until its settings part shows or twenty seconds pass.
 * It then checks, by reflection, that all five function parts and the info panel are visible, that
 * the info box has an image and that the backup part has a caption.
 */
using System;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using PrilaNor._0;
using Xunit;

namespace Tests
{
    public class MainWindowTests
    {
        /// <summary>
        /// Reads a private MainForm field by name as a Control; an unknown name makes GetField
        /// return null, and the call then throws.
        /// </summary>
        static Control Part(Form form, string name)
        {
            return (Control)typeof(MainForm).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
        }

        [Fact]
        public void MainWindowShowsTheFiveFunctionsAndTheLastBackupPanel()
        {
            MainForm form = new MainForm(new string[0]);
            try
            {
                form.Show();
                string[] functions = { "backup", "encryption", "favorite", "cloud", "setting" };
                DateTime end = DateTime.Now.AddSeconds(20);
                while (!Part(form, "setting").Visible && DateTime.Now < end)
                {
                    Application.DoEvents();
                    Thread.Sleep(20);
                }
                foreach (string name in functions)
                    Assert.True(Part(form, name).Visible, name);
                Assert.True(Part(form, "pictureBox_info").Visible);
                Assert.NotNull(((PictureBox)Part(form, "info")).Image);
                // The caption is a public field named text on the backup part's own type.
                object caption = Part(form, "backup").GetType().GetField("text").GetValue(Part(form, "backup"));
                Assert.False(string.IsNullOrEmpty((string)caption));
            }
            finally
            {
                form.Close();
                form.Dispose();
            }
        }
    }
}
