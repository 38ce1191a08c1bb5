/*
 * Severity levels, Normal through Critical, with Unknown as the last value.
 */
namespace Addins.Excel
{
    public enum StatusLevel
    {
        Normal, Warning,
        Error, Critical,
        Unknown
    }
}
