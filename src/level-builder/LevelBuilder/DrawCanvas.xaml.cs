/*
 * A canvas that hands its drawing and mouse-button releases to subscribers through events, and
 * tracks the pointer so their drawing can follow it. OnRender runs the base render and then every
 * render handler with the same DrawingContext. Pointer moves and leaves update MousePosition and
 * call InvalidateVisual, so the render handlers run again with the new position. The mode flags
 * and SelectionForProperty are only stored here and are never read by this class.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using LevelBuilder.LevelElements;
using System.Windows.Input;

namespace LevelBuilder
{
	/// <summary>
	/// Interaction logic for DrawCanvas.xaml
	/// </summary>
	public partial class DrawCanvas : Canvas
	{
		/// <summary>
		/// Each event uses a backing delegate through custom add/remove accessors. The delegate
		/// stays null until a handler is added, which is why every raise checks it for null first.
		/// </summary>
		private Action<DrawingContext> _onRenderCanvas = null;
		public event Action<DrawingContext> OnRenderCanvas
		{
			add { this._onRenderCanvas += value; }
			remove { this._onRenderCanvas -= value; }
		}

		private Action<MouseButtonEventArgs> _onLeftMouseClick = null;
		public event Action<MouseButtonEventArgs> OnLeftMouseClick
		{
			add { this._onLeftMouseClick += value; }
			remove { this._onLeftMouseClick -= value; }
		}

		private Action<MouseButtonEventArgs> _onRightMouseClick = null;
		public event Action<MouseButtonEventArgs> OnRightMouseClick
		{
			add { this._onRightMouseClick += value; }
			remove { this._onRightMouseClick -= value; }
		}

		/// <summary>
		/// Null while the pointer is outside the canvas; otherwise the last pointer position
		/// relative to this canvas.
		/// </summary>
		public Point? MousePosition { get; set; }
		public Boolean RemoveMode { get; set; }

		public Boolean PropertiesMode { get; set; }
		public Boolean PlayerStartMode { get; set; }
		public Boolean PlayerFinishMode { get; set; }
		public Boolean ElementPropertiesMode { get; set; }
		public Boolean ReceiversPropertiesMode { get; set; }
		public Point SelectionForProperty { get; set; }

		public DrawCanvas()
		{
			InitializeComponent();
		}

		protected override void OnRender(DrawingContext dc)
		{
			base.OnRender(dc);

			if (this._onRenderCanvas != null)
			{
				this._onRenderCanvas(dc);
			}
		}

		/// <summary>
		/// Stores the position without invalidating, so nothing is redrawn until the first move.
		/// </summary>
		protected override void OnMouseEnter(MouseEventArgs e)
		{
			this.MousePosition = e.GetPosition(this);
			base.OnMouseEnter(e);
		}

		protected override void OnMouseLeave(MouseEventArgs e)
		{
			this.MousePosition = null;
			base.OnMouseLeave(e);

			// Redraws after the position is cleared, so render handlers see null and stop drawing
			// pointer feedback.
			this.InvalidateVisual();
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			this.MousePosition = e.GetPosition(this);
			base.OnMouseMove(e);

			this.InvalidateVisual();
		}

		/// <summary>
		/// Raised on button release rather than on press, and before the base handling runs.
		/// </summary>
		protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
		{
			if (this._onLeftMouseClick != null)
			{
				this._onLeftMouseClick(e);
			}

			base.OnMouseLeftButtonUp(e);
		}

		protected override void OnMouseRightButtonUp(MouseButtonEventArgs e)
		{
			if (this._onRightMouseClick != null)
			{
				this._onRightMouseClick(e);
			}

			base.OnMouseRightButtonUp(e);
		}
	}
}
