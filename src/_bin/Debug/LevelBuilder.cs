/// <summary>
/// Runs a grid level editor in the Small Basic graphics window, with a palette of six coloured
/// circles at the upper left and a 10 by 10 grid of 30-pixel squares to its right. The mouse and
/// keyboard handlers only raise flags in shared static fields, and the main loop in
/// levelbuilderprocess consumes them, so each press is acted on once. A click on a palette shape
/// selects that object. A left click over the grid draws the selected circle in the nearest grid
/// square and stores its number in levelarray, while a right click repaints that square and stores
/// 0. Pressing Q writes levelarray to LevelX.txt one value per line, reads it back and prints it as
/// rows in the text window. gamesetup has to run first, because it sets boxsize, creates the
/// palette and cursor shapes and attaches the handlers that the later steps depend on.
/// </summary>
internal sealed class _SmallBasicProgram
{
  private static Microsoft.SmallBasic.Library.Primitive x;
  private static Microsoft.SmallBasic.Library.Primitive y;
  /// <summary>
  /// Two-level array of cell contents: "*" for a cell never edited, 0 for a cleared cell and 1 to 6
  /// for a placed object. _Main fills it as [y][x] and the editor uses [column][row], but the fill
  /// covers 1 to 10 on both indices, so every cell is set while width and height are both 10.
  /// </summary>
  private static Microsoft.SmallBasic.Library.Primitive levelarray;
  /// <summary>
  /// Controls the loops in _Main and levelbuilder and gates onmousedown, which acts on clicks only
  /// while this is "LevelBuilder".
  /// </summary>
  private static Microsoft.SmallBasic.Library.Primitive mode;
  private static Microsoft.SmallBasic.Library.Primitive levelheightinsquares;
  private static Microsoft.SmallBasic.Library.Primitive levelwidthinsquares;
  private static Microsoft.SmallBasic.Library.Primitive iter;
  /// <summary>
  /// Set to 1 by onkeydown on a fresh Q press and cleared by levelbuilderprocess after the save, so
  /// each press saves once.
  /// </summary>
  private static Microsoft.SmallBasic.Library.Primitive qflag;
  /// <summary>
  /// One-shot click flags. onmousedown raises them and processmouseinput clears them after the
  /// click is applied. Meanwhile drawcurrentobject and updatelevelarray read them to choose between
  /// placing and clearing.
  /// </summary>
  private static Microsoft.SmallBasic.Library.Primitive mouseleftflag;
  private static Microsoft.SmallBasic.Library.Primitive mouserightflag;
  /// <summary>
  /// Bounds of the grid click area, set in levelbuildersetup. They are shifted up and left by half
  /// a square, so every accepted point snaps to the top-left corner of one of the grid squares (see
  /// levelbuildersnapto).
  /// </summary>
  private static Microsoft.SmallBasic.Library.Primitive leftmouseparameter;
  private static Microsoft.SmallBasic.Library.Primitive rightmouseparameter;
  private static Microsoft.SmallBasic.Library.Primitive topmouseparameter;
  private static Microsoft.SmallBasic.Library.Primitive bottommouseparameter;
  private static Microsoft.SmallBasic.Library.Primitive cursor;
  /// <summary>
  /// Number of the selected object. It indexes cursor and chooses the brush colour in
  /// setcorrectcolor.
  /// </summary>
  private static Microsoft.SmallBasic.Library.Primitive currentobject;
  /// <summary>
  /// Snapped pixel position of the latest grid click, written by levelbuildersnapto and read by
  /// drawcurrentobject and updatelevelarray.
  /// </summary>
  private static Microsoft.SmallBasic.Library.Primitive snapx;
  private static Microsoft.SmallBasic.Library.Primitive levelleft;
  /// <summary>
  /// Side of a grid square and of every shape, in pixels. gamesetup sets it to 30. It is the step
  /// of every drawing loop and the divisor of the cell index, so a value of 0 would stall the
  /// loops.
  /// </summary>
  private static Microsoft.SmallBasic.Library.Primitive boxsize;
  private static Microsoft.SmallBasic.Library.Primitive snapy;
  private static Microsoft.SmallBasic.Library.Primitive leveltop;
  private static Microsoft.SmallBasic.Library.Primitive remainderx;
  private static Microsoft.SmallBasic.Library.Primitive remaindery;
  private static Microsoft.SmallBasic.Library.Primitive numavailobjects;
  /// <summary>
  /// Position of each palette shape by object number. displayavailablelevelobjects records it and
  /// updatecurrentobject tests the mouse against it.
  /// </summary>
  private static Microsoft.SmallBasic.Library.Primitive levelobjectleft;
  private static Microsoft.SmallBasic.Library.Primitive levelobjecttop;
  private static Microsoft.SmallBasic.Library.Primitive objectmenuleft;
  private static Microsoft.SmallBasic.Library.Primitive objectmenutop;
  private static Microsoft.SmallBasic.Library.Primitive @object;
  private static Microsoft.SmallBasic.Library.Primitive gw;
  private static Microsoft.SmallBasic.Library.Primitive gh;
  private static Microsoft.SmallBasic.Library.Primitive gt;
  private static Microsoft.SmallBasic.Library.Primitive gl;
  /// <summary>
  /// Held-key states as the strings "True" and "False". onkeydown acts only when a key's state is
  /// "False", so repeated key-down events while the key is held are ignored until onkeyup resets
  /// it.
  /// </summary>
  private static Microsoft.SmallBasic.Library.Primitive keydown;
  private static Microsoft.SmallBasic.Library.Primitive keyleft;
  private static Microsoft.SmallBasic.Library.Primitive keyright;
  private static Microsoft.SmallBasic.Library.Primitive keyup;
  private static Microsoft.SmallBasic.Library.Primitive keyq;
  private static Microsoft.SmallBasic.Library.Primitive keyspace;
  /// <summary>
  /// Held-button states as strings, set by onmousedown and reset by onmouseup. The click handling
  /// itself runs off the numeric flags above.
  /// </summary>
  private static Microsoft.SmallBasic.Library.Primitive mouseleft;
  private static Microsoft.SmallBasic.Library.Primitive mouseright;
  private static Microsoft.SmallBasic.Library.Primitive framerate;
  private static Microsoft.SmallBasic.Library.Primitive frametime;
  /// <summary>
  /// Sets up the window and shapes, marks every level cell as "*", and then keeps running the
  /// editor until mode becomes "exit".
  /// </summary>
  internal static void _Main()
  {
    Microsoft.SmallBasic.Library.Internal.SmallBasicApplication.BeginProgram();
    gamesetup();
    // Gives every cell of the 10 by 10 level a value, so cells the user never touches still
    // produce a line when the level is written out.
    x = (Microsoft.SmallBasic.Library.Primitive)1;
    while (true)
    {
      if (!Microsoft.SmallBasic.Library.Primitive.ConvertToBoolean((x <= (Microsoft.SmallBasic.Library.Primitive)10)))
      {
        break;
      }
      
      y = (Microsoft.SmallBasic.Library.Primitive)1;
      while (true)
      {
        if (!Microsoft.SmallBasic.Library.Primitive.ConvertToBoolean((y <= (Microsoft.SmallBasic.Library.Primitive)10)))
        {
          break;
        }
        
        // The inner call sets column x of row y and the outer call stores that row back into
        // levelarray at y, giving levelarray[y][x].
        levelarray = Microsoft.SmallBasic.Library.Primitive.SetArrayValue(Microsoft.SmallBasic.Library.Primitive.SetArrayValue((Microsoft.SmallBasic.Library.Primitive)"*", Microsoft.SmallBasic.Library.Primitive.GetArrayValue(levelarray, y), x), levelarray, y);
        y += (Microsoft.SmallBasic.Library.Primitive)1;
      }
      
      x += (Microsoft.SmallBasic.Library.Primitive)1;
    }
    
    // Assigned after gamesetup, which leaves mode as "normal". Until this line runs, onmousedown
    // ignores every click.
    mode = (Microsoft.SmallBasic.Library.Primitive)"LevelBuilder";
    // Each pass calls levelbuilder, which draws the grid and palette and stays in its own loop
    // while mode is "LevelBuilder".
    while (true)
    {
      if (!Microsoft.SmallBasic.Library.Primitive.ConvertToBoolean(mode != (Microsoft.SmallBasic.Library.Primitive)"exit"))
      {
        break;
      }
      
      levelbuilder();
    }
    
    Microsoft.SmallBasic.Library.Program.End();
    Microsoft.SmallBasic.Library.TextWindow.PauseIfVisible();
    Microsoft.SmallBasic.Library.Internal.SmallBasicApplication.EndProgram();
  }
  
