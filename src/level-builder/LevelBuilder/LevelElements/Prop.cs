/*
 * A prop placed on the grid: it has no state of its own and saves itself as a Prop node with its
 * asset id, column and row.
 */
using System;
using System.Globalization;
using System.Xml;

namespace LevelBuilder.LevelElements
{
	class Prop : BaseElement
	{
		public Prop(Int32 id, String file)
			: base(ElementType.Prop, id, file)
		{
			
		}

		public Prop(Prop prop)
			: base(prop) 
		{

		}

		public override void WriteToXml(ref XmlElement rootNode)
		{
			base.WriteToXml(ref rootNode);

			XmlDocument doc = rootNode.OwnerDocument;
			XmlElement elem = doc.CreateElement("Prop");

			// X goes to Col and Y to Row, both in the invariant culture so the saved file does not
			// depend on the machine's locale.
			elem.SetAttribute("AssetId", this.ID.ToString(CultureInfo.InvariantCulture));
			elem.SetAttribute("Col", this.CellPosition.X.ToString(CultureInfo.InvariantCulture));
			elem.SetAttribute("Row", this.CellPosition.Y.ToString(CultureInfo.InvariantCulture));

			rootNode.AppendChild(elem);
		}
	}
}
