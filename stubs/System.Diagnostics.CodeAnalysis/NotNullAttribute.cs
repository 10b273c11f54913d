// Stand-in for the .NET attribute System.Diagnostics.CodeAnalysis.NotNullAttribute (newer frameworks
// have it, net48's reference assemblies do not): marks an output that is not null. Used by 008.
namespace System.Diagnostics.CodeAnalysis
{
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Parameter | AttributeTargets.Property | AttributeTargets.ReturnValue, Inherited = false)]
    public sealed class NotNullAttribute : Attribute { }
}
