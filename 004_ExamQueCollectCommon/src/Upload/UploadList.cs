/*
 * Schedules items of type T for upload, with at most ten in progress at once. Pending items wait
 * in uploadList and running ones sit in uploadingData, both guarded by lockData. Each call to
 * StartUploadData moves eligible items across and calls the virtual UploadData for each one
 * outside the lock. A subclass decides eligibility in CheckDataCanUpload. It must report every
 * finished item through UploadSuccess, UploadError or UploadCancel, which frees the item's slot
 * and starts the next pending items.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace ExamQueCollect.Common.Upload
{
    public class UploadList<T>
    {
        private List<T> uploadList;
        private List<T> uploadingData;
        private object lockData;
        private Task uploadTask;
        private int maxUploadCount=10;
        /// <summary>
        /// Index at which an item refused by CheckDataCanUpload is put back, so it is retried after
        /// a few others instead of at the head of the queue.
        /// </summary>
        private int afterCount=5;

        public UploadList()
        {
            lockData = new object();
            uploadList = new List<T>();
            uploadingData = new List<T>();
        }

        /// <summary>
        /// 开始上传
        /// </summary>
        /// <param name="t"></param>
        protected void StartUploadData(T t)
        {
            lock (lockData)
            {
                uploadList.Add(t);
            }
            StartUploadData();
        }

       
        protected void StartUploadData()
        {
            T item = default(T);
            // Keeps starting items until all ten slots are full or no pending item is accepted.
            while (GetIsUploadData(ref item))
            {
                UploadData(item);
            }
        }

        /// <summary>
        /// 返回能够上传的数据
        /// </summary>
        /// <param name="t"></param>
        /// <returns></returns>
        private bool GetIsUploadData(ref T t)
        {
            // Iterates a snapshot, so items can be removed from and reinserted into uploadList
            // during the loop. Each snapshot item is taken out once and is either started or put
            // back by AfterAddData.
            lock (lockData)
            {
                if (uploadingData.Count >= maxUploadCount) return false;
                if (!uploadList.Any()) return false;
                List<T> tempList = uploadList.ToList();
                foreach (var item in tempList)
                {
                    uploadList.Remove(item);
                    if (CheckDataCanUpload(item))
                    {
                        uploadingData.Add(item);
                        t = item;
                        return true;
                    }
                    else
                    {
                        AfterAddData(item);
                    }
                }
                return false;
            }
        }

        private void AfterAddData(T t)
        {
            // Example: after A is taken from [A,B,C,D,E,F,G] and refused, the six items left
            // exceed afterCount, so A goes to index 5, giving [B,C,D,E,F,A,G]; with five or fewer
            // left, A goes to the end.
            if (uploadList.Count > afterCount)
            {
                uploadList.Insert(afterCount, t);
            }
            else
            {
                uploadList.Add(t);
            }
        }

        private bool CheckDataCanUpload(T t)
        {
            return CheckDataCanUpload(uploadingData, t);
        }


        /// <summary>
        /// The base version accepts every item; datas is the list of items currently uploading.
        /// </summary>
        protected virtual bool CheckDataCanUpload(IEnumerable<T> datas, T t)
        {
            return true;
        }

        protected virtual void UploadData(T t)
        {



        }

        /// <summary>
        /// 取消不需要上传的
        /// </summary>
        /// <param name="predicate"></param>
        protected void UploadCancelNot(Predicate<T> predicate)
        {
            lock (lockData)
            {
                // Removes only pending items that match; items already uploading are not affected.
                uploadList.RemoveAll(predicate);
            }
        }

        /// <summary>
        /// 上传完成的取消
        /// </summary>
        /// <param name="t"></param>
        protected void UploadCancel(T t)
        {
            lock (lockData)
            {
                uploadingData.Remove(t);
            }
            // Restarts the queue, because removing the item has freed a slot.
            StartUploadData();
        }

        /// <summary>
        /// 上传出错
        /// </summary>
        /// <param name="t"></param>
        protected void UploadError(T t)
        {
            UploadCancel(t);
        }

        /// <summary>
        /// 上传成功
        /// </summary>
        /// <param name="t"></param>
        protected void UploadSuccess(T t)
        {
            UploadCancel(t);
        }

        protected IEnumerable<T> GetUploadingData(Func<T, bool> predicate)
        {
            // Evaluated lazily against the live list when the result is enumerated, and not under
            // lockData.
            return uploadingData.Where(predicate);
        }

        protected IEnumerable<T> GetNotUploadData(Func<T, bool> predicate)
        {
            return uploadList.Where(predicate);
        }
    }
}
