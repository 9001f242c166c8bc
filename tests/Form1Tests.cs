/*
 * Tests Form1 by running a real instance on its own STA thread and playing a list of steps against
 * it. Each test gets a fresh temp directory as the working directory, with a root folder to
 * update, an update package folder and a bak folder for backups beneath it. Run plays one step per
 * timer tick while a second timer answers each new dialog with OK and records its caption. A step
 * that presses a button makes the next step wait for one more answered dialog. Afterwards the
 * tests check file contents in root and bak, the dialog captions, and that the form has enabled
 * its buttons again.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace LordaTo.Update.Client.Tests
{
    // Drives the real Form1 through its buttons, each test in its own working directory.
    public class Form1Tests : IDisposable
    {
        /// <summary>
        /// A random name under the temp folder keeps each test's files apart, and xUnit builds a
        /// new instance for every test.
        /// </summary>
        private readonly string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        /// <summary>
        /// root is the folder being updated, package is the default update folder, and bak is where
        /// the tests look for the backups the form writes.
        /// </summary>
        private readonly string root;
        private readonly string package;
        private readonly string bak;

        /// <summary>
        /// Only dir is created here; the other folders appear through Write or the form, so a test
        /// can assert that bak was never made.
        /// </summary>
        public Form1Tests()
        {
            root = Path.Combine(dir, "root");
            package = Path.Combine(dir, "update");
            bak = Path.Combine(dir, "bak");
            Directory.CreateDirectory(dir);
            // Load_DefaultsThePackageFolderToTheUpdateSubfolderWhenItExists expects the form's
            // default package path to be this directory, so it must be the working directory
            // before any form is built.
            Environment.CurrentDirectory = dir;
        }

        public void Dispose()
        {
            // Moves the working directory out of dir first, because on Windows the recursive
            // delete fails while dir is still the process's current directory.
            Environment.CurrentDirectory = Path.GetTempPath();
            Directory.Delete(dir, true);
        }

        /// <summary>
        /// Creates the parent folders, so a nested path such as root/bin/b.dll needs only one call.
        /// </summary>
        private static void Write(string path, string text)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, text);
        }

        private static string Read(string path)
        {
            return File.ReadAllText(path);
        }

        /// <summary>
        /// The package overwrites both root files and adds newdir/n.txt, which root lacks, so an
        /// update has exactly two files to back up and one new folder to create.
        /// </summary>
        private void MakeRootAndPackage()
        {
            Write(Path.Combine(root, "a.txt"), "old a");
            Write(Path.Combine(root, "bin", "b.dll"), "old b");
            Write(Path.Combine(package, "a.txt"), "new a");
            Write(Path.Combine(package, "bin", "b.dll"), "new b");
            Write(Path.Combine(package, "newdir", "n.txt"), "new n");
        }

        /// <summary>
        /// The string indexer searches only the form's direct children and returns null for an
        /// unknown name, so a wrong name fails later as a NullReferenceException in the step.
        /// </summary>
        private static Control Find(Form form, string name)
        {
            return form.Controls[name];
        }

        // Clicks a button that opens a dialog or starts a job that ends with a message.
        private static Func<Form1, bool> Press(string name)
        {
            // Returning true makes Run hold the next step until one more dialog has been answered.
            return form => { ((Button)Find(form, name)).PerformClick(); return true; };
        }

        private static Func<Form1, bool> Check(Action<Form1> check)
        {
            // Returning false lets the next step run on the following tick without waiting for a
            // dialog.
            return form => { check(form); return false; };
        }

        private static Func<Form1, bool> SetRoot(string path)
        {
            // Without this step the update and restore buttons see the root box as the form left
            // it, which UpdateAndRestore_RefuseAnEmptyRoot shows they refuse.
            return Check(form => Find(form, "txt_source_path").Text = path);
        }

        /// <summary>
        /// Runs a new Form1 on an STA thread and plays the steps one per timer tick. After a step that
        /// returns true, the next one waits until one more dialog has been answered with OK (for 30
        /// seconds at most, the whole run included). Returns the dialogs' captions in order.
        /// </summary>
        private static List<string> Run(params Func<Form1, bool>[] steps)
        {
            var captions = new List<string>();
            // Carries a failure from the form's thread to the test thread, where it is rethrown
            // wrapped after Join.
            Exception error = null;
            var thread = new Thread(() =>
            {
                try
                {
                    var form = new Form1();
                    // Two timers: under Mono a timer does not tick again while its own tick is inside a
                    // modal dialog, so the steps and the answers to dialogs need one each.
                    var stepTimer = new System.Windows.Forms.Timer { Interval = 50 };
                    var answerTimer = new System.Windows.Forms.Timer { Interval = 50 };
                    // A dialog can stay in OpenForms for a tick after its DialogResult is set, so
                    // this set keeps it from being counted or recorded twice.
                    var answered = new HashSet<Form>();
                    var expected = 0;
                    var next = 0;
                    // The deadline is fixed once, so the 30 seconds cover every step of the run,
                    // not each wait.
                    var deadline = DateTime.Now.AddSeconds(30);
                    answerTimer.Tick += (s, e) =>
                    {
                        // Any open form other than the main one that is not yet answered is taken
                        // as the new dialog.
                        var dialog = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f != form && !answered.Contains(f));
                        if (dialog != null)
                        {
                            answered.Add(dialog);
                            captions.Add(dialog.Text);
                            // Setting DialogResult on a form shown modally ends its ShowDialog
                            // with OK.
                            dialog.DialogResult = DialogResult.OK;
                        }
                    };
                    stepTimer.Tick += (s, e) =>
                    {
                        // While a pressing step's dialog is still outstanding, this tick does
                        // nothing and the check repeats 50 ms later.
                        if (answered.Count < expected && DateTime.Now < deadline)
                        {
                            return;
                        }
                        try
                        {
                            // This is reached with a dialog still missing only once the deadline
                            // has passed.
                            if (answered.Count < expected)
                            {
                                throw new TimeoutException("no dialog or message followed step " + next);
                            }
                            if (next == steps.Length)
                            {
                                form.Close();
                                return;
                            }
                            // The count is taken before the step because a modal dialog opened by
                            // the click is answered while PerformClick is still running. For
                            // example, with before = 2 that dialog raises the count to 3 inside
                            // the step, expected becomes 3, and nothing more is awaited.
                            var before = answered.Count;
                            if (steps[next++](form))
                            {
                                expected = before + 1;
                            }
                        }
                        catch (Exception ex)
                        {
                            // Closing the form ends Application.Run, so the thread finishes and
                            // Run rethrows instead of waiting for the Join timeout.
                            error = ex;
                            form.Close();
                        }
                    };
                    // Starting the timers on Load means the controls exist before the first step
                    // touches them.
                    form.Load += (s, e) => { stepTimer.Start(); answerTimer.Start(); };
                    Application.Run(form);
                }
                catch (Exception ex)
                {
                    error = ex;
                }
            });
            // Windows Forms needs a single-threaded apartment for its message loop and dialogs.
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            // The one-minute limit on Join exceeds the 30-second deadline and catches a form that
            // never closes.
            Assert.True(thread.Join(TimeSpan.FromMinutes(1)), "the form did not finish its steps");
            if (error != null)
            {
                throw new Exception("the form failed", error);
            }
            return captions;
        }

        /// <summary>
        /// The tests call this after a job's message to check that the form has enabled all four
        /// buttons again.
        /// </summary>
        private static bool ButtonsEnabled(Form form)
        {
            return new[] { "btn_update_run", "btn_restore", "btn_select_source", "btn_update_select" }.All(name => Find(form, name).Enabled);
        }

        [Fact]
        public void Load_DefaultsThePackageFolderToTheUpdateSubfolderWhenItExists()
        {
            string without = null, with = null;
            Run(Check(form => without = Find(form, "txt_update_path").Text));
            Directory.CreateDirectory(package);
            Run(Check(form => with = Find(form, "txt_update_path").Text));
            Assert.Equal(dir, without);
            // Backslashes are turned into the platform separator so the comparison holds on Unix
            // as well as Windows.
            Assert.Equal(package, with.Replace('\\', Path.DirectorySeparatorChar));
        }

        [Fact]
        public void ChoosingFolders_PutsEachDialogsPathIntoItsBox()
        {
            string source = null, update = null;
            // Setting the box to another value first shows that the answered folder dialog's path,
            // expected to be the working directory, replaced it.
            Run(Check(form => Find(form, "txt_update_path").Text = "elsewhere"),
                Press("btn_select_source"), Press("btn_update_select"),
                Check(form => { source = Find(form, "txt_source_path").Text; update = Find(form, "txt_update_path").Text; }));
            Assert.Equal(dir, source);
            Assert.Equal(dir, update);
        }

        [Fact]
        public void Update_BacksUpWhatItOverwritesCopiesThePackageAndShowsEachStep()
        {
            MakeRootAndPackage();
            // Collects every text lb_msg shows, in order, through the TextChanged handler added in
            // the second step.
            var shown = new List<string>();
            var enabled = false;
            var backedUp = 0;
            var captions = Run(SetRoot(root),
                Check(form => Find(form, "lb_msg").TextChanged += (s, e) => shown.Add(Find(form, "lb_msg").Text)),
                Press("btn_update_run"),
                Check(form => { enabled = ButtonsEnabled(form); backedUp = Directory.GetFiles(bak, "*", SearchOption.AllDirectories).Length; }),
                // The second update is from another package that lacks most of the first one's files.
                Check(form =>
                {
                    Write(Path.Combine(dir, "update2", "a.txt"), "newer a");
                    Write(Path.Combine(dir, "update2", "c.txt"), "new c");
                    Find(form, "txt_update_path").Text = Path.Combine(dir, "update2");
                }),
                Press("btn_update_run"));

            Assert.Equal(new[] { "系统提升", "系统提升" }, captions);
            Assert.Equal("newer a", Read(Path.Combine(root, "a.txt")));
            Assert.Equal("new b", Read(Path.Combine(root, "bin", "b.dll")));
            Assert.Equal("new n", Read(Path.Combine(root, "newdir", "n.txt")));
            Assert.Equal("new c", Read(Path.Combine(root, "c.txt")));
            // Two files, a.txt and bin/b.dll, were backed up by the first update; newdir/n.txt had
            // nothing in root to back up.
            Assert.Equal(2, backedUp);
            // The second update kept the first backup.
            Assert.Equal("old a", Read(Path.Combine(bak, "a.txt")));
            Assert.Equal("old b", Read(Path.Combine(bak, "bin", "b.dll")));
            Assert.True(enabled);
            Assert.Equal("正在执行备份.....", shown.First());
            Assert.Contains(shown, text => text.StartsWith("备份文件："));
            Assert.Contains(shown, text => text.StartsWith("更新文件："));
            // The label is expected to be cleared once the job finishes.
            Assert.Equal("", shown.Last());
        }

        [Fact]
        public void Update_ThatCannotOverwriteAFile_EndsWithAMessageAndEnablesTheButtons()
        {
            MakeRootAndPackage();
            // Backed up already, so only the copy over the root meets the lock.
            Write(Path.Combine(bak, "a.txt"), "old a");
            var enabled = false;
            // FileShare.None keeps the form from opening a.txt for writing, and the lock is
            // released only after the job's message, so the folder can be deleted afterwards.
            FileStream locked = null;
            var captions = Run(SetRoot(root),
                Check(form => locked = new FileStream(Path.Combine(root, "a.txt"), FileMode.Open, FileAccess.ReadWrite, FileShare.None)),
                Press("btn_update_run"),
                Check(form => { locked.Dispose(); enabled = ButtonsEnabled(form); }));
            Assert.Equal(new[] { "系统提升" }, captions);
            Assert.True(enabled);
        }

        [Fact]
        public void UpdateAndRestore_RefuseAnEmptyRoot()
        {
            MakeRootAndPackage();
            var enabled = false;
            // Neither press is preceded by SetRoot, so both buttons answer with a dialog whose
            // caption is empty and change no files.
            var captions = Run(Press("btn_update_run"), Press("btn_restore"), Check(form => enabled = ButtonsEnabled(form)));
            Assert.Equal(new[] { "", "" }, captions);
            Assert.False(Directory.Exists(bak));
            Assert.Equal("old a", Read(Path.Combine(root, "a.txt")));
            Assert.False(Directory.Exists(Path.Combine(root, "newdir")));
            Assert.True(enabled);
        }

        [Fact]
        public void Restore_FromAFreshFormPutsTheBackupBack()
        {
            MakeRootAndPackage();
            var enabled = false;
            // With no backup yet, restore ends with a message and enables the buttons again.
            var withoutBackup = Run(SetRoot(root), Press("btn_restore"), Check(form => enabled = ButtonsEnabled(form)));
            // Each Run builds a new form, so the restore in the next run can use only the backup
            // on disk, not state held by a form.
            Run(SetRoot(root), Press("btn_update_run"));
            var captions = Run(SetRoot(root), Press("btn_restore"));
            Assert.Equal(new[] { "" }, withoutBackup);
            Assert.True(enabled);
            Assert.Equal(new[] { "" }, captions);
            Assert.Equal("old a", Read(Path.Combine(root, "a.txt")));
            Assert.Equal("old b", Read(Path.Combine(root, "bin", "b.dll")));
        }

        [Fact]
        public void Restore_RightAfterAnUpdateThatAddedFiles_PutsTheBackupBack()
        {
            MakeRootAndPackage();
            var enabled = false;
            var captions = Run(SetRoot(root), Press("btn_update_run"), Press("btn_restore"), Check(form => enabled = ButtonsEnabled(form)));
            Assert.Equal(new[] { "系统提升", "" }, captions);
            Assert.Equal("old a", Read(Path.Combine(root, "a.txt")));
            Assert.Equal("old b", Read(Path.Combine(root, "bin", "b.dll")));
            // Restore writes back only backed-up files, so n.txt, which the update added, stays in
            // root.
            Assert.Equal("new n", Read(Path.Combine(root, "newdir", "n.txt")));
            Assert.True(enabled);
        }
    }
}
