/*
 * Holds one button's label, bounding rectangle and drawing path, plus a copy of the rectangle
 * shifted right and down, and a selected flag. Setting ButtonRect keeps the shifted copy in step.
 * Dispose releases the path once, while the finalizer only marks the object disposed.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace TagHealthTester
{
	public class Button : IDisposable
	{
		#region CONSTS
		
		/// <summary>
		/// Added to both X and Y, so a rectangle at (10, 20) gives an offset rectangle at (12, 22)
		/// with the same size.
		/// </summary>
		private const float		m_fOffsetValue		= 2.0F;

		#endregion // CONSTS

		#region MEMBERS

		private bool			m_bSelected;
		private bool			m_bBlankButton;

		private string			m_sName;

		private RectangleF		m_ButtonRect;
		private RectangleF		m_OffsetRect;
		private GraphicsPath	m_ButtonPath;

		#endregion // MEMBERS

		#region PROPERTIES

		public bool BlankButton
		{
			get { return m_bBlankButton; }
			set
			{
				m_bBlankButton = value;
				// Setting true clears the name; setting false leaves the current name unchanged.
				if ( m_bBlankButton )
				{
					m_sName = "";
				}
			}
		}

		public GraphicsPath ButtonPath
		{
			get { return m_ButtonPath; }
		}

		public RectangleF ButtonRect
		{
			get { return m_ButtonRect; }
			set
			{
				m_ButtonRect = value;
				// Recomputed on every set, so any value assigned earlier through OffsetRect is
				// replaced.
				m_OffsetRect = new RectangleF( m_ButtonRect.X + m_fOffsetValue, m_ButtonRect.Y + m_fOffsetValue, m_ButtonRect.Width, m_ButtonRect.Height );
			}
		}

		public String Name
		{
			get { return m_sName; }
			set { m_sName = value; }
		}

		public RectangleF OffsetRect
		{
			get { return m_OffsetRect; }
			set { m_OffsetRect = value; }
		}
		
		public bool Selected
		{
			get { return m_bSelected; }
			set { m_bSelected = value; }
		}

		#endregion // PROPERTIES

		#region CTOR/DTOR
		
		public Button( String l_sCOMName, RectangleF l_ButtonRect, GraphicsPath l_ButtonPath,
						bool l_bBlankButton )
		{
			m_sName			= l_sCOMName;
			m_ButtonRect	= l_ButtonRect;
			// The path is held, not cloned, and this object disposes it.
			m_ButtonPath	= l_ButtonPath;
			m_OffsetRect	= new RectangleF( m_ButtonRect.X + m_fOffsetValue, m_ButtonRect.Y + m_fOffsetValue,
												m_ButtonRect.Width, m_ButtonRect.Height );
			m_bSelected		= false;
			// Assigned directly, so unlike the BlankButton setter, the name passed in is kept.
			m_bBlankButton	= l_bBlankButton;
		}

		~Button()
		{
			Dispose( false );
		}
		
		#endregion // CTOR/DTOR
		
		#region IDisposable Members
		
		private bool m_bIsDisposed = false;
		
		#region IDisposable Implementation

		public void Dispose()
		{
			Dispose( true );
			GC.SuppressFinalize( this );
		}

		protected virtual void Dispose( bool l_bDisposing )
		{
			// Makes repeated calls do nothing.
			if ( m_bIsDisposed )
				return;

			// Only an explicit Dispose call frees the path; the finalizer does not.
			if ( l_bDisposing )
			{
				if ( m_ButtonPath != null )
				{
					m_ButtonPath.Dispose();
					m_ButtonPath = null;
				}			
			}

			m_bIsDisposed = true;
		}
		#endregion // IDisposable Implementation

		#endregion // IDisposable Members
	}
}
