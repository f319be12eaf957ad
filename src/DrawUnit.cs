/*
 * Plain holder of back and fore colors, text and an optional font.
 */
using System.Drawing;

public class DrawUnit
{
    public Color BackColor = Color.White;
    public Color ForeColor = Color.Black;
    public string Text = "";
    public Font Font = null;
}
