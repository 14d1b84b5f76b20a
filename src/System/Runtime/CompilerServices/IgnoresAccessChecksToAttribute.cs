// dotnet对allow-unsafe-block外部程序集的异想天开
namespace System.Runtime.CompilerServices {
    /// <summary>
    /// Recognized by the runtime by name; each use names one assembly whose non-public members
    /// become accessible.
    /// </summary>
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    sealed class IgnoresAccessChecksToAttribute(string assemblyName) : Attribute {}
}
