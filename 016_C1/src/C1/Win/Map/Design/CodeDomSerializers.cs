/*
 * Extends Windows Forms designer code generation for two map types. Each serializer first lets the
 * base CodeDomSerializer write its usual statements. If the result is a statement collection and
 * the Center or PinPoint property should be serialized, it appends an assignment of a new point
 * built from the value's X and Y. The two classes take the same steps and differ only in property
 * name and point type.
 */
using System.ComponentModel;
using System.CodeDom;
using System.ComponentModel.Design.Serialization;
using C1.Win.Interop;

namespace C1.Win.Map.Design
{
    /// <summary>
    /// Serializes a MapViewport (C1Map.Viewport)
    /// </summary>
    public class MapViewportCodeDomSerializer : CodeDomSerializer
    {
        /// <summary>
        /// Adds an explicit Center assignment to the default output. The coordinates are written as
        /// a new Point built from two primitives, because the designer cannot emit the value
        /// directly.
        /// </summary>
        public override object Serialize(IDesignerSerializationManager manager, object value)
        {
            // The base output comes first; a result that is not a statement collection is returned
            // unchanged.
            object result = base.Serialize(manager, value);
            CodeStatementCollection codeStatementCollection = result as CodeStatementCollection;
            if (codeStatementCollection != null)
            {
                var pdc = TypeDescriptor.GetProperties(value);
                var pd = pdc["Center"];
                // ShouldSerializeValue skips a value the property reports as not needing to be
                // saved, such as a default.
                if(pd != null && pd.ShouldSerializeValue(value))
                {
                    var center = (Point)pd.GetValue(value);
                    // GetExpression gives the designer's expression for the object being
                    // serialized, so the statement reads as that object's Center = new Point(x,
                    // y).
                    CodePropertyReferenceExpression target = new CodePropertyReferenceExpression(GetExpression(manager, value), "Center");
                    CodePrimitiveExpression x = new CodePrimitiveExpression(center.X);
                    CodePrimitiveExpression y = new CodePrimitiveExpression(center.Y);
                    CodeObjectCreateExpression newPoint = new CodeObjectCreateExpression(typeof(Point), new CodeExpression[] { x, y });
                    CodeAssignStatement statement = new CodeAssignStatement(target, newPoint);
                    codeStatementCollection.Add(statement);
                }
            }
            return result;
        }
    }

    /// <summary>
    /// Serializes MarkerImageShape.PinPoint
    /// </summary>
    public class MarkerImageShapeCodeDomSerializer : CodeDomSerializer
    {
        /// <summary>
        /// Same approach for PinPoint, emitted as a new PointF built from its float components.
        /// </summary>
        public override object Serialize(IDesignerSerializationManager manager, object value)
        {
            // Same steps as the viewport serializer: the base statements come first.
            object result = base.Serialize(manager, value);
            CodeStatementCollection codeStatementCollection = result as CodeStatementCollection;
            if (codeStatementCollection != null)
            {
                var pdc = TypeDescriptor.GetProperties(value);
                var pd = pdc["PinPoint"];
                // PinPoint is written only when the property says its value should be saved.
                if(pd != null && pd.ShouldSerializeValue(value))
                {
                    var pinPoint = (System.Drawing.PointF)pd.GetValue(value);
                    CodePropertyReferenceExpression target = new CodePropertyReferenceExpression(GetExpression(manager, value), "PinPoint");
                    CodePrimitiveExpression x = new CodePrimitiveExpression(pinPoint.X);
                    CodePrimitiveExpression y = new CodePrimitiveExpression(pinPoint.Y);
                    // Writes PinPoint = new PointF(x, y) with the two float components as
                    // primitive arguments.
                    CodeObjectCreateExpression newPoint = new CodeObjectCreateExpression(typeof(System.Drawing.PointF), new CodeExpression[] { x, y });
                    CodeAssignStatement statement = new CodeAssignStatement(target, newPoint);
                    codeStatementCollection.Add(statement);
                }
            }
            return result;
        }
    }
}
