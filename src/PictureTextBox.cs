namespace TagHealthTester
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using System.Windows.Forms;

    /*
     * PictureTextBox
     *          A fully cusomized object which functions similarly to a textbox control, but is drawn
     *          from nothing nd uses an outline as a border, as well as contains custom graphics.
     *          
     *          Rounded rectangles built via GraphicsPath contain the text drawing of this program's text window.
     *          
     */
    public class PictureTextBox : PictureBox
    {
        /* PictureBoxTest class Constants */
        private const ushort m_iDefaultWidth = 460;
        private const ushort m_iDefaultHeight = 240;
        private const string m_sDefaultFont = "Arial";
        private const ushort m_iDefaultFontSize = 11;
        private const ushort m_iDefaultTextStartIndentX = 10;
        private const ushort m_iDefaultTextStartIndentY = 10;
        /// <summary>
        /// 13 lines are drawn out of the 20 kept, so up to 7 older lines can be scrolled back into
        /// view.
        /// </summary>
        private const ushort m_iMaxDrawnLines = 13;
        private const ushort m_iMaxBufferLines = 20;
        private const ushort m_iNumScanLines = 30;

        /* Indicator Bar Constants */
        private const ushort m_iDefaultIndicatorBarWidth = 20;
        private const ushort m_iIndicatorBarDefaultRadius = 4;

        /* Up Down Indicator Constants */
        private const ushort m_iMaxUpDownBoxHeight = 20;
        private const ushort m_iUpDownIndicatorBoxDefaultRadius = 3;

        /* Position Bar Constants */
        private const ushort m_iMaxPositionBarHeight = 30;
        private const ushort m_iMinPositionBarHeight = 10;
        private const ushort m_iPositionBarDefaultRadius = 4;
        private const ushort m_iPositionBarTopLimit = 
                    m_iMaxUpDownBoxHeight;
        private const ushort m_iPositionBarBottomLimit = 
                    m_iDefaultHeight - m_iMaxUpDownBoxHeight;
        private const ushort m_iPositionBarStepIncrement = 5;   

        /*
         * public variables
         */
        public List<string> m_sLineBuffer = null;
        
        /* String for text line buffer */
        private string m_sDrawnText = null;

        /* Beginning and ending indices for Arraylist */
        private ushort m_iWindowStart = 0;
        /// <summary>
        /// The visible window is the half-open range [start, end) of m_sLineBuffer. The code keeps
        /// end no greater than the line count and end - start no greater than 13, because GetRange
        /// throws otherwise.
        /// </summary>
        private ushort m_iWindowEnd = 0;

        /* Text drawing variables */
        private Font m_TextFont = null;
        private SolidBrush m_TextBrush = null;
        private Rectangle m_TextBounds;

        /* Indicator Bar drawing variables */
        private Brush m_IndicatorBarBrush = null;
        private GraphicsPath m_IndicatorBarPath = null;

        /* Path and Brush for Glow effect */
        private GraphicsPath m_GlowFadePath = null;
        private PathGradientBrush m_PathGradientBrush = null;

        /* Path, Brush, and Pen for Bevel effect */
        private GraphicsPath m_BevelPath = null;
        private Brush m_BevelBrush = null;
        
        /* Spacing for Scan line efect */
        private float m_fScanLineSpacing;

        /* Brush and path for up/down indicator */
        private Brush m_UpDownIndicatorBrush = null;
        private Pen m_BevelPen = null;
        private Pen m_ScanLinePen = null;
        private GraphicsPath m_UpIndicatorPath = null;
        private GraphicsPath m_DownIndicatorPath = null;
        private RectangleF m_IndicatorUpBounds;
        private RectangleF m_IndicatorDownBounds;

        /* Brush, path, and bool for position bar */
        private Brush m_PositionBarBrush = null;
        private GraphicsPath m_PositionBarPath = null;
        private bool m_bPositionBarVisible = false;

        /* Drawing and colors for triangles indicators above/below up/down indicators */
        private Brush m_UpDownTriangleBrush = null;
        private GraphicsPath m_TriangleUpPath = null;
        private GraphicsPath m_TriangleDownPath = null;
        private Point[] m_UpTriangleVerts =
        {
            new Point(0, m_iMaxUpDownBoxHeight),
            new Point(m_iDefaultIndicatorBarWidth, m_iMaxUpDownBoxHeight),
            new Point(m_iDefaultIndicatorBarWidth / 2, m_iMaxUpDownBoxHeight / 2)
        };
        private Point[] m_DownTriangleVerts =
        {
            new Point(0, 0),
            new Point(m_iDefaultIndicatorBarWidth / 2, m_iMaxUpDownBoxHeight / 2),
            new Point(m_iDefaultIndicatorBarWidth, 0)
        };

        /* Class Constructor */
        public PictureTextBox()
        {
           /* Set data to allow parent class (Picturebox) to work as intended */
            this.Width = m_iDefaultWidth;
            this.Height = m_iDefaultHeight;
            this.BackColor = Color.Transparent;
            BorderStyle = BorderStyle.None;

            /* Initialize memory */
            m_sLineBuffer = new List<string>(m_iMaxBufferLines);
            m_iWindowStart = m_iWindowEnd = 0;

            /* Prepare Drawn Text structures */
            m_TextFont = new Font(m_sDefaultFont, m_iDefaultFontSize);
            m_TextBrush = new SolidBrush(Color.White);
            // The text area is x 10 and y 10, width 440, height 240. Its height runs 10 pixels
            // past the bottom edge.
            m_TextBounds = new Rectangle(m_iDefaultTextStartIndentX, m_iDefaultTextStartIndentY, 
                            this.Width - m_iDefaultTextStartIndentX * 2, this.Height);

            /* Prepare the Glow Fade bitmap */
            m_GlowFadePath = new GraphicsPath();
            // The ellipse spans x -100..540 and y -100..340, so its outer colour falls outside the
            // 460x240 control and only the inner part of the gradient is seen.
            m_GlowFadePath.AddEllipse(new Rectangle(
                -m_iDefaultTextStartIndentX * 10, 
                -m_iDefaultTextStartIndentY * 10, 
                this.Width - m_iDefaultTextStartIndentX * 2 + m_iDefaultTextStartIndentX * 20, 
                this.Height + m_iDefaultTextStartIndentY * 20 ));

            /* Use a Path Gradient Brush, which allows for creating a color gradient along
             * the contents of the GraphicsPath
             */
            m_PathGradientBrush = new PathGradientBrush(m_GlowFadePath);
            // The centre is (230,120), while the ellipse's own centre is (220,120), so the
            // brightest point sits 10 pixels right of the shape's middle.
            m_PathGradientBrush.CenterPoint = new PointF(
                                                (float)this.Width / 2, 
                                                (float)this.Height / 2);
            m_PathGradientBrush.CenterColor = Color.FromArgb(0xFF, 0x80, 0xFF, 0x40);
            m_PathGradientBrush.SurroundColors =
                new Color[] { Color.FromArgb(64, 64, 64, 64) };

            /* Prepare Bevel Effect: Rounded Rectangle + 3D effect */
            m_BevelPath = new GraphicsPath();
            m_BevelPath.AddPath(RoundedRectangle(
                new Rectangle(0, 0,
                    Width - m_iDefaultIndicatorBarWidth,
                    Height), 15), true);
            m_BevelBrush = new SolidBrush(Color.FromArgb(64, 64, 64, 64));
            // A pen strokes centred on the path. Along the left, top and bottom edges at 0 and
            // 240, half of this 8-pixel stroke falls outside the control and is clipped.
            m_BevelPen = new Pen(Color.FromArgb(192, 255, 255, 255), 8.0f);

            /* Prepare Scan line Effect */
            m_ScanLinePen = new Pen(Color.FromArgb(64, 128, 255, 0), 1f);
            // 240 / 30 = 8 pixels. It is computed once, so resizing changes how many lines are
            // drawn but not their spacing.
            m_fScanLineSpacing = (float)Height / m_iNumScanLines;

            /* Prepare Indicator bar */
            Rectangle l_IndicatorBarBounds = 
                new Rectangle(
                    m_iDefaultWidth - m_iDefaultIndicatorBarWidth,
                    0,
                    m_iDefaultIndicatorBarWidth,
                    this.Height);
            // The bar occupies x 440..460 at full height, to the right of the 440-wide bevel. All
            // geometry here is built once from the default size and is not rebuilt on resize.
            m_IndicatorBarPath = RoundedRectangle(l_IndicatorBarBounds, m_iIndicatorBarDefaultRadius);
            Color l_IndicatorBarColor = Color.FromArgb(255, 60, 60, 60);
            m_IndicatorBarBrush = new SolidBrush(l_IndicatorBarColor);

            /* Prepare position indicator */
            Rectangle l_PositionBarBounds =
                new Rectangle(
                    l_IndicatorBarBounds.Left, 
                    l_IndicatorBarBounds.Top + m_iMaxUpDownBoxHeight, 
                    m_iDefaultIndicatorBarWidth,
                    m_iMinPositionBarHeight);

            // The position bar starts directly under the up box: top 20, height 10.
            m_PositionBarPath = RoundedRectangle(l_PositionBarBounds, m_iPositionBarDefaultRadius);
            Color l_PositionBarColor = Color.FromArgb(200, 100, 100, 100);
            m_PositionBarBrush = new SolidBrush(l_PositionBarColor);
            m_bPositionBarVisible = false;

            /* Prepare Up and Down Indicators */
            Rectangle l_UpBounds = 
                new Rectangle(
                    l_IndicatorBarBounds.Left, 
                    l_IndicatorBarBounds.Top, 
                    m_iDefaultIndicatorBarWidth,
                    m_iMaxUpDownBoxHeight);
            // The down box spans y 220..240, which is the range tested in the click handlers.
            Rectangle l_DownBounds =
                new Rectangle( l_IndicatorBarBounds.Left, 
                    l_IndicatorBarBounds.Bottom - m_iMaxUpDownBoxHeight,
                    m_iDefaultIndicatorBarWidth,
                    m_iMaxUpDownBoxHeight);

            m_UpIndicatorPath = RoundedRectangle(l_UpBounds, m_iUpDownIndicatorBoxDefaultRadius);
            m_DownIndicatorPath = RoundedRectangle(l_DownBounds, m_iUpDownIndicatorBoxDefaultRadius);
            Color l_UpDownColor = Color.FromArgb(255, 255, 255, 255);
            m_UpDownIndicatorBrush = new SolidBrush(l_UpDownColor);

            // Bounds are cached for hit testing because these paths never move after construction.
            m_IndicatorUpBounds = m_UpIndicatorPath.GetBounds();
            m_IndicatorDownBounds = m_DownIndicatorPath.GetBounds();

            /* prepare up/down triangles to be contained within up/down indicator rectangles */
            Matrix l_TransformMatrix = new Matrix();
            m_TriangleUpPath = new GraphicsPath();
            m_TriangleUpPath.AddPolygon(m_UpTriangleVerts);
            RectangleF l_Bounds = m_TriangleUpPath.GetBounds();
            l_TransformMatrix.Translate(
                l_IndicatorBarBounds.Left,
                l_IndicatorBarBounds.Top - ((m_iMaxUpDownBoxHeight - l_Bounds.Height) / 2));

            // The translation is (440, -5): the up triangle's y 10..20 becomes 5..15, centred in
            // the 0..20 up box.
            m_TriangleUpPath.Transform(l_TransformMatrix);
            // Without this reset the next translation would compound with this one.
            l_TransformMatrix.Reset();

            m_TriangleDownPath = new GraphicsPath();
            m_TriangleDownPath.AddPolygon(m_DownTriangleVerts);
            RectangleF l_Bounds2 = m_TriangleUpPath.GetBounds();
            l_TransformMatrix.Translate(
                l_IndicatorBarBounds.Left,
                l_IndicatorBarBounds.Bottom - ((m_iMaxUpDownBoxHeight + l_Bounds2.Height) / 2));

            // Both triangles are 10 high, so the offset is 240 - (20 + 10) / 2 = 225, which places
            // the down triangle at y 225..235 inside the 220..240 box.
            m_TriangleDownPath.Transform(l_TransformMatrix);

            Color l_UpDownTriangleColor = Color.FromArgb(200, 200, 200, 200);
            m_UpDownTriangleBrush = new SolidBrush(l_UpDownTriangleColor);

            // The paths keep their transformed coordinates, so the matrix can be released here.
            l_TransformMatrix.Dispose();
        }

        /* Method: Dispose function to clean up resources unmanaged by the garbage collector */
        private bool m_bIsDisposed = false;
        protected override void Dispose(bool l_bDisposing)
        {
            // A second call returns here, so base.Dispose and the field cleanup run only once.
            if (m_bIsDisposed)
            {
                return;
            }

            // GDI+ objects are released only on the explicit Dispose path; during finalization
            // only the base class runs.
            if (l_bDisposing )
            {
                if ( m_TextFont != null )
                {
                    m_TextFont.Dispose();
                    m_TextFont = null;
                }

                if ( m_TextBrush != null )
                {
                    m_TextBrush.Dispose();
                    m_TextBrush = null;
                }

                if ( m_IndicatorBarBrush != null )
                {
                    m_IndicatorBarBrush.Dispose();
                    m_IndicatorBarBrush = null;
                }

                if ( m_IndicatorBarPath != null )
                {
                    m_IndicatorBarPath.Dispose();
                    m_IndicatorBarPath = null;
                }

                if ( m_BevelPath != null )
                {
                    m_BevelPath.Dispose();
                    m_BevelPath = null;
                }

                if ( m_BevelPen != null )
                {
                    m_BevelPen.Dispose();
                    m_BevelPen = null;
                }

                if (m_BevelBrush != null)
                {
                    m_BevelBrush.Dispose();
                    m_BevelBrush = null;
                }

                if ( m_ScanLinePen != null )
                {
                    m_ScanLinePen.Dispose();
                    m_ScanLinePen = null;
                }
                
                if ( m_PathGradientBrush != null )
                {
                    m_PathGradientBrush.Dispose();
                    m_PathGradientBrush = null;
                }

                if ( m_GlowFadePath != null )
                {
                    m_GlowFadePath.Dispose();
                    m_GlowFadePath = null;
                }

                if ( m_UpDownIndicatorBrush != null )
                {
                    m_UpDownIndicatorBrush.Dispose();
                    m_UpDownIndicatorBrush = null;
                }

                if ( m_UpIndicatorPath != null )
                {
                    m_UpIndicatorPath.Dispose();
                    m_UpIndicatorPath = null;
                }

                if ( m_DownIndicatorPath != null )
                {
                    m_DownIndicatorPath.Dispose();
                    m_DownIndicatorPath = null;
                }

                if ( m_PositionBarBrush != null )
                {
                    m_PositionBarBrush.Dispose();
                    m_PositionBarBrush = null;
                }

                if ( m_PositionBarPath != null )
                {
                    m_PositionBarPath.Dispose();
                    m_PositionBarPath = null;
                }

                if ( m_UpDownTriangleBrush != null )
                {
                    m_UpDownTriangleBrush.Dispose();
                    m_UpDownTriangleBrush = null;
                }

                if ( m_TriangleUpPath != null )
                {
                    m_TriangleUpPath.Dispose();
                    m_TriangleUpPath = null;
                }

                if ( m_TriangleDownPath != null )
                {
                    m_TriangleDownPath.Dispose();
                    m_TriangleDownPath = null;
                }
            }

            // The flag is set before calling base, so a repeated Dispose stops at the guard above.
            m_bIsDisposed = true;
            base.Dispose(l_bDisposing);
        }

        /* Method: Adds text the text buffer, which resides in the lineBuffer list */
        public void AddText(string l_sTextStr)
        {
            /* Append the text for the next line */
            m_sLineBuffer.Add(String.Format("{0}", l_sTextStr));

            /* Increment the end text bounds indicator to reflect new index in list */
            IncrementTextBounds();

            /* if there are more lines than buffer allows, get rid of the oldest lines */
            if (m_sLineBuffer.Count > m_iMaxBufferLines)
            {
                /* Remove oldest text line */
                m_sLineBuffer.RemoveAt(0);
                // After removing index 0, every line sits one index earlier, so both bounds shift
                // down. For example, with 21 lines the window [8,21) becomes [7,20).
                DecrementTextBounds();
            }

            /* Update the visible text through tghe function in order to rearrange lines if nessary */
            UpdateVisibleText(m_iWindowStart, m_iWindowEnd);

            /* redraw control */
            this.Invalidate();  
        }

        /* Method: Clears the entire viewable buffer, resets it to a fresh state */
        public void Clear()
        {
            /* Dump all data */
            m_sLineBuffer.Clear();
            // Resetting both indices to 0 makes the following GetRange(0, 0) valid on the empty
            // list, which yields empty drawn text.
            m_iWindowStart = m_iWindowEnd = 0;

            m_bPositionBarVisible = false;

            /* Update drawn text with the new data */
            UpdateVisibleText(m_iWindowStart, m_iWindowEnd);
            this.Invalidate();
        }

        /* Method: Decrements the tail index indicating the last index in the visible window,
         *  and decrements the front of the drawn window
         */
        private void DecrementTextBounds()
        {
            // When start is already 0, the window stays in place, and end moves only when it
            // passes the last line.
            if (m_iWindowStart > 0)
            {
                m_iWindowStart--;
                m_iWindowEnd--;
            }

            if (m_iWindowEnd > m_sLineBuffer.Count)
            {
                m_iWindowEnd--;
            }
        }

        /* Method: Removes the oldest line from the buffer, if any, and redraws */
        public void FlushLine()
        {
            // On an empty buffer nothing is removed, but the text is still rebuilt and redrawn.
            if (m_sLineBuffer.Count > 0)
            {
                /* Remove oldest text line */
                m_sLineBuffer.RemoveAt(0);
                DecrementTextBounds();
            }

            /* Update drawn text with the remaining data */
            UpdateVisibleText(m_iWindowStart, m_iWindowEnd);
            this.Invalidate();
        }

        /* Method: Increments the index of the last item in the list, to indicate we have added a new line 
         * to our buffer. If we have the max number of viewable lines (13), then we need to increment the
         * window's starting index, thereby saying that the first drawn item in the window is one index further
         * down the list.
         */
        private void IncrementTextBounds()
        {
            // The new line is already in the list. With 14 lines the window slides to [1,14), so
            // the newest line stays in view and 13 lines show.
            if (m_sLineBuffer.Count > m_iMaxDrawnLines)
            {
                /* We have reached the maximum number of viewable lines on screen, so we instead
                * increment the text-area drawing bounds, forcing to scroll down
                */
                m_iWindowStart++;
                m_iWindowEnd++;
                m_bPositionBarVisible = true;
            }
            else
            {
                /* We still have room to scroll downward with new additions to the buffer, so
                 * move window end to last index in the list
                 */
                m_iWindowEnd++;
            }
        }

        /* Override base class to receive mouse clicks on the Up and Down indicators, testing if it was
         * a click on an indicator or not.
         */
        protected override void OnMouseDoubleClick(MouseEventArgs l_EventArgs)
        {
            /* Don't respond if a click occurs on the indicators */
            if ((l_EventArgs.Y >= m_IndicatorDownBounds.Top &&
                l_EventArgs.Y <= m_IndicatorDownBounds.Bottom &&
                l_EventArgs.X >= m_IndicatorDownBounds.Left &&
                l_EventArgs.X <= m_IndicatorDownBounds.Right ) ||
                (l_EventArgs.Y >= m_IndicatorUpBounds.Top &&
                l_EventArgs.Y <= m_IndicatorUpBounds.Bottom &&
                l_EventArgs.X >= m_IndicatorUpBounds.Left &&
                l_EventArgs.X <= m_IndicatorUpBounds.Right ))
            {
                /* Nothing */

            }
            else
            {
                // The whole buffer is searched, not only the visible lines. Each match overwrites
                // the clipboard, so only the last matching line remains.
                foreach (string sLine in m_sLineBuffer)
                {
                    // Contains is an ordinal, case-sensitive match. Lines are never null, because
                    // AddText formats a null argument into an empty string.
                    if (sLine.Contains(m_sLineBuffEPCIdentifier))
                    {
                        // Clipboard access needs an STA thread. It runs here from a mouse event on
                        // the control's thread.
                        System.Windows.Forms.Clipboard.SetText(sLine);
                    }
                }
                /* no special behavior: just call base class for rest of click operations */
                base.OnMouseDoubleClick(l_EventArgs);
            }
        }

        /* Override base class for a painting event, and OnPaint does proceeds to draw every frame */
        protected override void OnPaint(PaintEventArgs pe)
        {
            /* Prepare anti-aliasing (smoothing) for aesthetically pleasing render */
            pe.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
            pe.Graphics.TextRenderingHint = 
                System.Drawing.Text.TextRenderingHint.AntiAlias;

            /* Fill the glow effect path */
            pe.Graphics.FillPath(m_PathGradientBrush, m_GlowFadePath);

            /* Draw the bevel effect path */
            pe.Graphics.FillPath(m_BevelBrush, m_BevelPath);

            /* Draw the scan line overlay effect */
            for (float i = 0; i < this.Height; i += m_fScanLineSpacing)
            {
                // Scan lines cross the full width. The outline, indicator bar and boxes are drawn
                // afterwards and cover them.
                pe.Graphics.DrawLine(m_ScanLinePen, 0, i, this.Width, i );
            }

            /* Draw Lines Effect */
            pe.Graphics.DrawPath(m_BevelPen, m_BevelPath);

            /* Draw the indicator bar subsequently */
            pe.Graphics.FillPath(m_IndicatorBarBrush, m_IndicatorBarPath);
            
            /* Draw indicator arrows */
            pe.Graphics.FillPath(m_UpDownIndicatorBrush, m_UpIndicatorPath);
            pe.Graphics.FillPath(m_UpDownIndicatorBrush, m_DownIndicatorPath);

            /* Draw Triangles in front of indicator arrows */
            pe.Graphics.FillPath(m_UpDownTriangleBrush, m_TriangleUpPath);
            pe.Graphics.FillPath(m_UpDownTriangleBrush, m_TriangleDownPath);

            /* If the scrollbar has real data worth showing, draw it last */
            if (m_bPositionBarVisible)
            {
                pe.Graphics.FillPath(m_PositionBarBrush, m_PositionBarPath);
            }

            /* Test for null and then draw the UI text lines */
            if (m_sDrawnText != null)
            {

                /* Specify a text-drawing pattern, including alignment */
                StringFormat l_TextFormat = new StringFormat();
                l_TextFormat.LineAlignment = StringAlignment.Near;
                l_TextFormat.Alignment = StringAlignment.Near;

                /* Draw the text lines in a visible window drawn based on indices */
                pe.Graphics.DrawString(m_sDrawnText , m_TextFont, m_TextBrush, 
                    m_TextBounds, l_TextFormat);
                l_TextFormat.Dispose();
            }

            // PictureBox drawing and Paint handlers run after this method, so anything they draw
            // lands on top of the panel.
            base.OnPaint(pe);
        }

        /* Method; Override OnMouseClick event base method, to receive mouse clicks on the UpDown and Down indicator
         * boxes.
         */
        protected override void OnMouseClick(MouseEventArgs l_EventArgs)
        {
            /* Test if a mouse click was within the up indicator
             */
            if ((l_EventArgs.Y >= m_IndicatorUpBounds.Top &&
                l_EventArgs.Y <= m_IndicatorUpBounds.Bottom &&
                l_EventArgs.X >= m_IndicatorUpBounds.Left &&
                l_EventArgs.X <= m_IndicatorUpBounds.Right ))
            {
                
                // The bar moves on every click in the up box, whether or not ScrollUp changed the
                // window. Its step is a fixed pixel count, not derived from the line count.
                ScrollUp();

                // Bounds are read fresh because the path is transformed in place on every click.
                RectangleF l_PositionBounds = m_PositionBarPath.GetBounds();
                if ( l_PositionBounds.Top > m_IndicatorUpBounds.Bottom )
                {
                    // The last step is clamped to the remaining gap. For example, with the top at
                    // 23 and the box bottom at 20, the bar moves 3 instead of 5.
                    float l_fAmountToWrapBoundaries = l_PositionBounds.Top - m_IndicatorUpBounds.Bottom;

                    if (l_fAmountToWrapBoundaries < m_iPositionBarStepIncrement)
                    {
                        Matrix l_PositionScrollMatrix = new Matrix();
                        l_PositionScrollMatrix.Translate(0f, -l_fAmountToWrapBoundaries );
                        m_PositionBarPath.Transform(l_PositionScrollMatrix);
                        l_PositionScrollMatrix.Dispose();
                    }
                    else
                    {
                        Matrix l_PositionScrollMatrix = new Matrix();
                        l_PositionScrollMatrix.Translate(0f, -m_iPositionBarStepIncrement);
                        m_PositionBarPath.Transform(l_PositionScrollMatrix);
                        l_PositionScrollMatrix.Dispose();
                    }

                    this.Invalidate();
                }
            }
            // This is not an else-if. The up box (y 0..20) and the down box (y 220..240) never
            // overlap, so one click hits at most one of them.
            if ((l_EventArgs.Y >= m_IndicatorDownBounds.Top &&
                l_EventArgs.Y <= m_IndicatorDownBounds.Bottom &&
                l_EventArgs.X >= m_IndicatorDownBounds.Left &&
                l_EventArgs.X <= m_IndicatorDownBounds.Right ))
            {                
                ScrollDown();

                RectangleF l_PositionBounds = m_PositionBarPath.GetBounds();
                // From the initial bottom of 30, steps of 5 reach exactly 220, the top of the down
                // box. There the condition fails and the bar stops.
                if (l_PositionBounds.Bottom < m_IndicatorDownBounds.Top)
                {
                    float l_fAmountToWrapBoundaries = (m_IndicatorDownBounds.Top - l_PositionBounds.Bottom);

                    if (l_fAmountToWrapBoundaries < m_iPositionBarStepIncrement)
                    {
                        Matrix l_PositionScrollMatrix = new Matrix();
                        l_PositionScrollMatrix.Translate(0f, l_fAmountToWrapBoundaries );
                        m_PositionBarPath.Transform(l_PositionScrollMatrix);
                        l_PositionScrollMatrix.Dispose();
                    }
                    else
                    {
                        Matrix l_PositionScrollMatrix = new Matrix();
                        l_PositionScrollMatrix.Translate(0f, m_iPositionBarStepIncrement);
                        m_PositionBarPath.Transform(l_PositionScrollMatrix);
                        l_PositionScrollMatrix.Dispose();
                    }

                    this.Invalidate();
                }
            }

            // Click handlers are raised for every click, including clicks on the indicator boxes.
            // Double-click handlers are not raised for clicks on the boxes.
            base.OnMouseClick(l_EventArgs);
        }


        /* Method: Returns a shape as a GraphicsPath of a rounded rectangle */
        public GraphicsPath RoundedRectangle(Rectangle l_Rect, int l_iRadius)
        {
            // The caller owns the returned path and must dispose it. The constructor stores every
            // result in a field released in Dispose.
            GraphicsPath l_Path = new GraphicsPath();

            /* Account for the possibility of a zero radius */
            if (l_iRadius == 0)
            {
                /* Enforce a minimum */
                l_iRadius = 1;
            }

            /* We need a full diameter, totalling double the radius */
            int l_iDiameter = l_iRadius * 2;

            /* Add top line, provide the 2 vertices for the line to render between, stopping in the corners */
            l_Path.AddLine(l_Rect.Left + l_iDiameter, l_Rect.Top, 
                l_Rect.Right - l_iDiameter , l_Rect.Top);
            /* top right corner arc */
            l_Path.AddArc(
                Rectangle.FromLTRB(
                    l_Rect.Right - l_iDiameter, 
                    l_Rect.Top, 
                    l_Rect.Right, 
                    l_Rect.Top + l_iDiameter),
                -90.0f,
                90.0f);

            /* add the right side edge, starting beginning after the corner ends, and up to the ending
             * of the lower corner's arc
             */
            l_Path.AddLine(l_Rect.Right, l_Rect.Top + l_iDiameter, l_Rect.Right, l_Rect.Bottom - l_iDiameter);
            /* lower right corner arc */
            l_Path.AddArc(
                Rectangle.FromLTRB(
                    l_Rect.Right - l_iDiameter,
                    l_Rect.Bottom - l_iDiameter,
                    l_Rect.Right,
                    l_Rect.Bottom),
                0.0f,
                90.0f);

            /* add level (bottom) of Rectangle, starting after arc's end and up to the adjoining left 
             * bottom edge arc
             */
            l_Path.AddLine(l_Rect.Right - l_iDiameter, l_Rect.Bottom, 
                l_Rect.Left + l_iDiameter, l_Rect.Bottom);
            /* lower left corner arc */
            l_Path.AddArc(
                Rectangle.FromLTRB(
                    l_Rect.Left,
                    l_Rect.Bottom - l_iDiameter,
                    l_Rect.Left + l_iDiameter,
                    l_Rect.Bottom), 
                90.0f,
                90.0f);

            /* Add left side of rectangle, starting after the corner arc until beginning of the upper corner arc */
            l_Path.AddLine(l_Rect.Left, l_Rect.Bottom - l_iDiameter, l_Rect.Left, l_Rect.Top + l_iDiameter);
            /* upper left corner arc */
            l_Path.AddArc(
                Rectangle.FromLTRB(
                    l_Rect.Left,
                    l_Rect.Top,
                    l_Rect.Left + l_iDiameter,
                    l_Rect.Top + l_iDiameter),
                180.0f,
                90.0f);

            /* Close the figure to count Rectangle edge as completed */
            l_Path.CloseFigure();

            return l_Path;
        }

        /* Method: Performs logic for scrolling the window of visible lines downward by one */
        public void ScrollDown()
        {
            // This check keeps end within the line count, so GetRange never reads past the list.
            if (m_iWindowEnd < m_sLineBuffer.Count)
            {
                m_iWindowStart++;
                m_iWindowEnd++;
                UpdateVisibleText(m_iWindowStart, m_iWindowEnd);
                this.Invalidate();
            }
        }

        /* Method: Scrolls the viewable index of lines upward */
        public void ScrollUp()
        {
            // Because start > 0 and end >= start, neither unsigned index can wrap below zero.
            if (m_iWindowStart > 0)
            {
                /* move bounds upward to show previous lines in list */
                m_iWindowStart--;
                m_iWindowEnd--;
                UpdateVisibleText(m_iWindowStart, m_iWindowEnd);
                this.Invalidate();
            }
        }

        /* Method: Rearranges visible lines to fit within the desired line-drawing buffer */
        private void UpdateVisibleText(ushort l_iStartIndex, ushort l_iEndIndex)
        {
            /* Get a list in base-0 (real) indices */
            List<string> l_sWindow = m_sLineBuffer.GetRange(l_iStartIndex, l_iEndIndex - l_iStartIndex);

            /* Now join all list entries, separated by newline, to form a singular C# string with the lines */
            m_sDrawnText = string.Join("\n", l_sWindow.ToArray());
        }


        /// <summary>
        /// The match is literal and case-sensitive, and it applies to any part of a line.
        /// </summary>
        private static string m_sLineBuffEPCIdentifier = "ID found";
    }
}
