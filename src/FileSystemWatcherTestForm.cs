/*
 * Lets the user pick a folder, watch it, and list the names of files created in it. The browse
 * button only fills the text box; the watch button points the one shared watcher at that text and
 * subscribes the creation handler. Created events arrive off the UI thread and are marshalled back
 * with Invoke before the list is touched.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace FileSystemWatcherTest
{
    public class FileSystemWatcherTestForm : Form
    {
        /// <summary>
        /// One watcher serves every watch request; setting Path again retargets it.
        /// </summary>
        FileSystemWatcher fsw = new FileSystemWatcher();

        public FileSystemWatcherTestForm()
        {
            InitializeComponent();
        }

        private void directoryButton_Click(object sender, EventArgs e)
        {
            FolderBrowserDialog d = new FolderBrowserDialog();

            if (d.ShowDialog() == DialogResult.OK)
            {
                watchTextBox.Text = d.SelectedPath;
            }
        }

        private void watchFolderButton_Click(object sender, EventArgs e)
        {
            // An empty or missing directory makes this setter throw; say why and keep the old watch.
            try
            {
                fsw.Path = watchTextBox.Text;
            }
            catch (ArgumentException ex)
            {
                MessageBox.Show(ex.Message);
                return;
            }
            fsw.EnableRaisingEvents = true;
            // Removing before adding keeps a single subscription, so repeated clicks don't list
            // each new file more than once.
            fsw.Created -= Fsw_Created;
            fsw.Created += Fsw_Created;
        }

        private void Fsw_Created(object sender, FileSystemEventArgs e)
        {
            try
            {
                // Invoke runs the list update on the UI thread, since the watcher raises events on
                // another thread.
                this.Invoke(new MethodInvoker(() =>
                {
                    copyListBox.Items.Add(e.Name);
                }));
            }
            catch (Exception)
            {

            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            // The watcher is not in components, so it must be disposed here separately.
            if (disposing)
            {
                fsw.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.label1 = new System.Windows.Forms.Label();
            this.watchTextBox = new System.Windows.Forms.TextBox();
            this.directoryButton = new System.Windows.Forms.Button();
            this.copyListBox = new System.Windows.Forms.ListBox();
            this.watchFolderButton = new System.Windows.Forms.Button();
            this.SuspendLayout();

            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(12, 20);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(93, 12);
            this.label1.TabIndex = 0;
            this.label1.Text = "Watch Directory";
            this.watchTextBox.Location = new System.Drawing.Point(110, 16);
            this.watchTextBox.Name = "watchTextBox";
            this.watchTextBox.Size = new System.Drawing.Size(219, 21);
            this.watchTextBox.TabIndex = 1;
            this.directoryButton.Location = new System.Drawing.Point(335, 15);
            this.directoryButton.Name = "directoryButton";
            this.directoryButton.Size = new System.Drawing.Size(27, 23);
            this.directoryButton.TabIndex = 2;
            this.directoryButton.Text = "..";
            this.directoryButton.UseVisualStyleBackColor = true;
            this.directoryButton.Click += new System.EventHandler(this.directoryButton_Click);
            this.copyListBox.FormattingEnabled = true;
            this.copyListBox.ItemHeight = 12;
            this.copyListBox.Location = new System.Drawing.Point(12, 84);
            this.copyListBox.Name = "copyListBox";
            this.copyListBox.Size = new System.Drawing.Size(349, 220);
            this.copyListBox.TabIndex = 6;
            this.watchFolderButton.Location = new System.Drawing.Point(12, 55);
            this.watchFolderButton.Name = "watchFolderButton";
            this.watchFolderButton.Size = new System.Drawing.Size(106, 23);
            this.watchFolderButton.TabIndex = 7;
            this.watchFolderButton.Text = "Watch Folder";
            this.watchFolderButton.UseVisualStyleBackColor = true;
            this.watchFolderButton.Click += new System.EventHandler(watchFolderButton_Click);

            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 12F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(375, 316);
            this.Controls.Add(this.watchFolderButton);
            this.Controls.Add(this.copyListBox);
            this.Controls.Add(this.directoryButton);
            this.Controls.Add(this.watchTextBox);
            this.Controls.Add(this.label1);
            this.Name = "FileSystemWatcherTestForm";
            this.Text = "FileSystemWatcherTest";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox watchTextBox;
        private System.Windows.Forms.Button directoryButton;
        private System.Windows.Forms.ListBox copyListBox;
        private System.Windows.Forms.Button watchFolderButton;
        private System.ComponentModel.IContainer components = null;
    }
}
