using System.Collections;
using System.Linq.Expressions;
using Dapper;

namespace Brireria.Base.DB.DAL.DapperData
{
    /// <summary>
    /// Turns a predicate on an entity into a parameterised SQL condition. Handles &amp;&amp;, ||, !,
    /// comparisons of a column with a value, list.Contains(column) and a bool column alone; any
    /// part that does not read the entity is evaluated and passed as a parameter. C# null
    /// semantics are kept: == null is IS NULL, and != value also matches NULL.
    /// </summary>
    internal class ExpressionToSql
    {
        private readonly ParameterExpression _entity;
        private readonly ISet<string> _columns;
        private readonly DynamicParameters _parameters;

        public ExpressionToSql(ParameterExpression entity, ISet<string> columns, DynamicParameters parameters)
        {
            _entity = entity;
            _columns = columns;
            _parameters = parameters;
        }

        /// <summary>
        /// Enums are stored as their number.
        /// </summary>
        internal static object ToDbValue(object value) => value is Enum ? Convert.ToInt64(value) : value;

        internal static string Quote(string name) => $"\"{name}\"";

        public string Translate(Expression e)
        {
            switch (e.NodeType)
            {
                case ExpressionType.AndAlso:
                case ExpressionType.OrElse:
                    var b = (BinaryExpression)e;
                    return $"({Translate(b.Left)} {(e.NodeType == ExpressionType.AndAlso ? "AND" : "OR")} {Translate(b.Right)})";
                case ExpressionType.Not:
                    return $"NOT ({Translate(((UnaryExpression)e).Operand)})";
                case ExpressionType.Equal:
                case ExpressionType.NotEqual:
                case ExpressionType.LessThan:
                case ExpressionType.LessThanOrEqual:
                case ExpressionType.GreaterThan:
                case ExpressionType.GreaterThanOrEqual:
                    return Compare((BinaryExpression)e);
            }
            if (e is MethodCallExpression call && call.Method.Name == "Contains" && call.Arguments.Count == (call.Object == null ? 2 : 1))
            {
                return In(call.Object ?? call.Arguments[0], call.Arguments[call.Arguments.Count - 1]);
            }
            if (Column(e) is string column)
            {
                return $"{column} = 1";
            }
            if (!ReadsEntity(e))
            {
                return (bool)Evaluate(e) ? "1 = 1" : "1 = 0";
            }
            throw new NotSupportedException($"不支持的查询条件: {e}");
        }

        private string Compare(BinaryExpression b)
        {
            var type = b.NodeType;
            var column = Column(b.Left);
            var value = b.Right;
            if (column == null)
            {
                column = Column(b.Right) ?? throw new NotSupportedException($"不支持的查询条件: {b}");
                value = b.Left;
                // value < column is column > value.
                type = type switch
                {
                    ExpressionType.LessThan => ExpressionType.GreaterThan,
                    ExpressionType.LessThanOrEqual => ExpressionType.GreaterThanOrEqual,
                    ExpressionType.GreaterThan => ExpressionType.LessThan,
                    ExpressionType.GreaterThanOrEqual => ExpressionType.LessThanOrEqual,
                    _ => type
                };
            }
            var v = Evaluate(value);
            if (v == null)
            {
                return type switch
                {
                    ExpressionType.Equal => $"{column} IS NULL",
                    ExpressionType.NotEqual => $"{column} IS NOT NULL",
                    _ => "1 = 0"
                };
            }
            var name = Add(v);
            return type switch
            {
                ExpressionType.Equal => $"{column} = {name}",
                ExpressionType.NotEqual => $"({column} <> {name} OR {column} IS NULL)",
                ExpressionType.LessThan => $"{column} < {name}",
                ExpressionType.LessThanOrEqual => $"{column} <= {name}",
                ExpressionType.GreaterThan => $"{column} > {name}",
                _ => $"{column} >= {name}"
            };
        }

        private string In(Expression list, Expression item)
        {
            var column = Column(item) ?? throw new NotSupportedException($"不支持的查询条件: {item}");
            var values = ((IEnumerable)Evaluate(list) ?? Array.Empty<object>()).Cast<object>().ToList();
            var notNull = values.Where(v => v != null).Select(ToDbValue).ToList();
            var sql = notNull.Count > 0 ? $"{column} IN {Add(notNull)}" : "1 = 0";
            return notNull.Count < values.Count ? $"({sql} OR {column} IS NULL)" : sql;
        }

        /// <summary>
        /// The quoted column when e reads a stored property of the entity (through a cast or not),
        /// else null.
        /// </summary>
        private string Column(Expression e)
        {
            while (e.NodeType == ExpressionType.Convert || e.NodeType == ExpressionType.ConvertChecked)
            {
                e = ((UnaryExpression)e).Operand;
            }
            return e is MemberExpression m && m.Expression == _entity && _columns.Contains(m.Member.Name) ? Quote(m.Member.Name) : null;
        }

        private string Add(object value)
        {
            var name = "@w__" + _parameters.ParameterNames.Count();
            _parameters.Add(name, value is IList ? value : ToDbValue(value));
            return name;
        }

        private bool ReadsEntity(Expression e)
        {
            var finder = new EntityFinder(_entity);
            finder.Visit(e);
            return finder.Found;
        }

        private object Evaluate(Expression e)
        {
            if (ReadsEntity(e))
            {
                throw new NotSupportedException($"不支持的查询条件: {e}");
            }
            return e is ConstantExpression c ? c.Value : Expression.Lambda<Func<object>>(Expression.Convert(e, typeof(object))).Compile(true)();
        }

        private class EntityFinder : ExpressionVisitor
        {
            private readonly ParameterExpression _entity;

            public EntityFinder(ParameterExpression entity)
            {
                _entity = entity;
            }

            public bool Found { get; private set; }

            protected override Expression VisitParameter(ParameterExpression node)
            {
                Found |= node == _entity;
                return node;
            }
        }
    }
}
