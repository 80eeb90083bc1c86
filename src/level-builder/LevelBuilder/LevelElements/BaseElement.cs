/*
 * Base for each placeable level element. It holds the asset id, the element type, the grid cell
 * and an image loaded from a file under the application's Data folder. Subclasses use the first
 * constructor for a new asset and the copy constructor for another instance that shares the same
 * URI and image, and they override WriteToXml to emit their own node.
 */
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Xml;

namespace LevelBuilder.LevelElements
{
	public class BaseElement
	{
		public Int32 ID { get; private set; }
		public BitmapImage ImageSource { get; protected set; }
		public Point CellPosition { get; set; }
		public Uri FileUri { get; private set; }
		public ElementType Type { get; private set; }

		public BaseElement(ElementType type, Int32 id, String file)
		{
			this.ID = id;
			this.Type = type;
			// Type must already be set here, because GetFileUri builds the folder name from it.
			this.FileUri = this.GetFileUri(file);
			this.ImageSource = new BitmapImage(this.FileUri);
		}

		protected Uri GetFileUri(String file)
		{
			// Cuts the entry executable's path at the last backslash to get its directory, then
			// appends Data, the type name plus "s", and the file. For a Block and the file a.png
			// this gives <dir>\Data\Blocks\a.png.
			String path = Assembly.GetEntryAssembly().Location;
			Int32 index = path.LastIndexOf("\\");
			path = path.Remove(index);
			return new Uri(String.Format("{0}\\Data\\{1}s\\{2}", path, Enum.GetName(typeof(ElementType), this.Type), file), UriKind.Absolute);
		}

		public BaseElement(BaseElement element)
		{
			this.Type = element.Type;
			this.ID = element.ID;
			this.FileUri = element.FileUri;
			// The copy shares the source's BitmapImage object; CellPosition is not copied, so it
			// starts at the default point.
			this.ImageSource = element.ImageSource;
		}

		public virtual void WriteToXml(ref XmlElement rootNode)
		{

		}

		public override String ToString()
		{
			return Enum.GetName(typeof(ElementType), this.Type);
		}
	}
}
