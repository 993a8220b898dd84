// Stand-in for the Windows-only Tablet PC ink library (Microsoft.Ink): only what the forms call.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

namespace Microsoft.Ink
{
    public enum PersistenceFormat
    {
        Gif
    }

    /// <summary>
    /// The strokes, in the control's pixel coordinates, and the extended properties that travel with them.
    /// </summary>
    public class Ink
    {
        internal readonly List<List<Point>> strokes = new List<List<Point>>();
        public ExtendedProperties ExtendedProperties { get; } = new ExtendedProperties();

        /// <summary>
        /// Draws the strokes dark on whatever the graphics already hold.
        /// </summary>
        internal void Draw(Graphics g)
        {
            using (Pen pen = new Pen(Color.Black, 2))
            {
                foreach (List<Point> stroke in strokes)
                {
                    if (stroke.Count > 1)
                        g.DrawLines(pen, stroke.ToArray());
                    else
                        g.FillRectangle(Brushes.Black, stroke[0].X - 1, stroke[0].Y - 1, 2, 2);
                }
            }
        }

        /// <summary>
        /// A GIF picture of the strokes on white, with every extended property in a comment
        /// extension before the trailer: each as its Guid, its length and its bytes.
        /// </summary>
        public byte[] Save(PersistenceFormat format)
        {
            int width = 1, height = 1;
            foreach (List<Point> stroke in strokes)
                foreach (Point p in stroke)
                {
                    width = Math.Max(width, p.X + 3);
                    height = Math.Max(height, p.Y + 3);
                }

            MemoryStream gif = new MemoryStream();
            using (Bitmap bitmap = new Bitmap(width, height))
            {
                using (Graphics g = Graphics.FromImage(bitmap))
                {
                    g.Clear(Color.White);
                    Draw(g);
                }
                bitmap.Save(gif, ImageFormat.Gif);
            }

            MemoryStream comment = new MemoryStream();
            foreach (KeyValuePair<Guid, ExtendedProperty> property in ExtendedProperties.items)
            {
                byte[] data = (byte[])property.Value.Data;
                comment.Write(property.Key.ToByteArray(), 0, 16);
                comment.Write(BitConverter.GetBytes(data.Length), 0, 4);
                comment.Write(data, 0, data.Length);
            }

            gif.SetLength(gif.Length - 1);    // the trailer follows the comment
            gif.WriteByte(0x21);
            gif.WriteByte(0xFE);
            byte[] text = comment.ToArray();
            for (int start = 0; start < text.Length; start += 255)
            {
                int count = Math.Min(255, text.Length - start);
                gif.WriteByte((byte)count);
                gif.Write(text, start, count);
            }
            gif.WriteByte(0x00);
            gif.WriteByte(0x3B);
            byte[] bytes = gif.ToArray();
            bytes[4] = (byte)'9';    // extensions need GIF89a
            return bytes;
        }
    }

    public class ExtendedProperties
    {
        internal readonly Dictionary<Guid, ExtendedProperty> items = new Dictionary<Guid, ExtendedProperty>();

        public ExtendedProperty Add(Guid id, object data)
        {
            return items[id] = new ExtendedProperty(data);
        }

        public bool Contains(Guid id)
        {
            return items.ContainsKey(id);
        }

        public ExtendedProperty this[Guid id]
        {
            get { return items[id]; }
        }
    }

    public class ExtendedProperty
    {
        internal ExtendedProperty(object data)
        {
            Data = data;
        }

        public object Data { get; }
    }
}