  /// <summary>
  /// Draws the grid and palette once, then polls input in a loop with no pause between passes for
  /// as long as mode stays "LevelBuilder".
  /// </summary>
  internal static void levelbuilder()
  {
    // Sets the click bounds and the starting selection that levelbuilderprocess relies on, and
    // draws the empty grid.
    levelbuildersetup();
    displayavailablelevelobjects();
    while (true)
    {
      if (!Microsoft.SmallBasic.Library.Primitive.ConvertToBoolean(mode == (Microsoft.SmallBasic.Library.Primitive)"LevelBuilder"))
      {
        break;
      }
      
      // Handles one pass: a pending save, then a pending click, then the cursor position.
      levelbuilderprocess();
    }
  }
  
  /// <summary>
  /// Saves levelarray to LevelX.txt in the program's folder, one cell per line in row order. It
  /// then reads the file back into levelarray and prints the level as a grid in the text window.
  /// </summary>
  internal static void writetofile()
  {
    // The file is deleted first because the loops below only append. Without the delete, each save
    // would be added after the contents of the previous one.
    Microsoft.SmallBasic.Library.File.DeleteFile(Microsoft.SmallBasic.Library.Program.Directory + (Microsoft.SmallBasic.Library.Primitive)"\\LevelX.txt");
    y = (Microsoft.SmallBasic.Library.Primitive)1;
    while (true)
    {
      if (!Microsoft.SmallBasic.Library.Primitive.ConvertToBoolean((y <= levelheightinsquares)))
      {
        break;
      }
      
      x = (Microsoft.SmallBasic.Library.Primitive)1;
      while (true)
      {
        if (!Microsoft.SmallBasic.Library.Primitive.ConvertToBoolean((x <= levelwidthinsquares)))
        {
          break;
        }
        
        Microsoft.SmallBasic.Library.File.AppendContents(Microsoft.SmallBasic.Library.Program.Directory + (Microsoft.SmallBasic.Library.Primitive)"\\LevelX.txt", Microsoft.SmallBasic.Library.Primitive.GetArrayValue(Microsoft.SmallBasic.Library.Primitive.GetArrayValue(levelarray, x), y));
        x += (Microsoft.SmallBasic.Library.Primitive)1;
      }
      
      y += (Microsoft.SmallBasic.Library.Primitive)1;
    }
    
    // iter counts file lines in the same row-major order as the writes, so each ReadLine returns
    // the value that was saved for the same cell.
    iter = (Microsoft.SmallBasic.Library.Primitive)1;
    y = (Microsoft.SmallBasic.Library.Primitive)1;
    while (true)
    {
      if (!Microsoft.SmallBasic.Library.Primitive.ConvertToBoolean((y <= levelheightinsquares)))
      {
        break;
      }
      
      x = (Microsoft.SmallBasic.Library.Primitive)1;
      while (true)
      {
        if (!Microsoft.SmallBasic.Library.Primitive.ConvertToBoolean((x <= levelwidthinsquares)))
        {
          break;
        }
        
        // Stores line iter into levelarray[x][y], the same indexing the write loop read from.
        // After a save the array holds the values as they were read back from the file.
        levelarray = Microsoft.SmallBasic.Library.Primitive.SetArrayValue(Microsoft.SmallBasic.Library.Primitive.SetArrayValue(Microsoft.SmallBasic.Library.File.ReadLine(Microsoft.SmallBasic.Library.Program.Directory + (Microsoft.SmallBasic.Library.Primitive)"\\LevelX.txt", iter), Microsoft.SmallBasic.Library.Primitive.GetArrayValue(levelarray, x), y), levelarray, x);
        Microsoft.SmallBasic.Library.TextWindow.Write(Microsoft.SmallBasic.Library.Primitive.GetArrayValue(Microsoft.SmallBasic.Library.Primitive.GetArrayValue(levelarray, x), y));
        // Each value is followed by a space, and the WriteLine after the inner loop ends the row,
        // so the text window shows one level row per line from top to bottom.
        Microsoft.SmallBasic.Library.TextWindow.Write((Microsoft.SmallBasic.Library.Primitive)" ");
        iter += (Microsoft.SmallBasic.Library.Primitive)1;
        x += (Microsoft.SmallBasic.Library.Primitive)1;
      }
      
      Microsoft.SmallBasic.Library.TextWindow.WriteLine((Microsoft.SmallBasic.Library.Primitive)" ");
      y += (Microsoft.SmallBasic.Library.Primitive)1;
    }
  }
  
  /// <summary>
  /// One pass of the editor loop: a pending save is handled first, then any pending click, and then
  /// the cursor shape is moved to the mouse.
  /// </summary>
  internal static void levelbuilderprocess()
  {
    if (Microsoft.SmallBasic.Library.Primitive.ConvertToBoolean(qflag == (Microsoft.SmallBasic.Library.Primitive)1))
    {
      writetofile();
      // Cleared after the save so that one Q press writes the file once. Holding Q does not set
      // the flag again (see onkeydown).
      qflag = (Microsoft.SmallBasic.Library.Primitive)0;
    }
    
    processmouseinput();
    // Runs on every pass, so the cursor shape follows the mouse even when no click is pending.
    updatecursorposition();
  }
  
