namespace System.Runtime.CompilerServices
{
    /// <summary>
    /// Registra atributos que explícitamente bloquean el reflection
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    internal class __BlockReflectionAttribute : System.Attribute
    {
    }
}
