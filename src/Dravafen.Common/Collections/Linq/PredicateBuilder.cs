/*
 * Joins boolean lambdas over T into one lambda. And and Or pass both lambdas to Combine with
 * Expression.AndAlso or Expression.OrElse. Combine rewrites the right body to use the left
 * lambda's parameter, then builds a new lambda over that parameter. True gives a seed to start a
 * chain.
 */
using System;
using System.Linq.Expressions;

namespace Dravafen.Common.Collections.Linq
{
    /// <summary>
    /// Builds query conditions piece by piece; the pieces share one parameter, so that LINQ
    /// providers such as Entity Framework translate the result.
    /// </summary>
    public static class PredicateBuilder
    {
        public static Expression<Func<T, bool>> True<T>()
        {
            // As a seed for Or the result always holds, since true OrElse anything is true.
            return x => true;
        }

        public static Expression<Func<T, bool>> And<T>(this Expression<Func<T, bool>> left, Expression<Func<T, bool>> right)
        {
            return Combine(left, right, Expression.AndAlso);
        }

        public static Expression<Func<T, bool>> Or<T>(this Expression<Func<T, bool>> left, Expression<Func<T, bool>> right)
        {
            return Combine(left, right, Expression.OrElse);
        }

        private static Expression<Func<T, bool>> Combine<T>(Expression<Func<T, bool>> left, Expression<Func<T, bool>> right,
            Func<Expression, Expression, Expression> merge)
        {
            var parameter = left.Parameters[0];
            // The right body still names its own parameter; left unreplaced, the new lambda would
            // refer to a parameter outside its scope.
            var body = new ParameterReplacer(right.Parameters[0], parameter).Visit(right.Body);
            return Expression.Lambda<Func<T, bool>>(merge(left.Body, body), parameter);
        }

        private class ParameterReplacer : ExpressionVisitor
        {
            private readonly ParameterExpression _from;
            private readonly ParameterExpression _to;

            public ParameterReplacer(ParameterExpression from, ParameterExpression to)
            {
                _from = from;
                _to = to;
            }

            protected override Expression VisitParameter(ParameterExpression node)
            {
                return node == _from ? _to : base.VisitParameter(node);
            }
        }
    }
}
