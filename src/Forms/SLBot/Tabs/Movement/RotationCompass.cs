/*
 * A PictureBox that draws a round compass and lets a mouse click choose a heading. A click is
 * turned into degrees clockwise from the top, passed to OnRotationChanged subscribers and drawn as
 * a line from the centre to the click point. Until the first click the line points to the top
 * centre and follows resizes; after that, the clicked point is kept as it is.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace RenriVex.Forms.SLBot.Tabs.Movement
{
    public class RotationCompass : PictureBox
    {
        public delegate void RotationchangedHandler(double rotationdegrees);
        public event RotationchangedHandler OnRotationChanged;
        private double rotation = 0;
        private Boolean notClicked = true;
        private Point rotationpos = new Point();
        public RotationCompass()
        {
            rotationpos = new Point(this.Width / 2, 0);
            this.Paint += delegate(object sender, PaintEventArgs e)
            {
                drawround(e.Graphics);
            };
            this.Resize += new EventHandler(this.OnResize);
            this.MouseUp += new MouseEventHandler(this.OnMouseUp);
        }

        private void OnMouseUp(object sender, MouseEventArgs e)
        {
            // Set before the centre check, so even a click on the centre ends the resize tracking
            // of the default line.
            notClicked = false;
            Point middle = new Point(this.Width / 2, this.Height / 2);
            // The centre itself has no heading.
            if (e.X == middle.X && e.Y == middle.Y) return;
            rotationpos = new Point(e.X, e.Y);
            // dx is the horizontal offset, positive left of centre, and dy is the vertical
            // offset, positive above centre.
            double dx = middle.X - e.X;
            double dy = middle.Y - e.Y;
            double degree = 0;

            // Each quadrant maps to 0 up to below 360 degrees, clockwise from the top. With the
            // centre at (50,50), (60,40) gives 45, (60,60) gives 135, (40,60) gives 225 and
            // (40,40) gives 315. On the horizontal axis dy is zero, dx/dy is infinite and Atan
            // gives 90, so straight right gives 90 and straight left gives 270.
            if (dx <= 0 && dy >= 0)
            {
                dx *= -1;
                degree = Math.Atan(dx / dy) * 180 / Math.PI;
            }
            else if (dx >= 0 && dy >= 0)
            {
                degree = 360 - (Math.Atan(dx / dy) * 180 / Math.PI);
            }
            else if (dx >= 0 && dy <= 0)
            {
                dy *= -1;
                degree = 180 + (Math.Atan(dx / dy) * 180 / Math.PI);
            }
            else if (dx <= 0 && dy <= 0)
            {
                degree = 180 - (Math.Atan(dx / dy) * 180 / Math.PI);
            }
            rotation = degree;
            if (this.OnRotationChanged != null)
            {
                OnRotationChanged(rotation);
            }
            // Refresh repaints the control, which redraws the line through drawround.
            this.Refresh();
        }


        private void OnResize(object sender, EventArgs e)
        {
            if (notClicked)
            {
                this.rotationpos = new Point(this.Width / 2, 0);
            }
            this.Refresh();
        }
        public void drawinnerround(Graphics graphics)
        {
            // A dot a tenth of the control's size, placed over the centre where the line starts;
            // for a width of 200 it spans 90 to 110.
            graphics.FillEllipse(Brushes.Black, new Rectangle(this.Width / 20 * 9, this.Height / 20 * 9, this.Width / 10, this.Height / 10));
        }

        /// <summary>
        /// Drawing order matters: the disc covers the cleared background, then the line is drawn,
        /// then the centre dot on top.
        /// </summary>
        public void drawround(Graphics graphics)
        {
            graphics.Clear(this.BackColor);
            graphics.FillEllipse(Brushes.Aqua, new Rectangle(0, 0, this.Width, this.Height));
            graphics.DrawLine(Pens.Black, this.Width / 2, this.Height / 2, rotationpos.X, rotationpos.Y);
            drawinnerround(graphics);
        }

    }
}
