/*
 * Declares an empty public class with no members in the model namespace.
 */
namespace ExamQueCollect.Model
{
    public class Class1
    {

    }
}
