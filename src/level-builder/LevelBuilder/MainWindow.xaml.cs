/*
 * Runs the editor window for a grid-based level. It loads a palette of preset blocks, props,
 * triggers and receivers from Data\ToolAssets.xml. The user places copies of them with the mouse
 * on a 1280x720 design grid, and the layout is saved or loaded as GridElements XML. Each placed
 * element is held twice: as an object in _elementsList and as a type marker in _elementMatrix, and
 * every add, move or removal updates both so that clicks and rendering agree. Mouse handlers turn
 * pixel positions into cells through GetCellDimension, act according to the canvas mode flags, and
 * ask the canvas to redraw, which calls back into gameCanvas_OnRender.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Linq;
using System.Xml;
using LevelBuilder.LevelElements;
using Trigger = LevelBuilder.LevelElements.Trigger;
using System.Globalization;
using Microsoft.Win32;
using System.Diagnostics;

namespace LevelBuilder
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        #region Constants

        /// <summary>
        /// Cell edge length in design units; every pixel-to-cell conversion scales this by the
        /// canvas size relative to GRID_WIDTH and GRID_HEIGHT.
        /// </summary>
        private const int GRIDCELL_SIZE = 48;

        /// <summary>
        /// Design resolution the grid is laid out in; the canvas is kept at this aspect ratio and
        /// scaled to fit.
        /// </summary>
        private const double GRID_WIDTH = 1280;
        private const double GRID_HEIGHT = 720;

        /// <summary>
        /// Uniform spacing applied around each palette button.
        /// </summary>
        private const double ASSET_MARGIN = 3;

        /// <summary>
        /// Set once in the constructor from the constants above. 720/48 gives exactly 15 rows,
        /// while 1280/48 is about 26.67, which rounds up to 27 columns so the partial last column
        /// still has a cell.
        /// </summary>
        private static int GRID_ROWS;
        private static int GRID_COLS;
        private static double GAME_ASPECTRATIO;
        #endregion

        #region Fields

        /// <summary>
        /// Semi-transparent (alpha 125) pens and brushes for grid lines, hover highlight,
        /// remove-mode highlight, the selected-cell outline and linked-receiver markers.
        /// </summary>
        private Pen _gridLinePen = new Pen(new SolidColorBrush(Color.FromArgb(125,125,125,125)),1.0);
        private Brush _gridSelectBrush = new SolidColorBrush(Color.FromArgb(125,255,255,255));
        private Brush _gridRemoveBrush = new SolidColorBrush(Color.FromArgb(125,255, 0, 0));

        private Pen _gridSelectPen = new Pen(new SolidColorBrush(Color.FromArgb(125,255, 0, 0)),2.0);
        private Brush _gridPickReceiver = new SolidColorBrush(Color.FromArgb(125,255,255,0));
        private Pen _gridReceiversPen = new Pen(new SolidColorBrush(Color.FromArgb(125,255,255,0)),2.0);

        /// <summary>
        /// Palette templates per element type, indexed by the id read from ToolAssets.xml. Placed
        /// and loaded elements are copies built from these, so a level can only reference an
        /// AssetId that has a filled slot here.
        /// </summary>
        private Dictionary<ElementType,BaseElement[]> _presetElements = new Dictionary<ElementType,BaseElement[]>();

        /// <summary>
        /// Placed elements per type. It holds only the four placeable types, so indexing it with
        /// ElementType.Player would throw.
        /// </summary>
        private Dictionary<ElementType, List<BaseElement>> _elementsList = new Dictionary<ElementType,List<BaseElement>>();
        /// <summary>
        /// Occupancy grid indexed [col][row], holding the type in each cell or null when empty.
        /// Player marks the start and finish cells, which have no entry in _elementsList.
        /// </summary>
        private ElementType?[][] _elementMatrix;

        private SolidColorBrush _assetHoverColor = new SolidColorBrush(Colors.Orange);
        private SolidColorBrush _assetSelectedColor = new SolidColorBrush(Colors.Magenta);
        private SolidColorBrush _assetUnselectedColor = new SolidColorBrush(Colors.LightGray);

        /// <summary>
        /// Palette button whose element a left click places; while null, clicks on empty cells only
        /// highlight.
        /// </summary>
        private AssetButton _currentSelectedAsset;

        private ImageSource _playerStartImage;
        private ImageSource _playerFinishImage;

        /// <summary>
        /// Start and finish positions in cell coordinates (X is the column, Y is the row), reset to
        /// the two top-left cells by ClearCanvas.
        /// </summary>
        private Point _playerStart = new Point(0,0);
        private Point _playerFinish = new Point(1,0);
        #endregion

        /// <summary>
        /// Order matters here. Grid sizes must be known before the matrix is allocated, and
        /// ClearCanvas runs before InitializeComponent, which is why ClearCanvas checks gameCanvas
        /// for null. LoadAssets needs the wrap panels that InitializeComponent creates.
        /// </summary>
        public MainWindow()
        {
            GRID_ROWS = (int)Math.Ceiling(GRID_HEIGHT / GRIDCELL_SIZE);
            GRID_COLS = (int)Math.Ceiling(GRID_WIDTH / GRIDCELL_SIZE);
            GAME_ASPECTRATIO = GRID_WIDTH / GRID_HEIGHT;
             
            // Empty placeholder arrays so the keys exist; LoadAssets replaces each one with an
            // array sized to the number of XML entries.
            _presetElements.Add(ElementType.Block, new Block[] { });
            _presetElements.Add(ElementType.Prop, new Prop[] { });
            _presetElements.Add(ElementType.Trigger, new Trigger[] { });
            _presetElements.Add(ElementType.Receiver, new Receiver[] {});

            _elementsList.Add(ElementType.Block, new List<BaseElement>());
            _elementsList.Add(ElementType.Prop, new List<BaseElement>());
            _elementsList.Add(ElementType.Trigger, new List<BaseElement>());
            _elementsList.Add(ElementType.Receiver, new List<BaseElement>());

            // Only the outer column array is allocated here; ClearCanvas creates each column of
            // GRID_ROWS cells.
            _elementMatrix = new ElementType?[GRID_COLS][];

            ClearCanvas();

            InitializeComponent();

            LoadAssets();

            gameCanvas.OnRenderCanvas += new Action<DrawingContext>(gameCanvas_OnRender);
            gameCanvas.OnLeftMouseClick += new Action<MouseButtonEventArgs>(gameCanvas_LeftMouseUp);
            gameCanvas.OnRightMouseClick += new Action<MouseButtonEventArgs>(gameCanvas_RightMouseUp);

            this.tabAssets.Visibility = Visibility.Visible;
            // Edits made in the properties panel change how elements are drawn, so each change
            // forces a repaint.
            this.ElementProperties.PropertyChanged+=() =>
            {
                this.gameCanvas.InvalidateVisual();
            };

            // Icons drawn at the start and finish cells, and as the hover preview while those
            // positions are being chosen.
            _playerStartImage = new BitmapImage(new Uri("pack://application:,,,/LevelBuilder;component/Resources/PlayerStart.png"));
            _playerFinishImage = new BitmapImage(new Uri("pack://application:,,,/LevelBuilder;component/Resources/PlayerFinish.png"));
        }

        /// <summary>
        /// Reads the palette from ToolAssets.xml section by section, creating one template and one
        /// palette button per entry. Any invalid entry or parse exception shows an error and closes
        /// the window, because placement and loading index these arrays by id and expect every slot
        /// to be filled.
        /// </summary>
        private void LoadAssets()
        {
            // A missing file is reported here, and the Load call below then fails into the catch,
            // which closes the window.
            if (!File.Exists(@"Data\ToolAssets.xml"))
                ShowError("Data/ToolAssets.xml not found!");
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(@"Data\ToolAssets.xml");
                XmlElement xmlDocRef = doc["ToolAssets"];

                XmlElement blocks = xmlDocRef["Blocks"];
                // The array is sized before the loop so ReadBaseElements can bound-check ids. With
                // three Block children, for example, the ids must be exactly 0, 1 and 2, each used
                // once.
                _presetElements[ElementType.Block] = new Block[blocks.ChildNodes.Count];
                foreach (XmlElement block in blocks.ChildNodes)
                {
                    Block blockElement = ReadBaseElements(ElementType.Block, block) as Block;
                    if (blockElement == null)
                    { this.Close(); return; }
                    _presetElements[ElementType.Block][blockElement.ID] = blockElement;
                    BlockWrapPanel.Children.Add(CreateAssetButton(blockElement));
                }

                XmlElement triggers = xmlDocRef["Triggers"];
                _presetElements[ElementType.Trigger] = new Trigger[triggers.ChildNodes.Count];
                foreach (XmlElement trigger in triggers.ChildNodes)
                {
                    Trigger triggerElement = ReadBaseElements(ElementType.Trigger, trigger) as Trigger;
                    
                    // Triggers carry a second image for their on state, stored under
                    // Data\Triggers. This file is checked even when ReadBaseElements already
                    // failed, and either failure ends loading.
                    string assetOnName = trigger.GetAttribute("assetOnName");
                    if (!File.Exists(@"Data\Triggers\" + assetOnName))
                    { 
                        ShowError("<Trigger> asset file not found!\nAssetFile: Data\\Triggers\\{0}", assetOnName);
                        triggerElement = null; 
                    }

                    if (triggerElement == null)
                    { this.Close(); return; }

                    triggerElement.SetStateAssets(assetOnName);
                    _presetElements[ElementType.Trigger][triggerElement.ID] = triggerElement;

                    TriggerWrapPanel.Children.Add(CreateAssetButton(triggerElement));
                }

                XmlElement receivers = xmlDocRef["Receivers"];
                _presetElements[ElementType.Receiver] = new Receiver[receivers.ChildNodes.Count];
                foreach (XmlElement receiver in receivers.ChildNodes)
                {
                    Receiver receiverElement = ReadBaseElements(ElementType.Receiver, receiver) as Receiver;

                    // Receivers likewise need an open-state image in Data\Receivers before
                    // SetStateAssets is called.
                    string assetOpenName = receiver.GetAttribute("assetOpenName");
                    if (!File.Exists(@"Data\Receivers\" + assetOpenName))
                    {
                        ShowError("<Receiver> asset file not found!\nAssetFile: Data\\Receivers\\{0}", assetOpenName);
                        receiverElement = null;
                    }

                    if (receiverElement == null)
                    { this.Close(); return; }

                    receiverElement.SetStateAssets(assetOpenName);
                    _presetElements[ElementType.Receiver][receiverElement.ID] = receiverElement;

                    ReceiverWrapPanel.Children.Add(CreateAssetButton(receiverElement));
                }

                XmlElement props = xmlDocRef["Props"];
                _presetElements[ElementType.Prop] = new Prop[props.ChildNodes.Count];
                foreach (XmlElement prop in props.ChildNodes)
                {
                    Prop propElement = ReadBaseElements(ElementType.Prop, prop) as Prop;

                    if (propElement == null)
                    { this.Close(); return; }

                    _presetElements[ElementType.Prop][propElement.ID] = propElement;
                    PropWrapPanel.Children.Add(CreateAssetButton(propElement));
                }
            }
            catch (Exception e)
            {
                // Reached on XML syntax errors, on a missing section (a null section element
                // throws on ChildNodes), and on child nodes that are not elements, since the
                // foreach casts each node to XmlElement.
                ShowError("Exception occured while parsing ToolAssets.xml\n\n{0}", e.Message);
                this.Close();
            }
            
        }

        /// <summary>
        /// Validates one palette entry and builds its template. The tag must equal the enum name
        /// (for example Block), and the id must parse as an int within [0, array length - 1] and
        /// not already be taken. The file Data\&lt;Type&gt;s\&lt;assetName&gt; must also exist. On
        /// any failure it shows an error and returns null, which the callers treat as fatal.
        /// </summary>
        private BaseElement ReadBaseElements(ElementType type, XmlElement xmlElement)
        {
            string typeStr = Enum.GetName(typeof(ElementType), type);
            if (!xmlElement.Name.Equals(typeStr))
            {
                ShowError("Invalid Xml <Blocks> node found!\nInvalid Name: {0}", xmlElement.Name);
                return null;
            }

            string id = xmlElement.GetAttribute("id");
            int Id = 0;
            if (!int.TryParse(id,out Id))
            {
                ShowError("Invalid <{0}> id found!\nInvalid Id: {1}", typeStr, id);
                return null;
            }

            // Example: with 4 Prop entries, id 4 fails here and the message gives the range 0 - 3.
            if (Id < 0 || Id >= _presetElements[type].Length)
            {
                ShowError("<{0}> id is of out bounds!\nInvalid Id: {1} (Range: [0 - {2}]", typeStr, id, _presetElements[type].Length-1);
                return null;
            }

            // A filled slot means an earlier entry used the same id.
            if (_presetElements[type][Id] != null)
            {
                ShowError("<{0}> id already taken!\nDuplicate Id's: {1}", typeStr, id);
                return null;
            }

            string assetName = xmlElement.GetAttribute("assetName");
            // The folder is the type name plus "s", so a Trigger asset is looked up under
            // Data\Triggers.
            if (!File.Exists(@"Data\" + typeStr + @"s\" + assetName))
            {
                ShowError("<{0}> asset file not found!\nAssetFile: Data\\{1}s\\{2}", typeStr, typeStr, assetName);
                return null;
            }

            switch (type)
            {
                case ElementType.Block:
                    return new Block(Id, assetName);
                case ElementType.Trigger:
                    return new Trigger(Id, assetName);
                case ElementType.Prop:
                    return new Prop(Id, assetName);
                case ElementType.Receiver:
                    return new Receiver(Id, assetName);
                default:
                    return null;
            }
        }

        /// <summary>
        /// Wraps a template in a palette button with the shared colours and routes its press to
        /// AssetButton_Pressed, which tracks the single selection.
        /// </summary>
        private AssetButton CreateAssetButton(BaseElement element)
        {
            AssetButton btn = new AssetButton(element);
            btn.ButtonPressed += new Action<AssetButton>(AssetButton_Pressed);
            btn.ButtonMargin = new Thickness(ASSET_MARGIN);
            btn.HoverColor = _assetHoverColor;
            btn.SelectedColor = _assetSelectedColor;
            btn.UnSelectedColor = _assetUnselectedColor;
            return btn;
        }

        private void ShowError(string msg)
        {
            MessageBox.Show(msg, "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
        }

        /// <summary>
        /// Formats with string.Format, so braces in the message text must be placeholders or
        /// escaped.
        /// </summary>
        private void ShowError(string msg, params object[] args)
        {
            ShowError(string.Format(msg, args));
        }

        /// <summary>
        /// Serializes the level to GridElements XML. PlayerFinish and PlayerStart are written as
        /// Col/Row attributes, followed by one container per element type whose name is the type
        /// plus "s"; each element writes its own child into that container. If anything fails, it
        /// shows the exception message and returns false. showMsg is turned off for the temporary
        /// file used by Run.
        /// </summary>
        private bool WriteToXml(string filePath, bool showMsg = true)
        {
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.AppendChild(doc.CreateXmlDeclaration("1.0", "UTF-8", null));

                XmlElement root = doc.CreateElement("GridElements");
                doc.AppendChild(root);
                
                XmlElement finish = doc.CreateElement("PlayerFinish");
                // Invariant culture keeps the number formatting independent of the machine's
                // locale, so the file reads back the same everywhere.
                finish.SetAttribute("Col", _playerFinish.X.ToString(CultureInfo.InvariantCulture));
                finish.SetAttribute("Row", _playerFinish.Y.ToString(CultureInfo.InvariantCulture));
                root.AppendChild(finish);

                XmlElement start = doc.CreateElement("PlayerStart");
                start.SetAttribute("Col", _playerStart.X.ToString(CultureInfo.InvariantCulture));
                start.SetAttribute("Row", _playerStart.Y.ToString(CultureInfo.InvariantCulture));
                root.AppendChild(start);

                // Receiver numbering is reset, both on the class and on each placed receiver,
                // before any element writes. Triggers save their links as receiver ids, and the
                // loader matches those ids against each receiver's ReceiverId attribute.
                Receiver.ResetCounter();

                _elementsList[ElementType.Receiver].ForEach((el) => (el as Receiver).ResetReceiverId());
                
                foreach (KeyValuePair<ElementType, List<BaseElement>> pair in _elementsList)
                {
                    // These names must match what LoadFromXml looks up: Block becomes Blocks,
                    // Trigger becomes Triggers.
                    XmlElement arrayRoot = doc.CreateElement(pair.Key +"s");
                    root.AppendChild(arrayRoot);

                    foreach (BaseElement element in pair.Value)
                    {
                        element.WriteToXml(ref arrayRoot);
                    }
                }

                doc.Save(filePath);
            }
            catch (Exception e)
            {
                ShowError("Error while saving to XML...\nException: {0}", e.Message);
                return false;
            }
            if(showMsg)
                MessageBox.Show("Level Saved!","Have Fun!",MessageBoxButton.OK);
            return true;
        }

        /// <summary>
        /// Returns the editor to an empty level. It clears all element lists, replaces every matrix
        /// column with a fresh all-null column, puts start at (0,0) and finish at (1,0) and marks
        /// those cells Player, and resets receiver numbering.
        /// </summary>
        private void ClearCanvas()
        {
            _elementsList[ElementType.Block].Clear();
            _elementsList[ElementType.Prop].Clear();
            _elementsList[ElementType.Receiver].Clear();
            _elementsList[ElementType.Trigger].Clear();

            // Each column is replaced with a new array of GRID_ROWS nullable cells, all null.
            for (int i = 0; i < GRID_COLS; i++)
                _elementMatrix[i] = new ElementType?[GRID_ROWS];

            _playerStart = new Point(0, 0);
            _playerFinish = new Point(1, 0);

            _elementMatrix[0][0] = ElementType.Player;
            _elementMatrix[1][0] = ElementType.Player;

            Receiver.ResetCounter();

            // The constructor calls this before InitializeComponent creates gameCanvas, so the
            // redraw is skipped in that case.
            if (gameCanvas != null)
                gameCanvas.InvalidateVisual();
        }

        /// <summary>
        /// Rebuilds the level from a file written by WriteToXml. It clears the canvas, places start
        /// and finish, then recreates blocks, props, receivers and triggers as copies of the
        /// palette templates named by AssetId. Receivers are read before triggers because trigger
        /// links are resolved against them. Any exception reports the message and returns false,
        /// skipping the success message and the redraw.
        /// </summary>
        private bool LoadFromXml(string filePath, bool showMsg = true)
        {
            this.ClearCanvas();
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(filePath);

                XmlElement root = doc["GridElements"];

                // ClearCanvas marked (0,0) and (1,0) as Player. Clearing them first stops stale
                // Player markers from remaining when the file puts start or finish elsewhere.
                _elementMatrix[(int)_playerStart.X][(int)_playerStart.Y] = _elementMatrix[(int)_playerFinish.X][(int)_playerFinish.Y] = null;

                XmlElement finish = root["PlayerFinish"];
                // Col maps to X and Row to Y, matching the matrix's [col][row] indexing; values
                // outside the grid throw and end up in the catch.
                _playerFinish = new Point(int.Parse(finish.GetAttribute("Col")), int.Parse(finish.GetAttribute("Row")));
                _elementMatrix[(int)_playerFinish.X][(int)_playerFinish.Y] = ElementType.Player;

                XmlElement start = root["PlayerStart"];
                _playerStart = new Point(int.Parse(start.GetAttribute("Col")), int.Parse(start.GetAttribute("Row")));
                _elementMatrix[(int)_playerStart.X][(int)_playerStart.Y] = ElementType.Player;

                foreach (XmlElement blockNode in root["Blocks"].ChildNodes)
                {
                    // The AssetId indexes the palette array, so an id that the current
                    // ToolAssets.xml lacks throws and aborts the load.
                    Block block = new Block(_presetElements[ElementType.Block][int.Parse(blockNode.GetAttribute("AssetId"))] as Block);
                    block.CellPosition = new Point(int.Parse(blockNode.GetAttribute("Col")), int.Parse(blockNode.GetAttribute("Row")));
                    _elementsList[ElementType.Block].Add(block);
                    _elementMatrix[(int)block.CellPosition.X][(int)block.CellPosition.Y] = ElementType.Block;
                }

                foreach (XmlElement propNode in root["Props"].ChildNodes)
                {
                    Prop prop = new Prop(_presetElements[ElementType.Prop][int.Parse(propNode.GetAttribute("AssetId"))] as Prop);
                    prop.CellPosition = new Point(int.Parse(propNode.GetAttribute("Col")), int.Parse(propNode.GetAttribute("Row")));
                    _elementsList[ElementType.Prop].Add(prop);
                    _elementMatrix[(int)prop.CellPosition.X][(int)prop.CellPosition.Y] = ElementType.Prop;
                }

                foreach (XmlElement receiverNode in root["Receivers"].ChildNodes)
                {
                    // The saved ReceiverId is passed in so that triggers read later can find this
                    // receiver by it.
                    Receiver receiver = new Receiver(_presetElements[ElementType.Receiver][int.Parse(receiverNode.GetAttribute("AssetId"))] as Receiver, int.Parse(receiverNode.GetAttribute("ReceiverId")));
                    receiver.CellPosition = new Point(int.Parse(receiverNode.GetAttribute("Col")), int.Parse(receiverNode.GetAttribute("Row")));
                    receiver.SetState(bool.Parse(receiverNode.GetAttribute("IsOpen")));
                    _elementsList[ElementType.Receiver].Add(receiver);
                    _elementMatrix[(int)receiver.CellPosition.X][(int)receiver.CellPosition.Y] = ElementType.Receiver;
                }

                foreach (XmlElement triggerNode in root["Triggers"].ChildNodes)
                {
                    Trigger trigger = new Trigger(_presetElements[ElementType.Trigger][int.Parse(triggerNode.GetAttribute("AssetId"))] as Trigger);
                    trigger.CellPosition = new Point(int.Parse(triggerNode.GetAttribute("Col")), int.Parse(triggerNode.GetAttribute("Row")));
                    trigger.SetTriggerState(bool.Parse(triggerNode.GetAttribute("IsOn")));
                    trigger.FlipTime = float.Parse(triggerNode.GetAttribute("FlipTime"));

                    // Each child of a trigger holds one linked receiver id as text. First throws
                    // if no loaded receiver has that id, which fails the whole load.
                    foreach (XmlElement receiverIdNode in triggerNode.ChildNodes)
                    {
                        int receiverId = int.Parse(receiverIdNode.InnerText);
                        trigger.LinkedReceivers.Add(_elementsList[ElementType.Receiver].First((baseEl) => (baseEl as Receiver).ReceiverId == receiverId) as Receiver);
                    }
                    _elementsList[ElementType.Trigger].Add(trigger);
                    _elementMatrix[(int)trigger.CellPosition.X][(int)trigger.CellPosition.Y] = ElementType.Trigger;
                }

                // Once links are resolved the receivers' ids are reset, as WriteToXml also does
                // before saving. The links themselves hold Receiver objects, not ids, so they
                // survive the reset.
                _elementsList[ElementType.Receiver].ForEach((el) => (el as Receiver).ResetReceiverId());
            }
            catch (Exception e)
            {
                ShowError("Loading Failed!\nException: {0}", e.Message);
                return false;
            }
            if (showMsg)
                MessageBox.Show("Level Loaded!", "Have Fun!", MessageBoxButton.OK);
            this.gameCanvas.InvalidateVisual();
            return true;
        }

        /// <summary>
        /// Keeps at most one palette button selected: the previous one is unselected and the
        /// pressed one becomes the placement source.
        /// </summary>
        private void AssetButton_Pressed(AssetButton assetBtn)
        {
            if (_currentSelectedAsset != null)
                _currentSelectedAsset.IsSelected = false;

            _currentSelectedAsset = assetBtn;
        }

        /// <summary>
        /// On an occupied cell, right click opens the properties view; on an empty cell, it drops
        /// the current palette selection. It is ignored in remove mode and while receivers are
        /// being picked, and it cancels start or finish placement before going on.
        /// </summary>
        void gameCanvas_RightMouseUp(MouseButtonEventArgs e)
        {
            if (this.gameCanvas.RemoveMode)
                return;

            if (this.gameCanvas.ElementPropertiesMode && ElementProperties.PickingReceivers)
                return;

            if (this.gameCanvas.PlayerFinishMode || this.gameCanvas.PlayerStartMode)
            {
                this.gameCanvas.PlayerFinishMode = this.gameCanvas.PlayerStartMode = false;
                tabAssets.IsEnabled = true;
                this.gameCanvas.InvalidateVisual();
            }

            Point mousePosition = e.GetPosition(this.gameCanvas);

            Point cellDim = GetCellDimension();

            // Pixel to cell by truncating division. With a 640x360 canvas the cells are 24x24, so
            // a click at (100, 50) lands in column 4, row 2.
            int cellCol = (int)(mousePosition.X / cellDim.X);
            int cellRow = (int)(mousePosition.Y / cellDim.Y);

            ElementType? element = _elementMatrix[cellCol][cellRow];
            // Any occupied cell, including a Player cell, gets the selection outline and hides the
            // palette tab.
            if (element != null)
            {
                this.gameCanvas.SelectionForProperty = new Point(cellCol, cellRow);
                this.gameCanvas.PropertiesMode = true;
                this.gameCanvas.InvalidateVisual();
                tabAssets.Visibility = System.Windows.Visibility.Hidden;

                // Player cells have no list entry, so GetElement returns null for them and the
                // element properties panel stays hidden.
                BaseElement el = GetElement(cellCol, cellRow);
                if (el != null)
                {
                    this.gameCanvas.ElementPropertiesMode = true;
                    this.ElementProperties.SetElement(el);
                    this.ElementProperties.Visibility = System.Windows.Visibility.Visible;
                }
            }
            else if (_currentSelectedAsset != null)
            {
                _currentSelectedAsset.IsSelected = false;
                _currentSelectedAsset = null;
                this.gameCanvas.InvalidateVisual();
            }
        }

        /// <summary>
        /// Finds the placed element at a cell by matching CellPosition, either in one type's list
        /// or in each list in turn. Returns null if nothing is there, as for the start and finish
        /// cells.
        /// </summary>
        private BaseElement GetElement(int col, int row, ElementType? type = null)
        {
            if (type != null)
                return _elementsList[type.Value].FirstOrDefault(el => el.CellPosition == new Point(col, row));

            foreach (KeyValuePair<ElementType, List<BaseElement>> pair in _elementsList)
            {
                BaseElement element = pair.Value.FirstOrDefault(el => el.CellPosition == new Point(col, row));
                if (element != null)
                    return element;
            }
            return null;
        }

        /// <summary>
        /// Left click acts by mode, checked in priority order: placing the start, placing the
        /// finish, the properties view, remove mode, and finally placing the selected palette
        /// asset. Both player-placement branches end that mode and re-enable the palette tab
        /// whatever cell was clicked.
        /// </summary>
        void gameCanvas_LeftMouseUp(MouseButtonEventArgs e)
        {
            Point mousePosition = e.GetPosition(this.gameCanvas);
            Point cellDim = GetCellDimension();

            int cellCol = (int)(mousePosition.X / cellDim.X);
            int cellRow = (int)(mousePosition.Y / cellDim.Y);

            if (gameCanvas.PlayerStartMode)
            {
                gameCanvas.PlayerStartMode = false;
                this.tabAssets.IsEnabled = true;
                ElementType? element = _elementMatrix[cellCol][cellRow];
                // True for every cell except one marked Player, so start and finish cannot be
                // dropped onto each other. Example: start at (0,0) and a click on (5,3) holding a
                // Block. The block is removed, (0,0) becomes empty and (5,3) becomes Player.
                if (element != ElementType.Player || element == null)
                {
                    RemoveElement(cellCol, cellRow);
                    _elementMatrix[(int)_playerStart.X][(int)_playerStart.Y] = null;
                    _elementMatrix[cellCol][cellRow] = ElementType.Player;
                    _playerStart = new Point(cellCol, cellRow);
                }
                gameCanvas.InvalidateVisual();
            }
            else if (this.gameCanvas.PlayerFinishMode)
            {
                this.gameCanvas.PlayerFinishMode = false;
                this.tabAssets.IsEnabled = true;
                ElementType? element = _elementMatrix[cellCol][cellRow];
                // Same move as for the start, applied to the finish marker.
                if (element != ElementType.Player || element == null)
                {
                    RemoveElement(cellCol, cellRow);
                    _elementMatrix[(int)_playerFinish.X][(int)_playerFinish.Y] = null;
                    _elementMatrix[cellCol][cellRow] = ElementType.Player;
                    _playerFinish = new Point(cellCol, cellRow);
                }
                gameCanvas.InvalidateVisual();
            }
            else if (this.gameCanvas.PropertiesMode)
            {
                // While a trigger's properties are open and receiver picking is on, clicking a
                // receiver cell toggles its link. Clicks elsewhere are ignored and the view stays
                // open.
                if (gameCanvas.ElementPropertiesMode && ElementProperties.PickingReceivers)
                {
                    ElementType? element = _elementMatrix[cellCol][cellRow];
                    if (element == ElementType.Receiver && element != null)
                    {
                        BaseElement receiver = _elementsList[ElementType.Receiver].FirstOrDefault(rec => rec.CellPosition == new Point(cellCol, cellRow));
                        if (receiver != null)
                        {
                            ElementProperties.AddOrRemoveReceiver(receiver as Receiver);
                            gameCanvas.InvalidateVisual();
                        }
                    }
                }
                else
                {
                    // Any other left click closes the properties view and brings back the palette.
                    this.gameCanvas.PropertiesMode = false;
                    this.gameCanvas.ElementPropertiesMode = false;
                    this.gameCanvas.InvalidateVisual();
                    this.tabAssets.Visibility = System.Windows.Visibility.Visible;
                    this.ElementProperties.Visibility = System.Windows.Visibility.Hidden;
                }

            }
            else if (this.gameCanvas.RemoveMode)
            {
                ElementType? element = _elementMatrix[cellCol][cellRow];
                // Player cells are never removed here; they only move through the start and finish
                // buttons.
                if (element != ElementType.Player || element == null)
                {
                    RemoveElement(cellCol, cellRow);
                }
            }
            else if (_currentSelectedAsset != null)
            {
                ElementType? element = _elementMatrix[cellCol][cellRow];
                // Placement replaces whatever non-Player element is in the cell, so each cell
                // holds at most one element.
                if (element != ElementType.Player || element == null)
                {
                    RemoveElement(cellCol, cellRow);

                    BaseElement currentElement = null;

                    switch (_currentSelectedAsset.ElementType)
                    {
                        case ElementType.Block:
                            currentElement = new Block(_currentSelectedAsset.Element as Block);
                            break;
                        case ElementType.Trigger:
                            currentElement = new Trigger(_currentSelectedAsset.Element as Trigger);
                            break;
                        case ElementType.Receiver:
                            // A new receiver starts with -1 as its receiver id; WriteToXml resets
                            // receiver ids before saving.
                            currentElement = new Receiver(_currentSelectedAsset.Element as Receiver, -1);
                            break;
                        case ElementType.Prop:
                            currentElement = new Prop(_currentSelectedAsset.Element as Prop);
                            break;
                    }

                    // The switch covers the four placeable types. CellPosition must be set before
                    // the element is added, because lookups, removal and rendering all find
                    // elements by it.
                    currentElement.CellPosition = new Point(cellCol, cellRow);

                    _elementsList[_currentSelectedAsset.ElementType].Add(currentElement);
                    
                    _elementMatrix[cellCol][cellRow] = _currentSelectedAsset.ElementType;
                }
                
            }
        }

        /// <summary>
        /// Clears a cell in both structures. It looks up the element by position in the list for
        /// the cell's recorded type, and if it is a receiver, unlinks it from every trigger. It
        /// then removes the element and empties the matrix cell. Callers must not pass a Player
        /// cell, since _elementsList has no Player key.
        /// </summary>
        private void RemoveElement(int col, int row)
        {
            if (_elementMatrix[col][row] != null)
            {
                Point cellPoint = new Point(col, row);
                BaseElement element = _elementsList[_elementMatrix[col][row].Value].FirstOrDefault((el) => el.CellPosition == cellPoint);
                if(element != null)
                {
                    if (element is Receiver)
                    {
                        foreach (BaseElement triggerElement in _elementsList[ElementType.Trigger])
                            (triggerElement as Trigger).LinkedReceivers.RemoveAll(el => el == element);
                    }
                    _elementsList[_elementMatrix[col][row].Value].Remove(element);
                }
                _elementMatrix[col][row] = null;
            }
        }

        /// <summary>
        /// Cell size in canvas pixels: the 48-unit cell scaled by the canvas size against the
        /// 1280x720 design size. X and Y differ if the canvas is not exactly 16:9. Example: a
        /// 1920x1080 canvas gives ratios of 1.5 and cells of 72x72.
        /// </summary>
        private Point GetCellDimension()
        {
            double widthRatio = this.gameCanvas.ActualWidth / GRID_WIDTH;
            double heightRatio = this.gameCanvas.ActualHeight / GRID_HEIGHT;
            return new Point(GRIDCELL_SIZE * widthRatio, GRIDCELL_SIZE * heightRatio);
        }

        /// <summary>
        /// Paints the level each time the canvas renders. It draws all placed elements, then the
        /// start and finish icons above them, then either the properties overlay or the hover
        /// preview and grid lines. Grid lines and hover are left out while the properties view is
        /// open.
        /// </summary>
        void gameCanvas_OnRender(DrawingContext dc)
        {
            Point cellDim = GetCellDimension();

            foreach (KeyValuePair<ElementType,List<BaseElement>> pair in _elementsList)
            {
                pair.Value.ForEach((element) =>
                {
                    Rect cell = new Rect(element.CellPosition.X * cellDim.X, element.CellPosition.Y * cellDim.Y, cellDim.X, cellDim.Y);
                    dc.DrawImage(element.ImageSource, cell);
                });
            }

            Rect startCell = new Rect(_playerStart.X * cellDim.X, _playerStart.Y * cellDim.Y, cellDim.X, cellDim.Y);
            dc.DrawImage(_playerStartImage, startCell);

            Rect finishCell = new Rect(_playerFinish.X * cellDim.X, _playerFinish.Y * cellDim.Y, cellDim.X, cellDim.Y);
            dc.DrawImage(_playerFinishImage, finishCell);

            if (gameCanvas.PropertiesMode)
            {
                Rect propCell = new Rect(gameCanvas.SelectionForProperty.X * cellDim.X, gameCanvas.SelectionForProperty.Y * cellDim.Y, cellDim.X, cellDim.Y);
                dc.DrawRectangle(null,_gridSelectPen,propCell);

                // The linked receivers of the trigger being edited are filled yellow while picking
                // and outlined in yellow otherwise.
                if (gameCanvas.ElementPropertiesMode && ElementProperties.CurrentElement is Trigger)
                {
                    Trigger trigger = ElementProperties.CurrentElement as Trigger;
                    foreach (Receiver receiver in trigger.LinkedReceivers)
                    {
                        Rect linkedCell = new Rect(receiver.CellPosition.X * cellDim.X, receiver.CellPosition.Y * cellDim.Y, cellDim.X, cellDim.Y);
                        if (ElementProperties.PickingReceivers)
                            dc.DrawRectangle(_gridPickReceiver, null, linkedCell);
                        else
                            dc.DrawRectangle(null, _gridReceiversPen, linkedCell);

                    }

                }
            }
            else
            {
                // Hover preview for the cell under the mouse, in the same priority as left click.
                // Remove mode shows red, and start or finish placement shows that icon. A plain
                // highlight appears when nothing is selected or the cell holds a Player; otherwise
                // the selected asset's image is shown.
                if(gameCanvas.MousePosition != null)
                {
                    int col = (int)(gameCanvas.MousePosition.Value.X / cellDim.X);
                    int row = (int)(gameCanvas.MousePosition.Value.Y / cellDim.Y);
                    Rect cell = new Rect(col * cellDim.X, row * cellDim.Y, cellDim.X, cellDim.Y);
                    if (gameCanvas.RemoveMode)
                        dc.DrawRectangle(_gridRemoveBrush, null, cell);
                    else if (gameCanvas.PlayerStartMode)
                    {
                        dc.DrawImage(_playerStartImage, cell);
                    }
                    else if (gameCanvas.PlayerFinishMode)
                    {
                        dc.DrawImage(_playerFinishImage, cell);
                    }
                    else if (_currentSelectedAsset == null || ((_elementMatrix[col][row] == ElementType.Player) && _elementMatrix[col][row] != null))
                        dc.DrawRectangle(_gridSelectBrush, null, cell);
                    else
                        dc.DrawImage(_currentSelectedAsset.Element.ImageSource, cell);
                }
                

                // One vertical line at each column's left edge and one horizontal line at each
                // row's top edge, each spanning the full canvas.
                for (int col = 0; col < GRID_COLS; col++)
                    dc.DrawLine(_gridLinePen, new Point(col * cellDim.X, 0), new Point(col * cellDim.X, this.gameCanvas.ActualHeight));
                for (int row = 0; row < GRID_ROWS; row++)
                    dc.DrawLine(_gridLinePen, new Point(0, row * cellDim.Y), new Point(this.gameCanvas.ActualWidth, row * cellDim.Y));
            }
        }

        /// <summary>
        /// Letterboxes the canvas at the 16:9 design ratio: the middle row and column hold the game
        /// area, and the outer rows or columns split the leftover space evenly. Example: a 1000x500
        /// area gives a width of 500 x 1.778 = 888.9, leaving about 55.6 on each side and no
        /// vertical margin. In a 1000x800 area the 1422 width does not fit, so the width becomes
        /// 1000 and the height 562.5, leaving 118.75 above and below.
        /// </summary>
        private void AspectControlGrid_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            double width = AspectControlGrid.ActualWidth;
            double height = AspectControlGrid.ActualHeight;

            double adjHeight = height;
            double adjWidth;
            
            adjWidth = adjHeight * GAME_ASPECTRATIO;
            if (adjWidth > width)
            {
                adjWidth = width;
                adjHeight = adjWidth / GAME_ASPECTRATIO;
            }
            
            double gameMarginX = (width - adjWidth);
            double gameMarginY = (height - adjHeight);

            AspectControlGrid.ColumnDefinitions[0].Width = new GridLength(gameMarginX / 2);
            AspectControlGrid.ColumnDefinitions[1].Width = new GridLength(1, GridUnitType.Star);
            AspectControlGrid.ColumnDefinitions[2].Width = new GridLength(gameMarginX / 2);

            AspectControlGrid.RowDefinitions[0].Height = new GridLength(gameMarginY / 2);
            AspectControlGrid.RowDefinitions[1].Height = new GridLength(1, GridUnitType.Star);
            AspectControlGrid.RowDefinitions[2].Height = new GridLength(gameMarginY / 2);
        }

        #region InputHandlers
        /// <summary>
        /// Releasing Left Ctrl leaves remove mode. F5 runs the level on key release, passing nulls
        /// that btnRun_Click does not use.
        /// </summary>
        protected override void OnKeyUp(KeyEventArgs e)
        {
            if (e.Key == Key.LeftCtrl)
            {
                gameCanvas.RemoveMode = false;
                gameCanvas.InvalidateVisual();
            }
            else if(e.Key == Key.F5)
                btnRun_Click(null, null);
            base.OnKeyUp(e);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            // Holding Left Ctrl enters remove mode, except while start or finish placement is
            // pending.
            if (e.Key == Key.LeftCtrl && !gameCanvas.PlayerStartMode && !gameCanvas.PlayerFinishMode)
            {
                gameCanvas.RemoveMode = true;
                gameCanvas.InvalidateVisual();
            }
            base.OnKeyDown(e);
        }
        #endregion InputHandlers

        /// <summary>
        /// Saves through a file dialog that defaults to Level.xml; WriteToXml reports success or
        /// failure itself.
        /// </summary>
        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            SaveFileDialog sfd = new SaveFileDialog();

            sfd.Filter = "XML File|*.xml";
            sfd.DefaultExt = "xml";
            sfd.FileName = "Level.xml";
            if (sfd.ShowDialog().Value)
            {
                this.WriteToXml(sfd.FileName);
            }
        }

        private void btnLoad_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog ofd = new OpenFileDialog();
            ofd.Filter = "XML File|*.xml";
            ofd.CheckFileExists = true;
            ofd.CheckPathExists = true;
            // The window is passed as owner so the dialog is modal to it.
            if (ofd.ShowDialog(this).Value)
            {
                this.LoadFromXml(ofd.FileName);
            }
        }
        
        /// <summary>
        /// Asks for confirmation before ClearCanvas discards the whole level.
        /// </summary>
        private void btnNewFile_Click(object sender, RoutedEventArgs e)
        {
            if (MessageBox.Show("Are you sure you want to Reset?", "Reset?", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                ClearCanvas();
        }

        /// <summary>
        /// Arms start placement: the next left click moves the start, and a right click cancels it.
        /// The palette tab is disabled in the meantime.
        /// </summary>
        private void btnPlayerStart_Click(object sender, RoutedEventArgs e)
        {
            this.gameCanvas.PlayerStartMode = true;
            tabAssets.IsEnabled = false;
        }

        /// <summary>
        /// Arms finish placement in the same way as the start button.
        /// </summary>
        private void btnPlayerFinish_Click(object sender, RoutedEventArgs e)
        {
            this.gameCanvas.PlayerFinishMode = true;
            tabAssets.IsEnabled = false;
        }

        /// <summary>
        /// Writes the level to Game\temp.xml without the saved message and starts the game
        /// executable in the Game folder with that path as its argument. The file is deleted once
        /// the game exits, or at once if it fails to start.
        /// </summary>
        private void btnRun_Click(object sender, RoutedEventArgs e)
        {
            if (WriteToXml(@"Game\temp.xml", false))
            {
                Process game = new Process();
                game.StartInfo = new ProcessStartInfo(@"Game\VampirePuzzle.exe", @"Game\temp.xml");
                try
                {
                    game.Start();
                }
                catch (Exception ex)
                {
                    ShowError("Failed to run the game!\nException: {0}", ex.Message);
                    File.Delete(@"Game\temp.xml");
                    return;
                }
                this.Cursor = Cursors.Wait;
                // WaitForExit blocks the UI thread, so the editor shows the wait cursor and does
                // not respond until the game closes.
                game.WaitForExit();
                this.Cursor = Cursors.Arrow;
                File.Delete(@"Game\temp.xml");
            }
        }

    }
}
