/*
 * A level element with open and closed images that triggers toggle. It also has a sequential
 * ReceiverId that links triggers to it in the saved XML. The id comes lazily from a static counter
 * the first time it is read, so ResetCounter followed by ResetReceiverId on each receiver
 * renumbers them from zero in the order they are read. SetStateAssets must run before SetState or
 * SwitchState, because those choose between the two images it loads.
 */
using System;
using System.Globalization;
using System.Windows.Media.Imaging;
using System.Xml;

namespace LevelBuilder.LevelElements
{
	public class Receiver : BaseElement
	{
		private Uri _assetOpen;
		private Uri _assetClosed;
		private BitmapImage _imageOpen;
		private BitmapImage _imageClosed;
		/// <summary>
		/// Shared by all receivers; it holds the next id to hand out.
		/// </summary>
		private static Int32 _receiverIdCounter;

		public Boolean IsOpen { get; set; }
		public Int32 ReceiverId
		{
			get
			{
				// -1 marks an unassigned id. For example, after ResetCounter the first two
				// receivers read get 0 and 1, and each keeps its number on later reads.
				if (this._receiverId < 0)
				{
					// assign a new Id
					this._receiverId = _receiverIdCounter;
					_receiverIdCounter++;
				}

				return this._receiverId;
			}
		}
		private Int32 _receiverId = -1;

		public Receiver(Int32 id, String file)
			: base(ElementType.Receiver, id, file)
		{
		}

		public void ResetReceiverId()
		{
			this._receiverId = -1;
		}

		public static void ResetCounter()
		{
			_receiverIdCounter = 0;
		}

		/// <summary>
		/// With the default receiverId of -1, the copy draws a fresh id the first time it is read;
		/// passing an id keeps that id. IsOpen is not copied and starts false.
		/// </summary>
		public Receiver(Receiver receiver, Int32 receiverId = -1)
			: base(receiver)
		{
			this._receiverId = receiverId;

			this._assetClosed = receiver._assetClosed;
			this._assetOpen = receiver._assetOpen;
			this._imageOpen = receiver._imageOpen;
			this._imageClosed = receiver._imageClosed;
		}

		/// <summary>
		/// The file given to the constructor is the closed image and fileOpen is the open image,
		/// found in the same Data folder; the receiver starts out showing the closed image.
		/// </summary>
		public void SetStateAssets(string fileOpen)
		{
			this._assetOpen = this.GetFileUri(fileOpen);
			this._assetClosed = this.FileUri;

			this._imageOpen = new BitmapImage(this._assetOpen);
			this._imageClosed = this.ImageSource;

			this.ImageSource = this._imageClosed;
		}

		public void SwitchState()
		{
			this.SetState(!this.IsOpen);
		}

		public void SetState(Boolean open)
		{
			this.IsOpen = open;
			this.ImageSource = this.IsOpen ? this._imageOpen : this._imageClosed;
		}

		public override void WriteToXml(ref XmlElement rootNode)
		{
			base.WriteToXml(ref rootNode);

			XmlDocument doc = rootNode.OwnerDocument;
			XmlElement elem = doc.CreateElement("Receiver");

			elem.SetAttribute("AssetId", this.ID.ToString(CultureInfo.InvariantCulture));
			elem.SetAttribute("Col", this.CellPosition.X.ToString(CultureInfo.InvariantCulture));
			elem.SetAttribute("Row", this.CellPosition.Y.ToString(CultureInfo.InvariantCulture));
			elem.SetAttribute("IsOpen", this.IsOpen.ToString(CultureInfo.InvariantCulture));
			// If nothing has read ReceiverId yet, reading it here assigns the next number from the
			// counter.
			elem.SetAttribute("ReceiverId", this.ReceiverId.ToString(CultureInfo.InvariantCulture));

			rootNode.AppendChild(elem);
		}
	}
}