  /// <summary>
  /// Applies the click recorded by onmousedown. It first checks the palette for a new selection. If
  /// the mouse is over the grid, it then draws or clears a square and updates levelarray. Finally
  /// it clears the flags so the click is applied only once.
  /// </summary>
  internal static void processmouseinput()
  {
    // When both buttons were pressed, the right click is dropped, so drawcurrentobject and
    // updatelevelarray take the placing branch.
    if (Microsoft.SmallBasic.Library.Primitive.ConvertToBoolean(Microsoft.SmallBasic.Library.Primitive.op_And(mouseleftflag == (Microsoft.SmallBasic.Library.Primitive)1, mouserightflag == (Microsoft.SmallBasic.Library.Primitive)1)))
    {
      mouserightflag = (Microsoft.SmallBasic.Library.Primitive)0;
    }
    
    if (Microsoft.SmallBasic.Library.Primitive.ConvertToBoolean(Microsoft.SmallBasic.Library.Primitive.op_Or(mouseleftflag == (Microsoft.SmallBasic.Library.Primitive)1, mouserightflag == (Microsoft.SmallBasic.Library.Primitive)1)))
    {
      // Runs for either button, so a click on a palette shape changes the selection and a click
      // elsewhere leaves it unchanged.
      updatecurrentobject();
      // With the default geometry the accepted X range is 285 up to but not including 585, and Y
      // is 105 up to 405. After snapping these cover columns and rows 1 to 10.
      if (Microsoft.SmallBasic.Library.Primitive.ConvertToBoolean(Microsoft.SmallBasic.Library.Primitive.op_And((Microsoft.SmallBasic.Library.GraphicsWindow.MouseX >= leftmouseparameter), (Microsoft.SmallBasic.Library.GraphicsWindow.MouseX < rightmouseparameter))))
      {
        if (Microsoft.SmallBasic.Library.Primitive.ConvertToBoolean(Microsoft.SmallBasic.Library.Primitive.op_And((Microsoft.SmallBasic.Library.GraphicsWindow.MouseY >= topmouseparameter), (Microsoft.SmallBasic.Library.GraphicsWindow.MouseY < bottommouseparameter))))
        {
          // placecurrentobject computes snapx and snapy, which updatelevelarray then reads, so
          // this call must stay first.
          placecurrentobject();
          updatelevelarray();
        }
      }
      
      // Clearing happens only after the draw and the array update have read the flags, which keeps
      // each press acting exactly once.
      if (Microsoft.SmallBasic.Library.Primitive.ConvertToBoolean(mouseleftflag == (Microsoft.SmallBasic.Library.Primitive)1))
      {
        mouseleftflag = (Microsoft.SmallBasic.Library.Primitive)0;
      }
      
      if (Microsoft.SmallBasic.Library.Primitive.ConvertToBoolean(mouserightflag == (Microsoft.SmallBasic.Library.Primitive)1))
      {
        mouserightflag = (Microsoft.SmallBasic.Library.Primitive)0;
      }
    }
  }
  
  /// <summary>
  /// Shows the selected object's cursor shape and moves its top-left corner to the mouse on every
  /// pass. The other cursor shapes stay hidden because updatecurrentobject hides the previous one
  /// before switching.
  /// </summary>
  internal static void updatecursorposition()
  {
    Microsoft.SmallBasic.Library.Shapes.ShowShape(Microsoft.SmallBasic.Library.Primitive.GetArrayValue(cursor, currentobject));
    Microsoft.SmallBasic.Library.Shapes.Move(Microsoft.SmallBasic.Library.Primitive.GetArrayValue(cursor, currentobject), Microsoft.SmallBasic.Library.GraphicsWindow.MouseX, Microsoft.SmallBasic.Library.GraphicsWindow.MouseY);
  }
  
  /// <summary>
  /// Records the click in levelarray at [column][row], where column = 1 + (snapx - levelleft) /
  /// boxsize and row = 1 + (snapy - leveltop) / boxsize. For example, snapx 360 gives column 1 + 60
  /// / 30 = 3. A left click stores the current object number and a right click stores 0.
  /// </summary>
  internal static void updatelevelarray()
  {
    if (Microsoft.SmallBasic.Library.Primitive.ConvertToBoolean(mouseleftflag == (Microsoft.SmallBasic.Library.Primitive)1))
    {
      // The index stays a whole number only while levelleft and leveltop are multiples of boxsize,
      // as 300 and 120 are for 30. This is because levelbuildersnapto snaps to multiples of
      // boxsize measured from the window edge, not from the grid.
      levelarray = Microsoft.SmallBasic.Library.Primitive.SetArrayValue(Microsoft.SmallBasic.Library.Primitive.SetArrayValue(currentobject, Microsoft.SmallBasic.Library.Primitive.GetArrayValue(levelarray, (Microsoft.SmallBasic.Library.Primitive)1 + (snapx - levelleft) / boxsize), (Microsoft.SmallBasic.Library.Primitive)1 + (snapy - leveltop) / boxsize), levelarray, (Microsoft.SmallBasic.Library.Primitive)1 + (snapx - levelleft) / boxsize);
    }
    else if (Microsoft.SmallBasic.Library.Primitive.ConvertToBoolean(mouserightflag == (Microsoft.SmallBasic.Library.Primitive)1))
    {
      // A right click stores 0, which keeps a cleared cell distinct from the "*" of a cell never
      // edited.
      levelarray = Microsoft.SmallBasic.Library.Primitive.SetArrayValue(Microsoft.SmallBasic.Library.Primitive.SetArrayValue((Microsoft.SmallBasic.Library.Primitive)0, Microsoft.SmallBasic.Library.Primitive.GetArrayValue(levelarray, (Microsoft.SmallBasic.Library.Primitive)1 + (snapx - levelleft) / boxsize), (Microsoft.SmallBasic.Library.Primitive)1 + (snapy - leveltop) / boxsize), levelarray, (Microsoft.SmallBasic.Library.Primitive)1 + (snapx - levelleft) / boxsize);
    }
  }
  
