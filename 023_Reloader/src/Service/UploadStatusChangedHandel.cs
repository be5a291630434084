/*
 * Delegate for upload status events, carrying the sender and UploadStatusArgs.
 */
using Reloader.Model;

namespace Reloader.Service
{
    public delegate void UploadStatusChangedHandel(object sender, UploadStatusArgs args);
}
