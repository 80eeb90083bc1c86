/*
 * A panel that shows and edits the settings of one selected level element and signals edits
 * through PropertyChanged. SetElement hides every control, then shows and fills only the ones that
 * fit the element's type. While the pick button's PickingReceivers flag is on, AddOrRemoveReceiver
 * links or unlinks receivers on the current trigger. Checkbox changes write the on or open state
 * back to the element. The flip time is written when Enter is pressed in its text box.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using LevelBuilder.LevelElements;
using Trigger = LevelBuilder.LevelElements.Trigger;

namespace LevelBuilder
{
	/// <summary>
	/// Interaction logic for ElementProperties.xaml
	/// </summary>
	public partial class ElementProperties : UserControl
	{
		private Action _propertyChanged = null;
		public event Action PropertyChanged
		{
			add { this._propertyChanged += value; }
			remove { this._propertyChanged -= value; }
		}

		public bool PickingReceivers { get; set; }
		public BaseElement CurrentElement { get; set; }


		public ElementProperties()
		{
			InitializeComponent();
			// Checked and Unchecked both go to one handler, which receives the new value.
			this.chbxIsOn.Checked += (o, e) => this.chbxIsOn_ValueChanged(true);
			this.chbxIsOn.Unchecked += (o, e) => this.chbxIsOn_ValueChanged(false);
		}

		private void chbxIsOn_ValueChanged(Boolean value)
		{
			// Only a Trigger or a Receiver has a state to write. For any other element type,
			// PropertyChanged is still raised.
			if (this.CurrentElement != null)
			{
				if (this.CurrentElement is Trigger)
				{
					(this.CurrentElement as Trigger).SetTriggerState(value);
				}
				else if (this.CurrentElement is Receiver)
				{
					(this.CurrentElement as Receiver).SetState(value);
				}

				if (this._propertyChanged != null)
				{
					this._propertyChanged();
				}
			}
		}

		/// <summary>
		/// The flag is flipped at the end, so the branch reads the old state. Starting to pick
		/// disables the state and flip-time controls and raises PropertyChanged. Stopping only
		/// enables them again.
		/// </summary>
		private void btnPickReceivers_Click(object sender, RoutedEventArgs e)
		{
			if (this.PickingReceivers)
			{
				this.btnPickReceivers.Content = "Pick Receivers";
                this.chbxIsOn.IsEnabled = true;
                this.lblFlipTime.IsEnabled = true;
                this.txtFlipTime.IsEnabled = true;
            }
			else
			{
				this.btnPickReceivers.Content = "Stop";
                this.chbxIsOn.IsEnabled = false;
                this.lblFlipTime.IsEnabled = false;
                this.txtFlipTime.IsEnabled = false;

                if (this._propertyChanged != null)
				{
					this._propertyChanged();
				}
			}

			this.PickingReceivers = !this.PickingReceivers;
		}

		public void SetElement(BaseElement element)
		{
			// Clearing the element here and restoring it at the end mutes the checkbox handler
			// while IsChecked is set below. Otherwise, loading an element would write its state
			// back and raise PropertyChanged.
			this.CurrentElement = null;

			this.lblNoProps.Visibility = Visibility.Hidden;
			this.chbxIsOn.Visibility = Visibility.Hidden;
			this.btnPickReceivers.Visibility = Visibility.Hidden;
			this.txtFlipTime.Visibility = Visibility.Hidden;
			this.lblFlipTime.Visibility = Visibility.Hidden;

			// Block, Prop and Player show only the no-properties label. A Receiver shows only the
			// checkbox, labelled OPEN. Any type not listed leaves every control hidden.
			switch (element.Type)
			{
				case ElementType.Block:
					this.lblNoProps.Visibility = Visibility.Visible;
					break;
				case ElementType.Prop:
					this.lblNoProps.Visibility = Visibility.Visible;
					break;
				case ElementType.Player:
					this.lblNoProps.Visibility = Visibility.Visible;
					break;
				case ElementType.Trigger:
					this.chbxIsOn.Visibility = Visibility.Visible;
					this.btnPickReceivers.Visibility = Visibility.Visible;
					this.chbxIsOn.Content = "ON";
					this.chbxIsOn.IsChecked = (element as Trigger).IsOn;
					this.lblFlipTime.Visibility = Visibility.Visible;
					this.txtFlipTime.Visibility = Visibility.Visible;
					this.txtFlipTime.Text = (element as Trigger).FlipTime.ToString(CultureInfo.InvariantCulture);
					break;
				case ElementType.Receiver:
					this.chbxIsOn.Visibility = Visibility.Visible;
					this.chbxIsOn.Content = "OPEN";
					this.chbxIsOn.IsChecked = (element as Receiver).IsOpen;
					break;
			}

			this.CurrentElement = element;
		}

		/// <summary>
		/// Acts as a toggle because Remove returns true only when the receiver was already linked.
		/// Picking the same receiver twice leaves the list unchanged. The method does nothing
		/// unless the current element is a Trigger, and it does not check PickingReceivers.
		/// </summary>
		public void AddOrRemoveReceiver(Receiver receiver)
		{
			if (this.CurrentElement != null && this.CurrentElement is Trigger)
			{
				if ((this.CurrentElement as Trigger).LinkedReceivers.Remove(receiver))
				{
					return;
				}
				(this.CurrentElement as Trigger).LinkedReceivers.Add(receiver);
			}
		}

		/// <summary>
		/// Text is parsed only on Enter, using the invariant culture. "1.5" sets FlipTime to 1.5.
		/// "1,5" fails to parse, and the box is reset to the current value.
		/// </summary>
		private void txtFlipTime_KeyUp(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.Enter)
			{
				float time = 0;
				if(float.TryParse(this.txtFlipTime.Text, NumberStyles.Float, CultureInfo.InvariantCulture, out time))
				{
					(this.CurrentElement as Trigger).FlipTime = time;
				}
				else
				{
					this.txtFlipTime.Text = (this.CurrentElement as Trigger).FlipTime.ToString(CultureInfo.InvariantCulture);
				}
			}
		}
	}
}
