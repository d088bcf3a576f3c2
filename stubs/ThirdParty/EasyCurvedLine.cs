// Stand-in for the Easy Curved Line asset (not here): only a using directive names its namespace,
// so it holds one placeholder type and does nothing.
namespace EasyCurvedLine
{
    internal static class Placeholder
    {
    }
}
