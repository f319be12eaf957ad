using System.Drawing;

namespace KDC
{
    /// <summary>
    /// Application-wide settings; the calling program sets Icon, and the library's forms show it.
    /// </summary>
    public static class App
    {
        public static Icon Icon { get; set; }
    }
}
