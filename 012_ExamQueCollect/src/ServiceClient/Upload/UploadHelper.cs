/*
 * Declares a public class that holds no fields, properties or methods.
 */
namespace ExamQueCollect.ServiceClient.Upload
{
    public class UploadHelper
    {

    }
}
