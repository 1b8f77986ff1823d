/*
 * Paints a button as a pill: a filled rounded outline in the border color, a smaller pill of the
 * button color inset inside it, an attach icon at the left, and the text centred in the space
 * beside the icon. Mouse enter and leave set a hover flag and repaint. OnPaint uses that flag to
 * choose between the normal and hover color for each of the three colors. Each color setter also
 * repaints, so a change shows at once.
 */
using System.Drawing;
using System.Windows.Forms;
using DorraRo.Properties;

namespace DorraRo.Controls
{
    public class AttachButton : Button
    {
        private bool _isHovering;

        private Color _borderColor = Color.FromArgb(47, 139, 200);

        private Color _onHoverBorderColor = Color.FromArgb(47, 139, 200);

        private Color _buttonColor = Color.White;

        private Color _onHoverButtonColor = Color.White;

        private Color _textColor = Color.FromArgb(47, 139, 200);

        private Color _onHoverTextColor = Color.FromArgb(47, 139, 200);

        private int _borderThickness = 6;

        /// <summary>
        /// Must stay half of _borderThickness. The inner shape is moved in by this much on each
        /// side and shrunk by the full thickness, which leaves a ring of equal width all round.
        /// </summary>
        private int _borderThicknessByTwo = 3;

        public AttachButton()
        {
            base.DoubleBuffered = true;
            this.MouseEnter += (sender, e) =>
            {
                _isHovering = true;
                this.Invalidate();
            };
            this.MouseLeave += (sender, e) =>
            {
                _isHovering = false;
                this.Invalidate();
            };
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            var g = e.Graphics;
            g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
            var brush = new SolidBrush(_isHovering ? _onHoverBorderColor : _borderColor);
            var img = Resources.attach;

            // Two circles of diameter Height at the ends, plus the rectangle between their
            // centres, make the pill. With Width 200 and Height 40, the circles sit at x 0 and 160
            // and the rectangle spans x 20 to 180.
            g.FillEllipse(brush, 0, 0, this.Height, this.Height);
            g.FillEllipse(brush, this.Width - this.Height, 0, this.Height, this.Height);
            g.FillRectangle(brush, this.Height / 2, 0, this.Width - this.Height, this.Height);

            brush.Dispose();
            brush = new SolidBrush(_isHovering ? _onHoverButtonColor : _buttonColor);

            // The same shape, inset: with a thickness of 6 the circles are 34 across at (3,3) and
            // (163,3), leaving a 3 pixel border.
            g.FillEllipse(brush, _borderThicknessByTwo, _borderThicknessByTwo, this.Height - _borderThickness, this.Height - _borderThickness);
            g.FillEllipse(brush, this.Width - this.Height + _borderThicknessByTwo, _borderThicknessByTwo, this.Height - _borderThickness, this.Height - _borderThickness);
            g.FillRectangle(brush, (this.Height / 2) + _borderThicknessByTwo, _borderThicknessByTwo, this.Width - this.Height - _borderThickness, this.Height - _borderThickness);

            g.DrawImage(img, 10, 2, 35, 35);
            img.Dispose();
            brush.Dispose();
            brush = new SolidBrush(_isHovering ? _onHoverTextColor : _textColor);
            var strSize = g.MeasureString(this.Text, this.Font);
            // Adding 35 before halving moves the text's centre 17.5 pixels right of the control's
            // centre, clear of the 35 pixel icon drawn at x 10.
            g.DrawString(this.Text, this.Font, brush, (this.Width - strSize.Width + 35) / 2,
                (this.Height - strSize.Height) / 2);
            brush.Dispose();
        }

        public Color BorderColor { get => _borderColor; set { _borderColor = value; this.Invalidate(); } }

        public Color OnHoverBorderColor { get => _onHoverBorderColor; set { _onHoverBorderColor = value; this.Invalidate(); } }

        public Color ButtonColor { get => _buttonColor; set { _buttonColor = value; this.Invalidate(); } }

        public Color OnHoverButtonColor { get => _onHoverButtonColor; set { _onHoverButtonColor = value; this.Invalidate(); } }

        public Color TextColor { get => _textColor; set { _textColor = value; this.Invalidate(); } }
        public Color OnHoverTextColor { get => _onHoverTextColor; set { _onHoverTextColor = value; this.Invalidate(); } }
        /// <summary>
        /// Hides the base property behind a getter only, so callers can read the buffering the
        /// constructor turns on but not change it.
        /// </summary>
        public new bool DoubleBuffered { get => base.DoubleBuffered; }
    }
}
