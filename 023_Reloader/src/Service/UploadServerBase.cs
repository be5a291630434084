/*
 * Drives a queued, resumable upload of resource ids and notifies listeners through three events.
 * Upload(ids) fills a queue, and UploadNext runs one id at a time on a background task. For each
 * id, UploadFiles either builds a new file-metadata config, saves it as JSON in a temp folder and
 * sends it to the server, or reloads the saved config when the server already holds progress and
 * keeps only pending files. The shared upload and progress helpers do the transfer; reaching the
 * full length calls the subclass's UploadFileCompleted and then the next id. Every failure path
 * shown raises UploadError without advancing the queue.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Reloader.Common;
using Newtonsoft.Json;
using System.IO;
using Reloader.Model;

namespace Reloader.Service
{

    /// <summary>
    /// 上传基类
    /// </summary>
    public abstract class UploadServerBase
    {
        protected UploadServerBase()
        {

        }
        /// <summary>
        /// Raised with false when an id starts and with true after its post-upload step succeeds.
        /// Subclasses may raise it again from UploadFileCompleted.
        /// </summary>
        public event UploadStatusChangedHandel UploadStatusChanged;

        /// <summary>
        /// Carries both interim progress and the final completion; listeners tell them apart by
        /// IsCompleted.
        /// </summary>
        public event UploadProgressChangedHandel UploadProgressChanged;

        /// <summary>
        /// Raised for the current _uploadId. After it fires, the remaining queued ids are not
        /// started.
        /// </summary>
        public event UploadErrorHandel UploadError;

        /// <summary>
        /// 上传序列ID队列
        /// </summary>
        private Queue<int> _queueId = new Queue<int>();

        /// <summary>
        /// 当前上传的ID
        /// </summary>
        protected int _uploadId;

        /// <summary>
        /// 当前上传文件的名称
        /// </summary>
        protected string _sourceName = string.Empty;

        /// <summary>
        /// 上传_本地配置
        /// 上传过程中有可能会修正配置文件
        /// </summary>
        private List<FileMetaConfigInfo> _localConfigInfos;

        /// <summary>
        /// 文件上传辅助对象
        /// </summary>
        private UploadFileHelper upload = new UploadFileHelper();

        /// <summary>
        /// 上传进度辅助对象
        /// </summary>
        private UploadProgressHelper progress = new UploadProgressHelper();

        /// <summary>
        /// 服务指定的上传标示(上传资源ID、元数据ID、知识点ID)
        /// </summary>
        protected string _uploadKey;

        /// <summary>
        /// 每次上传的最大字节数，此值可能会变化，即同一上传对象有可能不同时间请求会得到不同的值
        /// </summary>
        protected int _maxUploadByte;

        /// <summary>
        /// 文件元数据的总长度
        /// </summary>
        private long _totalFileLength;



        #region 供子类访问

        /// <summary>
        /// 文件上传完成， 执行元数据上传
        /// </summary>
        /// <returns></returns>
        protected abstract void UploadFileCompleted(Dictionary<string, string> dictFiles);

        /// <summary>
        /// 要上传的文件目录集合, 外部可返回所有目录或部分目录（循环上传） 
        /// </summary>
        /// <param name="uploadId"></param>
        /// <returns></returns>
        protected abstract IEnumerable<string> GetUplaodFiles(int uploadId);

        /// <summary>
        /// 上传对象类
        /// </summary>
        protected abstract string SourceTypeName { get; }


        /// <summary>
        /// 上传完成, 执行下一个，如果没有则执行结束
        /// </summary>
        private void UploadNext()
        {
            // An empty queue ends the whole batch with a 100%, IsCompleted progress event.
            if (_queueId.Count == 0)
            {
                LogHelper.Info("上传完成");
                OnUploadProgressComplated("上传完成");
                return;
            }

            int scormId = _queueId.Dequeue();
            // Each id runs on a thread-pool task, so events may arrive off the caller's thread.
            // Exceptions thrown while setting up the upload are caught here, logged and reported
            // as UploadError, and the rest of the queue is left unstarted.
            Task.Factory.StartNew(() =>
            {
                try
                {
                    OnUploadStatusChanged(scormId, false);
                    Upload(scormId);
                }
                catch (Exception ex)
                {
                    LogHelper.Info("出现错误:" + ex.ToString());
                    OnUploadError();
                }
            });

        }

        //准备上传，服务端尚有文件的
        public void Upload(IEnumerable<int> ids)
        {
            // A new queue replaces the old one, so ids from an earlier call that had not started
            // yet are dropped.
            _queueId = new Queue<int>();
            foreach (var id in ids)
            {
                _queueId.Enqueue(id);
            }
            LogHelper.Info("开始上传 ");
            OnUploadProgressChanged(0, "正在获取上传许可...");

            // Starts only the first id. Later ids are started from UploadFileSuccess, or from
            // UploadFiles when an item has no files.
            UploadNext();
        }

        /// <summary>
        /// 上传对应的ID的资源
        /// </summary>
        /// <param name="uploadId"></param>
        private void Upload(int uploadId)
        {
            _uploadId = uploadId;
            // In the subclasses GetUplaodFiles is a lazy iterator, so none of its lookups run
            // until UploadFiles enumerates it.
            var files = GetUplaodFiles(uploadId);
            UploadFiles(files);
        }

        /// <summary>
        /// 是否元数据加入上传列表
        /// </summary>
        /// <returns></returns>
        protected virtual bool GetIsSaveMeta()
        {
            // Defaults to false. The value goes to the server config as-is and to
            // CreateFileMetaInfos negated.
            return false;
        }

        /// <summary>
        /// 将文件或目录生成元数据配置，开始上传
        /// </summary>
        /// <param name="fileDirs"></param>
        private void UploadFiles(IEnumerable<string> fileDirs)
        {
            // An item with no files is skipped and the queue moves on to the next item.
            if (!fileDirs.Any())
            {
                UploadNext();
                return;
            }

            // Any() above has run the iterator to its first yield, so the subclass has set
            // _uploadKey by now. The server's process info for that key decides between a fresh
            // start and a resume.
            var processInfo = ServiceV8Helper.GetUploadProcess(_uploadKey);

            _maxUploadByte = processInfo.InByte; //中间计算的最兆位数定义为最大字节数

            // TotalNum 0 means the server has no upload in progress for this key, so the local
            // temp folder is rebuilt and a new config is sent.
            if (processInfo.TotalNum == 0)
            {
                var tempDir = GetTempDir();
                if (Directory.Exists(tempDir))
                {
                    Directory.Delete(tempDir, true);//防止之前失败的上后续对象上产生冲突
                }
                // Enumerating again reruns the subclass iterator, including its database lookup.
                // _maxUploadByte and the negated meta flag are passed in to shape the generated
                // entries.
                var fileConfigInfos = UploadFileEx.CreateFileMetaInfos(fileDirs, tempDir, _maxUploadByte, !GetIsSaveMeta()).ToList();
                _localConfigInfos = fileConfigInfos;
                // The config is written locally before it goes to the server, so a later resume
                // can reload the same entries.
                SaveConfigInfo(fileConfigInfos);

                ServiceV8Helper.UploadConfig(_uploadKey, GetIsSaveMeta(), fileConfigInfos);

                // In both branches the total comes from the full config list, not from a pending
                // subset.
                _totalFileLength = UploadFileEx.GetTotalFileLength(fileConfigInfos);

                //开始上传
                UploadFiles(fileConfigInfos);

            }
            else
            {
                // This resume path relies on the config file written by an earlier fresh start for
                // the same key.
                var localConfigInfos = ReadConfigInfo().ToList();
                _localConfigInfos = localConfigInfos;
                _totalFileLength = UploadFileEx.GetTotalFileLength(localConfigInfos);
                // 获取待上传的
                localConfigInfos = UploadFileEx.CalcNeedUploadConfigInfos(localConfigInfos, processInfo.PendingFiles).ToList();
                UploadFiles(localConfigInfos);
            }
        }

        /// <summary>
        /// 开始上传
        /// </summary>
        /// <param name="filesConfigInfos"></param>
        private void UploadFiles(IEnumerable<FileMetaConfigInfo> filesConfigInfos)
        {
            //上传文件
            upload.UploadError -= UploadOnUploadError;
            // Both helpers are shared across every id, so each handler is removed before being
            // added to keep a single subscription.
            upload.UploadError += UploadOnUploadError;
            upload.Upload(_uploadKey, filesConfigInfos);
            //上传进度
            progress.UploadProgress -= UploadOnUploadProgress;
            progress.UploadProgress += UploadOnUploadProgress;

            // The progress helper's callbacks for this key drive UploadOnUploadProgress, which
            // decides between failure, retry and success.
            progress.CalcUplaodProgress(_uploadKey);
        }

        /// <summary>
        /// 上传异常
        /// </summary>
        /// <param name="sender"></param>
        private void UploadOnUploadError(object sender)
        {
            // A transfer error stops progress tracking and raises UploadError, and the queue is
            // not advanced.
            progress.Stop();
            UploadFileError();
        }

        /// <summary>
        /// 上传进度更改
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="uploadLength"></param>
        private void UploadOnUploadProgress(object sender, long uploadLength)
        {
            if (uploadLength == -1) //遇到了文件上传异常
            {
                // A value of -1 from the progress helper means a file failed. The transfer is
                // stopped and the item fails without moving on.
                upload.Stop();
                UploadFileError();
                return;
            }

            //更新进度
            var progress = GetProgress(uploadLength, _totalFileLength);
            var remark = string.Format("正在上传{0}“{1}”的文件", SourceTypeName, _sourceName);
            OnUploadProgressChanged(progress, remark);

            // Reaching or passing the total finishes the item. Anything less triggers a check for
            // files the server marked as failed.
            if (uploadLength >= _totalFileLength)
            {
                UploadFileSuccess();
            }
            else
            {
                CheckUploadErrorFile();
            }
        }

        /// <summary>
        /// 检查上传错误的文件，报回服务，重新更新文件
        /// </summary>
        private void CheckUploadErrorFile()
        {
            var processInfo = progress.UploadFileProcessInfo;
            if (processInfo.ErrorFiles == null || !processInfo.ErrorFiles.Any())
            {
                return;
            }
            // Only the listed error files are sent again; the full local config is passed so their
            // entries can be found.
            upload.UploadErrorFiles(_uploadKey, _localConfigInfos, processInfo.ErrorFiles);

        }

        /// <summary>
        /// 得到进度值
        /// </summary>
        /// <param name="uploadLength"></param>
        /// <param name="totalLength"></param>
        /// <returns></returns>
        private int GetProgress(long uploadLength, long totalLength)
        {
            // Scales to 0–90, leaving room for the subclasses' metadata steps at 90 and 95 and the
            // final 100. For example, 450 of 1000 bytes gives 450*90/1000 = 40 after integer
            // truncation. Multiplying first in long keeps that precision.
            return (int)((uploadLength * 90) / totalLength);
        }

        /// <summary>
        /// 上传成功，进行后续处理
        /// </summary>
        private void UploadFileSuccess()
        {
            // Both helpers are stopped before the subclass's post-upload step runs.
            upload.Stop();
            progress.Stop();

            try
            {
                var processInfo = progress.UploadFileProcessInfo;
                // Maps local paths to the server's file keys, and the subclasses look up their
                // entry files and folders in this map.
                var dictFiles = UploadFileEx.GetUploadFilesKey(_localConfigInfos, _uploadKey, processInfo.PendingFiles);
                // Exceptions from the subclass's metadata posts land in the catch below, which
                // raises UploadError and leaves the queue where it is.
                UploadFileCompleted(dictFiles);

                OnUploadStatusChanged(_uploadId, true);

            }
            catch (Exception ex)
            {
                LogHelper.Error("上传成功后的处理失败", ex);
                UploadFileError();
                return;
            }

            //后续做删除与通知是可以容忍失败的，不是主流程

            try
            {
                // The key is copied first because UploadNext starts the next id's task, which
                // overwrites _uploadKey.
                var uploadKey = _uploadKey;
                UploadNext();

                //进入下一个文件的Upload之前可以删除config了，因为那个时候getprogress肯定是新的值
                UploadFileEx.DeleteUploadTempFiles(uploadKey);

            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// 上传失败的处理机制
        /// </summary>
        private void UploadFileError()
        {
            OnUploadError();
        }

        private string GetTempDir()
        {
            // Both the temp folder and the config file name derive from _uploadKey, so each item
            // has its own.
            return UploadFileEx.GetUploadTempDir(_uploadKey);
        }

        private string GetConfigFileName()
        {
            return UploadFileEx.GetUploadConfigFileName(_uploadKey);
        }

        /// <summary>
        /// 读取文件配置信息
        /// </summary>
        /// <returns></returns>
        private IEnumerable<FileMetaConfigInfo> ReadConfigInfo()
        {
            var fileName = GetConfigFileName();
            if (!File.Exists(fileName))
            {
                // A missing config file yields null rather than an empty list.
                return null;
            }
            var json = File.ReadAllText(fileName);
            return JsonConvert.DeserializeObject<List<FileMetaConfigInfo>>(json);
        }

        /// <summary>
        /// 保存配置信息到文件
        /// </summary>
        /// <param name="configInfos"></param>
        private void SaveConfigInfo(IEnumerable<FileMetaConfigInfo> configInfos)
        {
            var json = JsonConvert.SerializeObject(configInfos);
            // The folder is created first because the fresh-start branch may have just deleted it.
            Directory.CreateDirectory(GetTempDir());
            File.WriteAllText(GetConfigFileName(), json);
        }

        #endregion

        #region 执行事件

        /// <summary>
        /// 上传的状态改变  
        /// </summary>
        /// <param name="uploadId">上传ID</param>
        /// <param name="isUpload">是否已上传</param>
        protected void OnUploadStatusChanged(int uploadId, bool isUpload)
        {
            // Each event raiser here returns silently when there are no subscribers.
            if (UploadStatusChanged == null)
            {
                return;
            }
            UploadStatusChanged(this, new UploadStatusArgs()
            {
                IsUpload = isUpload,
                UploadId = uploadId
            });
        }

        /// <summary>
        /// 上传进度改变
        /// </summary>
        /// <param name="progress"></param>
        /// <param name="remark"></param>
        protected void OnUploadProgressChanged(int progress, string remark)
        {
            // Interim updates use the same private raiser as completion, with IsCompleted left
            // false.
            OnUploadProgressComplated(new UploadProgressArgs()
            {
                Progress = progress,
                Remark = remark
            });
        }

        /// <summary>
        /// 上传完成,通过Progress.IsCompleted 可以判断
        /// </summary>
        protected void OnUploadProgressComplated(string remark)
        {
            OnUploadProgressComplated(new UploadProgressArgs()
            {
                IsCompleted = true,
                Progress = 100,
                Remark = remark
            });
        }

        /// <summary>
        /// 上传完成
        /// </summary>
        private void OnUploadProgressComplated(UploadProgressArgs args)
        {
            if (UploadProgressChanged == null)
            {
                return;
            }
            UploadProgressChanged(this, args);
        }

        /// <summary>
        /// 上传错误
        /// </summary>
        protected void OnUploadError()
        {
            if (UploadError == null)
            {
                return;
            }
            // Reports _uploadId, which is the id most recently passed to Upload(int).
            UploadError(this, new UploadErrorArgs()
            {
                UploadId = _uploadId,
                Remark = "上传失败"
            });
        }

        #endregion

        /// <summary>
        /// 是否正在上传
        /// </summary>
        /// <returns></returns>
        public bool IsUploading()
        {
            if (progress == null)
            {
                return false;
            }
            // Reflects only the progress helper's state; the field is assigned when the object is
            // constructed.
            return !progress.GetIsStop();
        }

        /// <summary>
        /// 停止上传
        /// </summary>
        public void StopUpload()
        {
            // Stops both helpers without clearing the queue or raising any event.
            upload.Stop();
            progress.Stop();
        }
    }
}
