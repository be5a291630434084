// Stand-in for Dos.ORM (not served here): turns lambda conditions on an entity into a parameterised WHERE clause.
using System;
using System.Linq;
using System.Linq.Expressions;

namespace Dos.ORM
{
    internal static class ExpressionToSql
    {
        public static WhereClip Where(EntityInfo info, LambdaExpression lambda)
        {
            return Translate(info, lambda.Body);
        }

        /// <summary>
        /// The column picked by a selector such as m => m.QuestionStatus.
        /// </summary>
        public static Field Column(EntityInfo info, LambdaExpression lambda)
        {
            var field = GetField(info, lambda.Body);
            if (ReferenceEquals(field, null))
            {
                throw new NotSupportedException("Not a column: " + lambda.Body);
            }
            return field;
        }

        private static WhereClip Translate(EntityInfo info, Expression expression)
        {
            switch (expression.NodeType)
            {
                case ExpressionType.AndAlso:
                case ExpressionType.OrElse:
                    {
                        var binary = (BinaryExpression)expression;
                        return WhereClip.Combine(Translate(info, binary.Left),
                            expression.NodeType == ExpressionType.AndAlso ? "AND" : "OR",
                            Translate(info, binary.Right));
                    }
                case ExpressionType.Equal:
                case ExpressionType.NotEqual:
                case ExpressionType.LessThan:
                case ExpressionType.LessThanOrEqual:
                case ExpressionType.GreaterThan:
                case ExpressionType.GreaterThanOrEqual:
                    return Compare(info, (BinaryExpression)expression);
                case ExpressionType.Not:
                    {
                        var inner = Translate(info, ((UnaryExpression)expression).Operand);
                        var clip = new WhereClip("NOT (" + inner.Sql + ")");
                        clip.Values.AddRange(inner.Values);
                        return clip;
                    }
                case ExpressionType.Call:
                    {
                        var call = (MethodCallExpression)expression;
                        if (call.Method.Name == "In" && call.Method.DeclaringType == typeof(ExpressionExtension))
                        {
                            var field = GetField(info, call.Arguments[0]);
                            var values = (object[])Evaluate(call.Arguments[1]);
                            return WhereClip.In(field.QuotedName, values);
                        }
                        // Method calls other than In get no SQL of their own here, unlike the real
                        // Dos.ORM, which turns a string Contains, StartsWith or EndsWith into
                        // LIKE; such calls fall through to the column check and evaluation below.
                        break;
                    }
            }
            var column = GetField(info, expression);
            if (!ReferenceEquals(column, null))
            {
                return new WhereClip(column.QuotedName + " = ?", true);
            }
            return new WhereClip(Equals(Evaluate(expression), true) ? "1 = 1" : "1 = 0");
        }

        private static WhereClip Compare(EntityInfo info, BinaryExpression binary)
        {
            var nodeType = binary.NodeType;
            var field = GetField(info, binary.Left);
            var valueExpression = binary.Right;
            if (ReferenceEquals(field, null))
            {
                field = GetField(info, binary.Right);
                valueExpression = binary.Left;
                nodeType = Flip(nodeType);
            }
            if (ReferenceEquals(field, null))
            {
                return new WhereClip(Equals(Evaluate(binary), true) ? "1 = 1" : "1 = 0");
            }
            var value = Evaluate(valueExpression);
            if (value == null && nodeType == ExpressionType.Equal)
            {
                return new WhereClip(field.QuotedName + " IS NULL");
            }
            if (value == null && nodeType == ExpressionType.NotEqual)
            {
                return new WhereClip(field.QuotedName + " IS NOT NULL");
            }
            return new WhereClip(field.QuotedName + " " + Operator(nodeType) + " ?", value);
        }

        private static ExpressionType Flip(ExpressionType nodeType)
        {
            switch (nodeType)
            {
                case ExpressionType.LessThan: return ExpressionType.GreaterThan;
                case ExpressionType.LessThanOrEqual: return ExpressionType.GreaterThanOrEqual;
                case ExpressionType.GreaterThan: return ExpressionType.LessThan;
                case ExpressionType.GreaterThanOrEqual: return ExpressionType.LessThanOrEqual;
                default: return nodeType;
            }
        }

        private static string Operator(ExpressionType nodeType)
        {
            switch (nodeType)
            {
                case ExpressionType.Equal: return "=";
                case ExpressionType.NotEqual: return "<>";
                case ExpressionType.LessThan: return "<";
                case ExpressionType.LessThanOrEqual: return "<=";
                case ExpressionType.GreaterThan: return ">";
                default: return ">=";
            }
        }

        /// <summary>
        /// A property read on the lambda's parameter (through any conversion) names a column.
        /// </summary>
        private static Field GetField(EntityInfo info, Expression expression)
        {
            while (expression.NodeType == ExpressionType.Convert || expression.NodeType == ExpressionType.ConvertChecked)
            {
                expression = ((UnaryExpression)expression).Operand;
            }
            var member = expression as MemberExpression;
            if (member != null && member.Expression is ParameterExpression)
            {
                return info.GetField(member.Member.Name);
            }
            return null;
        }

        private static object Evaluate(Expression expression)
        {
            var constant = expression as ConstantExpression;
            if (constant != null)
            {
                return constant.Value;
            }
            return Expression.Lambda<Func<object>>(Expression.Convert(expression, typeof(object))).Compile()();
        }
    }
}
