// Helper of the SmartishTable stand-in: reads a Field path such as x => x.A.B, giving null when a step on the way is null.
using System.Linq.Expressions;
using System.Reflection;

namespace SmartishTable
{
    internal static class FieldPath
    {
        public static Func<TItem, object> Compile<TItem>(Expression<Func<TItem, object>> field)
        {
            Expression body = field.Body is UnaryExpression { NodeType: ExpressionType.Convert } convert ? convert.Operand : field.Body;
            List<MemberInfo> steps = new();
            while (body is MemberExpression member)
            {
                steps.Insert(0, member.Member);
                body = member.Expression;
            }
            // Anything but a chain of members from the row is run as written.
            if (body != field.Parameters[0])
            {
                return field.Compile();
            }
            return item =>
            {
                object value = item;
                foreach (MemberInfo step in steps)
                {
                    if (value == null)
                    {
                        return null;
                    }
                    value = step is PropertyInfo property ? property.GetValue(value) : ((FieldInfo)step).GetValue(value);
                }
                return value;
            };
        }
    }
}
