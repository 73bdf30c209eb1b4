/*
 * Extension methods that read or write a property named by a lambda such as () => vm.IsBusy,
 * compiling the expression at run time on each call.
 */
using System;
using System.Linq.Expressions;
using System.Reflection;

namespace Zalbezo.Common.ViewModels.Expressions
{
    /// <summary>
    /// Helpers to allow to use the lambda set/compile functions
    /// </summary>
    public static class ExpressionHelpers
    {
        public static T GetPropertyValue<T>(this Expression<Func<T>> lamba)
        {
            return lamba.Compile().Invoke();
        }

        public static void SetPropertyValue<T>(this Expression<Func<T>> lamba, T value)
        {
            var member = lamba.Body as MemberExpression;
            var property = (PropertyInfo)member.Member;
            // The body must be a property access. Its owner expression, vm in the example, is
            // compiled and run to get the object whose property is then set.
            var target = Expression.Lambda(member.Expression).Compile().DynamicInvoke();
            property.SetValue(target, value);
        }
    }
}
