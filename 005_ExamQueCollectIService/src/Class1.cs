/*
 * Declares an empty public class in the service namespace, with no members.
 */
namespace ExamQueCollect.IService
{
    public class Class1
    {
    }
}