  /// <summary>
  /// Sets the brush to the fill colour of object currentobject, matching the colours gamesetup used
  /// to create the palette and cursor shapes. Any value outside 1 to 6 leaves the brush as it was.
  /// </summary>
  internal static void setcorrectcolor()
  {
    if (Microsoft.SmallBasic.Library.Primitive.ConvertToBoolean(currentobject == (Microsoft.SmallBasic.Library.Primitive)1))
    {
      Microsoft.SmallBasic.Library.GraphicsWindow.BrushColor = Microsoft.SmallBasic.Library.GraphicsWindow.GetColorFromRGB((Microsoft.SmallBasic.Library.Primitive)255, (Microsoft.SmallBasic.Library.Primitive)255, (Microsoft.SmallBasic.Library.Primitive)255);
    }
    else if (Microsoft.SmallBasic.Library.Primitive.ConvertToBoolean(currentobject == (Microsoft.SmallBasic.Library.Primitive)2))
    {
      Microsoft.SmallBasic.Library.GraphicsWindow.BrushColor = Microsoft.SmallBasic.Library.GraphicsWindow.GetColorFromRGB((Microsoft.SmallBasic.Library.Primitive)0, (Microsoft.SmallBasic.Library.Primitive)0, (Microsoft.SmallBasic.Library.Primitive)0);
    }
    else if (Microsoft.SmallBasic.Library.Primitive.ConvertToBoolean(currentobject == (Microsoft.SmallBasic.Library.Primitive)3))
    {
      Microsoft.SmallBasic.Library.GraphicsWindow.BrushColor = Microsoft.SmallBasic.Library.GraphicsWindow.GetColorFromRGB((Microsoft.SmallBasic.Library.Primitive)100, (Microsoft.SmallBasic.Library.Primitive)100, (Microsoft.SmallBasic.Library.Primitive)100);
    }
    else if (Microsoft.SmallBasic.Library.Primitive.ConvertToBoolean(currentobject == (Microsoft.SmallBasic.Library.Primitive)4))
    {
      Microsoft.SmallBasic.Library.GraphicsWindow.BrushColor = Microsoft.SmallBasic.Library.GraphicsWindow.GetColorFromRGB((Microsoft.SmallBasic.Library.Primitive)0, (Microsoft.SmallBasic.Library.Primitive)0, (Microsoft.SmallBasic.Library.Primitive)255);
    }
    else if (Microsoft.SmallBasic.Library.Primitive.ConvertToBoolean(currentobject == (Microsoft.SmallBasic.Library.Primitive)5))
    {
      Microsoft.SmallBasic.Library.GraphicsWindow.BrushColor = Microsoft.SmallBasic.Library.GraphicsWindow.GetColorFromRGB((Microsoft.SmallBasic.Library.Primitive)255, (Microsoft.SmallBasic.Library.Primitive)255, (Microsoft.SmallBasic.Library.Primitive)0);
    }
    else if (Microsoft.SmallBasic.Library.Primitive.ConvertToBoolean(currentobject == (Microsoft.SmallBasic.Library.Primitive)6))
    {
      Microsoft.SmallBasic.Library.GraphicsWindow.BrushColor = Microsoft.SmallBasic.Library.GraphicsWindow.GetColorFromRGB((Microsoft.SmallBasic.Library.Primitive)255, (Microsoft.SmallBasic.Library.Primitive)0, (Microsoft.SmallBasic.Library.Primitive)0);
    }
  }
  
  /// <summary>
  /// Rounds the mouse position on each axis to the nearest multiple of boxsize and stores the
  /// results in snapx and snapy.
  /// </summary>
  internal static void levelbuildersnapto()
  {
    remainderx = Microsoft.SmallBasic.Library.Math.Remainder(Microsoft.SmallBasic.Library.GraphicsWindow.MouseX, boxsize);
    remaindery = Microsoft.SmallBasic.Library.Math.Remainder(Microsoft.SmallBasic.Library.GraphicsWindow.MouseY, boxsize);
    // For boxsize 30, remainders 0 to 14 round down and 15 or more round up. For example, MouseX
    // 314 gives snapx 300, MouseX 315 gives 330, and the lowest accepted MouseX, 285, gives 300.
    if (Microsoft.SmallBasic.Library.Primitive.ConvertToBoolean((remainderx <= boxsize / (Microsoft.SmallBasic.Library.Primitive)2 - (Microsoft.SmallBasic.Library.Primitive)1)))
    {
      snapx = Microsoft.SmallBasic.Library.GraphicsWindow.MouseX - remainderx;
    }
    else
    {
      snapx = Microsoft.SmallBasic.Library.GraphicsWindow.MouseX + boxsize - remainderx;
    }
    
    if (Microsoft.SmallBasic.Library.Primitive.ConvertToBoolean((remaindery <= boxsize / (Microsoft.SmallBasic.Library.Primitive)2 - (Microsoft.SmallBasic.Library.Primitive)1)))
    {
      snapy = Microsoft.SmallBasic.Library.GraphicsWindow.MouseY - remaindery;
    }
    else
    {
      snapy = Microsoft.SmallBasic.Library.GraphicsWindow.MouseY + boxsize - remaindery;
    }
  }
  
  /// <summary>
  /// Colours, snaps and draws the clicked square. Snapping must happen here, before the levelarray
  /// update that processmouseinput runs next.
  /// </summary>
  internal static void placecurrentobject()
  {
    // Needed before every draw because a right-click draw leaves BrushColor set to "Green".
    setcorrectcolor();
    levelbuildersnapto();
    drawcurrentobject();
  }
  
  /// <summary>
  /// Draws at the snapped corner. A left click fills a circle of the current colour in the square
  /// whose top-left is (snapx, snapy). A right click repaints that square green with a black
  /// outline, which matches an empty grid square.
  /// </summary>
  internal static void drawcurrentobject()
  {
    if (Microsoft.SmallBasic.Library.Primitive.ConvertToBoolean(mouseleftflag == (Microsoft.SmallBasic.Library.Primitive)1))
    {
      // DrawEllipse outlines the circle with the current pen colour, and FillEllipse fills the
      // same area with the brush colour set by setcorrectcolor.
      Microsoft.SmallBasic.Library.GraphicsWindow.DrawEllipse(snapx, snapy, boxsize, boxsize);
      Microsoft.SmallBasic.Library.GraphicsWindow.FillEllipse(snapx, snapy, boxsize, boxsize);
    }
    else if (Microsoft.SmallBasic.Library.Primitive.ConvertToBoolean(mouserightflag == (Microsoft.SmallBasic.Library.Primitive)1))
    {
      Microsoft.SmallBasic.Library.GraphicsWindow.PenColor = (Microsoft.SmallBasic.Library.Primitive)"Black";
      Microsoft.SmallBasic.Library.GraphicsWindow.BrushColor = (Microsoft.SmallBasic.Library.Primitive)"Green";
      Microsoft.SmallBasic.Library.GraphicsWindow.FillRectangle(snapx, snapy, boxsize, boxsize);
      Microsoft.SmallBasic.Library.GraphicsWindow.DrawRectangle(snapx, snapy, boxsize, boxsize);
    }
  }
  
