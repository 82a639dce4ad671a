/*
 * Draws a rounded vertical level bar on a PictureBox and lets the user set an integer from 0 to 63
 * by clicking or dragging on it. The constructor fixes the bar geometry and creates the pens,
 * brushes, font and outline path once. OnPaint reads Value and redraws from those shared objects.
 * The mouse handlers turn the pointer's Y position into a value and write it through the Value
 * setter, which requests a repaint. Dispose releases the cached drawing objects.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;

namespace TagHealthTester
{
    public class VerticalTrackBar : PictureBox
    {
        /// <summary>
        /// With the 448-pixel bar set in the constructor, 64 ticks give a spacing of 448 / 64 = 7
        /// pixels per value step.
        /// </summary>
        private const ushort m_iDefaultNumTicks = 64;
        private const ushort m_iDefaultMaxValue = 63;
        private const ushort m_iDefaultMinValue = 0;
        private const ushort m_iDefaultWidth = 60;
        private const ushort m_iDefaultHeight = 484;
        private const ushort m_iDefaultCornerDiameter = 15;
        private const ushort m_iDefaultControlEdgeOffset = 8;
        private const string m_sDefaultFont = "Arial";
        private const ushort m_iDefaultFontSize = 20;

        private Pen m_OutlinePen = null;
        private Pen m_TickPen = null;
        private Brush m_BackFillBrush = null;
        private Brush m_InnerFillBrush = null;
        private Rectangle m_TrackBarBounds;
        private GraphicsPath m_TrackBarPath = null;
        private ushort m_iTickSpacing;

        private Font m_TextFont = null;
        private StringFormat m_FontFormat = null;
        private Brush m_TextBrush = null;
        private Brush m_TextShadowBrush = null;
        private RectangleF m_TextBounds;
        private RectangleF m_OffsetBounds;

        private bool m_bMouseDown;
        private Point m_MouseDownLoc;

        private Int32 m_iValue;
        public Int32 Value
        {
            get
            {
                return m_iValue;
            }
            set
            {
                // Out-of-range values are dropped silently: the old value stays and no repaint is
                // requested.
                if (value >= m_iMinimum && value <= m_iMaximum)
                {
                    m_iValue = value;
                    this.Invalidate();
                }
            }
        }

        private Int32 m_iMaximum;
        /// <summary>
        /// Maximum and Minimum are read-only and are set only in the constructor, so the range is
        /// always 0 to 63.
        /// </summary>
        public Int32 Maximum
        {
            get
            {
                return m_iMaximum;
            }
        }

        private Int32 m_iMinimum;
        public Int32 Minimum
        {
            get
            {
                return m_iMinimum;
            }
        }

        private Boolean m_bIsDisposed = false;

		public VerticalTrackBar()
		{
		    Width = m_iDefaultWidth;
		    Height = m_iDefaultHeight;
		    BackColor = Color.Black;

		    m_iMaximum = m_iDefaultMaxValue;
		    m_iMinimum = m_iDefaultMinValue;

		    Enabled = true;
		    DoubleBuffered = true;

            m_OutlinePen = new Pen(Color.LightGray);
            m_OutlinePen.Width = 4;

            m_TickPen = new Pen(Color.Gray);
            m_TickPen.Width = 1;

		    m_BackFillBrush = new SolidBrush( Color.Gray );
		    // The gradient spans the whole control height, lime at y 0 to yellow at the bottom, so
		    // each pixel row keeps the same color whatever the value; a higher value only reveals
		    // more of it.
		    m_InnerFillBrush = new LinearGradientBrush(new Point(0, 0), new Point(0, Height), Color.Lime, Color.Yellow);

		    m_TextFont = new Font(m_sDefaultFont, m_iDefaultFontSize, FontStyle.Bold | FontStyle.Italic);

		    m_TextBrush = new SolidBrush(Color.White);
		    m_TextShadowBrush = new SolidBrush(Color.Black);

		    m_FontFormat = new StringFormat();
		    m_FontFormat.Alignment = StringAlignment.Center;

		    // The text spans the full control width and is centered horizontally; the shadow
		    // rectangle is the same size, shifted 2 pixels right and down.
		    m_TextBounds = new RectangleF(0, 0, Width, Height);
		    m_OffsetBounds = new RectangleF(2, 2, Width, Height);

		    m_bMouseDown = false;
		    m_MouseDownLoc = new Point(0, 0);

		    // The bar occupies x 8 to 51 and y 28 to 476, leaving the strip above it for the value
		    // text.
		    m_TrackBarBounds = new Rectangle(m_iDefaultControlEdgeOffset, 28, 43, 448);
		    // 448 / 64 = 7; the painting and mouse code both convert between pixels and values
		    // with this spacing.
		    m_iTickSpacing = (ushort)(m_TrackBarBounds.Height / m_iDefaultNumTicks);     

		    // This must run after m_TrackBarBounds is set, because the path is built from those
		    // bounds.
		    CreateOutlinePath();
		}

		protected override void Dispose(Boolean l_bDisposing)
		{
		    // The flag makes repeated Dispose calls return at once instead of disposing the GDI+
		    // objects a second time.
		    if (m_bIsDisposed)
			return;

		    // The drawing objects are released only when disposing is true.
		    if (l_bDisposing)
		    {
				// dispose of memory that we allocated
				if (m_OutlinePen != null)
				{
				    m_OutlinePen.Dispose();
				    m_OutlinePen = null;
				}

				if (m_TickPen != null)
				{
					m_TickPen.Dispose();
					m_TickPen = null;
				}

				if (m_BackFillBrush != null)
				{
					m_BackFillBrush.Dispose();
					m_BackFillBrush = null;
				}

				if (m_InnerFillBrush != null)
				{
				    m_InnerFillBrush.Dispose();
				    m_InnerFillBrush = null;
				}

				if (m_TrackBarPath != null)
				{
					m_TrackBarPath.Dispose();
					m_TrackBarPath = null;

				}

				if (m_TextFont != null)
				{
					m_TextFont.Dispose();
					m_TextFont = null;
				}

				if (m_FontFormat != null)
				{
					m_FontFormat.Dispose();
					m_FontFormat = null;
				}

				if (m_TextBrush != null)
				{
					m_TextBrush.Dispose();
					m_TextBrush = null;
				}

				if (m_TextShadowBrush != null)
				{
					m_TextShadowBrush.Dispose();
					m_TextShadowBrush = null;
				}
		    }

		    m_bIsDisposed = true;
		    base.Dispose(l_bDisposing);
		}

		private void CreateOutlinePath()
		{
		    // Four 15-pixel corner arcs run clockwise from the top-left at 180 degrees;
		    // CloseAllFigures joins them with straight sides, giving the shape that OnPaint both
		    // fills and outlines.
		    m_TrackBarPath = new GraphicsPath();

		    // paint from iLeft, iTop, then rotate clockwise
		    m_TrackBarPath.AddArc(m_TrackBarBounds.Left, m_TrackBarBounds.Top, m_iDefaultCornerDiameter, m_iDefaultCornerDiameter, 180, 90);
		    m_TrackBarPath.AddArc(m_TrackBarBounds.Right - m_iDefaultCornerDiameter, m_TrackBarBounds.Top, m_iDefaultCornerDiameter, m_iDefaultCornerDiameter, 270, 90);
		    m_TrackBarPath.AddArc(m_TrackBarBounds.Right - m_iDefaultCornerDiameter, m_TrackBarBounds.Top + m_TrackBarBounds.Height - m_iDefaultCornerDiameter, m_iDefaultCornerDiameter, m_iDefaultCornerDiameter, 0, 90);
		    m_TrackBarPath.AddArc(m_TrackBarBounds.Left, m_TrackBarBounds.Bottom - m_iDefaultCornerDiameter, m_iDefaultCornerDiameter, m_iDefaultCornerDiameter, 90, 90);
		    m_TrackBarPath.CloseAllFigures();
		}

		protected override void OnPaint(PaintEventArgs pe)
		{
		    pe.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
		    pe.Graphics.TextRenderingHint = TextRenderingHint.AntiAlias;

		    pe.Graphics.FillPath(m_BackFillBrush, m_TrackBarPath);

		    // This is the distance from the bar top to the top of the fill. Value 63 gives 0, so
		    // all 448 pixels fill; value 0 gives 63 * 7 = 441, leaving a 7-pixel fill at the
		    // bottom.
		    Int32 iHeight = (m_iDefaultMaxValue - Value) * m_iTickSpacing;
		    pe.Graphics.FillRectangle(m_InnerFillBrush, new Rectangle( m_TrackBarBounds.Left, m_TrackBarBounds.Top + iHeight, m_TrackBarBounds.Width, m_TrackBarBounds.Height - iHeight));

		    // Draws 63 separators, the first at y 35 and the last at 28 + 63 * 7 = 469, one
		    // between each pair of value bands.
		    Int32 iTickY = m_TrackBarBounds.Top + m_iTickSpacing;
		    for (Int32 iIdx = 0; iIdx < m_iDefaultMaxValue; ++iIdx)
		    {
				pe.Graphics.DrawLine(m_TickPen, m_TrackBarBounds.Left, iTickY, m_TrackBarBounds.Right, iTickY);
				iTickY += m_iTickSpacing;
		    }

		    // The outline is stroked after the fill and the ticks, so its 4-pixel edge covers
		    // their ends.
		    pe.Graphics.DrawPath(m_OutlinePen, m_TrackBarPath);

		    // The black shadow is drawn first, then the white text on top at the unshifted
		    // position.
		    pe.Graphics.DrawString(Value.ToString(), m_TextFont, m_TextShadowBrush, m_OffsetBounds, m_FontFormat);
		    pe.Graphics.DrawString(Value.ToString(), m_TextFont, m_TextBrush, m_TextBounds, m_FontFormat);


		    base.OnPaint(pe);
		}

		protected override void OnMouseDown(MouseEventArgs l_EventArgs)
		{
		    // This is set even when the press misses the bar, so a drag that later enters the bar
		    // still updates the value.
		    m_bMouseDown = true;
		    // Called on every press, whether or not it lands on the bar.
		    FrmMain.ClearIdleCounter();

		    if (l_EventArgs.X >= m_TrackBarBounds.Left && l_EventArgs.X < m_TrackBarBounds.Right &&
			l_EventArgs.Y >= m_TrackBarBounds.Top && l_EventArgs.Y < m_TrackBarBounds.Bottom)
		    {
				// Value is the number of whole 7-pixel steps above the bar bottom: y 475 gives 1 /
				// 7 = 0 and y 469 gives 7 / 7 = 1. The top row, y 28, gives 64, which the range
				// check below rejects.
				Int32 iDiff = m_TrackBarBounds.Bottom - l_EventArgs.Y;
				iDiff /= m_iTickSpacing;

				if (iDiff <= m_iDefaultMaxValue && iDiff >= 0)
				    Value = iDiff;

				Invalidate();
		    }

		    base.OnMouseDown(l_EventArgs);
		}

		protected override void OnMouseUp(MouseEventArgs l_MouseArgs)
		{
		    m_bMouseDown = false;
		    base.OnMouseUp(l_MouseArgs);
		}

		protected override void OnMouseMove(MouseEventArgs l_MouseArgs)
		{
		    // Called on each move, with or without a button held.
		    FrmMain.ClearIdleCounter();

		    // Moves outside the bar are ignored rather than clamped, so the value stays at the
		    // last position inside the bar.
		    if (m_bMouseDown)
		    {
				if (l_MouseArgs.X >= m_TrackBarBounds.Left && l_MouseArgs.X < m_TrackBarBounds.Right &&
				    l_MouseArgs.Y >= m_TrackBarBounds.Top && l_MouseArgs.Y < m_TrackBarBounds.Bottom)
				{
				    Int32 iDiff = m_TrackBarBounds.Bottom - l_MouseArgs.Y;
				    iDiff /= m_iTickSpacing;

				    if (iDiff <= m_iDefaultMaxValue && iDiff >= 0)
						Value = iDiff;

				    Invalidate();
				}
		    }

		    base.OnMouseMove(l_MouseArgs);
		}
    }
}
