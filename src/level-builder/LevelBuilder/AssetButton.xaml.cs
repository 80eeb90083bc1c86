/*
 * A selectable tile for one level element. It shows the element's image and keeps a selected state
 * that decides its background brush. While unselected, hovering shows HoverColor and leaving
 * restores UnSelectedColor. A left-button release selects the tile, paints SelectedColor and
 * raises ButtonPressed with the tile itself. Only outside code can clear the selection, by setting
 * IsSelected to false, which also restores UnSelectedColor.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using LevelBuilder.LevelElements;

namespace LevelBuilder
{
	/// <summary>
	/// Interaction logic for AssetButton.xaml
	/// </summary>
	public partial class AssetButton : UserControl
	{
		private Boolean _isSelected;
		public Boolean IsSelected
		{
			get { return this._isSelected; }
			// Only the false case repaints. Setting it to true leaves the background alone, so the
			// left-button handler paints SelectedColor itself right after setting it.
			set
			{
				if (!value)
				{
					this.Background = this.UnSelectedColor;
				}

				this._isSelected = value;
			}
		}

		/// <summary>
		/// Backing delegate for the explicit event accessors, so the class can test it for null and
		/// invoke it directly when the tile is selected.
		/// </summary>
		private Action<AssetButton> _buttonPressed = null;
		public event Action<AssetButton> ButtonPressed
		{
			add { this._buttonPressed += value; }
			remove { this._buttonPressed -= value; }
		}

		public BaseElement Element { get; private set; }
		/// <summary>
		/// ElementType and ID read through Element, which only the element constructor sets; a
		/// button built with the parameterless constructor has a null Element.
		/// </summary>
		public ElementType ElementType { get { return this.Element.Type; } }
		public Int32 ID { get { return this.Element.ID; } }

		#region Properties

		[Category("Asset Options")]
		public SolidColorBrush HoverColor
		{
			get { return (SolidColorBrush)GetValue(HoverColorProperty); }
            set { SetValue(HoverColorProperty, value); }
		}

		[Category("Asset Options")]
		public SolidColorBrush SelectedColor
		{
			get { return (SolidColorBrush)GetValue(SelectedColorProperty); }
            set { SetValue(SelectedColorProperty, value); }
		}

		[Category("Asset Options")]
		public SolidColorBrush UnSelectedColor
		{
			get { return (SolidColorBrush)GetValue(UnSelectedColorProperty); }
            set { SetValue(UnSelectedColorProperty, value); }
		}

		[Category("Asset Options")]
		public ImageSource ButtonImage
		{
			get { return (ImageSource)GetValue(ButtonImageProperty); }
            set { SetValue(ButtonImageProperty, value); }
		}

		[Category("Asset Options")]
		public Thickness ButtonMargin
		{
			get { return (Thickness)GetValue(ButtonMarginProperty); }
            set { SetValue(ButtonMarginProperty, value); }
		}
		#endregion

		#region Register Properties

		public static readonly DependencyProperty HoverColorProperty =
			DependencyProperty.Register("HoverColor", typeof(SolidColorBrush), typeof(AssetButton));

		public static readonly DependencyProperty SelectedColorProperty =
			DependencyProperty.Register("SelectedColor", typeof(SolidColorBrush), typeof(AssetButton));

		public static readonly DependencyProperty UnSelectedColorProperty =
			DependencyProperty.Register("UnSelectedColor", typeof(SolidColorBrush), typeof(AssetButton));

		public static readonly DependencyProperty ButtonImageProperty =
			DependencyProperty.Register("ButtonImage", typeof(ImageSource), typeof(AssetButton));

		public static readonly DependencyProperty ButtonMarginProperty =
			DependencyProperty.Register("ButtonMargin", typeof(Thickness), typeof(AssetButton));

		#endregion

		/// <summary>
		/// Parameterless constructor, used where XAML creates the control; it leaves Element unset.
		/// </summary>
		public AssetButton()
		{
			InitializeComponent();
		}

		public AssetButton(BaseElement element)
		{
			InitializeComponent();

			this.Element = element;
			// Copies the element's image into the ButtonImage dependency property so the XAML
			// template can show it.
			this.ButtonImage = element.ImageSource;
		}

		protected override void OnMouseEnter(MouseEventArgs e)
		{
			base.OnMouseEnter(e);

			if (!this.IsSelected)
			{
				this.Background = this.HoverColor;
			}
		}

		protected override void OnMouseLeave(MouseEventArgs e)
		{
			base.OnMouseLeave(e);

			if (!this.IsSelected)
			{
				this.Background = this.UnSelectedColor;
			}
		}

		protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
		{
			base.OnMouseLeftButtonUp(e);

			// A release on a button that is already selected does nothing, so ButtonPressed fires
			// once per selection until outside code sets IsSelected back to false.
			if (!this.IsSelected)
			{
				this.IsSelected = true;
				this.Background = this.SelectedColor;

				if (this._buttonPressed != null)
				{
					this._buttonPressed(this);
				}
			}
		}
	}
}