  /// <summary>
  /// Hit-tests the mouse against each palette position and selects the object that was hit. It
  /// hides the previous selection's cursor shape first, so only one cursor is visible.
  /// </summary>
  internal static void updatecurrentobject()
  {
    iter = (Microsoft.SmallBasic.Library.Primitive)1;
    while (true)
    {
      if (!Microsoft.SmallBasic.Library.Primitive.ConvertToBoolean((iter <= numavailobjects)))
      {
        break;
      }
      
      // The test square spans boxsize/2 on either side of the stored top-left position, inclusive
      // at both ends. On the shared edge of two neighbours the later object wins: objects at X 50
      // and 80 both match MouseX 65, and object 2 is kept.
      if (Microsoft.SmallBasic.Library.Primitive.ConvertToBoolean(Microsoft.SmallBasic.Library.Primitive.op_And((Microsoft.SmallBasic.Library.GraphicsWindow.MouseX >= Microsoft.SmallBasic.Library.Primitive.GetArrayValue(levelobjectleft, iter) - boxsize / (Microsoft.SmallBasic.Library.Primitive)2), (Microsoft.SmallBasic.Library.GraphicsWindow.MouseX <= Microsoft.SmallBasic.Library.Primitive.GetArrayValue(levelobjectleft, iter) + boxsize / (Microsoft.SmallBasic.Library.Primitive)2))))
      {
        if (Microsoft.SmallBasic.Library.Primitive.ConvertToBoolean(Microsoft.SmallBasic.Library.Primitive.op_And((Microsoft.SmallBasic.Library.GraphicsWindow.MouseY >= Microsoft.SmallBasic.Library.Primitive.GetArrayValue(levelobjecttop, iter) - boxsize / (Microsoft.SmallBasic.Library.Primitive)2), (Microsoft.SmallBasic.Library.GraphicsWindow.MouseY <= Microsoft.SmallBasic.Library.Primitive.GetArrayValue(levelobjecttop, iter) + boxsize / (Microsoft.SmallBasic.Library.Primitive)2))))
        {
          // Hiding the old cursor matters because updatecursorposition only shows the new one.
          // Without this call, the old shape would stay where it was last moved.
          Microsoft.SmallBasic.Library.Shapes.HideShape(Microsoft.SmallBasic.Library.Primitive.GetArrayValue(cursor, currentobject));
          currentobject = iter;
        }
      }
      
      iter += (Microsoft.SmallBasic.Library.Primitive)1;
    }
  }
  
  /// <summary>
  /// Fixes the grid geometry and click bounds, selects object 2 and hides the system mouse cursor.
  /// It then draws the 10 by 10 outline grid with its top-left at (300, 120).
  /// </summary>
  internal static void levelbuildersetup()
  {
    leveltop = (Microsoft.SmallBasic.Library.Primitive)120;
    levelleft = (Microsoft.SmallBasic.Library.Primitive)300;
    levelwidthinsquares = (Microsoft.SmallBasic.Library.Primitive)10;
    levelheightinsquares = (Microsoft.SmallBasic.Library.Primitive)10;
    // Each bound sits half a square before a grid edge. With 300 and 30, X runs from 285 to 585,
    // and every snapped point is the left edge of a square, from 300 to 570.
    leftmouseparameter = levelleft - boxsize / (Microsoft.SmallBasic.Library.Primitive)2;
    rightmouseparameter = levelleft + levelwidthinsquares * boxsize - boxsize / (Microsoft.SmallBasic.Library.Primitive)2;
    topmouseparameter = leveltop - boxsize / (Microsoft.SmallBasic.Library.Primitive)2;
    bottommouseparameter = leveltop + levelheightinsquares * boxsize - boxsize / (Microsoft.SmallBasic.Library.Primitive)2;
    // Object 2 is the black circle, so updatecursorposition shows its cursor from the first pass.
    currentobject = (Microsoft.SmallBasic.Library.Primitive)2;
    Microsoft.SmallBasic.Library.GraphicsWindow.PenColor = (Microsoft.SmallBasic.Library.Primitive)"Black";
    Microsoft.SmallBasic.Library.Mouse.HideCursor();
    x = levelleft;
    while (true)
    {
      Microsoft.SmallBasic.Library.Primitive columnx = x;
      Microsoft.SmallBasic.Library.Primitive columnlimit = levelleft + (levelwidthinsquares - (Microsoft.SmallBasic.Library.Primitive)1) * boxsize;
      // The paired checks behave like a stepped loop. With a negative boxsize the loop counts
      // down; otherwise it runs while x is at most the last column's left edge, 300 + 9 * 30 =
      // 570, giving 10 columns.
      if (Microsoft.SmallBasic.Library.Primitive.ConvertToBoolean((boxsize < (Microsoft.SmallBasic.Library.Primitive)0)))
      {
        if (!Microsoft.SmallBasic.Library.Primitive.ConvertToBoolean((columnx >= columnlimit)))
        {
          break;
        }
      }
      else if (!Microsoft.SmallBasic.Library.Primitive.ConvertToBoolean((columnx <= columnlimit)))
      {
        break;
      }
      
      y = leveltop;
      while (true)
      {
        Microsoft.SmallBasic.Library.Primitive rowy = y;
        // Rows run from 120 to 120 + 9 * 30 = 390, giving 10 rows.
        Microsoft.SmallBasic.Library.Primitive rowlimit = leveltop + (levelheightinsquares - (Microsoft.SmallBasic.Library.Primitive)1) * boxsize;
        if (Microsoft.SmallBasic.Library.Primitive.ConvertToBoolean((boxsize < (Microsoft.SmallBasic.Library.Primitive)0)))
        {
          if (!Microsoft.SmallBasic.Library.Primitive.ConvertToBoolean((rowy >= rowlimit)))
          {
            break;
          }
        }
        else if (!Microsoft.SmallBasic.Library.Primitive.ConvertToBoolean((rowy <= rowlimit)))
        {
          break;
        }
        
        Microsoft.SmallBasic.Library.GraphicsWindow.DrawRectangle(x, y, boxsize, boxsize);
        y += boxsize;
      }
      
      x += boxsize;
    }
  }
  
  /// <summary>
  /// Lays the palette shapes out left to right and top to bottom on a boxsize-spaced grid starting
  /// at (50, 50). It shows each shape and records its position for hit testing.
  /// </summary>
  internal static void displayavailablelevelobjects()
  {
    objectmenuleft = (Microsoft.SmallBasic.Library.Primitive)50;
    objectmenutop = (Microsoft.SmallBasic.Library.Primitive)50;
    iter = (Microsoft.SmallBasic.Library.Primitive)1;
    y = objectmenutop;
    while (true)
    {
      Microsoft.SmallBasic.Library.Primitive rowy = y;
      // Both limits are 4 squares past the start, so the slots form a 5 by 5 grid from 50 to 170.
      // Objects 1 to 5 fill the first row and object 6 starts the second row at (50, 80).
      Microsoft.SmallBasic.Library.Primitive rowlimit = objectmenutop + (Microsoft.SmallBasic.Library.Primitive)4 * boxsize;
      if (Microsoft.SmallBasic.Library.Primitive.ConvertToBoolean((boxsize < (Microsoft.SmallBasic.Library.Primitive)0)))
      {
        if (!Microsoft.SmallBasic.Library.Primitive.ConvertToBoolean((rowy >= rowlimit)))
        {
          break;
        }
      }
      else if (!Microsoft.SmallBasic.Library.Primitive.ConvertToBoolean((rowy <= rowlimit)))
      {
        break;
      }
      
      x = objectmenuleft;
      while (true)
      {
        Microsoft.SmallBasic.Library.Primitive columnx = x;
        Microsoft.SmallBasic.Library.Primitive columnlimit = objectmenuleft + (Microsoft.SmallBasic.Library.Primitive)4 * boxsize;
        if (Microsoft.SmallBasic.Library.Primitive.ConvertToBoolean((boxsize < (Microsoft.SmallBasic.Library.Primitive)0)))
        {
          if (!Microsoft.SmallBasic.Library.Primitive.ConvertToBoolean((columnx >= columnlimit)))
          {
            break;
          }
        }
        else if (!Microsoft.SmallBasic.Library.Primitive.ConvertToBoolean((columnx <= columnlimit)))
        {
          break;
        }
        
        // Slots after the last object are still visited by the loops but left empty.
        if (Microsoft.SmallBasic.Library.Primitive.ConvertToBoolean((iter <= numavailobjects)))
        {
          Microsoft.SmallBasic.Library.Shapes.Move(Microsoft.SmallBasic.Library.Primitive.GetArrayValue(@object, iter), x, y);
          Microsoft.SmallBasic.Library.Shapes.ShowShape(Microsoft.SmallBasic.Library.Primitive.GetArrayValue(@object, iter));
          // These must hold the same point the shape was moved to, because updatecurrentobject
          // tests the mouse against them.
          levelobjectleft = Microsoft.SmallBasic.Library.Primitive.SetArrayValue(x, levelobjectleft, iter);
          levelobjecttop = Microsoft.SmallBasic.Library.Primitive.SetArrayValue(y, levelobjecttop, iter);
          iter += (Microsoft.SmallBasic.Library.Primitive)1;
        }
        
        x += boxsize;
      }
      
      y += boxsize;
    }
  }
  
