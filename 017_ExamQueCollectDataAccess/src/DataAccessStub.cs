/*
 * Declares an empty public class in the data-access namespace.
 */
namespace ExamQueCollect.DataAccess
{
    public class DataAccessStub
    {
    }
}
