/*
 * Delegate for upload progress events, carrying the sender and UploadProgressArgs.
 */
using Reloader.Model;

namespace Reloader.Service
{
    public delegate void UploadProgressChangedHandel(object sender, UploadProgressArgs args);
}