  /// <summary>
  /// Attaches the input handlers, sizes and shows the graphics window, and initialises the flags
  /// and constants. It then creates a palette shape and a cursor shape for each of the six objects.
  /// </summary>
  internal static void gamesetup()
  {
    // The handlers are attached while mode is not yet "LevelBuilder", so onmousedown ignores
    // clicks until _Main sets it.
    Microsoft.SmallBasic.Library.GraphicsWindow.MouseDown += new Microsoft.SmallBasic.Library.SmallBasicCallback(onmousedown);
    Microsoft.SmallBasic.Library.GraphicsWindow.MouseUp += new Microsoft.SmallBasic.Library.SmallBasicCallback(onmouseup);
    Microsoft.SmallBasic.Library.GraphicsWindow.KeyDown += new Microsoft.SmallBasic.Library.SmallBasicCallback(onkeydown);
    Microsoft.SmallBasic.Library.GraphicsWindow.KeyUp += new Microsoft.SmallBasic.Library.SmallBasicCallback(onkeyup);
    // The window is hidden while its colour, size and position are set, and shown again
    // afterwards.
    Microsoft.SmallBasic.Library.GraphicsWindow.Hide();
    Microsoft.SmallBasic.Library.GraphicsWindow.BackgroundColor = (Microsoft.SmallBasic.Library.Primitive)"Green";
    Microsoft.SmallBasic.Library.GraphicsWindow.Title = (Microsoft.SmallBasic.Library.Primitive)"Teleporter";
    gw = (Microsoft.SmallBasic.Library.Primitive)1000;
    gh = (Microsoft.SmallBasic.Library.Primitive)680;
    gt = (Microsoft.SmallBasic.Library.Primitive)0;
    gl = (Microsoft.SmallBasic.Library.Primitive)0;
    Microsoft.SmallBasic.Library.GraphicsWindow.PenWidth = (Microsoft.SmallBasic.Library.Primitive)1;
    // The window fills the desktop minus 15 pixels of width and 80 pixels of height.
    Microsoft.SmallBasic.Library.GraphicsWindow.Width = Microsoft.SmallBasic.Library.Desktop.Width - (Microsoft.SmallBasic.Library.Primitive)15;
    Microsoft.SmallBasic.Library.GraphicsWindow.Height = Microsoft.SmallBasic.Library.Desktop.Height - (Microsoft.SmallBasic.Library.Primitive)80;
    Microsoft.SmallBasic.Library.GraphicsWindow.Top = gt;
    Microsoft.SmallBasic.Library.GraphicsWindow.Left = gl;
    Microsoft.SmallBasic.Library.GraphicsWindow.Show();
    Microsoft.SmallBasic.Library.GraphicsWindow.CanResize = (Microsoft.SmallBasic.Library.Primitive)"False";
    mouseleftflag = (Microsoft.SmallBasic.Library.Primitive)0;
    mouserightflag = (Microsoft.SmallBasic.Library.Primitive)0;
    keydown = (Microsoft.SmallBasic.Library.Primitive)"False";
    keyleft = (Microsoft.SmallBasic.Library.Primitive)"False";
    keyright = (Microsoft.SmallBasic.Library.Primitive)"False";
    keyup = (Microsoft.SmallBasic.Library.Primitive)"False";
    keyq = (Microsoft.SmallBasic.Library.Primitive)"False";
    keyspace = (Microsoft.SmallBasic.Library.Primitive)"False";
    mouseleft = (Microsoft.SmallBasic.Library.Primitive)"False";
    mouseright = (Microsoft.SmallBasic.Library.Primitive)"False";
    // _Main overwrites this with "LevelBuilder" right after this method returns.
    mode = (Microsoft.SmallBasic.Library.Primitive)"normal";
    framerate = (Microsoft.SmallBasic.Library.Primitive)50;
    // 50 frames per second gives 1000 / 50 = 20 milliseconds per frame.
    frametime = (Microsoft.SmallBasic.Library.Primitive)1000 / framerate;
    // Every shape, grid square and snap step is sized by this value, so the shapes created below
    // are boxsize by boxsize.
    boxsize = (Microsoft.SmallBasic.Library.Primitive)30;
    // The palette layout and selection loops run from 1 to this count, and the shapes below and
    // setcorrectcolor cover objects 1 to 6.
    numavailobjects = (Microsoft.SmallBasic.Library.Primitive)6;
    // Each AddEllipse takes the brush colour in effect when it is called, so the colour is set
    // before each pair of shapes. It matches the colour setcorrectcolor uses for the same index.
    Microsoft.SmallBasic.Library.GraphicsWindow.BrushColor = Microsoft.SmallBasic.Library.GraphicsWindow.GetColorFromRGB((Microsoft.SmallBasic.Library.Primitive)0, (Microsoft.SmallBasic.Library.Primitive)0, (Microsoft.SmallBasic.Library.Primitive)0);
    @object = Microsoft.SmallBasic.Library.Primitive.SetArrayValue(Microsoft.SmallBasic.Library.Shapes.AddEllipse(boxsize, boxsize), @object, (Microsoft.SmallBasic.Library.Primitive)2);
    cursor = Microsoft.SmallBasic.Library.Primitive.SetArrayValue(Microsoft.SmallBasic.Library.Shapes.AddEllipse(boxsize, boxsize), cursor, (Microsoft.SmallBasic.Library.Primitive)2);
    // Both shapes start hidden. displayavailablelevelobjects shows the palette shapes and
    // updatecursorposition shows one cursor at a time.
    Microsoft.SmallBasic.Library.Shapes.HideShape(Microsoft.SmallBasic.Library.Primitive.GetArrayValue(@object, (Microsoft.SmallBasic.Library.Primitive)2));
    Microsoft.SmallBasic.Library.Shapes.HideShape(Microsoft.SmallBasic.Library.Primitive.GetArrayValue(cursor, (Microsoft.SmallBasic.Library.Primitive)2));
    Microsoft.SmallBasic.Library.GraphicsWindow.BrushColor = Microsoft.SmallBasic.Library.GraphicsWindow.GetColorFromRGB((Microsoft.SmallBasic.Library.Primitive)100, (Microsoft.SmallBasic.Library.Primitive)100, (Microsoft.SmallBasic.Library.Primitive)100);
    @object = Microsoft.SmallBasic.Library.Primitive.SetArrayValue(Microsoft.SmallBasic.Library.Shapes.AddEllipse(boxsize, boxsize), @object, (Microsoft.SmallBasic.Library.Primitive)3);
    cursor = Microsoft.SmallBasic.Library.Primitive.SetArrayValue(Microsoft.SmallBasic.Library.Shapes.AddEllipse(boxsize, boxsize), cursor, (Microsoft.SmallBasic.Library.Primitive)3);
    Microsoft.SmallBasic.Library.Shapes.HideShape(Microsoft.SmallBasic.Library.Primitive.GetArrayValue(@object, (Microsoft.SmallBasic.Library.Primitive)3));
    Microsoft.SmallBasic.Library.Shapes.HideShape(Microsoft.SmallBasic.Library.Primitive.GetArrayValue(cursor, (Microsoft.SmallBasic.Library.Primitive)3));
    Microsoft.SmallBasic.Library.GraphicsWindow.BrushColor = Microsoft.SmallBasic.Library.GraphicsWindow.GetColorFromRGB((Microsoft.SmallBasic.Library.Primitive)0, (Microsoft.SmallBasic.Library.Primitive)0, (Microsoft.SmallBasic.Library.Primitive)255);
    @object = Microsoft.SmallBasic.Library.Primitive.SetArrayValue(Microsoft.SmallBasic.Library.Shapes.AddEllipse(boxsize, boxsize), @object, (Microsoft.SmallBasic.Library.Primitive)4);
    cursor = Microsoft.SmallBasic.Library.Primitive.SetArrayValue(Microsoft.SmallBasic.Library.Shapes.AddEllipse(boxsize, boxsize), cursor, (Microsoft.SmallBasic.Library.Primitive)4);
    Microsoft.SmallBasic.Library.Shapes.HideShape(Microsoft.SmallBasic.Library.Primitive.GetArrayValue(@object, (Microsoft.SmallBasic.Library.Primitive)4));
    Microsoft.SmallBasic.Library.Shapes.HideShape(Microsoft.SmallBasic.Library.Primitive.GetArrayValue(cursor, (Microsoft.SmallBasic.Library.Primitive)4));
    Microsoft.SmallBasic.Library.GraphicsWindow.BrushColor = Microsoft.SmallBasic.Library.GraphicsWindow.GetColorFromRGB((Microsoft.SmallBasic.Library.Primitive)255, (Microsoft.SmallBasic.Library.Primitive)255, (Microsoft.SmallBasic.Library.Primitive)0);
    @object = Microsoft.SmallBasic.Library.Primitive.SetArrayValue(Microsoft.SmallBasic.Library.Shapes.AddEllipse(boxsize, boxsize), @object, (Microsoft.SmallBasic.Library.Primitive)5);
    cursor = Microsoft.SmallBasic.Library.Primitive.SetArrayValue(Microsoft.SmallBasic.Library.Shapes.AddEllipse(boxsize, boxsize), cursor, (Microsoft.SmallBasic.Library.Primitive)5);
    Microsoft.SmallBasic.Library.Shapes.HideShape(Microsoft.SmallBasic.Library.Primitive.GetArrayValue(@object, (Microsoft.SmallBasic.Library.Primitive)5));
    Microsoft.SmallBasic.Library.Shapes.HideShape(Microsoft.SmallBasic.Library.Primitive.GetArrayValue(cursor, (Microsoft.SmallBasic.Library.Primitive)5));
    Microsoft.SmallBasic.Library.GraphicsWindow.BrushColor = Microsoft.SmallBasic.Library.GraphicsWindow.GetColorFromRGB((Microsoft.SmallBasic.Library.Primitive)255, (Microsoft.SmallBasic.Library.Primitive)0, (Microsoft.SmallBasic.Library.Primitive)0);
    @object = Microsoft.SmallBasic.Library.Primitive.SetArrayValue(Microsoft.SmallBasic.Library.Shapes.AddEllipse(boxsize, boxsize), @object, (Microsoft.SmallBasic.Library.Primitive)6);
    cursor = Microsoft.SmallBasic.Library.Primitive.SetArrayValue(Microsoft.SmallBasic.Library.Shapes.AddEllipse(boxsize, boxsize), cursor, (Microsoft.SmallBasic.Library.Primitive)6);
    Microsoft.SmallBasic.Library.Shapes.HideShape(Microsoft.SmallBasic.Library.Primitive.GetArrayValue(@object, (Microsoft.SmallBasic.Library.Primitive)6));
    Microsoft.SmallBasic.Library.Shapes.HideShape(Microsoft.SmallBasic.Library.Primitive.GetArrayValue(cursor, (Microsoft.SmallBasic.Library.Primitive)6));
    // Object 1 is created last, so the brush is left white when this method returns.
    Microsoft.SmallBasic.Library.GraphicsWindow.BrushColor = Microsoft.SmallBasic.Library.GraphicsWindow.GetColorFromRGB((Microsoft.SmallBasic.Library.Primitive)255, (Microsoft.SmallBasic.Library.Primitive)255, (Microsoft.SmallBasic.Library.Primitive)255);
    @object = Microsoft.SmallBasic.Library.Primitive.SetArrayValue(Microsoft.SmallBasic.Library.Shapes.AddEllipse(boxsize, boxsize), @object, (Microsoft.SmallBasic.Library.Primitive)1);
    cursor = Microsoft.SmallBasic.Library.Primitive.SetArrayValue(Microsoft.SmallBasic.Library.Shapes.AddEllipse(boxsize, boxsize), cursor, (Microsoft.SmallBasic.Library.Primitive)1);
    Microsoft.SmallBasic.Library.Shapes.HideShape(Microsoft.SmallBasic.Library.Primitive.GetArrayValue(@object, (Microsoft.SmallBasic.Library.Primitive)1));
    Microsoft.SmallBasic.Library.Shapes.HideShape(Microsoft.SmallBasic.Library.Primitive.GetArrayValue(cursor, (Microsoft.SmallBasic.Library.Primitive)1));
  }
  
