/*
 * Declares callback signatures that hand an Image or a string to a handler.
 */
using System.Drawing;

namespace App.Responses
{
    public delegate void ImageHandler(Image image);

    public delegate void TextHandler(string text);
}
