// Helper of the SmartishTable stand-in: reads a Field path of properties such as x => x.A.B, giving null when a step on the way is null.
using System.Linq.Expressions;
using System.Reflection;

namespace SmartishTable
{
    internal static class FieldPath
    {
        public static Func<TItem, object> Compile<TItem>(Expression<Func<TItem, object>> field)
        {
            Expression body = field.Body is UnaryExpression { NodeType: ExpressionType.Convert } convert ? convert.Operand : field.Body;
            List<PropertyInfo> steps = new();
            while (body is MemberExpression member)
            {
                steps.Insert(0, (PropertyInfo)member.Member);
                body = member.Expression;
            }
            return item =>
            {
                object value = item;
                foreach (PropertyInfo step in steps)
                {
                    if (value == null)
                    {
                        return null;
                    }
                    value = step.GetValue(value);
                }
                return value;
            };
        }
    }
}
