using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace TagHealthTester
{
    /// <summary>A WinForms library control that displays a progress indicator with countdown capability or percentage display capability.</summary>
    /// <remarks>
    /// <para>This control is derived from the base PictureBox class and uses double-buffering to prevent flicker on redraw delays.</para>
    /// </remarks>
    /// <example>
    /// <para>The estimated time required is displayed as green circle segments that get depleted in time.</para>
    /// <para>The element degenerates to a pass/fair/fail percentage indicator on its parent panel/window's request.</para>
    /// </example>
    public class ProgressIndicator : PictureBox
    {
        #region CONSTANTS
        private const float m_fCircDegTotal = 360.0f;                                                //Total degrees of the circle
        private const float m_fPi = (float)Math.PI;                                               //PI value
        private const float m_fDegToRad = (m_fPi / 180.0f);                                       //Degrees to radians multiplier
        private const ushort m_iDefaultWidth = 280;                                                     //Width of the control
        private const ushort m_iDefaultHeight = 280;                                                    //Height of the control
        private const ushort m_iDefaultEdgeGap = 10;                                                    //Default edge gap amount between outer edges of the control and circle
        private const ushort m_iDefaultNumSections = 12;                                                //Default number of sections in the wheel
        private const float m_fDefaultSeparatorAngle = 10.0f;                                            //Default separator amount in degrees
        private const ushort m_iDefaultInnerArcDiameter = (m_iDefaultHeight - (m_iDefaultEdgeGap * 8));   //Diameter of the inner arc of the circular band
        private const ushort m_iDefaultGlowIntensity = 15;                                               //Default 'out glow' thickness
        private const ushort m_iExtrudeBackCircle = 10;                                                  //Extrusion distance of back circle from the outer edge of the circular band
        private const string m_sDefaultFont = "Arial";                                                   //Default font name for percentage text
        private const ushort m_iDefaultFontSize = 40;                                                    //Default font size for percentage text
        private const ushort m_iDefaultCountDownStartVal = 12;
        #endregion
        #region MEMBERS
        private bool m_bIsDisposed = false;

        private GraphicsPath m_BackDrawPath;                     //GraphicsPath for back circle
        private List<GraphicsPath> m_IndicatorPaths;             //List of GraphicsPaths for all the sections of the band

        private Brush m_IndicatorBrushPass;                     //Brush for filling a wheel section in pass state
        private Brush m_IndicatorBrushFair;                     //Brush for filling a wheel section in fair state
        private Brush m_IndicatorBrushFail;                     //Brush for filling a wheel section in fail state
        private Brush m_IndicatorBrushCountDown;                //Brush for filling a wheel section in countdown state
        private Brush m_IndicatorBrushBackFill;                 //Brush for filling a wheel section in normal state
        private Brush m_OuterBackCircleBrush;                   //Brush for filling outer back circle
        private Brush m_InnerBackCircleBrush;                   //Brush for filling inner back circle

        private Pen m_BorderPenPass;                            //Pen for drawing inner and outer borders of a wheel section in pass state
        private Pen m_BorderPenFair;                            //Pen for drawing inner and outer borders of a wheel section in fair state
        private Pen m_BorderPenFail;                            //Pen for drawing inner and outer borders of a wheel section in fail state
        private Pen m_BorderPenCountDown;                       //Pen for drawing inner and outer borders of a wheel section in countdown state
        private Pen m_GlowPen;                                  //Pen for drawing middle glow lines on a wheel section
        private Pen m_BorderPenOutline;                         //Pen for drawing inner and outer borders of a wheel section regardless of the state

        private Rectangle m_OuterRectangle;                     //Outer rectangle region for drawing the circular band
        private Rectangle m_InnerRectangle;                     //Inner rectangle region for drawing the circular band
        private Rectangle m_OuterCircleRectangle;               //Rectangular region for drawing the outer back circle
        private Rectangle m_InnerCircleRectangle;               //Rectangular region for drawing the inner back circle

        private ushort m_iNumSections;                          //Total number of sections in the circular band
        private float m_fSeparatorAngle;                        //Angular separtion (in degrees) between two consecutive sections
        private float m_fSectionAngle;                          //Angular width of a section
        private Font m_TextFont;                                //Normal font for drawing percentage text
        private Brush m_TextBrushShadow;                        //Brush for drawing the shadow of percentage text
        private Brush m_TextBrushPass;                          //Brush for drawing percentage text in a pass state
        private Brush m_TextBrushFair;                          //Brush for drawing percentage text in a fair state
        private Brush m_TextBrushFail;                          //Brush for drawing percentage text in a fail state
        private Brush m_TextBrushCountDown;                     //Brush for drawing percentage text while in the countdown mode
        private Rectangle m_DropShadowRect;                     //Text rectangle that must be shifted by certain pixels to indicate drop-shadow
        private StringFormat m_TextFormat;                      //Text format object for text drawing

        private ushort m_iNumTicks;                             //Number of wheel sections that must be shown as ticked at any moment

        private bool m_bDrawBorder;                             //Flag to indicate if borders must be drawn for each section
        private bool m_bDrawGlow;                               //Flag to indicate if glow lines must be drawn for each section

        private ushort m_iCountDownStartVal;                    //Count down starting value
        private ushort m_iCountDownVal;                         //Count down value
        private bool m_bPercentageMode;                         //Flag to indicate if the indicator must be displayed in pass/fair/fail mode
        private ushort m_iPercentValue;                         //Pass/Fair/Fail percentage value in Percentagemode
        #endregion
        #region PROPERTIES
        /// <summary>Gets/Sets the count down starting value.</summary>
        /// <remarks>NOTE: This also adjusts the <see cref="NumSections"/> since the former relies on the latter.</remarks>
        public ushort CountDownStartValue
        {
            get
            {
                return m_iCountDownStartVal;
            }
            set
            {
                // Zero is ignored, leaving the start value and the section count unchanged.
                if(value > 0)
                {
                    m_iCountDownStartVal = value;
                    m_iCountDownVal = m_iCountDownStartVal;
                    // Assigning NumSections also sets the start value and resets the current
                    // count, repeating the two assignments above.
                    NumSections = value;
                }
            }
        }
        /// <summary>Gets/Sets the flag to indicate border drawing around each wheel section.</summary>
        public bool DrawBorder
        {
            get
            {
                return m_bDrawBorder;
            }
            set
            {
                m_bDrawBorder = value;
            }
        }
        /// <summary>Gets/Sets the flag to indicate glow around each wheel section.</summary>
        public bool DrawGlow
        {
            get
            {
                return m_bDrawGlow;
            }
            set
            {
                m_bDrawGlow = value;
            }
        }
        /// <summary>Gets/Sets the angular spacing between adjacent wheel sections.</summary>
        /// <remarks>The angle must be greater than 0 and less than 360.</remarks>
        public float SeparatorAngle
        {
            get
            {
                return m_fSeparatorAngle;
            }
            set
            {
                if(value > 0 && value < m_fCircDegTotal)
                {
                    m_fSeparatorAngle = value;
                }
            }
        }
        /// <summary>Gets/Sets the number of wheel sections.</summary>
        public ushort NumSections
        {
            get
            {
                return m_iNumSections;
            }
            set
            {
                // Zero is ignored; it would divide by zero in the section angle.
                if (value > 0)
                {
                    m_iNumSections = value;
                    // This keeps one section per count, so the countdown starts with a full ring.
                    m_iCountDownStartVal = value;
                    ResetCountdown();
                }
            }
        }
        /// <summary>
        /// True shows the score display, false shows the countdown.
        /// </summary>
        public bool PercentageMode
        {
            get
            {
                return m_bPercentageMode;
            }
            set
            {
                m_bPercentageMode = value;
                // Assigning this, even with the same value, is what rebuilds the section paths.
                // Changes to NumSections or SeparatorAngle reach the ring only after this runs.
                DetermineIndicatorPaths();
            }
        }
        public ushort PercentValue
        {
            get
            {
                return m_iPercentValue;
            }
            set
            {
                // Values above 100 are ignored, and the previous value and lit count stay.
                if(value >= 0 && value <= 100)
                {
                    m_iPercentValue = value;
                    // Integer division truncates, so only a full 100% lights every section. With
                    // 12 sections, 75% gives 900 / 100 = 9 sections and 99% gives 11.
                    m_iNumTicks = (ushort)((m_iPercentValue * m_iNumSections)/100);
                    if (m_iNumTicks > m_iNumSections)
                        m_iNumTicks = m_iNumSections;
                    Invalidate();
                }
            }
        }
        #endregion

        #region CONSTRUCTOR
        /// <summary>The constructor that initializes all internal properties.</summary>
        public ProgressIndicator() 
        {
            Enabled = false;
            DoubleBuffered = true;
            BorderStyle = BorderStyle.None;


            Width = m_iDefaultWidth;
            Height = m_iDefaultHeight;

            m_iNumSections = m_iDefaultNumSections;
            m_fSeparatorAngle = m_fDefaultSeparatorAngle;

            m_bDrawBorder = false;
            m_bDrawGlow = false;

            m_OuterRectangle = new Rectangle(0, 0, m_iDefaultWidth, m_iDefaultHeight);
            m_InnerRectangle = new Rectangle(m_iDefaultEdgeGap * 4, m_iDefaultEdgeGap * 4, m_iDefaultInnerArcDiameter, m_iDefaultInnerArcDiameter);
            // The outer back circle fills the whole 280 pixel control, radius 140, reaching 10
            // pixels beyond the band's outer radius of 130.
            m_OuterCircleRectangle = new Rectangle(0, 0, m_iDefaultWidth, m_iDefaultHeight);
            // The inner back circle spans 60 to 220, radius 80, 10 pixels inside the band's inner
            // radius of 90.
            m_InnerCircleRectangle = new Rectangle(m_iDefaultEdgeGap * 6, m_iDefaultEdgeGap * 6, m_iDefaultWidth - (m_iDefaultEdgeGap * 12), m_iDefaultHeight - (m_iDefaultEdgeGap * 12));

            m_BackDrawPath = new GraphicsPath();

            m_IndicatorBrushPass = new SolidBrush(Color.FromArgb(192, 0, 255, 0));
            m_IndicatorBrushFair = new SolidBrush(Color.FromArgb(192, 255, 255, 0));
            m_IndicatorBrushFail = new SolidBrush(Color.FromArgb(192, 255, 0, 0));
            m_IndicatorBrushCountDown = new SolidBrush(Color.FromArgb(192, 0, 255, 0));

            m_IndicatorBrushBackFill = new SolidBrush(Color.FromArgb(64, 255,255,255));
            m_OuterBackCircleBrush = new SolidBrush(Color.FromArgb(64, 64, 64, 64));
            m_InnerBackCircleBrush = new SolidBrush(Color.FromArgb(192, 64, 64, 64));

            m_BorderPenPass = new Pen(Color.FromArgb(100, 0, 128, 0), 2.0f);
            m_BorderPenFair = new Pen(Color.FromArgb(100, 128, 128, 0), 2.0f);
            m_BorderPenFail = new Pen(Color.FromArgb(100, 128, 0, 0), 2.0f);
            m_BorderPenCountDown = new Pen(Color.FromArgb(100, 0, 128, 0), 2.0f);
            m_BorderPenOutline = new Pen(Color.FromArgb(128, 96, 96, 96));
            m_BorderPenOutline.Width = 2.0f;

            // The pen starts fully transparent. The glow loops set its colour and width before
            // every stroke and leave it at the last values.
            m_GlowPen = new Pen(Color.FromArgb(0, 0, 0, 0), 1.0f);
            m_GlowPen.LineJoin = LineJoin.Round;

            m_TextFont = new Font(m_sDefaultFont, m_iDefaultFontSize, FontStyle.Bold | FontStyle.Italic);
            m_TextBrushShadow = new SolidBrush(Color.Black);
            m_TextBrushPass = new SolidBrush(Color.FromArgb(192, 0, 255, 0));
            m_TextBrushFair = new SolidBrush(Color.FromArgb(192, 255, 255, 0));
            m_TextBrushFail = new SolidBrush(Color.FromArgb(192, 255, 0, 0));
            m_TextBrushCountDown = new SolidBrush(Color.FromArgb(255, 255, 255, 255));
            m_TextFormat = new StringFormat();
            m_TextFormat.LineAlignment = StringAlignment.Center;
            m_TextFormat.Alignment = StringAlignment.Center;
            m_DropShadowRect = new Rectangle(m_OuterRectangle.X + 2, m_OuterRectangle.Y + 2, m_OuterRectangle.Width, m_OuterRectangle.Height);

            m_iNumTicks = 0;
            m_iCountDownStartVal = m_iDefaultCountDownStartVal;
            m_iCountDownVal = m_iCountDownStartVal;

            m_iPercentValue = 0;

            DetermineIndicatorPaths();
        }
        #endregion

        #region DESTRUCTOR
        /// <summary>Frees references to all internal objects.</summary>
        /// <param name="l_bDisposing">Flag that indicates this function is called from within the 'dispose' function.</param>
        protected override void Dispose(bool l_bDisposing)
        {
            // A second Dispose call returns here without reaching base.Dispose again.
            if (m_bIsDisposed) return;
            if (l_bDisposing)
            {
                if (m_IndicatorBrushPass != null) { m_IndicatorBrushPass.Dispose(); m_IndicatorBrushPass = null; }
                if (m_IndicatorBrushFair != null) { m_IndicatorBrushFair.Dispose(); m_IndicatorBrushFair = null; }
                if (m_IndicatorBrushFail != null) { m_IndicatorBrushFail.Dispose(); m_IndicatorBrushFail = null; }
                if (m_IndicatorBrushCountDown != null) { m_IndicatorBrushCountDown.Dispose(); m_IndicatorBrushCountDown = null; }
                if (m_IndicatorBrushBackFill != null) { m_IndicatorBrushBackFill.Dispose(); m_IndicatorBrushBackFill = null; }

                if (m_OuterBackCircleBrush != null) { m_OuterBackCircleBrush.Dispose(); m_OuterBackCircleBrush = null; }
                if (m_InnerBackCircleBrush != null) { m_InnerBackCircleBrush.Dispose(); m_InnerBackCircleBrush = null; }

                if (m_BorderPenPass != null) { m_BorderPenPass.Dispose(); m_BorderPenPass = null; }
                if (m_BorderPenFair != null) { m_BorderPenFair.Dispose(); m_BorderPenFair = null; }
                if (m_BorderPenFail != null) { m_BorderPenFail.Dispose(); m_BorderPenFail = null; }
                if (m_BorderPenCountDown != null) { m_BorderPenCountDown.Dispose(); m_BorderPenCountDown = null; }
                if (m_BorderPenOutline != null) { m_BorderPenOutline.Dispose(); m_BorderPenOutline = null; }
                if (m_GlowPen != null) { m_GlowPen.Dispose(); m_GlowPen = null; }

                if (m_TextFont != null) { m_TextFont.Dispose(); m_TextFont = null; }
                if (m_TextBrushShadow != null) { m_TextBrushShadow.Dispose(); m_TextBrushShadow = null; }
                if (m_TextBrushPass != null) { m_TextBrushPass.Dispose(); m_TextBrushPass = null; }
                if (m_TextBrushFair != null) { m_TextBrushFair.Dispose(); m_TextBrushFair = null; }
                if (m_TextBrushFail != null) { m_TextBrushFail.Dispose(); m_TextBrushFail = null; }
                if (m_TextBrushCountDown != null) { m_TextBrushCountDown.Dispose(); m_TextBrushCountDown = null; }
                if (m_TextFormat != null) { m_TextFormat.Dispose(); m_TextFormat = null; }

                if (m_BackDrawPath != null) { m_BackDrawPath.Dispose(); m_BackDrawPath = null; }

                if(m_IndicatorPaths != null)
                {
                    foreach(GraphicsPath l_Path in m_IndicatorPaths)
                    {
                        l_Path.Dispose();
                    }
                }
            }
            m_bIsDisposed = true;
            base.Dispose(l_bDisposing);
        }
        #endregion

        #region API FUNCTIONS
        /// <summary>Externally decrements the count down value.</summary>
        public void DecrementCount()
        {
            // This stops at zero instead of wrapping the ushort round to 65535; the repaint still
            // happens.
            if(m_iCountDownVal > 0)
            {
                m_iCountDownVal--;
            }
            Invalidate();
        }
        /// <summary>Regenerates all GraphicsPath objects so that the user can draw the respective segments using the different brushes. This also redraws the indicator band.</summary>
        private void DetermineIndicatorPaths()
        {
            Rectangle l_OuterRect;
            Rectangle l_InnerRect;
            // This is a scratch path. Each piece is built in it, copied into the section path, and
            // reset before the next piece.
            GraphicsPath l_tempPath = new GraphicsPath();
            float l_fStartAngle = 0.0f;

            Enabled = false;

            // Each section gets an equal share of what the separators leave. With 12 sections and
            // a 10 degree gap, (360 - 12 * 10) / 12 = 20 degrees per section.
            m_fSectionAngle = (m_fCircDegTotal - (m_iNumSections * m_fSeparatorAngle)) / m_iNumSections;

            // The band geometry comes from the default constants, not the current Width and
            // Height. Outer radius is 130 and inner radius 90 about the centre (140, 140), so the
            // band is 40 pixels thick.
            l_OuterRect = new Rectangle(m_iDefaultEdgeGap, m_iDefaultEdgeGap, m_iDefaultWidth - (m_iDefaultEdgeGap * 2), m_iDefaultHeight - (m_iDefaultEdgeGap * 2));
            l_InnerRect = new Rectangle(m_iDefaultEdgeGap * 5, m_iDefaultEdgeGap * 5, m_iDefaultWidth - (m_iDefaultEdgeGap * 10), m_iDefaultHeight - (m_iDefaultEdgeGap * 10));

            float l_EndX, l_EndY, l_StartX, l_StartY;
            if (m_IndicatorPaths != null)
            {
                foreach (GraphicsPath l_Path in m_IndicatorPaths)
                    l_Path.Dispose();
                m_IndicatorPaths.Clear();                                               //Clear and let all previous objects get disposed
            }
            else
                m_IndicatorPaths = new List<GraphicsPath>();                            //Create from scratch
            for (ushort l_count = 0; l_count < m_iNumSections; l_count++)
            {
                GraphicsPath l_IndivSectionPath = new GraphicsPath();
                l_tempPath.AddArc(l_OuterRect, l_fStartAngle, m_fSectionAngle);
                l_IndivSectionPath.AddPath(l_tempPath, true);                           //Obtain arc path for outer boundary of section
                l_tempPath.Reset();

                // cos(-a) and -sin(-a) equal cos a and sin a. With y growing downward this places
                // the corner clockwise from 3 o'clock, the same direction AddArc sweeps, so the
                // radial edges meet the arc ends. The centre comes from the 280 pixel
                // m_OuterRectangle, giving 140.
                l_EndX = (l_OuterRect.Width / 2) * (float)Math.Cos(-((l_fStartAngle + m_fSectionAngle) * m_fDegToRad)) + (m_OuterRectangle.Width / 2);
                l_EndY = (l_OuterRect.Height / 2) * (float)(-Math.Sin(-((l_fStartAngle + m_fSectionAngle) * m_fDegToRad))) + (m_OuterRectangle.Height / 2);

                l_StartX = (l_InnerRect.Width / 2) * (float)Math.Cos(-((l_fStartAngle + m_fSectionAngle) * m_fDegToRad)) + (m_OuterRectangle.Width / 2);
                l_StartY = (l_InnerRect.Height / 2) * (float)(-Math.Sin(-((l_fStartAngle + m_fSectionAngle) * m_fDegToRad))) + (m_OuterRectangle.Height / 2);
                l_tempPath.AddLine(l_EndX, l_EndY, l_StartX, l_StartY);
                l_IndivSectionPath.AddPath(l_tempPath, true);                           //Obtain the right boundary of section as a line path
                l_tempPath.Reset();

                l_EndX = (l_OuterRect.Width / 2) * (float)Math.Cos(-(l_fStartAngle * m_fDegToRad)) + (m_OuterRectangle.Width / 2);
                l_EndY = (l_OuterRect.Height / 2) * (float)(-Math.Sin(-(l_fStartAngle * m_fDegToRad))) + (m_OuterRectangle.Height / 2);

                l_StartX = (l_InnerRect.Width / 2) * (float)Math.Cos(-(l_fStartAngle * m_fDegToRad)) + (m_OuterRectangle.Width / 2);
                l_StartY = (l_InnerRect.Height / 2) * (float)(-Math.Sin(-(l_fStartAngle * m_fDegToRad))) + (m_OuterRectangle.Height / 2);
                l_tempPath.AddLine(l_EndX, l_EndY, l_StartX, l_StartY);
                // Passing false starts a second figure at the outer start corner, and the inner
                // arc joins on to it. Each section is therefore two open figures that meet along a
                // diagonal from the outer start corner to the inner end corner. FillPath closes
                // both figures along that diagonal, and together they fill the section. DrawPath
                // leaves open figures unclosed, so no diagonal shows in borders or glow.
                l_IndivSectionPath.AddPath(l_tempPath, false);                          //Obtain left boundary of section as line path
                l_tempPath.Reset();

                l_tempPath.AddArc(l_InnerRect, l_fStartAngle, m_fSectionAngle);
                l_IndivSectionPath.AddPath(l_tempPath, true);                           //Obtain arc path for inner boundary of section
                l_tempPath.Reset();
                m_IndicatorPaths.Add(l_IndivSectionPath);
                // The next section starts after this one plus one gap. With 12 sections of 20
                // degrees and 10 degree gaps, the last section ends at 350 and its gap closes the
                // circle at 360.
                l_fStartAngle += m_fSectionAngle + m_fSeparatorAngle;
            }

            l_tempPath.Dispose();

            // This also runs at the end of the constructor, so the control ends up enabled despite
            // the Enabled = false at the top of the constructor.
            Enabled = true;

            Invalidate();
        }
        /// <summary>The OnPaint event handler. Called whenever this control needs refresh.</summary>
        /// <param name="pe">The paint event parameters.</param>
        protected override void OnPaint(PaintEventArgs pe)
        {
            pe.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
            pe.Graphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;
            m_BackDrawPath.Reset();
            m_BackDrawPath.AddEllipse(m_OuterCircleRectangle);
            m_BackDrawPath.AddEllipse(m_InnerCircleRectangle);
            // Both ellipses sit in one path with the default alternate fill mode, so the inner one
            // becomes a hole. Only the ring between radius 140 and radius 80 gets the faint brush.
            pe.Graphics.FillPath(m_OuterBackCircleBrush, m_BackDrawPath);
            m_BackDrawPath.Reset();
            m_BackDrawPath.AddEllipse(m_InnerCircleRectangle);
            // The inner disc, radius 80, is filled on its own with the darker brush, so the centre
            // text sits on a darker background than the ring.
            pe.Graphics.FillPath(m_InnerBackCircleBrush, m_BackDrawPath);
            ushort l_Count;
            if (m_bPercentageMode)
            {
                l_Count = 0;
                foreach (GraphicsPath l_Path in m_IndicatorPaths)
                {
                    // Unlit sections are visible only when DrawBorder is set; without it only lit
                    // sections are painted. The translucent fill goes over the outline and tints
                    // its inner half.
                    if (m_bDrawBorder)
                    {
                        pe.Graphics.DrawPath(m_BorderPenOutline, l_Path);
                        pe.Graphics.FillPath(m_IndicatorBrushBackFill, l_Path);
                    }
                    // Only the first m_iNumTicks sections, counting clockwise from 3 o'clock, are
                    // filled. l_Count grows only for filled sections, so it never passes
                    // m_iNumTicks.
                    if (l_Count < m_iNumTicks)
                    {
                        // Colour follows the section's position, not the score. With 12 sections,
                        // lit sections 0 to 8 are red, 9 and 10 are yellow and 11 is green, so a
                        // full ring shows all three colours.
                        if (l_Count == (m_iNumSections - 1))
                        {
                            pe.Graphics.FillPath(m_IndicatorBrushPass, l_Path);
                            if (m_bDrawGlow)
                            {
                                // This draws fourteen strokes from 1 to 14 pixels wide, each
                                // fainter than the last. Alpha 255 / (2 * i) gives 127 at width 1,
                                // down to 9 at width 14. They stack over the same edge, so the
                                // glow is brightest on the edge and fades away from it.
                                for (ushort l_Index = 1; l_Index < m_iDefaultGlowIntensity; l_Index++)
                                {
                                    m_GlowPen.Color = Color.FromArgb(255 / (l_Index * 2), 0, 255, 0);
                                    m_GlowPen.Width = l_Index;
                                    pe.Graphics.DrawPath(m_GlowPen, l_Path);
                                }
                            }
                        }
                        else if ((l_Count < (m_iNumSections - 1)) && (l_Count >= (m_iNumSections - 3)))
                        {
                            pe.Graphics.FillPath(m_IndicatorBrushFair, l_Path);
                            if (m_bDrawGlow)
                            {
                                for (ushort l_Index = 1; l_Index < m_iDefaultGlowIntensity; l_Index++)
                                {
                                    m_GlowPen.Color = Color.FromArgb(255 / (l_Index * 2), 255, 255, 0);
                                    m_GlowPen.Width = l_Index;
                                    pe.Graphics.DrawPath(m_GlowPen, l_Path);
                                }
                            }
                        }
                        else
                        {
                            pe.Graphics.FillPath(m_IndicatorBrushFail, l_Path);
                            if (m_bDrawGlow)
                            {
                                for (ushort l_Index = 1; l_Index < m_iDefaultGlowIntensity; l_Index++)
                                {
                                    m_GlowPen.Color = Color.FromArgb(255 / (l_Index * 2), 255, 0, 0);
                                    m_GlowPen.Width = l_Index;
                                    pe.Graphics.DrawPath(m_GlowPen, l_Path);
                                }
                            }
                        } 
                        l_Count++;
                    }
                }
                // The black copy is drawn first, 2 pixels right and down, and the coloured text
                // goes on top of it to form the drop shadow. Both are centred on the whole
                // control.
                pe.Graphics.DrawString(string.Format("{0}%", m_iPercentValue), m_TextFont, m_TextBrushShadow, m_DropShadowRect, m_TextFormat);
                // After the loop l_Count equals the number of lit sections. The text is green only
                // when every section is lit, yellow when one or two are unlit, and red otherwise.
                // With 12 sections that is 100% green, 84% to 99% yellow, and 83% and below red.
                if (l_Count == m_iNumSections)
                {
                    pe.Graphics.DrawString(string.Format("{0}%", m_iPercentValue), m_TextFont, m_TextBrushPass, m_OuterRectangle, m_TextFormat);
                }
                else if ((l_Count < m_iNumSections) && (l_Count >= (m_iNumSections - 2)))
                {
                    pe.Graphics.DrawString(string.Format("{0}%", m_iPercentValue), m_TextFont, m_TextBrushFair, m_OuterRectangle, m_TextFormat);
                }
                else
                {
                    pe.Graphics.DrawString(string.Format("{0}%", m_iPercentValue), m_TextFont, m_TextBrushFail, m_OuterRectangle, m_TextFormat);
                }
            }
            else
            {
                // The first m_iCountDownVal sections are filled, so as the count drops the ring
                // empties from its far end. With 12 sections and a count of 9, sections 0 to 8 are
                // lit and 9 to 11 are dark.
                l_Count = m_iCountDownVal;
                foreach (GraphicsPath l_Path in m_IndicatorPaths)
                {
                    if (m_bDrawBorder)
                    {
                        pe.Graphics.DrawPath(m_BorderPenOutline, l_Path);
                        pe.Graphics.FillPath(m_IndicatorBrushBackFill, l_Path);
                    }
                    if (l_Count > 0)
                    {
                        pe.Graphics.FillPath(m_IndicatorBrushCountDown, l_Path);
                        if (m_bDrawGlow)
                        {
                            for (ushort l_Index = 1; l_Index < m_iDefaultGlowIntensity; l_Index++)
                            {
                                m_GlowPen.Color = Color.FromArgb(255 / (l_Index * 2), 0, 255, 0);
                                m_GlowPen.Width = l_Index;
                                pe.Graphics.DrawPath(m_GlowPen, l_Path);
                            }
                        }
                        l_Count--;
                    }
                }
                // Countdown text is always white, whatever the count.
                pe.Graphics.DrawString(string.Format("{0:d}", m_iCountDownVal), m_TextFont, m_TextBrushShadow, m_DropShadowRect, m_TextFormat);
                pe.Graphics.DrawString(string.Format("{0:d}", m_iCountDownVal), m_TextFont, m_TextBrushCountDown, m_OuterRectangle, m_TextFormat);
            }
            // The base PictureBox paint runs after the ring, so a set Image and any Paint event
            // handlers draw over it.
            base.OnPaint(pe);
        }
        /// <summary>Resets the countdown to initial value.</summary>
        public void ResetCountdown()
        {
            // This also zeroes the lit count used by the percentage display. PercentValue itself
            // keeps its value until set again.
            m_iNumTicks = 0;
            m_iCountDownVal = m_iCountDownStartVal;
            Invalidate();
        }
        #endregion
    }
}
