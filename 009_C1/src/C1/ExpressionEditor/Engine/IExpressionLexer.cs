using System;
using System.Collections.Generic;

namespace C1.ExpressionEditor.Engine
{
    /// <summary>
    /// Supplies the items (fields, operators, constants, functions) the editor offers, and takes
    /// custom functions.
    /// </summary>
    public interface IExpressionLexer
    {
        List<ExpressionItem> GetExpressionItems();
        void AddFunction(List<ExpressionItem> expressions, Func<List<object>, object> evaluator, int nArgsMin, int nArgsMax);
    }
}