  /// <summary>
  /// Records a key press once per press. A key's flag changes to "True" only when it is "False", so
  /// repeated events while the key is held fall through. Q also raises qflag, which triggers one
  /// save.
  /// </summary>
  internal static void onkeydown()
  {
    if (Microsoft.SmallBasic.Library.Primitive.ConvertToBoolean(Microsoft.SmallBasic.Library.Primitive.op_And(Microsoft.SmallBasic.Library.GraphicsWindow.LastKey == (Microsoft.SmallBasic.Library.Primitive)"Up", keyup == (Microsoft.SmallBasic.Library.Primitive)"False")))
    {
      keyup = (Microsoft.SmallBasic.Library.Primitive)"True";
    }
    else if (Microsoft.SmallBasic.Library.Primitive.ConvertToBoolean(Microsoft.SmallBasic.Library.Primitive.op_And(Microsoft.SmallBasic.Library.GraphicsWindow.LastKey == (Microsoft.SmallBasic.Library.Primitive)"Down", keydown == (Microsoft.SmallBasic.Library.Primitive)"False")))
    {
      keydown = (Microsoft.SmallBasic.Library.Primitive)"True";
    }
    else if (Microsoft.SmallBasic.Library.Primitive.ConvertToBoolean(Microsoft.SmallBasic.Library.Primitive.op_And(Microsoft.SmallBasic.Library.GraphicsWindow.LastKey == (Microsoft.SmallBasic.Library.Primitive)"Left", keyleft == (Microsoft.SmallBasic.Library.Primitive)"False")))
    {
      keyleft = (Microsoft.SmallBasic.Library.Primitive)"True";
    }
    else if (Microsoft.SmallBasic.Library.Primitive.ConvertToBoolean(Microsoft.SmallBasic.Library.Primitive.op_And(Microsoft.SmallBasic.Library.GraphicsWindow.LastKey == (Microsoft.SmallBasic.Library.Primitive)"Right", keyright == (Microsoft.SmallBasic.Library.Primitive)"False")))
    {
      keyright = (Microsoft.SmallBasic.Library.Primitive)"True";
    }
    else if (Microsoft.SmallBasic.Library.Primitive.ConvertToBoolean(Microsoft.SmallBasic.Library.Primitive.op_And(Microsoft.SmallBasic.Library.GraphicsWindow.LastKey == (Microsoft.SmallBasic.Library.Primitive)"Space", keyspace == (Microsoft.SmallBasic.Library.Primitive)"False")))
    {
      keyspace = (Microsoft.SmallBasic.Library.Primitive)"True";
    }
    else if (Microsoft.SmallBasic.Library.Primitive.ConvertToBoolean(Microsoft.SmallBasic.Library.Primitive.op_And(Microsoft.SmallBasic.Library.GraphicsWindow.LastKey == (Microsoft.SmallBasic.Library.Primitive)"Q", keyq == (Microsoft.SmallBasic.Library.Primitive)"False")))
    {
      keyq = (Microsoft.SmallBasic.Library.Primitive)"True";
      qflag = (Microsoft.SmallBasic.Library.Primitive)1;
    }
  }
  
