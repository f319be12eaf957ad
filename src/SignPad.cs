/*
 * Turns a PictureBox into a freehand pad. Mouse handlers draw black strokes into an off-screen
 * bitmap that is shown as the box's image. Save exports that bitmap as a 200-pixel-wide JPEG in
 * Base64 text, and Load decodes such text back into an Image. The constructor runs Clear before
 * any mouse event, because the handlers need the bitmap and Graphics it creates.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

public class SignPad
{
    private Point old = new Point();
    private PictureBox pic_ = null;
    private Image img = null;
    private Boolean draw = false;
    private Graphics gr_ = null;
    
    public SignPad(PictureBox pic)
    {        
        pic_ = pic;
        pic_.MouseMove += new MouseEventHandler(SignPad_MouseMove);
        pic_.MouseDown += new MouseEventHandler(SignPad_MouseDown);
        pic_.MouseUp += new MouseEventHandler(SignPad_MouseUp);
        Clear();
    }

    public static Image Load(string s)
    {
        byte[] barray = Convert.FromBase64String(s);
        MemoryStream ms = new MemoryStream(barray);
        // A copy, so that the image no longer needs the stream that is closed below.
        Image img;
        using (Image read = Image.FromStream(ms)) img = new Bitmap(read);
        ms.Close();
        return img;
    }

    /// <summary>
    /// Callback argument that GetThumbnailImage requires.
    /// </summary>
    private static bool abort()
    {
        return true;
    }

    public string Save()
    {
        // Keeps the aspect ratio with integer math: a 400x100 pad gives a 200x50 thumbnail.
        Image img1 = this.img.GetThumbnailImage(200, 200 * img.Height / img.Width, abort, System.IntPtr.Zero);
        MemoryStream ms = new MemoryStream();
        img1.Save(ms, ImageFormat.Jpeg);
        img1.Dispose();
        string s = Convert.ToBase64String(ms.ToArray());
        ms.Close();

        return s;
    }

    /// <summary>
    /// Builds a new white bitmap at the box's current size, so a resized box is picked up here. The
    /// old Graphics and image are disposed only after the new image is in place, so the box never
    /// holds a disposed image.
    /// </summary>
    public void Clear()
    {
        Image oldImg = img;
        Graphics oldGr = gr_;
        img = new Bitmap(pic_.Width, pic_.Height);
        gr_ = Graphics.FromImage(this.img);
        gr_.Clear(Color.White);
        gr_.Save();
        pic_.Image = img;
        if (oldGr != null) oldGr.Dispose();
        if (oldImg != null) oldImg.Dispose();
        draw = false;
        old = Point.Empty;
    }

    private void SignPad_MouseUp(object sender, MouseEventArgs e)
    {
        draw = false;
    }

    /// <summary>
    /// Stamps a 5x5 square, so a click without movement still leaves a mark. It also records the
    /// point that the next move draws from.
    /// </summary>
    private void SignPad_MouseDown(object sender, MouseEventArgs e)
    {
        draw = true;       
        gr_.FillRectangle(Brushes.Black, new Rectangle(e.X, e.Y, 5, 5));
        gr_.Save();
        pic_.Image = img;
        old = new Point(e.X, e.Y);
    }
   
    /// <summary>
    /// Draws whenever the left button is held, joining the last recorded point to the current one,
    /// then moves that point forward.
    /// </summary>
    private void SignPad_MouseMove(object sender, MouseEventArgs e)
    {
        if (e.Button == MouseButtons.Left)
        {
            Pen P = new Pen(Brushes.Black, 5);
            gr_.DrawLine(P, e.Location, old);
            P.Dispose();
            gr_.Save();
            pic_.Image = img;
            old = e.Location;
        }
    }
 
}
