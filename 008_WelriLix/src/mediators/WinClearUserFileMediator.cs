/*
 * Backs the window that shows and clears the logged-in user's received files, received images and
 * temp cache. Each category is a subfolder named after a ClearType member, under the user
 * directory followed by the user name. Checkbox handlers add or remove that folder path in
 * deleteDirectory and keep a running byte total in the selection label's Tag. The clear-all and
 * per-category delete buttons start a BackgroundWorker that deletes every file under each listed
 * folder. That worker refreshes the counters after each file and shows the result when it
 * finishes. Confirm saves the auto-clear-temp setting through AppInitProxy and closes the window.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Threading;
using WelriLix.Common;
using WelriLix.core;
using WelriLix.DataAccess.XMPP;
using WelriLix.proxys;
using System.Windows;
using System.Windows.Controls;

using Timer = System.Timers.Timer;

namespace WelriLix.mediators
{
    public class WinClearUserFileMediator:PopUpMangerMediator, IDisposable
    {
        private WinClearUserFile winClearUserFile;
        private string currentuser ;
        private BackgroundWorker worker;
        /// <summary>
        /// Holds the folder paths the next worker run will delete; it is emptied only when a run
        /// completes.
        /// </summary>
        private List<string> deleteDirectory = new List<string>();
        private string currentUserDirectory;
        /// <summary>
        /// Shared between the worker thread and the completion handler: it is false once a delete
        /// has failed, and the completion message is chosen from it.
        /// </summary>
        private bool flag = true;
        /// <summary>
        /// Each member's ToString() is used as a subfolder name, so renaming a member changes which
        /// folder is read or deleted.
        /// </summary>
        private enum ClearType
        {
            file,
            image,
            temp,
            SQLite
        }
        public WinClearUserFileMediator(WinClearUserFile winClearUserFile)
            : base("WinClearUserFile", winClearUserFile)
        {
            this.winClearUserFile = winClearUserFile;
            // The trimmed login user name becomes part of every path built here.
            currentuser = MyXmppObject.RegisterUser.UserName.Trim();
        }
        public WinClearUserFile UI
        {
            get
            {
                return this.winClearUserFile;
            }
        }
        /// <summary>
        /// Detaches every handler attached in InitUI, then removes the window from the popup
        /// manager under the WinClearUserFile type name.
        /// </summary>
        public override void Dispose()
        {
            WinClearUserFile ui = this.UI;
            ui.btOpenFileDirectory.Click-=new RoutedEventHandler(btOpenFileDirectory_Click);
            ui.btOpenImgDirectory.Click -=new RoutedEventHandler(btOpenImgDirectory_Click);
            ui.btDeleteReceFile.Click -=new RoutedEventHandler(btDeleteReceFile_Click);
            ui.btDeleteReceImage.Click -=new RoutedEventHandler(btDeleteReceImage_Click);
            ui.btDeleteTempFile.Click -=new RoutedEventHandler(btDeleteTempFile_Click);
            ui.cbClearFile.Checked -=new RoutedEventHandler(cbClearFile_Checked);
            ui.cbClearImage.Checked -=new RoutedEventHandler(cbClearImage_Checked);
            ui.cbClearTemp.Checked -=new RoutedEventHandler(cbClearTemp_Checked);
            ui.cbClearFile.Unchecked -=new RoutedEventHandler(cbClearFile_Unchecked);
            ui.cbClearImage.Unchecked -=new RoutedEventHandler(cbClearImage_Unchecked);
            ui.cbClearTemp.Unchecked -=new RoutedEventHandler(cbClearTemp_Unchecked);
            ui.btClearAll.Click -=new RoutedEventHandler(btClearAll_Click);
            ui.btConfirm.Click -=new RoutedEventHandler(btConfirm_Click);
            ui.btConsole.Click -=new RoutedEventHandler(btConsole_Click);
            (this.facde.GetProxy("PopWindowMangerProxy") as PopWindowMangerProxy).Dispose(POPWindowType.WinClearUserFile.ToString());
            base.Dispose();
        }
        protected override void InitUI()
        {
            base.InitUI();
            WinClearUserFile ui = this.UI;
            ui.btOpenFileDirectory.Click+=new RoutedEventHandler(btOpenFileDirectory_Click);
            ui.btOpenImgDirectory.Click+=new RoutedEventHandler(btOpenImgDirectory_Click);
            ui.btDeleteReceFile.Click+=new RoutedEventHandler(btDeleteReceFile_Click);
            ui.btDeleteReceImage.Click +=new RoutedEventHandler(btDeleteReceImage_Click);
            ui.btDeleteTempFile.Click +=new RoutedEventHandler(btDeleteTempFile_Click);
            ui.cbClearFile.Checked +=new RoutedEventHandler(cbClearFile_Checked);
            ui.cbClearImage.Checked +=new RoutedEventHandler(cbClearImage_Checked);
            ui.cbClearTemp.Checked +=new RoutedEventHandler(cbClearTemp_Checked);
            ui.cbClearFile.Unchecked +=new RoutedEventHandler(cbClearFile_Unchecked);
            ui.cbClearImage.Unchecked +=new RoutedEventHandler(cbClearImage_Unchecked);
            ui.cbClearTemp.Unchecked +=new RoutedEventHandler(cbClearTemp_Unchecked);
            ui.btClearAll.Click +=new RoutedEventHandler(btClearAll_Click);
            ui.btConfirm.Click +=new RoutedEventHandler(btConfirm_Click);
            ui.btConsole.Click +=new RoutedEventHandler(btConsole_Click);
            // The user directory is read here and not in the constructor, so no path built from it
            // is usable before InitUI runs.
            this.currentUserDirectory = MyXmppObject.Userdirectorypath.Trim();
            InitalFormInfo();
        }

        private void btConsole_Click(object sender, RoutedEventArgs e)
        {
            this.WMbtClose_Click(sender, e);
        }

        private void btConfirm_Click(object sender, RoutedEventArgs e)
        {
            bool autoClearTemp = false;
            autoClearTemp = UI.cbAutoClearTemp.IsChecked.Value;
            // bool.ToString() stores "True" or "False", which bool.TryParse in
            // InitalCheckBoxAutoClearTemp reads back.
            AppInitProxy.Instance.UpdateParameterValue("isAutoClearTemp".Trim(), autoClearTemp.ToString().Trim());
            this.WMbtClose_Click(sender, e);
        }

        private void btClearAll_Click(object sender, RoutedEventArgs e)
        {
            WinClearUserFile UI = this.UI;
            // Comparing a bool? with false is not met by null, so an indeterminate box does not
            // stop the run.
            if (UI.cbClearFile.IsChecked == false && UI.cbClearImage.IsChecked == false && UI.cbClearTemp.IsChecked == false)
            {
                return;
            }
            // Deletion starts only when the user answers OK; cancelling leaves the selection list
            // as it is.
            if (ShowDialogResult("确定要删除选择的个人用户文件", "删除提示") == MessageBoxResult.OK)
            {
                InitWorker();
            }
        }

        private void cbClearTemp_Unchecked(object sender, RoutedEventArgs e)
        {
            string allFile = currentUserDirectory + currentuser + "\\";
            ShowSelectedInfo(ClearType.temp.ToString());
            string deleElement = allFile + ClearType.temp.ToString()+"\\".Trim();
            // List.Remove drops only the first exactly equal string, so the path must be built the
            // same way as in the Checked handler.
            deleteDirectory.Remove(deleElement);
        }

        private void cbClearImage_Unchecked(object sender, RoutedEventArgs e)
        {
            string allFile = currentUserDirectory + currentuser + "\\";
            ShowSelectedInfo(ClearType.image.ToString());
            string deleElement = allFile + ClearType.image.ToString()+ "\\".Trim();
            deleteDirectory.Remove(deleElement);
        }

        private void cbClearFile_Unchecked(object sender, RoutedEventArgs e)
        {
            string allFile = currentUserDirectory + currentuser + "\\";
            ShowSelectedInfo(ClearType.file.ToString());
            string deleElement = allFile + ClearType.file.ToString()+ "\\".Trim();
            deleteDirectory.Remove(deleElement);
        }

        private void cbClearTemp_Checked(object sender, RoutedEventArgs e)
        {
            string allFile = currentUserDirectory + currentuser + "\\";
            // The total is updated before the path is added. WPF has already set IsChecked to
            // true, so ShowSelectedInfo adds this folder's size.
            ShowSelectedInfo(ClearType.temp.ToString());
            string deleElement = allFile + ClearType.temp.ToString()+ "\\".Trim();
            deleteDirectory.Add(deleElement);
        }

        private void cbClearImage_Checked(object sender, RoutedEventArgs e)
        {
            string allFile = currentUserDirectory + currentuser + "\\";
            ShowSelectedInfo(ClearType.image.ToString());
            string deleElement = allFile + ClearType.image.ToString()+ "\\".Trim();
            deleteDirectory.Add(deleElement);
        }

        private void cbClearFile_Checked(object sender, RoutedEventArgs e)
        {
            string allFile = currentUserDirectory + currentuser + "\\";
            ShowSelectedInfo(ClearType.file.ToString());
            string deleElement = allFile + ClearType.file.ToString()+ "\\".Trim();
            deleteDirectory.Add(deleElement);
        }
        /// <summary>
        /// Adjusts the byte total stored as text in tbSelectClearSize.Tag by the size of one
        /// category folder, using the box's current state. For example, with Tag "1000" and an
        /// image folder of 500 B, checking the box gives 1500 and unchecking it gives 1000 again.
        /// Tag must hold a parsable long, or long.Parse throws. A missing folder leaves the total
        /// unchanged, but the label is still rewritten.
        /// </summary>
        private void ShowSelectedInfo(string selectType)
        {
            bool? flagInfo = null;
            WinClearUserFile ui = this.UI;
            long number = 0;
            long selectNum = long.Parse(ui.tbSelectClearSize.Tag.ToString());
            var allFile = currentUserDirectory + currentuser + "\\";
            CheckBox selectBox = null;
            if (selectType == ClearType.file.ToString())
            {
                selectBox = ui.cbClearFile;
            }
            else if (selectType == ClearType.image.ToString())
            {
                selectBox = ui.cbClearImage;
            }
            else if (selectType == ClearType.temp.ToString())
            {
                selectBox = ui.cbClearTemp;
            }
            else
            {
                // An unknown type gets a fresh CheckBox, whose IsChecked is false, so it takes the
                // subtract branch.
                selectBox = new CheckBox();
            }
            if (selectBox.IsChecked != null)
            {
                flagInfo = selectBox.IsChecked;
                if (flagInfo.Value)
                {
                    if (IoHelper.DirectoryExists(allFile + selectType))
                    {
                        number = IoHelper.GetAllFileLengthFromDirectory(allFile + selectType);
                        selectNum += number;
                    }
                    ui.tbSelectClearSize.Text = "已选择" + selectNum + "B空间!";
                    ui.tbSelectClearSize.Tag = selectNum.ToString();

                }
                else
                {
                    if (IoHelper.DirectoryExists(allFile + selectType))
                    {
                        number = IoHelper.GetAllFileLengthFromDirectory(allFile + selectType);
                        selectNum -= number;
                    }
                    ui.tbSelectClearSize.Text = "已选择" + selectNum + "B空间!";
                    ui.tbSelectClearSize.Tag = selectNum.ToString();
                }
            }
            else
            {
                // When the box is indeterminate, the temp box is set to indeterminate and the
                // total is left as it is.
                UI.cbClearTemp.IsChecked = null;
            }
        }

        /// <summary>
        /// Recomputes the selection total from scratch after a run. Because of the else-if chain,
        /// only the first checked box in the order file, image, temp adds to it.
        /// </summary>
        private void UpdateSelectTextBlockValue()
        {
            long emptyNum = 0;
            WinClearUserFile ui = this.UI;
            string allFile = currentUserDirectory + currentuser + "\\";
            // IsChecked.Value throws if the box is indeterminate.
            if (ui.cbClearFile.IsChecked.Value)
            {
                if (IoHelper.DirectoryExists(allFile + ClearType.file.ToString()))
                {
                    emptyNum = emptyNum + IoHelper.GetAllFileLengthFromDirectory(allFile + ClearType.file.ToString());
                }
            }
            else if (ui.cbClearImage.IsChecked.Value)
            {
                if (IoHelper.DirectoryExists(allFile + ClearType.image.ToString()))
                {
                    emptyNum = emptyNum + IoHelper.GetAllFileLengthFromDirectory(allFile + ClearType.image.ToString());
                }
            }
            else if (ui.cbClearTemp.IsChecked.Value)
            {
                if (IoHelper.DirectoryExists(allFile + ClearType.temp.ToString()))
                {
                    emptyNum = emptyNum + IoHelper.GetAllFileLengthFromDirectory(allFile + ClearType.temp.ToString());
                }
            }
            ui.tbSelectClearSize.Text = "已选择" + emptyNum + "B空间!";
            ui.tbSelectClearSize.Tag = emptyNum.ToString();
        }

        private void btDeleteTempFile_Click(object sender, RoutedEventArgs e)
        {
            string djkj = currentUserDirectory + currentuser + "\\";

            if (IoHelper.DirectoryExists(djkj+ClearType.temp.ToString()+"\\".Trim()))
            {
                // The worker deletes every path in deleteDirectory, so folders already added by
                // checked boxes are cleared in the same run.
                deleteDirectory.Add(djkj+ClearType.temp.ToString()+ "\\".Trim());           
                InitWorker();
            }
        }

        private void btDeleteReceImage_Click(object sender, RoutedEventArgs e)
        {
            string djkj = currentUserDirectory + currentuser + "\\";

            if (IoHelper.DirectoryExists(djkj+ClearType.image.ToString()+ "\\".Trim()))
            {
                deleteDirectory.Add(djkj+ClearType.image.ToString()+ "\\".Trim());
                InitWorker();
            }
        }

        private void btDeleteReceFile_Click(object sender, RoutedEventArgs e)
        {
            string djkj = currentUserDirectory + currentuser + "\\";
            if (IoHelper.DirectoryExists(djkj+ClearType.file.ToString()+ "\\".Trim()))
            {
                deleteDirectory.Add(djkj+ClearType.file.ToString()+ "\\".Trim());
                InitWorker();
            }
        }

        private void btOpenImgDirectory_Click(object sender, RoutedEventArgs e)
        {
            string djkj = currentUserDirectory + currentuser + "\\";
            // Starting a process with a folder path as FileName opens it in the shell's file
            // browser; any start failure is ignored.
            if (IoHelper.DirectoryExists(djkj + ClearType.image.ToString()))
            {
                Process process = null;
                try
                {
                    process = new Process();
                    process.StartInfo.FileName = djkj + ClearType.image.ToString().Trim();
                    process.Start();
                }
                catch
                { 
                }
                finally
                {
                    if (process != null)
                    {
                        // Close and Dispose release only this Process object's handle, and the
                        // opened window stays open.
                        process.Close();
                        process.Dispose();
                    }
                }

            }
            else
            {
                ShowDialog("该接收图片目录不存在。", "提示");
            }
        }

        private void btOpenFileDirectory_Click(object sender, RoutedEventArgs e)
        {
            string djkj = currentUserDirectory + currentuser + "\\";
            if (IoHelper.DirectoryExists(djkj + ClearType.file.ToString()))
            {
                Process process = null;
                try
                {
                    process = new Process();
                    process.StartInfo.FileName = djkj + ClearType.file.ToString().Trim();
                    process.Start();
                }
                catch
                {
                }
                finally
                {
                    if (process != null)
                    {
                        process.Close();
                        process.Dispose();
                    }
                }
            }
            else
            {
                ShowDialog("您现在还没有文件接收,目录不存在。", "提示");
            }
        }

        /// <summary>
        /// Creates a new worker for each run, and each one is disposed in its completion handler.
        /// Starting a second run while one is active gives two workers over the same list.
        /// </summary>
        private void InitWorker()
        {
            worker = new BackgroundWorker();
            worker.WorkerReportsProgress = true;
            worker.WorkerSupportsCancellation = true;
            worker.DoWork += new DoWorkEventHandler(bgWorker_DoWork);
            worker.ProgressChanged += new ProgressChangedEventHandler(worker_ProgressChanged);
            worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(worker_RunWorkerCompleted);
            // The empty-string argument is read in DoWork but does not affect what is deleted.
            worker.RunWorkerAsync("");
        }

        /// <summary>
        /// Runs off the UI thread and walks deleteDirectory in order, deleting each file and
        /// reporting progress after every attempt.
        /// </summary>
        private void bgWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            string clearType = e.Argument.ToString();
            foreach (var directory in deleteDirectory)
            {
                var files = IoHelper.GetAllFileList(directory);
                foreach (var file in files)
                {
                    flag = IoHelper.DeleteFile(file.FullName.Trim());
                    worker.ReportProgress(0);
                    if (!flag)
                    {
                        // The first failed delete ends the whole run and leaves flag false; the
                        // files not yet reached are kept.
                        return;
                    }
                }
            }

            return;
        }

        /// <summary>
        /// Raised on the UI thread, so the counters are recomputed from disk after each file.
        /// </summary>
        private void worker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            InitalFormInfo();
        }

        private void worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            InitalFormInfo();
            UpdateSelectTextBlockValue();
            // Clearing the list here means the next run starts from an empty selection, even if
            // boxes are still checked.
            deleteDirectory.Clear();
            if (worker != null)
            {
                worker.Dispose();
            }
            // flag is not set back to true here, so the message reflects the value left by the
            // worker runs.
            if (!flag)
            {
                UI.tbClearResult.Text = "有文件正在被使用,清除失败!";
            }
            else
            {
                UI.tbClearResult.Text = "清除成功!";
            }
        }

        /// <summary>
        /// Rewrites the three category labels with the file count and total bytes of each folder,
        /// or zeros when the folder does not exist. It then syncs the auto-clear box with the
        /// stored setting.
        /// </summary>
        private void InitalFormInfo()
        {
            WinClearUserFile winClearUserFile = UI;
            var appInit = AppInitProxy.Instance;
            string djkj = currentUserDirectory + currentuser + "\\";
            if (IoHelper.DirectoryExists(djkj+ClearType.file.ToString()))
            {
                winClearUserFile.tbReceiveFile.Text = "当前共有文件" +
                    IoHelper.GetFileNumberFromDirectory(djkj + ClearType.file.ToString()) + "个,大小为" +
                    IoHelper.GetAllFileLengthFromDirectory(djkj + ClearType.file.ToString()) + "(单位：B）";
            }
            else
            {
                winClearUserFile.tbReceiveFile.Text = "当前共有文件0个,大小为0(单位:B）";
            }
            if (IoHelper.DirectoryExists(djkj+ClearType.image.ToString()))
            {
                winClearUserFile.tbReceImage.Text = "当前共有图片" +
                    IoHelper.GetFileNumberFromDirectory(djkj + ClearType.image.ToString()) + "个,大小为" +
                    IoHelper.GetAllFileLengthFromDirectory(djkj + ClearType.image.ToString()) + "(单位：B）";
            }
            else
            {
                winClearUserFile.tbReceImage.Text = "当前共有图片0个,大小为0(单位:B）";
            }
            if (IoHelper.DirectoryExists(djkj+ClearType.temp.ToString()))
            {
                winClearUserFile.tbTempFile.Text = "当前可清理的缓存文件" +
                    IoHelper.GetFileNumberFromDirectory(djkj + ClearType.temp.ToString()) + "个,大小为" +
                    IoHelper.GetAllFileLengthFromDirectory(djkj + ClearType.temp.ToString()) + "(单位：B）";
            }
            else
            {
                winClearUserFile.tbTempFile.Text = "当前共有缓存文件0个,大小为0(单位:B）";
            }
            // Runs again on every progress event, so the auto-clear box shows the saved value
            // rather than any unsaved click.
            InitalCheckBoxAutoClearTemp();
        }

        private void InitalCheckBoxAutoClearTemp()
        {
            AppInitProxy appInit = AppInitProxy.Instance;
            WinClearUserFile ui = UI;

            bool aotuCler;
            // A missing or unparsable value leaves aotuCler false, so the box is unchecked.
            bool.TryParse(appInit.GetParameterValue("isAutoClearTemp".Trim()), out aotuCler);
            if (aotuCler)
            {
                ui.cbAutoClearTemp.IsChecked = true;
            }
            else
            {
                ui.cbAutoClearTemp.IsChecked = false;
            }
        }
    }
}
