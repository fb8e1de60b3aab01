/*
 * Drives the watcher form only through its named controls, with a fresh shown form and a unique
 * temp root per test, deleted on Dispose. Files and folders created on disk reach the list
 * asynchronously, so tests pump the message loop until the expected names appear. They then pump
 * another half second so that late or duplicate entries would show. Modal dialogs are answered by
 * a timer that fires inside the dialog's own message loop.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace FileSystemWatcherTest.Tests
{
    public class FileSystemWatcherTestFormTests : IDisposable
    {
        /// <summary>
        /// A fresh GUID per test instance keeps folders from colliding. The directory only exists
        /// once NewFolder runs, hence the Exists check in Dispose.
        /// </summary>
        string root = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
        FileSystemWatcherTestForm form = new FileSystemWatcherTestForm();

        public FileSystemWatcherTestFormTests()
        {
            // Showing the form creates the window handle that Invoke from other threads needs.
            form.Show();
        }

        public void Dispose()
        {
            form.Dispose();
            if (Directory.Exists(root))
            {
                Directory.Delete(root, true);
            }
        }

        TextBox Field => (TextBox)form.Controls["watchTextBox"];
        /// <summary>
        /// Copies the items into an array, so assertions see a fixed snapshot.
        /// </summary>
        string[] Listed => ((ListBox)form.Controls["copyListBox"]).Items.Cast<string>().ToArray();

        string NewFolder(string name) => Directory.CreateDirectory(Path.Combine(root, name)).FullName;

        void Click(string name) => ((Button)form.Controls[name]).PerformClick();

        void Watch(string folder)
        {
            Field.Text = folder;
            Click("watchFolderButton");
        }

        // Created names reach the list through Invoke on this thread, so pump while waiting.
        void PumpUntil(Func<bool> done, int milliseconds = 10000)
        {
            var watch = Stopwatch.StartNew();
            // Ends on success or on timeout without failing; the caller's assertion reports it.
            // With a condition that is never true, it simply waits the full time, such as 500 ms.
            while (!done() && watch.ElapsedMilliseconds < milliseconds)
            {
                Application.DoEvents();
                System.Threading.Thread.Sleep(10);
            }
        }

        // Dialogs are modal: a timer answers the one that the click opens from inside its loop.
        // Returns whether one opened.
        bool Answer(Action click, Action<Form> answer)
        {
            bool opened = false;
            using (var timer = new Timer { Interval = 200 })
            {
                timer.Tick += (s, e) =>
                {
                    // OpenForms is copied first, since it can change while dialogs open or close.
                    var dialog = Application.OpenForms.Cast<Form>().ToList().FirstOrDefault(f => f != form);
                    if (dialog == null) return;
                    // Stopping before answering keeps a later tick from answering twice.
                    timer.Stop();
                    opened = true;
                    answer(dialog);
                };
                timer.Start();
                // This call blocks until an opened dialog closes. If none opens, it returns at
                // once and opened stays false.
                click();
            }
            return opened;
        }

        void Browse(bool ok) => Answer(() => Click("directoryButton"), dialog =>
        {
            var tree = dialog.Controls.OfType<TreeView>().Single();
            // The Personal node is what the Browse test compares against the Personal special
            // folder.
            tree.SelectedNode = tree.Nodes[0].Nodes.Cast<TreeNode>().First(n => n.Text == "Personal");
            ((Button)(ok ? dialog.AcceptButton : dialog.CancelButton)).PerformClick();
        });

        [Fact]
        public void BrowsePutsTheChosenFolderInTheFieldAndCancelKeepsIt()
        {
            Field.Text = "typed";
            Browse(false);
            Assert.Equal("typed", Field.Text);

            Browse(true);
            Assert.Equal(Environment.GetFolderPath(Environment.SpecialFolder.Personal), Field.Text);
        }

        [Fact]
        public void WatchListsEveryFileAndFolderCreated()
        {
            string folder = NewFolder("watched");
            Watch(folder);
            File.WriteAllText(Path.Combine(folder, "a.txt"), "");
            File.WriteAllText(Path.Combine(folder, "b.log"), "");
            Directory.CreateDirectory(Path.Combine(folder, "sub"));
            PumpUntil(() => Listed.Length >= 3);
            // The extra wait lets a duplicate event surface before the exact comparison.
            PumpUntil(() => false, 500);

            Assert.Equal(new[] { "a.txt", "b.log", "sub" }, Listed.OrderBy(n => n));
        }

        [Fact]
        public void WatchingAgainListsOnceAndFollowsTheNewFolderOnly()
        {
            string first = NewFolder("first"), second = NewFolder("second");
            Watch(first);
            // A second Watch on the same folder must not produce two entries for once.txt.
            Click("watchFolderButton");
            File.WriteAllText(Path.Combine(first, "once.txt"), "");
            PumpUntil(() => Listed.Contains("once.txt"));

            Watch(second);
            File.WriteAllText(Path.Combine(second, "new.txt"), "");
            PumpUntil(() => Listed.Contains("new.txt"));
            // A file in the old folder must not appear after switching.
            File.WriteAllText(Path.Combine(first, "late.txt"), "");
            PumpUntil(() => false, 500);

            Assert.Equal(new[] { "once.txt", "new.txt" }, Listed);
        }

        [Fact]
        public void WatchingAMissingOrEmptiedFolderSaysWhyAndListsNothing()
        {
            Assert.True(Answer(() => Watch(Path.Combine(root, "missing")), dialog => dialog.Close()));

            Watch(NewFolder("watched"));
            // An empty path must also open an explanatory dialog and add nothing.
            Assert.True(Answer(() => Watch(""), dialog => dialog.Close()));
            Assert.Empty(Listed);
        }
    }
}
