/*
 * Copies an update package folder over a chosen root folder, first backing up the root files it
 * will overwrite into a "bak" folder under the process working directory, and can copy those
 * backups back. The update and restore buttons check the root path, disable all four buttons and
 * start a worker thread. The worker reads the text boxes through Invoke, does the file work,
 * re-enables the buttons on the UI thread and shows the result. GetDirList fills the two shared
 * path lists; the update worker rebuilds them on every run, and the restore worker reuses them or
 * rebuilds them from the backup folder. ShowCaption sends status text to the label from any
 * thread.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using System.Threading;

namespace LordaTo.Update.Client
{
    public partial class Form1 : Form
    {
        private Thread updateThread;
        private Thread restoreThread;
        /// <summary>
        /// Relative paths of package files, each starting with a backslash, shared by both workers;
        /// restore reuses whatever the last update in this session left here.
        /// </summary>
        List<string> updateFileList = new List<string>();
        /// <summary>
        /// Relative paths of package subfolders, with parents listed before their children because
        /// GetDirList adds a folder before it recurses into it.
        /// </summary>
        List<string> updateDirList = new List<string>();
        public Form1()
        {
            InitializeComponent();
        }

        private void btn_select_source_Click(object sender, EventArgs e)
        {
            if (fbd_source.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                txt_source_path.Text = fbd_source.SelectedPath;
            }
        }

        private void Form1_Load(object sender, EventArgs e)
        {
            // The package path defaults to the working directory, or to its "update" subfolder
            // when that folder exists, so it is never empty.
            txt_update_path.Text = Environment.CurrentDirectory;
            if (Directory.Exists(txt_update_path.Text + @"\update"))
            {
                txt_update_path.Text = txt_update_path.Text + @"\update";
            }

            fbd_source.SelectedPath = Path.GetFullPath(".");
            fbd_update.SelectedPath = txt_update_path.Text;
        }

        private void btn_update_select_Click(object sender, EventArgs e)
        {
            if (fbd_update.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                txt_update_path.Text = fbd_update.SelectedPath;
            }
        }

        private void btn_update_run_Click(object sender, EventArgs e)
        {
            // Only the root path is checked, because Form1_Load has already filled the package
            // path.
            if (txt_source_path.Text.Trim() == "")
            {
                MessageBox.Show("系统根目录不允许为空！");
                return;
            }
            // With all four buttons disabled, a second run cannot start while a worker thread is
            // using the shared lists.
            btn_update_run.Enabled = false;
            btn_restore.Enabled = false;
            btn_select_source.Enabled = false;
            btn_update_select.Enabled = false;
            updateThread = new Thread(UpdateRunThread);
            updateThread.Start();
        }

        /// <summary>
        /// 执行更新
        /// </summary>
        private void UpdateRunThread()
        {
            ShowCaption("正在执行备份.....");
            // A failed step ends the job with its error instead of the success message.
            string message = "升级完成！";
            try {
                // Controls belong to the UI thread, so the worker reads the text through Invoke
                // and waits until the UI thread returns it.
                string sourcePath = (string)this.Invoke(new Func<string>(() => txt_source_path.Text));
                string updatePath = (string)this.Invoke(new Func<string>(() => txt_update_path.Text));
                // Backups go under the working directory, not under the root, so files from
                // different roots and runs collect in one "bak" tree.
                string backupPath = Path.GetFullPath(".") + @"\bak";
                // Fills the lists with paths relative to the package root, each with a leading
                // backslash, e.g. "D:\pkg\bin\a.dll" (or "E:\bin\a.dll" in the package "E:\") becomes
                // "\bin\a.dll", so they can be appended to the root, backup or package folder. They are
                // emptied first, so a package chosen before in this session leaves no entries behind.
                updateFileList.Clear();
                updateDirList.Clear();
                GetDirList(updatePath, updatePath);

                if (!Directory.Exists(backupPath)) {
                    Directory.CreateDirectory(backupPath);
                }

                // Only package folders that already exist in the root are mirrored into the
                // backup, which gives every file copied below a destination folder.
                for (int i = 0, max = updateDirList.Count; i < max; i++) {
                    if (Directory.Exists(sourcePath + updateDirList[i])) {
                        Directory.CreateDirectory(backupPath + updateDirList[i]);
                    }
                }
                for (int i = 0, max = updateFileList.Count; i < max; i++) {
                    // A file already in the backup is kept, so the first saved copy survives later
                    // updates; files that are new to the root have nothing to back up.
                    if (File.Exists(sourcePath + updateFileList[i]) && !File.Exists(backupPath + updateFileList[i])) {
                        File.Copy(sourcePath + updateFileList[i], backupPath + updateFileList[i]);
                        ShowCaption("备份文件：" + sourcePath + updateFileList[i]);
                    }
                }

                // Missing folders are created before any file is copied, because File.Copy fails
                // when the target folder does not exist.
                for (int i = 0, max = updateDirList.Count; i < max; i++) {
                    if (!Directory.Exists(sourcePath + updateDirList[i])) {
                        Directory.CreateDirectory(sourcePath + updateDirList[i]);
                    }
                }
                for (int i = 0, max = updateFileList.Count; i < max; i++) {
                    // Every package file is copied over its root counterpart; the last argument
                    // lets an existing file be replaced.
                    File.Copy(updatePath + updateFileList[i], sourcePath + updateFileList[i],true);
                    ShowCaption("更新文件：" + updatePath + updateFileList[i]);
                }
            } catch (Exception ex) {
                message = "升级失败：" + ex.Message;
            }
            // The buttons come back on the UI thread whether the run succeeded or threw.
            this.Invoke(new MethodInvoker(() =>
            {
                btn_update_run.Enabled = true;
                btn_restore.Enabled = true;
                btn_select_source.Enabled = true;
                btn_update_select.Enabled = true;
            }));
            ShowCaption("");
            MessageBox.Show(message, "系统提升");
        }

        /// <summary>
        /// 获取文件列表
        /// </summary>
        /// <param name="dirPath"></param>
        /// <param name="rootPath"></param>
        private void GetDirList(string dirPath, string rootPath) {
            // Files at this level are recorded before the subfolders are walked.
            string[] files = Directory.GetFiles(dirPath);
            if (files.Length != 0) {
                for (int i = 0, max = files.Length; i < max; i++) {
                    // rootPath stays the same in every recursive call, so each entry is relative
                    // to the package root and not to the folder being scanned.
                    updateFileList.Add(files[i].Substring(rootPath.TrimEnd('\\').Length));
                }
            }
            string[] dirs = Directory.GetDirectories(dirPath);
            if (dirs.Length != 0) {
                for (int i = 0, max = dirs.Length; i < max; i++) {
                    updateDirList.Add(dirs[i].Substring(rootPath.TrimEnd('\\').Length));
                    GetDirList(dirs[i], rootPath);
                }
            }
        }
        private void btn_restore_Click(object sender, EventArgs e)
        {
            if (txt_source_path.Text.Trim() == "")
            {
                MessageBox.Show("系统根目录不允许为空！");
                return;
            }

            btn_update_run.Enabled = false;
            btn_restore.Enabled = false;
            btn_select_source.Enabled = false;
            btn_update_select.Enabled = false;
            restoreThread = new Thread(RestoreRunThread);
            restoreThread.Start();
        }

        /// <summary>
        /// 还原操作
        /// </summary>
        private void RestoreRunThread()
        {
            ShowCaption("正在执行还原.....");
            string message = "升级完成！";
            try {
                string sourcePath = (string)this.Invoke(new Func<string>(() => txt_source_path.Text));
                string backPath = Path.GetFullPath(".") + @"\bak";
                // When both lists are empty, the backup folder itself is walked, because its
                // layout matches the package's relative paths. If "bak" does not exist, GetFiles
                // throws and the run ends with the restore failure message.
                if (updateDirList.Count == 0 && updateFileList.Count == 0) {
                    GetDirList(backPath, backPath);
                }
                for (int i = 0, max = updateFileList.Count; i < max; i++) {
                    // Overwrites the current file with the backed-up copy; files the update added have
                    // none and stay as they are.
                    if (File.Exists(backPath + updateFileList[i])) {
                        File.Copy(backPath + updateFileList[i], sourcePath + updateFileList[i],true);
                    }
                }
            } catch (Exception ex) {
                message = "还原失败：" + ex.Message;
            }
            this.Invoke(new MethodInvoker(() =>
            {
                btn_update_run.Enabled = true;
                btn_restore.Enabled = true;
                btn_select_source.Enabled = true;
                btn_update_select.Enabled = true;
            }));
            ShowCaption("");
            MessageBox.Show(message);
        }

        /// <summary>
        /// 跨线程调用
        /// </summary>
        /// <param name="strmsg"></param>
        private delegate void ShowCaptionCallBack(string strmsg);
        /// <summary>
        /// 显示提示信息
        /// </summary>
        /// <param name="strmsg"></param>
        private void ShowCaption(string strmsg)
        {
            // From a worker thread, the method calls itself again on the UI thread through the
            // delegate; Invoke blocks until the label has been set.
            if (lb_msg.InvokeRequired)
            {
                ShowCaptionCallBack showMsg = new ShowCaptionCallBack(ShowCaption);
                this.Invoke(showMsg,new object[] { strmsg });
            }
            else
            {
                lb_msg.Text = strmsg;
            }
        }
    }
}
