/*
 * Raises SpeakTimeOut with the speaker id 10 seconds after StartCheck, unless CancelCheck or a
 * newer StartCheck changes _checkKey first. Each start makes a new GUID key and a worker task that
 * polls that key in a tight loop.
 */
using System;
using System.Diagnostics;
using System.Threading.Tasks;

namespace WelriLix.ViewModels.Live
{
    public class SpeakTimeOutCheck
    {
        private string _speakerId;
        private string _checkKey;

        public event SpeakTimeOutHandel SpeakTimeOut;

        public void StartCheck(string speakerId)
        {
            // The local copy goes to the task, so the task compares its own key against the field
            // and stops once the field is replaced.
            var checkKey = _checkKey = Guid.NewGuid().ToString();

            _speakerId = speakerId;

            Task.Factory.StartNew(() => CheckTask(checkKey));
        }

        public void CancelCheck()
        {
            // Any value that differs from the issued key makes the running task return on its next
            // poll.
            _checkKey = string.Empty;
        }

        private void CheckTask(string checkKey)
        {
            // The key is taken when the check starts; if it stays the same for 10000 ms, the
            // event fires with the current speaker id.
            var watch = new Stopwatch();
            //超时时间10S
            watch.Start();
            do
            {
                if (checkKey != _checkKey)
                {
                    return;
                }
            } while (watch.ElapsedMilliseconds <= 10000);

            OnSpeakTimeOut();
        }

        private void OnSpeakTimeOut()
        {
            if (SpeakTimeOut == null)
            {
                return;
            }

            // Handlers run on the worker task's thread, not on the thread that called StartCheck.
            SpeakTimeOut.Invoke(_speakerId);
        }
    }
}
