/*
 * Combinable bit flags: Option1 | Option3 gives 5, None is zero.
 */
namespace Contacts
{
    [System.Flags]
    internal enum OptionFlags : int
    {
        None = 0,
        Option1 = 1,
        Option2 = 2,
        Option3 = 4
    }
}