  /// <summary>
  /// Resets the released key's flag so onkeydown accepts its next press; releasing Q is what allows
  /// another save.
  /// </summary>
  internal static void onkeyup()
  {
    if (Microsoft.SmallBasic.Library.Primitive.ConvertToBoolean(Microsoft.SmallBasic.Library.GraphicsWindow.LastKey == (Microsoft.SmallBasic.Library.Primitive)"Up"))
    {
      keyup = (Microsoft.SmallBasic.Library.Primitive)"False";
    }
    else if (Microsoft.SmallBasic.Library.Primitive.ConvertToBoolean(Microsoft.SmallBasic.Library.GraphicsWindow.LastKey == (Microsoft.SmallBasic.Library.Primitive)"Down"))
    {
      keydown = (Microsoft.SmallBasic.Library.Primitive)"False";
    }
    else if (Microsoft.SmallBasic.Library.Primitive.ConvertToBoolean(Microsoft.SmallBasic.Library.GraphicsWindow.LastKey == (Microsoft.SmallBasic.Library.Primitive)"Left"))
    {
      keyleft = (Microsoft.SmallBasic.Library.Primitive)"False";
    }
    else if (Microsoft.SmallBasic.Library.Primitive.ConvertToBoolean(Microsoft.SmallBasic.Library.GraphicsWindow.LastKey == (Microsoft.SmallBasic.Library.Primitive)"Right"))
    {
      keyright = (Microsoft.SmallBasic.Library.Primitive)"False";
    }
    else if (Microsoft.SmallBasic.Library.Primitive.ConvertToBoolean(Microsoft.SmallBasic.Library.GraphicsWindow.LastKey == (Microsoft.SmallBasic.Library.Primitive)"Space"))
    {
      keyspace = (Microsoft.SmallBasic.Library.Primitive)"False";
    }
    else if (Microsoft.SmallBasic.Library.Primitive.ConvertToBoolean(Microsoft.SmallBasic.Library.GraphicsWindow.LastKey == (Microsoft.SmallBasic.Library.Primitive)"Q"))
    {
      keyq = (Microsoft.SmallBasic.Library.Primitive)"False";
    }
  }
  
  /// <summary>
  /// Acts only in editor mode. For each button that is down, it plays a sound and raises that
  /// button's one-shot flag for processmouseinput to consume. Both flags are set if both buttons
  /// are down.
  /// </summary>
  internal static void onmousedown()
  {
    if (Microsoft.SmallBasic.Library.Primitive.ConvertToBoolean(mode == (Microsoft.SmallBasic.Library.Primitive)"LevelBuilder"))
    {
      if (Microsoft.SmallBasic.Library.Primitive.ConvertToBoolean(Microsoft.SmallBasic.Library.Mouse.IsLeftButtonDown == (Microsoft.SmallBasic.Library.Primitive)"True"))
      {
        Microsoft.SmallBasic.Library.Sound.PlayClick();
        mouseleft = (Microsoft.SmallBasic.Library.Primitive)"True";
        mouseleftflag = (Microsoft.SmallBasic.Library.Primitive)1;
      }
      
      if (Microsoft.SmallBasic.Library.Primitive.ConvertToBoolean(Microsoft.SmallBasic.Library.Mouse.IsRightButtonDown == (Microsoft.SmallBasic.Library.Primitive)"True"))
      {
        Microsoft.SmallBasic.Library.Sound.PlayChime();
        mouseright = (Microsoft.SmallBasic.Library.Primitive)"True";
        mouserightflag = (Microsoft.SmallBasic.Library.Primitive)1;
      }
    }
  }
  
  /// <summary>
  /// Clears the held-button string for any button that is no longer down. It leaves the one-shot
  /// flags alone, since processmouseinput clears those.
  /// </summary>
  internal static void onmouseup()
  {
    if (Microsoft.SmallBasic.Library.Primitive.ConvertToBoolean(Microsoft.SmallBasic.Library.Mouse.IsLeftButtonDown == (Microsoft.SmallBasic.Library.Primitive)"False"))
    {
      mouseleft = (Microsoft.SmallBasic.Library.Primitive)"False";
    }
    
    if (Microsoft.SmallBasic.Library.Primitive.ConvertToBoolean(Microsoft.SmallBasic.Library.Mouse.IsRightButtonDown == (Microsoft.SmallBasic.Library.Primitive)"False"))
    {
      mouseright = (Microsoft.SmallBasic.Library.Primitive)"False";
    }
  }
}
