/*
 * Draws a set of named items as rounded tiles inside a borderless, double-buffered picture box,
 * and lets the user select one by clicking or by name. AddItem stores a name and calls
 * DetermineLayout. DetermineLayout recursively halves a fixed inner rectangle into a power-of-two
 * number of regions, then rebuilds one Button per region from the name list, padding leftover
 * regions with blank buttons. OnMouseClick and SelectItem change which button is marked selected,
 * SelectedItem reads it back, and OnPaint draws every button in the shared m_COMPortButtons list.
 * The brushes, pen, font and format are created once in the constructor and released in Dispose.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;

namespace TagHealthTester
{
    /// <summary>
    /// Object for selecting items inside a control using sub division.
    /// </summary>
    public class DividingSelector : PictureBox
    {
        #region m_rDefaults
        private const ushort m_iDefaultWidth = 200;
        private const ushort m_iDefaultHeight = 125;
        private const string m_sDefaultFont = "Arial";
        private const ushort m_iDefaultFontSize = 16;
        /// <summary>
        /// Inset applied on every side of the control. With the 200 by 125 default size it yields
        /// selector bounds of 180 by 105 starting at (10, 10).
        /// </summary>
        private const float m_fDefaultEdgeOffset = 10.0f;
        private const ushort m_iNumComPorts = 5;
        private const ushort m_iDefaultCornerDiameter = 20;
        #endregion m_rDefaults

        #region m_rMemberVariables
        // Buttons
        private List<Button> m_COMPortButtons;

        // Stores sub regions
        private List<RectangleF> m_SubRegions;

        // Name storage
        private List<string> m_COMNames;

        // Graphics stuff.
        private SolidBrush m_SelectorFillBrush;
        private SolidBrush m_SelectorSelectedBrush;
        private Pen m_SelectorOutlinePen;
        /// <summary>
        /// The area that DetermineLayout subdivides. It is set once in the constructor from the
        /// Width and Height in force at that moment, and no later size change alters it.
        /// </summary>
        private RectangleF m_SelectorBounds;
        private Font m_TextFont;
        private Brush m_TextBrush;
        private Brush m_TextBrushShadow;
        private StringFormat m_TextFormat;

        /// <summary>
        /// Lets Dispose run its cleanup only once.
        /// </summary>
        private bool m_bIsDisposed = false;
        #endregion m_rMemberVariables

        #region m_rProperties
        /// <summary>
        /// This fetches the name of the currently selected item.
        /// </summary>
        public string SelectedItem
        {
            get
            {
                // Returns the Name of the first button marked Selected. It returns an empty string
                // when none is, which includes the time before any item is added.
                string l_sCurrentSelection = string.Empty;
                foreach (Button l_CurrentButton in m_COMPortButtons)
                {
                    if (l_CurrentButton.Selected)
                    {
                        l_sCurrentSelection = l_CurrentButton.Name;
                        break;
                    }
                }
                return l_sCurrentSelection;
            }
        }
        #endregion m_rProperties

        #region m_rFunctions

        /// <summary>
        /// Constructor
        /// </summary>
        public DividingSelector()
        {
            // Because of this line - do not use window form designer with anything but a panel.
            Enabled = true;

            // Every click and selection invalidates the whole control, so double buffering keeps
            // the repeated repaints from flickering.
            DoubleBuffered = true;

            BorderStyle = System.Windows.Forms.BorderStyle.None;

            Width = m_iDefaultWidth;
            Height = m_iDefaultHeight;
            BackColor = Color.Black;

            // Initialise lists.
            m_COMPortButtons = new List<Button>();
            m_SubRegions = new List<RectangleF>();
            m_COMNames = new List<string>();

            // Set up graphics interface
            m_SelectorBounds = new RectangleF(new PointF(m_fDefaultEdgeOffset, m_fDefaultEdgeOffset),
                new SizeF(Width - (m_fDefaultEdgeOffset * 2), Height - (m_fDefaultEdgeOffset * 2)));

            m_SelectorFillBrush = new SolidBrush(Color.Gray);
            m_SelectorSelectedBrush = new SolidBrush(Color.DarkGray);
            m_SelectorOutlinePen = new Pen(Color.LightGray);
            m_SelectorOutlinePen.Width = 2.0f;
            m_TextFont = new Font(m_sDefaultFont, m_iDefaultFontSize, FontStyle.Bold | FontStyle.Italic);
            m_TextBrush = new SolidBrush(Color.White);
            m_TextBrushShadow = new SolidBrush(Color.Black);
            m_TextFormat = new StringFormat();
            m_TextFormat.LineAlignment = StringAlignment.Center;
            m_TextFormat.Alignment = StringAlignment.Center;
        }

        protected override void Dispose(bool l_bDisposing)
        {
            #region m_rDispose
            // Repeated Dispose calls return here at once. On the first call base.Dispose still
            // runs whether or not managed cleanup happened.
            if (m_bIsDisposed)
            {
                return;
            }

            // Buttons and GDI+ objects are released only on the disposing path. A finalizer call
            // just sets the flag and passes on to the base class.
            if (l_bDisposing)
            {
                if (m_COMPortButtons != null)
                {
                    foreach (Button l_CurrentButton in m_COMPortButtons)
                    {
                        l_CurrentButton.Dispose();
                    }
                }

                if (m_SelectorFillBrush != null)
                {
                    m_SelectorFillBrush.Dispose();
                    m_SelectorFillBrush = null;
                }

                if (m_SelectorSelectedBrush != null)
                {
                    m_SelectorSelectedBrush.Dispose();
                    m_SelectorSelectedBrush = null;
                }

                if (m_TextBrush != null)
                {
                    m_TextBrush.Dispose();
                    m_TextBrush = null;
                }

                if (m_TextBrushShadow != null)
                {
                    m_TextBrushShadow.Dispose();
                    m_TextBrushShadow = null;
                }

                if (m_SelectorOutlinePen != null)
                {
                    m_SelectorOutlinePen.Dispose();
                    m_SelectorOutlinePen = null;
                }

                if (m_TextFont != null)
                {
                    m_TextFont.Dispose();
                    m_TextFont = null;
                }

                if (m_TextFormat != null)
                {
                    m_TextFormat.Dispose();
                    m_TextFormat = null;
                }
            }

            m_bIsDisposed = true;
            base.Dispose(l_bDisposing);
            #endregion m_rDispose
        }

        /// <summary>
        /// Add an item to the list
        /// </summary>
        /// <param name="l_sItemName"></param>
        public void AddItem(string l_sItemName)
        {
            // Each added name triggers a full relayout, which replaces every button object.
            // Duplicate names are kept and become separate buttons.
            m_COMNames.Add(l_sItemName);
            DetermineLayout();
        }

        /// <summary>
        /// Clear all items in the list.
        /// </summary>
        public void ClearItems()
        {
            // Names, regions and buttons are emptied together so that painting and hit testing
            // find nothing. The bounds and drawing objects stay for later AddItem calls.
            m_COMNames.Clear();
            m_SubRegions.Clear();
            foreach (Button l_CurrentButton in m_COMPortButtons)
            {
                l_CurrentButton.Dispose();
            }
            m_COMPortButtons.Clear();
            Invalidate();
        }

        /// <summary>
        /// Using the items provided, determine a pretty layout for them.
        /// </summary>
        public void DetermineLayout()
        {
            // With no names, the old regions and buttons are left as they are and only a repaint
            // is requested.
            if (m_COMNames.Count > 0)
            {
                // Start by figuring out how many sub divisions we need to perform.
                ushort l_iNumberOfSubDivis = (ushort)Math.Ceiling(Math.Log(m_COMNames.Count, 2));

                // Reset list.
                m_SubRegions.Clear();

                // Perform recursive subdivision.
                SubDivideRectangle(m_SelectorBounds, l_iNumberOfSubDivis);

                // Pairs each region with a name in the order SubDivideRectangle added the regions.
                int l_iCurrentIndex = 0;

                // Clear buttons, and then create buttons based on subregions.
                foreach (Button l_CurrentButton in m_COMPortButtons)
                {
                    // The old buttons are disposed before new ones are built, so any earlier
                    // selection is gone after a relayout.
                    l_CurrentButton.Dispose();
                }
                m_COMPortButtons.Clear();
                foreach (RectangleF l_CurrentRegion in m_SubRegions)
                {
                    var l_CurrentPath = new GraphicsPath();

                    // Each corner arc's bounding square is m_iDefaultCornerDiameter (20) across, so
                    // the rounding has a 10-unit radius. Regions narrower or shorter than 20 get
                    // overlapping arcs.
                    l_CurrentPath.AddArc(l_CurrentRegion.Left, l_CurrentRegion.Top, m_iDefaultCornerDiameter, m_iDefaultCornerDiameter, 180, 90);
                    l_CurrentPath.AddArc(l_CurrentRegion.Right - m_iDefaultCornerDiameter, l_CurrentRegion.Top, m_iDefaultCornerDiameter, m_iDefaultCornerDiameter, 270, 90);
                    l_CurrentPath.AddArc(l_CurrentRegion.Right - m_iDefaultCornerDiameter, l_CurrentRegion.Bottom - m_iDefaultCornerDiameter, m_iDefaultCornerDiameter, m_iDefaultCornerDiameter, 0, 90);
                    l_CurrentPath.AddArc(l_CurrentRegion.Left, l_CurrentRegion.Bottom - m_iDefaultCornerDiameter, m_iDefaultCornerDiameter, m_iDefaultCornerDiameter, 90, 90);
                    // Closing the figure joins the four arcs with straight edges into one rounded
                    // rectangle, which the Button receives as its path for filling and outlining.
                    l_CurrentPath.CloseAllFigures();

                    // Regions beyond the name count become blank buttons. With 5 names and 8
                    // regions, indexes 5, 6 and 7 are blank and cannot be chosen by clicking.
                    if (l_iCurrentIndex < m_COMNames.Count)
                    {
                        m_COMPortButtons.Add(new Button(m_COMNames[l_iCurrentIndex], l_CurrentRegion, l_CurrentPath, false));
                    }
                    else
                    {
                        m_COMPortButtons.Add(new Button(string.Empty, l_CurrentRegion, l_CurrentPath, true));
                    }

                    l_iCurrentIndex++;
                }
            }

            // Cause window update.
            Invalidate();
        }

        /// <summary>
        /// Our custom mouse ,click behaviour.
        /// </summary>
        /// <param name="l_EventArgs"></param>
        protected override void OnMouseClick(MouseEventArgs l_EventArgs)
        {
            // We clicked a button
            Button l_SelectedButton = null;
            // Called on every click, even one that hits no button.
            FrmMain.ClearIdleCounter();

            // Determine if the click is within a region we are interested in.
            foreach (Button l_CurrentButton in m_COMPortButtons)
            {
                // The hit test uses each button's rectangle, inclusive on all four edges, rather
                // than its rounded path. Neighbouring regions share an edge, so a click exactly on
                // that edge goes to whichever button comes first in the list.
                if (l_EventArgs.X >= l_CurrentButton.ButtonRect.Left)
                {
                    if (l_EventArgs.Y >= l_CurrentButton.ButtonRect.Top)
                    {
                        if (l_EventArgs.X <= l_CurrentButton.ButtonRect.Right)
                        {
                            if (l_EventArgs.Y <= l_CurrentButton.ButtonRect.Bottom)
                            {
                                // We clicked this button. 
                                l_SelectedButton = l_CurrentButton;
                                break;
                            }
                        }
                    }
                }
            }

            if (l_SelectedButton != null)
            {
                // A click on a blank button, or outside every button, leaves the current selection
                // untouched.
                if (!l_SelectedButton.BlankButton)
                {
                    // Deselect all other buttons!
                    foreach (Button l_CurrentButton in m_COMPortButtons)
                    {
                        // Clearing all flags first keeps at most one button selected.
                        l_CurrentButton.Selected = false;
                    }
                    l_SelectedButton.Selected = true;
                }
            }

            // A repaint is requested even when nothing changed.
            Invalidate();
            base.OnMouseClick(l_EventArgs);
        }

        /// <summary>
        /// Select an item.
        /// </summary>
        /// <param name="l_sTarget">Name of target to select.</param>
        public void SelectItem(string l_sTarget)
        {
            foreach (Button l_CurrentButton in m_COMPortButtons)
            {
                // Only the first button whose name matches exactly (case-sensitive) is marked,
                // and the others are deselected. With no match the selection stays.
                if (string.Compare(l_CurrentButton.Name, l_sTarget) == 0)
                {
                    foreach (Button l_OtherButton in m_COMPortButtons)
                    {
                        l_OtherButton.Selected = false;
                    }
                    l_CurrentButton.Selected = true;
                    break;
                }
            }
            // Repaints whether or not any name matched.
            Invalidate();
        }

        /// <summary>
        /// Recursively subdivides the rectangle based on how ever many times you tell it to.
        /// </summary>
        /// <param name="l_SubRect"></param>
        /// <param name="l_iSubDivsRem"></param>
        private void SubDivideRectangle(RectangleF l_SubRect, ushort l_iSubDivsRem)
        {
            // Each call with a nonzero count halves the rectangle and recurses on both halves.
            // Depth-first order therefore adds 2^n rectangles, each first half (left or top)
            // before its second. A count of zero adds the rectangle unchanged.
            if (l_iSubDivsRem > 0)
            {
                #region m_rSelectWinding
                RectangleF l_Rect1;
                RectangleF l_Rect2;

                // An even remaining count halves the width, placing the halves side by side. An
                // odd count halves the height, stacking them. Starting from 3 on 180 by 105, the
                // height is halved first (52.5), then the width (90), then the height again,
                // ending with eight 90 by 26.25 regions.
                if (l_iSubDivsRem% 2 == 0)
                {
                    // divide along y axis
                    l_Rect1 = new RectangleF(new PointF(l_SubRect.Left, l_SubRect.Top),
                        new SizeF(l_SubRect.Width / 2, l_SubRect.Height));
                    l_Rect2 = new RectangleF(new PointF(l_SubRect.Width / 2 + l_SubRect.Left, l_SubRect.Top),
                        new SizeF(l_SubRect.Width / 2, l_SubRect.Height));
                }
                else
                {
                    // Divide along the x axis
                    l_Rect1 = new RectangleF(new PointF(l_SubRect.Left, l_SubRect.Top),
                        new SizeF(l_SubRect.Width, l_SubRect.Height / 2));

                    l_Rect2 = new RectangleF(new PointF(l_SubRect.Left, l_SubRect.Height/2 + l_SubRect.Top),
                        new SizeF(l_SubRect.Width, l_SubRect.Height / 2));
                }
                #endregion m_rSelectWinding

                l_iSubDivsRem--;
                // After the last halving, both halves are stored directly instead of recursing
                // with a count of zero.
                if (l_iSubDivsRem > 0)
                {
                    // Perform another subdivision on each.
                    SubDivideRectangle(l_Rect1, l_iSubDivsRem);
                    SubDivideRectangle(l_Rect2, l_iSubDivsRem);
                }
                else
                {
                    // Add rects to list.
                    m_SubRegions.Add(l_Rect1);
                    m_SubRegions.Add(l_Rect2);
                }
            }
            else
            {
                // Add rect to list, no more divisions are required.
                m_SubRegions.Add(l_SubRect);
            }
        }

        protected override void OnPaint(PaintEventArgs pe)
        {
            // Antialiasing smooths the corner arcs and the italic text.
            pe.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
            pe.Graphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;
            foreach (Button l_CurrentButton in m_COMPortButtons)
            {
                if (l_CurrentButton.Selected)
                {
                    // A selected button is filled with the dark gray brush and all others with
                    // plain gray, so the selection shows only through its fill.
                    pe.Graphics.FillPath(m_SelectorSelectedBrush, l_CurrentButton.ButtonPath);
                }
                else
                {
                    pe.Graphics.FillPath(m_SelectorFillBrush, l_CurrentButton.ButtonPath);
                }

                // The 2-unit outline is drawn after the fill so that it stays visible on top of
                // it.
                pe.Graphics.DrawPath(m_SelectorOutlinePen, l_CurrentButton.ButtonPath);
                // The black shadow is drawn first, in OffsetRect, and the white text then goes
                // over it in ButtonRect. Swapping the two calls would hide the text. Blank buttons
                // still get a tile, but their text is empty.
                pe.Graphics.DrawString(l_CurrentButton.Name, m_TextFont, m_TextBrushShadow, l_CurrentButton.OffsetRect, m_TextFormat);
                pe.Graphics.DrawString(l_CurrentButton.Name, m_TextFont, m_TextBrush, l_CurrentButton.ButtonRect, m_TextFormat);
            }
            base.OnPaint(pe);
        }
        #endregion m_rFunctions

    }
}
