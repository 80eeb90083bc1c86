// Stand-in for VampirePuzzle.exe, the game that LevelBuilder's Run button (F5) starts with the level file.
// It is not the game: it reads the level that MainWindow.WriteToXml writes, prints what it holds and waits for Enter.
using System;
using System.Xml;

namespace VampirePuzzle
{
	class Program
	{
		static Int32 Main(String[] args)
		{
			try
			{
				if (args.Length == 0)
				{
					throw new ArgumentException("no level file given");
				}

				XmlDocument doc = new XmlDocument();
				doc.Load(args[0]);
				XmlElement root = GetChild(doc, "GridElements");

				foreach (String player in new String[] { "PlayerStart", "PlayerFinish" })
				{
					XmlElement cell = GetChild(root, player);
					Console.WriteLine("{0}: Col {1}, Row {2}", player, cell.GetAttribute("Col"), cell.GetAttribute("Row"));
				}

				foreach (String list in new String[] { "Blocks", "Props", "Triggers", "Receivers" })
				{
					Console.WriteLine("{0}: {1}", list, GetChild(root, list).ChildNodes.Count);
				}
			}
			catch (Exception e)
			{
				Console.WriteLine("Cannot read the level: {0}", e.Message);
				return 1;
			}

			Console.WriteLine("Press Enter to exit.");
			Console.ReadLine();
			return 0;
		}

		private static XmlElement GetChild(XmlNode parent, String name)
		{
			XmlElement child = parent[name];
			if (child == null)
			{
				throw new FormatException(String.Format("<{0}> not found", name));
			}
			return child;
		}
	}
}
