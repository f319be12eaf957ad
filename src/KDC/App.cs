using System.Drawing;

namespace KDC
{
    /// <summary>
    /// Application-wide settings; the calling program sets Icon, and the login form shows it.
    /// </summary>
    public static class App
    {
        public static Icon Icon { get; set; }
    }
}
