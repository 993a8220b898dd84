/*
 * Tests run the signature and sketch forms without a screen. Each test gets a fresh temporary
 * working directory, drags the mouse over the form's private ink picture through its protected
 * mouse handlers, and calls a private click handler by reflection. It then reads back the GIF the
 * form wrote there. The constructor and Dispose wrap each test, so each test sees only its own
 * files.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.Ink;
using Xunit;

// Each test works in a temporary working directory, the one place both forms write to.
public class FormTests : IDisposable
{
    private readonly string previousDirectory = Environment.CurrentDirectory;

    public FormTests()
    {
        // Path.GetRandomFileName gives a new name for each test instance, and the FullName of the
        // created directory becomes the working directory.
        Environment.CurrentDirectory = Directory.CreateDirectory(
            Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
    }

    public void Dispose()
    {
        string directory = Environment.CurrentDirectory;
        // Move back out first, so the recursive delete does not target the directory the process
        // is still working in.
        Environment.CurrentDirectory = previousDirectory;
        Directory.Delete(directory, true);
    }

    private static object Field(Form form, string name)
    {
        return form.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(form);
    }

    private static void Click(Form form, string handler)
    {
        // The form is passed as sender along with EventArgs.Empty, the arguments a button's click
        // handler receives.
        form.GetType().GetMethod(handler, BindingFlags.Instance | BindingFlags.NonPublic)
            .Invoke(form, new object[] { form, EventArgs.Empty });
    }

    // Drags the left button through the points, as the mouse does on the control.
    private static void Drag(Control control, params Point[] points)
    {
        Mouse(control, "OnMouseDown", points[0]);
        foreach (Point p in points.Skip(1))
            Mouse(control, "OnMouseMove", p);
        // The up event repeats the last point; with a single point, down and up land on the same
        // spot.
        Mouse(control, "OnMouseUp", points[points.Length - 1]);
    }

    private static void Mouse(Control control, string method, Point p)
    {
        // The handlers are looked up on Control, where they are declared, so the InkPicture
        // overrides still run by virtual dispatch.
        typeof(Control).GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic)
            .Invoke(control, new object[] { new MouseEventArgs(MouseButtons.Left, 1, p.X, p.Y, 0) });
    }

    private static bool Dark(Bitmap bitmap, int x, int y)
    {
        // Brightness below 0.5 counts as ink: black strokes give 0 and the white background gives
        // 1.
        return bitmap.GetPixel(x, y).GetBrightness() < 0.5f;
    }

    [Fact]
    public void SignatureSaveWritesTheStrokeAsGif()
    {
        var form = new TalnoLor.SignitureForm();
        Drag((InkPicture)Field(form, "inkPicture1"), new Point(20, 30), new Point(120, 30), new Point(120, 60));
        Click(form, "saveImageButton_Click");

        using (var gif = new Bitmap("tmpsig.gif"))
        {
            Assert.Equal(ImageFormat.Gif, gif.RawFormat);
            // (70,30) lies on the segment from (20,30) to (120,30), and (120,45) lies on the
            // segment down to (120,60); (70,50) is on neither.
            Assert.True(Dark(gif, 70, 30) && Dark(gif, 120, 45));
            Assert.False(Dark(gif, 70, 50));
        }
    }

    [Fact]
    public void SignatureSaveWithoutStrokeStillWritesGif()
    {
        Click(new TalnoLor.SignitureForm(), "saveImageButton_Click");

        using (var gif = Image.FromFile("tmpsig.gif"))
            Assert.Equal(ImageFormat.Gif, gif.RawFormat);
    }

    [Fact]
    public void SignatureCancelWritesNothing()
    {
        var form = new TalnoLor.SignitureForm();
        Drag((InkPicture)Field(form, "inkPicture1"), new Point(20, 30), new Point(120, 30));
        Click(form, "cancelImageButton_Click");

        Assert.Empty(Directory.GetFiles("."));
    }

    [Fact]
    public void SketchSaveCarriesTheBackgroundPng()
    {
        var form = new FenvoVan.SketchpadForm();
        var inkPicture = (InkPicture)Field(form, "inkPicture1");
        var background = new Bitmap(50, 20);
        using (Graphics g = Graphics.FromImage(background))
            g.Clear(Color.Red);
        inkPicture.Image = background;
        Drag(inkPicture, new Point(10, 100), new Point(200, 100));
        Click(form, "saveImageButton_Click");

        var png = new MemoryStream();
        background.Save(png, ImageFormat.Png);
        byte[] file = File.ReadAllBytes("tmpsketch.gif");
        using (var gif = new Bitmap(new MemoryStream(file)))
            Assert.True(Dark(gif, 100, 100));

        // The comment extension before the trailer: the Guid, the length and the PNG, in sub-blocks.
        byte[] id = new Guid("{1C3F0F7E-9C28-4797-9223-509AEE627A13}").ToByteArray();
        // The comment data starts with the Guid, so the byte just before its first match is the
        // first sub-block's length byte.
        int at = Enumerable.Range(0, file.Length - 16).First(i => file.Skip(i).Take(16).SequenceEqual(id)) - 1;
        var carried = new MemoryStream();
        // Each sub-block is a count byte followed by that many bytes, and a zero count ends the
        // extension, leaving at just past the zero.
        for (int count; (count = file[at++]) != 0; at += count)
            carried.Write(file, at, count);
        // Only the trailer byte may follow the terminating zero.
        Assert.Equal(file.Length - 1, at);
        // Skipping 20 bytes drops the 16-byte Guid and the 4-byte length, leaving the PNG bytes.
        Assert.Equal(png.ToArray(), carried.ToArray().Skip(20));
    }
}
