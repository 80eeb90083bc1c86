/*
 * A plain grid block: it adds no state to BaseElement and saves itself as a Block node with its
 * asset id and the column and row of its cell.
 */
using System;
using System.Globalization;
using System.Xml;

namespace LevelBuilder.LevelElements
{
	class Block : BaseElement
	{
		public Block(Int32 id, String file)
			: base(ElementType.Block, id, file)
		{

		}

		public Block(Block block)
			: base(block)
		{
		}

		public override void WriteToXml(ref XmlElement rootNode)
		{
			base.WriteToXml(ref rootNode);

			XmlDocument doc = rootNode.OwnerDocument;
			XmlElement elem = doc.CreateElement("Block");

			// Col is the cell X and Row the cell Y, both formatted with the invariant culture so
			// the output is the same on any locale.
			elem.SetAttribute("AssetId", this.ID.ToString(CultureInfo.InvariantCulture));
			elem.SetAttribute("Col", this.CellPosition.X.ToString(CultureInfo.InvariantCulture));
			elem.SetAttribute("Row", this.CellPosition.Y.ToString(CultureInfo.InvariantCulture));

			rootNode.AppendChild(elem);
		}
	}
}
