/*
 * Declares callbacks that take one string, a sequence of strings, or a control, key and bytes to
 * validate.
 */
using System.Collections.Generic;

using System.Windows.Forms;

namespace App.Responses
{
    public delegate void StringHandler(string s);

    public delegate void ListHandler(IEnumerable<string> parameters);

    public delegate bool ValidateHandler(Control control, string key, byte[] bytes);
}
