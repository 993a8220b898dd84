// Stand-in for the Windows-only Tablet PC ink library (Microsoft.Ink): the mouse takes the pen's place.
using System.Collections.Generic;
using System.Windows.Forms;

namespace Microsoft.Ink
{
    /// <summary>
    /// A picture box that collects ink: the left button down starts a stroke, moving with it held
    /// adds points, releasing it ends the stroke. The strokes are painted over the Image.
    /// </summary>
    public class InkPicture : PictureBox
    {
        private List<System.Drawing.Point> stroke = null;

        public int MarginX { get; set; }
        public int MarginY { get; set; }
        public Ink Ink { get; } = new Ink();

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            if (e.Button == MouseButtons.Left)
            {
                stroke = new List<System.Drawing.Point>();
                Ink.strokes.Add(stroke);
                AddPoint(e);
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (stroke != null && (e.Button & MouseButtons.Left) != 0)
                AddPoint(e);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            if (e.Button == MouseButtons.Left)
                stroke = null;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Ink.Draw(e.Graphics);
        }

        private void AddPoint(MouseEventArgs e)
        {
            stroke.Add(e.Location);
            Invalidate();
        }
    }
}
