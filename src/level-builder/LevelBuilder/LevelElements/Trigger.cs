/*
 * A switchable element with on and off images and a list of the receivers it controls. Changing
 * its state flips each linked receiver. When saved, it writes its state and flip time plus one
 * LinkedReceiver child per receiver, holding that receiver's ReceiverId. SetStateAssets must run
 * before Switch or SetTriggerState, because they choose between the images it loads.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Media.Imaging;
using System.Xml;

namespace LevelBuilder.LevelElements
{
	public class Trigger : BaseElement
	{
		private Uri _assetOn;
		private Uri _assetOff;
		private BitmapImage _imageOn;
		private BitmapImage _imageOff;

		public Boolean IsOn { get; private set; }
		public Single FlipTime { get; set; }
		/// <summary>
		/// Receivers are held by reference, so toggling acts on the same objects that are placed in
		/// the level.
		/// </summary>
		public List<Receiver> LinkedReceivers { get; set; }

		public Trigger(Int32 id, String file)
			: base(ElementType.Trigger, id, file)
		{
			this.LinkedReceivers = new List<Receiver>();
			this.FlipTime = 0.0f;
		}
		/// <summary>
		/// A copy shares the images but starts with no linked receivers, IsOn false and FlipTime 0.
		/// </summary>
		public Trigger(Trigger trigger)
			: base(trigger)
		{
			this._assetOff = trigger._assetOff;
			this._assetOn = trigger._assetOn;
			this._imageOn = trigger._imageOn;
			this._imageOff = trigger._imageOff;

			this.LinkedReceivers = new List<Receiver>();
		}

		/// <summary>
		/// The constructor's file is the off image and fileOn is the on image; both are loaded
		/// fresh here and the trigger starts out showing the off image.
		/// </summary>
		public void SetStateAssets(string fileOn)
		{
			this._assetOff = this.FileUri;
			this._assetOn = this.GetFileUri(fileOn);
			this._imageOn = new BitmapImage(this._assetOn);
			this._imageOff = new BitmapImage(this._assetOff);
			this.ImageSource = this._imageOff;
		}

		public void Switch()
		{
			this.SetTriggerState(!this.IsOn);
		}

		public void SetTriggerState(Boolean on)
		{
			this.IsOn = on;
			this.ImageSource = this.IsOn ? this._imageOn : this._imageOff;

			// Each receiver flips its own state instead of taking the trigger's value, so a
			// receiver that starts open closes when the trigger turns on. Calling this with the
			// current state still flips them all.
			this.LinkedReceivers.ForEach(rec => rec.SwitchState());
		}
		
		public override void WriteToXml(ref XmlElement rootNode)
		{
			base.WriteToXml(ref rootNode);

			XmlDocument doc = rootNode.OwnerDocument;
			XmlElement elem = doc.CreateElement("Trigger");

			elem.SetAttribute("AssetId", this.ID.ToString(CultureInfo.InvariantCulture));
			elem.SetAttribute("Col", this.CellPosition.X.ToString(CultureInfo.InvariantCulture));
			elem.SetAttribute("Row", this.CellPosition.Y.ToString(CultureInfo.InvariantCulture));
			elem.SetAttribute("IsOn", this.IsOn.ToString(CultureInfo.InvariantCulture));
			elem.SetAttribute("FlipTime", this.FlipTime.ToString(CultureInfo.InvariantCulture));
			
			foreach (Receiver rec in this.LinkedReceivers)
			{
				XmlElement linkElem = doc.CreateElement("LinkedReceiver");
				// Reading ReceiverId assigns the receiver's id if it is unset and then caches it,
				// so the Receiver node written later carries the same number.
				linkElem.InnerText = rec.ReceiverId.ToString(CultureInfo.InvariantCulture);
				elem.AppendChild(linkElem);
			}

			rootNode.AppendChild(elem);
		}
	}
}
