// Test helper: linq2db's async wrappers for System.Data.SQLite under Mono.
using System;
using System.Data.Common;
using System.Data.SQLite;
using System.Linq.Expressions;
using System.Reflection;

namespace TestShared
{
    /// <summary>
    /// Mono's System.Data is newer than .NET Framework 4.8's: its DbConnection has a
    /// BeginTransactionAsync returning mscorlib's ValueTask, which linq2db's net462 build
    /// (built against System.Threading.Tasks.Extensions) cannot wrap. Give linq2db the plain
    /// wrappers it picks on .NET Framework, where that method does not exist.
    /// </summary>
    public static class Linq2DbOnMono
    {
        public static void Register()
        {
            Assembly linq2db = typeof(LinqToDB.DataContext).Assembly;
            Type factory = linq2db.GetType("LinqToDB.Internal.Async.AsyncFactory");
            Register(factory.GetMethod("RegisterConnectionFactory"), typeof(SQLiteConnection), typeof(DbConnection),
                linq2db.GetType("LinqToDB.Internal.Async.AsyncDbConnection"), linq2db.GetType("LinqToDB.Internal.Async.IAsyncDbConnection"));
            Register(factory.GetMethod("RegisterTransactionFactory"), typeof(SQLiteTransaction), typeof(DbTransaction),
                linq2db.GetType("LinqToDB.Internal.Async.AsyncDbTransaction"), linq2db.GetType("LinqToDB.Internal.Async.IAsyncDbTransaction"));
        }

        private static void Register(MethodInfo register, Type type, Type baseType, Type wrapper, Type wrapperInterface)
        {
            var parameter = Expression.Parameter(baseType);
            var ctor = wrapper.GetConstructor(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public, null, new[] { baseType }, null);
            var create = Expression.Lambda(typeof(Func<,>).MakeGenericType(baseType, wrapperInterface),
                Expression.Convert(Expression.New(ctor, parameter), wrapperInterface), parameter).Compile();
            register.MakeGenericMethod(type).Invoke(null, new object[] { create });
        }
    }
}
