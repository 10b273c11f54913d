using System.Collections.Generic;
using System.Globalization;

namespace C1.ExpressionEditor.Engine
{
    /// <summary>
    /// An expression engine the editor parses, checks and evaluates expressions with.
    /// </summary>
    public interface IEngine
    {
        string Expression { get; set; }
        object ItemContext { get; set; }
        object DataSource { get; set; }
        CultureInfo CultureInfo { get; set; }
        bool IsValid { get; }
        object Evaluate();
        bool TryEvaluate(out object result);
        List<ErrorInfo> GetErrors();
        void AddAlias(string name, string alias);
    }
}
