/*
 * Draws a character dot-matrix LCD as a WinForms control. It keeps a grid of character codes and
 * redraws every cell on each paint as a 5 by 8 block of small filled rectangles. LCDCharTable
 * supplies the dot pattern for each code 0x00 to 0xFF as eight row bytes, whose low five bits pick
 * the lit columns. Writing through the indexer or resizing the grid calls Invalidate, so the next
 * paint shows the change. A 500 ms UI timer flips a blink phase and repaints while blinking is on.
 * For each dot, DrawCharacter checks in turn the display switch, the blink block, the underline
 * cursor and the glyph bit.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace HD44780Lcd.Display.Components
{
    /// <summary>
    /// A new instance is a 20-column by 1-line grid with every cell '\0'. DisplayOn starts false,
    /// so every dot is drawn in PixelOffColor until something turns it on. The class sets no
    /// control size. The owner chooses the grid through SetColumns and SetLines, which are
    /// reachable from subclasses and from inside the same assembly, and chooses the colours and
    /// cursor through the public properties.
    /// </summary>
    public class CharacterLcdDisplay : UserControl
    {
        /// <summary>
        /// Each dot is a filled rectangle PixelSizeX wide and PixelSizeY tall, 2 by 3 screen
        /// pixels. DrawCharacter passes these two values as the width and height of every
        /// FillRectangle call.
        /// </summary>
        private const int PixelSizeX = 2;
        private const int PixelSizeY = 3;

        /// <summary>
        /// Cell size in dots, 5 columns by 8 rows. DrawCharacter uses these to work out how much
        /// room one character takes. Its loops count 5 and 8 directly, and every table entry holds
        /// 8 rows, so these values only affect spacing.
        /// </summary>
        private const int CharacterSizeX = 5;
        private const int CharacterSizeY = 8;

        /// <summary>
        /// Gap in screen pixels between neighbouring dots. It is added to the dot size to give the
        /// dot pitch: 1 + 2 = 3 across and 1 + 3 = 4 down. BackColor shows through these gaps
        /// because nothing paints them.
        /// </summary>
        private const int MarginX = 1;
        private const int MarginY = 1;

        /// <summary>
        /// Offset of the very first dot from the control's top-left corner, 5 px on each axis. No
        /// frame is drawn; the area is simply left to BackColor.
        /// </summary>
        private const int BorderX = 5;
        private const int BorderY = 5;

        /// <summary>
        /// Extra space between whole characters, 2 px between columns and 5 px between lines. It is
        /// added to the cell span, so the cell pitch is 15 + 2 = 17 px across and 32 + 5 = 37 px
        /// down.
        /// </summary>
        private const int LineSpacingX = 2;
        private const int LineSpacingY = 5;

        /// <summary>
        /// Built once in the constructor, so each control has its own table. Writing into a row
        /// array returned by its indexer changes only this control's drawing.
        /// </summary>
        protected LCDCharTable LCDCharTable;

        /// <summary>
        /// Screen contents stored as lines of columns, read as Characters[y][x]. The outer length
        /// is CharactersY and each row is CharactersX long. SetLines replaces the whole array, so
        /// text does not survive a resize. New cells hold '\0', which uses table entry 0x00 and
        /// draws no dots.
        /// </summary>
        protected char[][] Characters;
        /// <summary>
        /// Column count. The setter is protected; outside code changes it through SetColumns, which
        /// also reallocates Characters. A subclass that assigns it directly leaves the rows at
        /// their old length until SetLines runs, and the paint loop relies on the two agreeing.
        /// </summary>
        public int CharactersX { get; protected set; }
        /// <summary>
        /// Line count. After every SetLines it equals Characters.Length, and OnPaint uses it as the
        /// outer loop bound.
        /// </summary>
        public int CharactersY { get; protected set; }

        /// <summary>
        /// When true, the bottom dot row (yy == 7) of the cursor cell is lit as an underline. This
        /// test runs before the glyph test, so it lights that row whatever the glyph holds there.
        /// Because the table's eighth rows are all zero, the underline never hides glyph dots.
        /// </summary>
        public Boolean ShowCursor { get; set; }
        /// <summary>
        /// Cursor column; CursorY is the cursor line. DrawCharacter compares them with each cell's
        /// x and y. They are not range-checked: a value outside the grid matches no cell, so no
        /// cursor appears. Like the other cursor properties, setting them does not repaint by
        /// itself.
        /// </summary>
        public int CursorX { get; set; }
        public int CursorY { get; set; }
        /// <summary>
        /// When true, the timer flips BlinkVisible every 500 ms, and the cursor cell alternates
        /// between a fully lit 5 by 8 block and its normal look, one full cycle per second. Turning
        /// it off stops the flipping but leaves BlinkVisible at its last value. DrawCharacter tests
        /// BlinkCursor first, so that leftover value has no effect.
        /// </summary>
        public Boolean BlinkCursor { get; set; }
        /// <summary>
        /// Current blink phase. Only blinkTimer_Tick changes it, and it starts false.
        /// </summary>
        private bool BlinkVisible { get; set; }

        /// <summary>
        /// Checked before anything else in DrawCharacter: while it is false, every dot is drawn in
        /// PixelOffColor, cursor included. Its setter does not call Invalidate, so the change shows
        /// at the next paint.
        /// </summary>
        public bool DisplayOn { get; set; }

        /// <summary>
        /// Colour of lit dots. DrawCharacter makes a new brush from it for every cell, so a new
        /// value is picked up at the next paint without further handling.
        /// </summary>
        public Color PixelOnColor { get; set; }
        /// <summary>
        /// Colour of unlit dots. It is separate from BackColor, which fills the border and the 1 px
        /// gaps, so with the default colours the unlit dots remain visible as a faint grid.
        /// </summary>
        public Color PixelOffColor { get; set; }

        /// <summary>
        /// Reads or writes the code at column x, line y. The arguments are x then y, but the array
        /// is indexed [y][x]. An x or y outside the grid throws IndexOutOfRangeException from the
        /// array access. To be drawable, a stored code must be below 256, because DrawCharacter
        /// uses it to index the 256-entry table.
        /// </summary>
        public char this[int x, int y]
        {
            get
            {
                // Swaps the indices to match the line-major layout of Characters.
                return Characters[y][x];
            }
            set
            {
                // Stores first, then invalidates the whole control. Invalidate only schedules a
                // paint, so several writes in a row are all drawn together by one later OnPaint.
                Characters[y][x] = value;
                Invalidate();
            }
        }

        /// <summary>
        /// Sets a 20 by 1 grid, the glyph table and the default colours, turns on double buffering,
        /// then starts a blink timer that is disposed along with the control.
        /// </summary>
        public CharacterLcdDisplay()
        {
            // Must come before SetLines below, because SetLines sizes each row from CharactersX.
            // With CharactersX still 0, the single row would have no columns and nothing would be
            // drawn.
            this.CharactersX = 20;

            // The table has to exist before the first paint. DrawCharacter indexes it for every
            // dot that the DisplayOn and cursor tests do not decide.
            this.LCDCharTable = new LCDCharTable();

            // BackColor fills the border and the gaps between dots. PixelOnColor and PixelOffColor
            // are the dot colours. All three are only defaults, and the owner may replace them.
            this.BackColor = Color.FromArgb(0, 255, 102);
            this.PixelOnColor = Color.Black;
            this.PixelOffColor = Color.FromArgb(0, 220, 85);

            // Each paint fills one rectangle per dot: 40 per cell, so 800 for the default 20 by 1
            // grid. Double buffering draws these off-screen and shows them in one step, so the
            // repaint on every blink does not flicker.
            this.DoubleBuffered = true;

            // Allocates the 1 by 20 Characters array and requests the first paint.
            SetLines(1);

            // blinking cursor
            var blinkTimer = new System.Windows.Forms.Timer();
            // The Tick event fires on the UI thread at this interval whether or not blinking is
            // enabled. The handler decides whether anything changes.
            blinkTimer.Interval = 500; // 1/2 sec
            // The handler runs on the same thread as painting, so BlinkVisible is never changed
            // partway through an OnPaint.
            blinkTimer.Tick += new EventHandler(blinkTimer_Tick);
            blinkTimer.Enabled = true;
            // The timer is referenced only by this local variable and this closure. Disposing the
            // control disposes the timer too, which stops its ticks.
            this.Disposed += delegate { blinkTimer.Dispose(); };
        }

        /// <summary>
        /// Changes the column count, then reallocates the grid at the current line count, which
        /// clears every cell. A sequence such as SetColumns(16) followed by SetLines(2) allocates
        /// twice and ends with an empty 2 by 16 grid.
        /// </summary>
        internal protected void SetColumns(int n)
        {
            CharactersX = n;
            // Rebuilds every row at the new width. Without it, the paint loop would index past the
            // end of old, shorter rows when widening, or ignore the extra entries when narrowing.
            SetLines(CharactersY); // fix the array
        }

        /// <summary>
        /// Sets the line count and allocates a fresh CharactersY by CharactersX array of '\0',
        /// discarding any existing text. A count of 0 gives an empty outer array, so OnPaint draws
        /// no cells. A negative count throws OverflowException from the array creation, after
        /// CharactersY has already been changed.
        /// </summary>
        internal protected void SetLines(int n)
        {
            // Set before the allocation, because the loop below uses CharactersY as its bound.
            CharactersY = n;

            Characters = new char[CharactersY][];
            // Each line gets its own row array, so no two lines share storage and a write to one
            // cell never shows up in another line.
            for (int i = 0; i < CharactersY; i++)
                Characters[i] = new char[CharactersX];


            // Schedules a repaint so the cleared grid replaces the old picture. Without it, stale
            // text would stay on screen until some other event caused a paint.
            Invalidate();
        }


        /// <summary>
        /// Called every 500 ms. When BlinkCursor is false it does nothing, so no repaint is
        /// scheduled and the phase stays as it was.
        /// </summary>
        private void blinkTimer_Tick(object sender, EventArgs e)
        {
            if (BlinkCursor)
            {
                // Flipping once per tick gives 500 ms with the cursor cell fully lit and 500 ms
                // with the cell drawn normally.
                BlinkVisible = !BlinkVisible;
                // Repaints the whole control, not only the cursor cell, so each blink redraws
                // every dot. Double buffering keeps this from flickering.
                Invalidate();
            }
        }

        protected override void OnPaint(PaintEventArgs args)
        {
            // Raises the Paint event first, so anything drawn by outside Paint handlers lies under
            // the LCD dots drawn next.
            base.OnPaint(args);

            // Both bounds come from the properties, which SetLines keeps equal to the array's
            // actual shape.
            for (int ay = 0; ay < CharactersY; ay++)
                for (int ax = 0; ax < CharactersX; ax++)
                    DrawCharacter(args.Graphics, ax, ay);
        }


        private void DrawCharacter(Graphics graphics, int x, int y)
        {
            // Two brushes are created for each cell and disposed at the end, so a 16 by 2 grid
            // creates and frees 64 brushes per paint. They take the colours current at this
            // moment, which is why a colour change needs no extra handling.
            Brush pixelOn = new SolidBrush(PixelOnColor);
            Brush pixelOff = new SolidBrush(PixelOffColor);

            // Set on every pass of the inner loop to one of the two brushes; it owns nothing
            // itself.
            Brush pixel;

            // These locals hold the dot size, 2 by 3, while spaceX and spaceY below hold the 1 px
            // gap. Their sum is the dot pitch used in the position formula.
            var pixelSpacingX = PixelSizeX;
            var pixelSpacingY = PixelSizeY;

            // Starting offset for the first cell, 5 px on each axis.
            var startX = BorderX;
            var startY = BorderY;

            var spaceX = MarginX;
            var spaceY = MarginY;

            // Width and height of one character's dot area, including the gap after its last dot:
            // 5 × (1 + 2) = 15 and 8 × (1 + 3) = 32.
            var pixelX = CharacterSizeX * (spaceX + pixelSpacingX);
            var pixelY = CharacterSizeY * (spaceY + pixelSpacingY);

            // Gap between cells. It is added to pixelX and pixelY to give the cell pitch, 17
            // across and 37 down.
            var charX   = LineSpacingX;
            var charY   = LineSpacingY;

            // Visits the 8 dot rows top to bottom and the 5 columns left to right. Every table
            // entry has exactly 8 rows, so yy stays in range. Bit 0x10 of a row byte is the
            // leftmost dot, and 0x10 >> xx moves one bit right per column. For a row of 0b10001:
            // xx = 0 tests 0x10 and is lit, xx = 2 tests 0x04 and is off, and xx = 4 tests 0x01
            // and is lit. Bits above 0x10 are never tested.
            for (int yy = 0; yy < 8; yy++)
                for (int xx = 0; xx < 5; xx++)
                {
                    // The order of the tests sets their priority. Display off hides everything. A
                    // visible blink phase lights the whole cursor cell. The underline lights row 7
                    // of the cursor cell. Otherwise the glyph bit decides. With both cursor kinds
                    // on, the cell shows the solid block for 500 ms, then the glyph plus underline
                    // for 500 ms. A cell code of 256 or more throws IndexOutOfRangeException at
                    // the table lookup.
                    if (!DisplayOn)
                        pixel = pixelOff;
                    else if (BlinkCursor && BlinkVisible && (CursorX == x && CursorY == y))
                        pixel = pixelOn;
                    else if (ShowCursor && yy == 7 && (CursorX == x && CursorY == y))
                        pixel = pixelOn;
                    else
                        pixel = (LCDCharTable[Characters[y][x]][yy] & (0x10 >> xx)) != 0 ? pixelOn : pixelOff;

                    // The x position is border, plus the dot's offset inside the cell, plus the
                    // cell's offset; y uses the vertical pitches the same way. The 2 by 3
                    // rectangle is one pixel smaller than the 3 by 4 pitch, which leaves the
                    // BackColor gaps. For a 16 by 2 grid the last dot ends at x = 5 + 12 + 255 + 2
                    // = 274 and y = 5 + 28 + 37 + 3 = 73. The control needs at least that size to
                    // show every dot.
                    graphics.FillRectangle(pixel,
                                        startX + (xx * (spaceX + pixelSpacingX)) + (x * (pixelX + charX)),
                                        startY + (yy * (spaceY + pixelSpacingY)) + (y * (pixelY + charY)),
                                        pixelSpacingX, pixelSpacingY
                                );
                }
            // Brushes hold GDI+ handles, so they are released as soon as the cell is done rather
            // than left for the garbage collector; 40 fills share the same two brushes.
            pixelOn.Dispose();
            pixelOff.Dispose();
        }
    }

    /// <summary>
    /// Dot patterns used by CharacterLcdDisplay: one entry per code from 0x00 to 0xFF. Each entry
    /// is eight row bytes, top row first, and only the low five bits of each byte are read.
    /// </summary>
    public class LCDCharTable
    {
        /// <summary>
        /// Indexed by numeric character code. The constructor fills every slot from 0x00 to 0xFF,
        /// so a lookup in that range never returns null.
        /// </summary>
        private byte[][] Characters;

        /// <summary>
        /// Returns the stored row array itself, not a copy, so a caller that writes into it changes
        /// that glyph for every later paint. The char is converted to its numeric code, and a code
        /// above 0xFF throws IndexOutOfRangeException.
        /// </summary>
        public byte[] this[char c]
        {
            get
            {
                // The cast only widens the char; no mapping or folding of codes happens, so each
                // code reads exactly its own slot.
                return Characters[(int)c];
            }
        }

        /// <summary>
        /// Fills all 256 slots in ascending code order. In every entry the eighth row is zero,
        /// which keeps the row that the underline cursor uses free of glyph dots.
        /// </summary>
        public LCDCharTable()
        {
            // Creates only the outer array. Each slot is null until its assignment below gives it
            // a fresh 8-byte array, and no two slots share an array.
            Characters = new byte[256][];

            // Entry 0x00 is what every newly allocated cell holds, since char arrays start as
            // '\0'. A screen nobody has written to therefore draws no dots, only a cursor if one
            // is on.
            Characters[0x00] = new byte[] { 0, 0, 0, 0, 0, 0, 0, 0 }; // blank char
            Characters[0x01] = new byte[] { 0, 0, 0, 0, 0, 0, 0, 0 }; // blank char
            Characters[0x02] = new byte[] { 0, 0, 0, 0, 0, 0, 0, 0 }; // blank char
            Characters[0x03] = new byte[] { 0, 0, 0, 0, 0, 0, 0, 0 }; // blank char
            Characters[0x04] = new byte[] { 0, 0, 0, 0, 0, 0, 0, 0 }; // blank char
            Characters[0x05] = new byte[] { 0, 0, 0, 0, 0, 0, 0, 0 }; // blank char
            Characters[0x06] = new byte[] { 0, 0, 0, 0, 0, 0, 0, 0 }; // blank char
            Characters[0x07] = new byte[] { 0, 0, 0, 0, 0, 0, 0, 0 }; // blank char
           
            // Codes 0x08 to 0x0F are all-zero rows as well. These early blank entries are written
            // in decimal zeros rather than binary, which draws the same because only the bit
            // values are tested.
            Characters[0x08] = new byte[] { 0, 0, 0, 0, 0, 0, 0, 0 }; // blank char
            Characters[0x09] = new byte[] { 0, 0, 0, 0, 0, 0, 0, 0 }; // blank char
            Characters[0x0A] = new byte[] { 0, 0, 0, 0, 0, 0, 0, 0 }; // blank char
            Characters[0x0B] = new byte[] { 0, 0, 0, 0, 0, 0, 0, 0 }; // blank char
            Characters[0x0C] = new byte[] { 0, 0, 0, 0, 0, 0, 0, 0 }; // blank char
            Characters[0x0D] = new byte[] { 0, 0, 0, 0, 0, 0, 0, 0 }; // blank char
            Characters[0x0E] = new byte[] { 0, 0, 0, 0, 0, 0, 0, 0 }; // blank char
            Characters[0x0F] = new byte[] { 0, 0, 0, 0, 0, 0, 0, 0 }; // blank char
           
            // Codes 0x10 to 0x1F complete the run of 32 all-zero entries that starts at 0x00.
            Characters[0x10] = new byte[] { 0, 0, 0, 0, 0, 0, 0, 0 }; // blank char
            Characters[0x11] = new byte[] { 0, 0, 0, 0, 0, 0, 0, 0 }; // blank char
            Characters[0x12] = new byte[] { 0, 0, 0, 0, 0, 0, 0, 0 }; // blank char
            Characters[0x13] = new byte[] { 0, 0, 0, 0, 0, 0, 0, 0 }; // blank char
            Characters[0x14] = new byte[] { 0, 0, 0, 0, 0, 0, 0, 0 }; // blank char
            Characters[0x15] = new byte[] { 0, 0, 0, 0, 0, 0, 0, 0 }; // blank char
            Characters[0x16] = new byte[] { 0, 0, 0, 0, 0, 0, 0, 0 }; // blank char
            Characters[0x17] = new byte[] { 0, 0, 0, 0, 0, 0, 0, 0 }; // blank char
           
            Characters[0x18] = new byte[] { 0, 0, 0, 0, 0, 0, 0, 0 }; // blank char
            Characters[0x19] = new byte[] { 0, 0, 0, 0, 0, 0, 0, 0 }; // blank char
            Characters[0x1A] = new byte[] { 0, 0, 0, 0, 0, 0, 0, 0 }; // blank char
            Characters[0x1B] = new byte[] { 0, 0, 0, 0, 0, 0, 0, 0 }; // blank char
            Characters[0x1C] = new byte[] { 0, 0, 0, 0, 0, 0, 0, 0 }; // blank char
            Characters[0x1D] = new byte[] { 0, 0, 0, 0, 0, 0, 0, 0 }; // blank char
            Characters[0x1E] = new byte[] { 0, 0, 0, 0, 0, 0, 0, 0 }; // blank char
            Characters[0x1F] = new byte[] { 0, 0, 0, 0, 0, 0, 0, 0 }; // blank char

            // From code 0x20 on, rows are written as binary literals, one per line, so the five
            // digits line up with the five drawn columns from left to right. Entry 0x20 itself is
            // all zero.
            Characters[0x20] = new byte[] { 0, 0, 0, 0, 0, 0, 0, 0 };
            // The first literal is drawn at yy = 0 and the eighth at yy = 7. A row such as 0b00100
            // passes the mask test only when xx = 2, because 0x10 >> 2 = 0x04, so just the middle
            // dot of that row is lit.
            Characters[0x21] = new byte[] { 0b00100,
                                            0b00100,
                                            0b00100,
                                            0b00100,
                                            0b00100,
                                            0b00000,
                                            0b00100,
                                            0b00000 };
            Characters[0x22] = new byte[] { 0b01010,
                                            0b01010,
                                            0b01010,
                                            0b00000,
                                            0b00000,
                                            0b00000,
                                            0b00000,
                                            0b00000 };
            Characters[0x23] = new byte[] { 0b01010,
                                            0b01010,
                                            0b11111,
                                            0b01010,
                                            0b11111,
                                            0b01010,
                                            0b01010,
                                            0b00000 };
            Characters[0x24] = new byte[] { 0b00100,
                                            0b01111,
                                            0b10100,
                                            0b01110,
                                            0b00101,
                                            0b11110,
                                            0b00100,
                                            0b00000 };
            Characters[0x25] = new byte[] { 0b11000,
                                            0b11001,
                                            0b00010,
                                            0b00100,
                                            0b01000,
                                            0b10011,
                                            0b00011,
                                            0b00000 };
            Characters[0x26] = new byte[] { 0b01100,
                                            0b10010, 
                                            0b10100,
                                            0b01000,
                                            0b10101,
                                            0b10010,
                                            0b01101,
                                            0b00000 };
            Characters[0x27] = new byte[] { 0b01100,
                                            0b00100,
                                            0b01000,
                                            0b00000,
                                            0b00000,
                                            0b00000,
                                            0b00000,
                                            0b00000 };
            Characters[0x28] = new byte[] { 0b00010, 
                                            0b00100, 
                                            0b01000, 
                                            0b01000, 
                                            0b01000, 
                                            0b00100, 
                                            0b00010, 
                                            0b00000 };
            Characters[0x29] = new byte[] { 0b01000,
                                            0b00100,
                                            0b00010,
                                            0b00010,
                                            0b00010,
                                            0b00100,
                                            0b01000,
                                            0b00000 };
            Characters[0x2A] = new byte[] { 0b00000,
                                            0b00100,
                                            0b10101,
                                            0b01110,
                                            0b10101,
                                            0b00100,
                                            0b00000,
                                            0b00000 };
            Characters[0x2B] = new byte[] { 0b00000,
                                            0b00100,
                                            0b00100,
                                            0b11111,
                                            0b00100,
                                            0b00100,
                                            0b00000,
                                            0b00000 };
            Characters[0x2C] = new byte[] { 0b00000,
                                            0b00000,
                                            0b00000,
                                            0b00000,
                                            0b01100,
                                            0b00100,
                                            0b01000,
                                            0b00000 };
            Characters[0x2D] = new byte[] { 0b00000,
                                            0b00000,
                                            0b00000,
                                            0b11111,
                                            0b00000,
                                            0b00000,
                                            0b00000,
                                            0b00000 };
            Characters[0x2E] = new byte[] { 0b00000,
                                            0b00000,
                                            0b00000,
                                            0b00000,
                                            0b00000,
                                            0b01100,
                                            0b01100,
                                            0b00000 };
            Characters[0x2F] = new byte[] { 0b00000,
                                            0b00001,
                                            0b00010,
                                            0b00100,
                                            0b01000,
                                            0b10000,
                                            0b00000,
                                            0b00000 };

            // Entries keep the same layout throughout: eight literals, five significant digits
            // each, and a zero last row.
            Characters[0x30] = new byte[] { 0b01110,
                                            0b10001,
                                            0b10011,
                                            0b10101,
                                            0b11001,
                                            0b10001,
                                            0b01110,
                                            0b00000 };
            Characters[0x31] = new byte[] { 0b00100,
                                            0b01100,
                                            0b00100,
                                            0b00100,
                                            0b00100,
                                            0b00100,
                                            0b01110,
                                            0b00000 };
            Characters[0x32] = new byte[] { 0b01110,
                                            0b10001,
                                            0b00001,
                                            0b00010,
                                            0b00100,
                                            0b01000,
                                            0b11111,
                                            0b00000 };
            Characters[0x33] = new byte[] { 0b11111, 
                                            0b00010, 
                                            0b00100, 
                                            0b00010, 
                                            0b00001, 
                                            0b10001, 
                                            0b01110, 
                                            0b00000 };
            Characters[0x34] = new byte[] { 0b00010, 
                                            0b00110, 
                                            0b01010, 
                                            0b10010, 
                                            0b11111, 
                                            0b00010, 
                                            0b00010, 
                                            0b00000 };
            Characters[0x35] = new byte[] { 0b11111,
                                            0b10000,
                                            0b11110,
                                            0b00001,
                                            0b00001,
                                            0b10001,
                                            0b01110,
                                            0b00000 };
            Characters[0x36] = new byte[] { 0b00110,
                                            0b01000,
                                            0b10000,
                                            0b11110,
                                            0b10001,
                                            0b10001,
                                            0b01110,
                                            0b00000 };
            Characters[0x37] = new byte[] { 0b11111,
                                            0b00001,
                                            0b00010,
                                            0b00100,
                                            0b01000,
                                            0b01000,
                                            0b01000,
                                            0b00000 };
            Characters[0x38] = new byte[] { 0b01110,
                                            0b10001,
                                            0b10001,
                                            0b01110,
                                            0b10001,
                                            0b10001,
                                            0b01110,
                                            0b00000 };
            Characters[0x39] = new byte[] { 0b01110, 
                                            0b10001, 
                                            0b10001, 
                                            0b01111, 
                                            0b00001, 
                                            0b00010, 
                                            0b01100,
                                            0b00000 };
            Characters[0x3A] = new byte[] { 0b00000,
                                            0b01100,
                                            0b01100,
                                            0b00000,
                                            0b01100,
                                            0b01100,
                                            0b00000,
                                            0b00000 };
            Characters[0x3B] = new byte[] { 0b00000,
                                            0b01100,
                                            0b01100,
                                            0b00000,
                                            0b01100,
                                            0b00100,
                                            0b01000,
                                            0b00000 };
            Characters[0x3C] = new byte[] { 0b00010,
                                            0b00100,
                                            0b01000,
                                            0b10000,
                                            0b01000, 
                                            0b00100,
                                            0b00010,
                                            0b00000 };
            Characters[0x3D] = new byte[] { 0b00000,
                                            0b00000,
                                            0b11111,
                                            0b00000,
                                            0b11111,
                                            0b00000,
                                            0b00000,
                                            0b00000 };
            Characters[0x3E] = new byte[] { 0b10000,
                                            0b01000,
                                            0b00100,
                                            0b00010,
                                            0b00100,
                                            0b01000,
                                            0b10000,
                                            0b00000 };
            Characters[0x3F] = new byte[] { 0b01110,
                                            0b10001,
                                            0b00001,
                                            0b00010,
                                            0b00100,
                                            0b00000,
                                            0b00100,
                                            0b00000 };

            Characters[0x40] = new byte[] { 0b01110,
                                            0b10001,
                                            0b00001,
                                            0b01101,
                                            0b10101,
                                            0b10101,
                                            0b01110,
                                            0b00000 };
            Characters[0x41] = new byte[] { 0b01110,
                                            0b10001,
                                            0b10001,
                                            0b10001,
                                            0b11111,
                                            0b10001,
                                            0b10001,
                                            0b00000 };
            Characters[0x42] = new byte[] { 0b11110,
                                            0b10001,
                                            0b10001,
                                            0b11110,
                                            0b10001,
                                            0b10001,
                                            0b11110,
                                            0b00000 };
            Characters[0x43] = new byte[] { 0b01110,
                                            0b10001,
                                            0b10000,
                                            0b10000,
                                            0b10000,
                                            0b10001, 
                                            0b01110,
                                            0b00000 };
            Characters[0x44] = new byte[] { 0b11110,
                                            0b10001,
                                            0b10001,
                                            0b10001,
                                            0b10001,
                                            0b10001,
                                            0b11110,
                                            0b00000 };
            Characters[0x45] = new byte[] { 0b11111,
                                            0b10000,
                                            0b10000,
                                            0b11110,
                                            0b10000,
                                            0b10000,
                                            0b11111,
                                            0b00000 };
            Characters[0x46] = new byte[] { 0b11111,
                                            0b10000,
                                            0b10000,
                                            0b11110,
                                            0b10000,
                                            0b10000,
                                            0b10000,
                                            0b00000 };
            Characters[0x47] = new byte[] { 0b01110,
                                            0b10001,
                                            0b10000,
                                            0b10111,
                                            0b10001,
                                            0b10001,
                                            0b01111,
                                            0b00000 };
            Characters[0x48] = new byte[] { 0b10001,
                                            0b10001,
                                            0b10001,
                                            0b11111,
                                            0b10001,
                                            0b10001,
                                            0b10001,
                                            0b00000 };
            Characters[0x49] = new byte[] { 0b01110,
                                            0b00100,
                                            0b00100,
                                            0b00100,
                                            0b00100,
                                            0b00100,
                                            0b01110,
                                            0b00000 };
            Characters[0x4A] = new byte[] { 0b00111, 
                                            0b00010, 
                                            0b00010, 
                                            0b00010, 
                                            0b00010, 
                                            0b10010, 
                                            0b01100, 
                                            0b00000 };
            Characters[0x4B] = new byte[] { 0b10001, 
                                            0b10010, 
                                            0b10100, 
                                            0b11000, 
                                            0b10100, 
                                            0b10010, 
                                            0b10001, 
                                            0b00000 };
            Characters[0x4C] = new byte[] { 0b10000,
                                            0b10000,
                                            0b10000,
                                            0b10000,
                                            0b10000,
                                            0b10000,
                                            0b11111,
                                            0b00000 };
            Characters[0x4D] = new byte[] { 0b10001,
                                            0b11011,
                                            0b10101,
                                            0b10101,
                                            0b10001,
                                            0b10001,
                                            0b10001,
                                            0b00000 };
            Characters[0x4E] = new byte[] { 0b10001,
                                            0b10001,
                                            0b11001,
                                            0b10101,
                                            0b10011,
                                            0b10001,
                                            0b10001,
                                            0b00000 };
            Characters[0x4F] = new byte[] { 0b01110,
                                            0b10001,
                                            0b10001,
                                            0b10001,
                                            0b10001, 
                                            0b10001, 
                                            0b01110,
                                            0b00000 };

            Characters[0x50] = new byte[] { 0b11110,
                                            0b10001,
                                            0b10001,
                                            0b11110,
                                            0b10000,
                                            0b10000,
                                            0b10000,
                                            0b00000 };
            Characters[0x51] = new byte[] { 0b01110,
                                            0b10001,
                                            0b10001,
                                            0b10001,
                                            0b10101, 
                                            0b10010, 
                                            0b01101,
                                            0b00000 };
            Characters[0x52] = new byte[] { 0b11110,
                                            0b10001, 
                                            0b10001, 
                                            0b11110, 
                                            0b10100, 
                                            0b10010, 
                                            0b10001,
                                            0b00000 };
            Characters[0x53] = new byte[] { 0b01111,
                                            0b10000,
                                            0b10000,
                                            0b01110,
                                            0b00001,
                                            0b00001,
                                            0b11110,
                                            0b00000 };
            Characters[0x54] = new byte[] { 0b11111,
                                            0b00100,
                                            0b00100,
                                            0b00100,
                                            0b00100,
                                            0b00100,
                                            0b00100,
                                            0b00000 };
            Characters[0x55] = new byte[] { 0b10001,
                                            0b10001,
                                            0b10001,
                                            0b10001,
                                            0b10001,
                                            0b10001,
                                            0b01110,
                                            0b00000 };
            Characters[0x56] = new byte[] { 0b10001,
                                            0b10001, 
                                            0b10001, 
                                            0b10001, 
                                            0b10001, 
                                            0b01010, 
                                            0b00100,
                                            0b00000 };
            Characters[0x57] = new byte[] { 0b10001,
                                            0b10001,
                                            0b10001,
                                            0b10101,
                                            0b10101,
                                            0b10101,
                                            0b01010,
                                            0b00000 };
            Characters[0x58] = new byte[] { 0b10001,
                                            0b10001,
                                            0b01010,
                                            0b00100, 
                                            0b01010, 
                                            0b10001, 
                                            0b10001,
                                            0b00000 };
            Characters[0x59] = new byte[] { 0b10001,
                                            0b10001,
                                            0b10001,
                                            0b01010,
                                            0b00100,
                                            0b00100,
                                            0b00100,
                                            0b00000 };
            Characters[0x5A] = new byte[] { 0b11111,
                                            0b00001,
                                            0b00010,
                                            0b00100,
                                            0b01000,
                                            0b10000,
                                            0b11111,
                                            0b00000 };
            Characters[0x5B] = new byte[] { 0b01110,
                                            0b01000,
                                            0b01000,
                                            0b01000,
                                            0b01000,
                                            0b01000,
                                            0b01110,
                                            0b00000 };
            Characters[0x5C] = new byte[] { 0b10001, 
                                            0b01010, 
                                            0b11111, 
                                            0b00100, 
                                            0b11111, 
                                            0b00100, 
                                            0b00100, 
                                            0b00000 };
            Characters[0x5D] = new byte[] { 0b01110,
                                            0b00010,
                                            0b00010,
                                            0b00010,
                                            0b00010,
                                            0b00010,
                                            0b01110, 
                                            0b00000 };
            Characters[0x5E] = new byte[] { 0b00100,
                                            0b01010, 
                                            0b10001, 
                                            0b00000, 
                                            0b00000, 
                                            0b00000, 
                                            0b00000, 
                                            0b00000 };
            Characters[0x5F] = new byte[] { 0b00000,
                                            0b00000,
                                            0b00000,
                                            0b00000,
                                            0b00000,
                                            0b00000,
                                            0b11111,
                                            0b00000 };

            Characters[0x60] = new byte[] { 0b01000,
                                            0b00100,
                                            0b00010,
                                            0b00000,
                                            0b00000,
                                            0b00000,
                                            0b00000,
                                            0b00000 };
            Characters[0x61] = new byte[] { 0b00000,
                                            0b00000,
                                            0b01110,
                                            0b00001,
                                            0b01111,
                                            0b10001,
                                            0b01111,
                                            0b00000 };
            Characters[0x62] = new byte[] { 0b10000,
                                            0b10000,
                                            0b10110,
                                            0b11001,
                                            0b10001,
                                            0b10001,
                                            0b11110,
                                            0b00000 };
            Characters[0x63] = new byte[] { 0b00000,
                                            0b00000,
                                            0b01110,
                                            0b10000, 
                                            0b10000, 
                                            0b10001, 
                                            0b01110,
                                            0b00000 };
            Characters[0x64] = new byte[] { 0b00001, 
                                            0b00001, 
                                            0b01101, 
                                            0b10011, 
                                            0b10001, 
                                            0b10001, 
                                            0b01111,
                                            0b00000 };
            Characters[0x65] = new byte[] { 0b00000,
                                            0b00000,
                                            0b01110,
                                            0b10001,
                                            0b11111,
                                            0b10000,
                                            0b01110,
                                            0b00000 };
            Characters[0x66] = new byte[] { 0b00110,
                                            0b01001,
                                            0b01000,
                                            0b11100,
                                            0b01000,
                                            0b01000,
                                            0b01000,
                                            0b00000 };
            Characters[0x67] = new byte[] { 0b00000,
                                            0b00000,
                                            0b01111,
                                            0b10001,
                                            0b01111,
                                            0b00001,
                                            0b01110,
                                            0b00000 };
            Characters[0x68] = new byte[] { 0b10000, 
                                            0b10000, 
                                            0b10110, 
                                            0b11001, 
                                            0b10001, 
                                            0b10001, 
                                            0b10001,
                                            0b00000 };
            Characters[0x69] = new byte[] { 0b00100,
                                            0b00000,
                                            0b01100,
                                            0b00100,
                                            0b00100,
                                            0b00100,
                                            0b01110,
                                            0b00000 };
            Characters[0x6A] = new byte[] { 0b00010, 
                                            0b00000, 
                                            0b00110, 
                                            0b00010, 
                                            0b00010, 
                                            0b10010, 
                                            0b01100,
                                            0b00000 };
            Characters[0x6B] = new byte[] { 0b10000,
                                            0b10000,
                                            0b10010,
                                            0b10100,
                                            0b11000,
                                            0b10100,
                                            0b10010,
                                            0b00000 };
            Characters[0x6C] = new byte[] { 0b01100,
                                            0b00100,
                                            0b00100,
                                            0b00100,
                                            0b00100,
                                            0b00100,
                                            0b01110,
                                            0b00000 };
            Characters[0x6D] = new byte[] { 0b00000,
                                            0b00000,
                                            0b11010,
                                            0b10101,
                                            0b10101,
                                            0b10001,
                                            0b10001,
                                            0b00000 };
            Characters[0x6E] = new byte[] { 0b00000,
                                            0b00000,
                                            0b10110, 
                                            0b11001, 
                                            0b10001, 
                                            0b10001, 
                                            0b10001,
                                            0b00000 };
            Characters[0x6F] = new byte[] { 0b00000,
                                            0b00000,
                                            0b01110,
                                            0b10001,
                                            0b10001,
                                            0b10001,
                                            0b01110,
                                            0b00000 };

            Characters[0x70] = new byte[] { 0b00000,
                                            0b00000,
                                            0b11110,
                                            0b10001,
                                            0b11110,
                                            0b10000,
                                            0b10000,
                                            0b00000 };
            Characters[0x71] = new byte[] { 0b00000,
                                            0b00000,
                                            0b01101, 
                                            0b10011, 
                                            0b01111, 
                                            0b00001, 
                                            0b00001, 
                                            0b00000 };
            Characters[0x72] = new byte[] { 0b00000,
                                            0b00000,
                                            0b10110, 
                                            0b11001, 
                                            0b10000, 
                                            0b10000, 
                                            0b10000,
                                            0b00000 };
            Characters[0x73] = new byte[] { 0b00000,
                                            0b00000,
                                            0b01111,
                                            0b10000,
                                            0b01110,
                                            0b00001,
                                            0b11110,
                                            0b00000 };
            Characters[0x74] = new byte[] { 0b01000,
                                            0b01000,
                                            0b11100,
                                            0b01000,
                                            0b01000,
                                            0b01001,
                                            0b00110,
                                            0b00000 };
            Characters[0x75] = new byte[] { 0b00000,
                                            0b00000,
                                            0b10001,
                                            0b10001,
                                            0b10001,
                                            0b10011,
                                            0b01101,
                                            0b00000 };
            Characters[0x76] = new byte[] { 0b00000,
                                            0b00000,
                                            0b10001,
                                            0b10001,
                                            0b10001,
                                            0b01010,
                                            0b00100,
                                            0b00000 };
            Characters[0x77] = new byte[] { 0b00000,
                                            0b00000,
                                            0b10001, 
                                            0b10001, 
                                            0b10101, 
                                            0b10101, 
                                            0b01010, 
                                            0b00000 };
            Characters[0x78] = new byte[] { 0b00000,
                                            0b00000,
                                            0b10001,
                                            0b01010,
                                            0b00100,
                                            0b01010,
                                            0b10001,
                                            0b00000 };
            Characters[0x79] = new byte[] { 0b00000,
                                            0b00000,
                                            0b10001,
                                            0b10001, 
                                            0b01111, 
                                            0b00001, 
                                            0b01110, 
                                            0b00000 };
            Characters[0x7A] = new byte[] { 0b00000,
                                             0b00000,
                                             0b11111,
                                             0b00010,
                                             0b00100,
                                             0b01000, 
                                             0b11111,
                                             0b00000 };
            Characters[0x7B] = new byte[] { 0b00010, 
                                            0b00100, 
                                            0b00100, 
                                            0b01000, 
                                            0b00100, 
                                            0b00100, 
                                            0b00010, 
                                            0b00000 };
            Characters[0x7C] = new byte[] { 0b00100,
                                            0b00100,
                                            0b00100, 
                                            0b00100, 
                                            0b00100, 
                                            0b00100, 
                                            0b00100, 
                                            0b00000 };
            Characters[0x7D] = new byte[] { 0b01000,
                                            0b00100,
                                            0b00100,
                                            0b00010,
                                            0b00100,
                                            0b00100,
                                            0b01000, 
                                            0b00000 };
            Characters[0x7E] = new byte[] { 0b00000,
                                            0b00100,
                                            0b00010,
                                            0b11111,
                                            0b00010,
                                            0b00100,
                                            0b00000,
                                            0b00000 };
            Characters[0x7F] = new byte[] { 0b00000,
                                            0b00100,
                                            0b01000, 
                                            0b11111, 
                                            0b01000, 
                                            0b00100, 
                                            0b00000, 
                                            0b00000 };
            // Codes 0x80 through 0xA0, 33 entries, have every row zero, so a cell holding one of
            // them draws nothing but a cursor. The binary layout lets a row be filled in without
            // reformatting the entry.
            Characters[0x80] = new byte[] { 0b00000,
                                            0b00000,
                                            0b00000,
                                            0b00000,
                                            0b00000,
                                            0b00000,
                                            0b00000,
                                            0b00000 };
            Characters[0x81] = new byte[] { 0b00000, 
                                            0b00000, 
                                            0b00000, 
                                            0b00000, 
                                            0b00000, 
                                            0b00000, 
                                            0b00000, 
                                            0b00000 };
            Characters[0x82] = new byte[] { 0b00000,
                                            0b00000,
                                            0b00000,
                                            0b00000,
                                            0b00000,
                                            0b00000,
                                            0b00000,
                                            0b00000 };
            Characters[0x83] = new byte[] { 0b00000,
                                            0b00000,
                                            0b00000,
                                            0b00000,
                                            0b00000,
                                            0b00000,
                                            0b00000,
                                            0b00000 };
            Characters[0x84] = new byte[] { 0b00000, 
                                            0b00000, 
                                            0b00000, 
                                            0b00000, 
                                            0b00000, 
                                            0b00000, 
                                            0b00000, 
                                            0b00000 };
            Characters[0x85] = new byte[] { 0b00000, 
                                            0b00000, 
                                            0b00000, 
                                            0b00000, 
                                            0b00000, 
                                            0b00000, 
                                            0b00000, 
                                            0b00000 };
            Characters[0x86] = new byte[] { 0b00000,
                                            0b00000,
                                            0b00000,
                                            0b00000,
                                            0b00000,
                                            0b00000,
                                            0b00000,
                                            0b00000 };
            Characters[0x87] = new byte[] { 0b00000,
                                            0b00000,
                                            0b00000,
                                            0b00000,
                                            0b00000,
                                            0b00000,
                                            0b00000,
                                            0b00000 };
            Characters[0x88] = new byte[] { 0b00000,
                                            0b00000,
                                            0b00000,
                                            0b00000,
                                            0b00000,
                                            0b00000,
                                            0b00000,
                                            0b00000 };
            Characters[0x89] = new byte[] { 0b00000, 
                                            0b00000, 
                                            0b00000, 
                                            0b00000, 
                                            0b00000, 
                                            0b00000, 
                                            0b00000, 
                                            0b00000 };
            Characters[0x8A] = new byte[] { 0b00000,
                                            0b00000,
                                            0b00000,
                                            0b00000,
                                            0b00000,
                                            0b00000,
                                            0b00000,
                                            0b00000 };
            Characters[0x8B] = new byte[] { 0b00000,
                                            0b00000,
                                            0b00000,
                                            0b00000,
                                            0b00000,
                                            0b00000,
                                            0b00000,
                                            0b00000 };
            Characters[0x8C] = new byte[] { 0b00000,
                                            0b00000,
                                            0b00000,
                                            0b00000,
                                            0b00000,
                                            0b00000,
                                            0b00000,
                                            0b00000 };
            Characters[0x8D] = new byte[] { 0b00000,
                                            0b00000,
                                            0b00000,
                                            0b00000,
                                            0b00000,
                                            0b00000,
                                            0b00000,
                                            0b00000 };
            Characters[0x8E] = new byte[] { 0b00000,
                                            0b00000,
                                            0b00000,
                                            0b00000,
                                            0b00000,
                                            0b00000,
                                            0b00000,
                                            0b00000 };
            Characters[0x8F] = new byte[] { 0b00000,
                                            0b00000,
                                            0b00000,
                                            0b00000,
                                            0b00000,
                                            0b00000,
                                            0b00000,
                                            0b00000 };
            Characters[0x90] = new byte[] { 0b00000, 
                                            0b00000, 
                                            0b00000, 
                                            0b00000, 
                                            0b00000, 
                                            0b00000, 
                                            0b00000, 
                                            0b00000 };
            Characters[0x91] = new byte[] { 0b00000, 
                                            0b00000, 
                                            0b00000, 
                                            0b00000, 
                                            0b00000, 
                                            0b00000, 
                                            0b00000, 
                                            0b00000 };
            Characters[0x92] = new byte[] { 0b00000,
                                            0b00000,
                                            0b00000,
                                            0b00000,
                                            0b00000,
                                            0b00000,
                                            0b00000,
                                            0b00000 };
            Characters[0x93] = new byte[] { 0b00000,
                                            0b00000,
                                            0b00000,
                                            0b00000,
                                            0b00000,
                                            0b00000,
                                            0b00000,
                                            0b00000 };
            Characters[0x94] = new byte[] { 0b00000, 
                                            0b00000, 
                                            0b00000, 
                                            0b00000, 
                                            0b00000, 
                                            0b00000, 
                                            0b00000, 
                                            0b00000 };
            Characters[0x95] = new byte[] { 0b00000, 
                                            0b00000, 
                                            0b00000, 
                                            0b00000, 
                                            0b00000, 
                                            0b00000, 
                                            0b00000, 
                                            0b00000 };
            Characters[0x96] = new byte[] { 0b00000,
                                            0b00000,
                                            0b00000,
                                            0b00000,
                                            0b00000,
                                            0b00000,
                                            0b00000,
                                            0b00000 };
            Characters[0x97] = new byte[] { 0b00000,
                                            0b00000,
                                            0b00000,
                                            0b00000,
                                            0b00000,
                                            0b00000,
                                            0b00000,
                                            0b00000 };
            Characters[0x98] = new byte[] { 0b00000, 
                                            0b00000, 
                                            0b00000, 
                                            0b00000, 
                                            0b00000, 
                                            0b00000, 
                                            0b00000, 
                                            0b00000 };
            Characters[0x99] = new byte[] { 0b00000,
                                            0b00000,
                                            0b00000,
                                            0b00000,
                                            0b00000,
                                            0b00000,
                                            0b00000,
                                            0b00000 };
            Characters[0x9A] = new byte[] { 0b00000,
                                            0b00000,
                                            0b00000,
                                            0b00000,
                                            0b00000,
                                            0b00000,
                                            0b00000,
                                            0b00000 };
            Characters[0x9B] = new byte[] { 0b00000,
                                            0b00000,
                                            0b00000,
                                            0b00000,
                                            0b00000,
                                            0b00000,
                                            0b00000,
                                            0b00000 };
            Characters[0x9C] = new byte[] { 0b00000,
                                            0b00000,
                                            0b00000,
                                            0b00000,
                                            0b00000,
                                            0b00000,
                                            0b00000,
                                            0b00000 };
            Characters[0x9D] = new byte[] { 0b00000,
                                            0b00000,
                                            0b00000,
                                            0b00000,
                                            0b00000,
                                            0b00000,
                                            0b00000,
                                            0b00000 };
            Characters[0x9E] = new byte[] { 0b00000,
                                            0b00000,
                                            0b00000,
                                            0b00000,
                                            0b00000,
                                            0b00000,
                                            0b00000,
                                            0b00000 };
            Characters[0x9F] = new byte[] { 0b00000, 
                                            0b00000, 
                                            0b00000, 
                                            0b00000, 
                                            0b00000, 
                                            0b00000, 
                                            0b00000, 
                                            0b00000 };
            // Entry 0xA0 is the last of the all-zero run that starts at 0x80.
            Characters[0xA0] = new byte[] { 0b00000, 
                                            0b00000, 
                                            0b00000, 
                                            0b00000, 
                                            0b00000, 
                                            0b00000, 
                                            0b00000, 
                                            0b00000 };
            Characters[0xA1] = new byte[] { 0b00000,
                                            0b00000,
                                            0b00000,
                                            0b00000,
                                            0b11100,
                                            0b10100,
                                            0b11100,
                                            0b00000 };
            Characters[0xA2] = new byte[] { 0b00111,
                                            0b00100,
                                            0b00100,
                                            0b00100,
                                            0b00000,
                                            0b00000,
                                            0b00000,
                                            0b00000 };
            Characters[0xA3] = new byte[] { 0b00000,
                                            0b00000,
                                            0b00000,
                                            0b00100,
                                            0b00100,
                                            0b00100,
                                            0b11100,
                                            0b00000 };
            Characters[0xA4] = new byte[] { 0b00000,
                                            0b00000,
                                            0b00000,
                                            0b00000,
                                            0b10000,
                                            0b01000,
                                            0b00100,
                                            0b00000 };
            Characters[0xA5] = new byte[] { 0b00000,
                                            0b00000,
                                            0b00000,
                                            0b01100,
                                            0b01100,
                                            0b00000,
                                            0b00000,
                                            0b00000 };
            Characters[0xA6] = new byte[] { 0b00000,
                                            0b11111, 
                                            0b00001, 
                                            0b11111, 
                                            0b00001, 
                                            0b00010, 
                                            0b00100,
                                            0b00000 };
            Characters[0xA7] = new byte[] { 0b00000,
                                            0b00000,
                                            0b11111, 
                                            0b00001, 
                                            0b00110, 
                                            0b00100, 
                                            0b01000,
                                            0b00000 };
            Characters[0xA8] = new byte[] { 0b00000, 
                                            0b00000, 
                                            0b00010, 
                                            0b00100, 
                                            0b01100, 
                                            0b10100, 
                                            0b00100,
                                            0b00000 };
            Characters[0xA9] = new byte[] { 0b00000, 
                                            0b00000, 
                                            0b00100, 
                                            0b11111, 
                                            0b10001, 
                                            0b00001, 
                                            0b00110,
                                            0b00000 };
            Characters[0xAA] = new byte[] { 0b00000,
                                            0b00000,
                                            0b00000,
                                            0b11111,
                                            0b00100,
                                            0b00100,
                                            0b11111,
                                            0b00000 };
            Characters[0xAB] = new byte[] { 0b00000, 
                                            0b00000, 
                                            0b00010, 
                                            0b11111, 
                                            0b00110, 
                                            0b01010, 
                                            0b10010,
                                            0b00000 };
            Characters[0xAC] = new byte[] { 0b00000, 
                                            0b00000, 
                                            0b01000, 
                                            0b11111, 
                                            0b01001, 
                                            0b01010, 
                                            0b01000,
                                            0b00000 };
            Characters[0xAD] = new byte[] { 0b00000,
                                            0b00000,
                                            0b00000,
                                            0b01110,
                                            0b00010,
                                            0b00010,
                                            0b11111,
                                            0b00000 };
            Characters[0xAE] = new byte[] { 0b00000,
                                            0b00000,
                                            0b11110,
                                            0b00010,
                                            0b11110,
                                            0b00010,
                                            0b11110,
                                            0b00000 };
            Characters[0xAF] = new byte[] { 0b00000,
                                            0b00000,
                                            0b00000,
                                            0b10101,
                                            0b10101,
                                            0b00001,
                                            0b00110,
                                            0b00000 };
            Characters[0xB0] = new byte[] { 0b00000, 
                                             0b00000, 
                                             0b00000, 
                                             0b00000, 
                                             0b11111, 
                                             0b00000,
                                             0b00000, 
                                             0b00000 };
            Characters[0xB1] = new byte[] { 0b11111,
                                            0b00001,
                                            0b00101,
                                            0b00110,
                                            0b00100,
                                            0b00100,
                                            0b01000, 
                                            0b00000 };
            Characters[0xB2] = new byte[] { 0b00001,
                                            0b00010,
                                            0b00100,
                                            0b01100,
                                            0b10100,
                                            0b00100,
                                            0b00100,
                                            0b00000 };
            Characters[0xB3] = new byte[] { 0b00100, 
                                            0b11111, 
                                            0b10001, 
                                            0b10001, 
                                            0b00001, 
                                            0b00010, 
                                            0b00100, 
                                            0b00000 };
            Characters[0xB4] = new byte[] { 0b00000,
                                            0b00000,
                                            0b11111, 
                                            0b00100, 
                                            0b00100, 
                                            0b00100, 
                                            0b11111,
                                            0b00000 };
            Characters[0xB5] = new byte[] { 0b00010,
                                            0b11111,
                                            0b00010,
                                            0b00110,
                                            0b01010,
                                            0b10010,
                                            0b00010, 
                                            0b00000 };
            Characters[0xB6] = new byte[] { 0b01000,
                                            0b11111,
                                            0b01001,
                                            0b01001,
                                            0b01001,
                                            0b01001,
                                            0b10010, 
                                            0b00000 };
            Characters[0xB7] = new byte[] { 0b00100, 
                                            0b11111, 
                                            0b00100,
                                            0b11111,
                                            0b00100,
                                            0b00100,
                                            0b00100, 
                                            0b00000 };
            Characters[0xB8] = new byte[] { 0b00000, 
                                            0b01111, 
                                            0b01001, 
                                            0b10001, 
                                            0b00001, 
                                            0b00010, 
                                            0b01100, 
                                            0b00000 };
            Characters[0xB9] = new byte[] { 0b01000,
                                            0b01111,
                                            0b10010,
                                            0b00010,
                                            0b00010,
                                            0b00010,
                                            0b00100, 
                                            0b00000 };
            Characters[0xBA] = new byte[] { 0b00000,
                                            0b11111,
                                            0b00001,
                                            0b00001,
                                            0b00001,
                                            0b00001,
                                            0b11111, 
                                            0b00000 };
            Characters[0xBB] = new byte[] { 0b01010,
                                            0b11111,
                                            0b01010,
                                            0b01010,
                                            0b00010,
                                            0b00100,
                                            0b01000, 
                                            0b00000 };
            Characters[0xBC] = new byte[] { 0b00000,
                                            0b11000,
                                            0b00001,
                                            0b11001,
                                            0b00001,
                                            0b00010,
                                            0b11100,
                                            0b00000 };
            Characters[0xBD] = new byte[] { 0b00000,
                                            0b11111,
                                            0b00001,
                                            0b00010,
                                            0b00100,
                                            0b01010, 
                                            0b10001, 
                                            0b00000 };
            Characters[0xBE] = new byte[] { 0b01000,
                                            0b11111,
                                            0b01001,
                                            0b01010,
                                            0b01000,
                                            0b01000,
                                            0b00111,
                                            0b00000 };
            Characters[0xBF] = new byte[] { 0b00000, 
                                            0b10001, 
                                            0b10001, 
                                            0b01001, 
                                            0b00001, 
                                            0b00010, 
                                            0b01100, 
                                            0b00000 };
            Characters[0xC0] = new byte[] { 0b00000,
                                            0b01111,
                                            0b01001,
                                            0b10101,
                                            0b00011,
                                            0b00010,
                                            0b01100, 
                                            0b00000 };
            Characters[0xC1] = new byte[] { 0b00010,
                                            0b11100,
                                            0b00100,
                                            0b11111,
                                            0b00100,
                                            0b00100,
                                            0b01000,
                                            0b00000 };
            Characters[0xC2] = new byte[] { 0b00000,
                                            0b10101,
                                            0b10101,
                                            0b00001,
                                            0b00001,
                                            0b00010,
                                            0b00100, 
                                            0b00000 };
            Characters[0xC3] = new byte[] { 0b01110,
                                            0b00000,
                                            0b11111,
                                            0b00100,
                                            0b00100,
                                            0b00100,
                                            0b01000, 
                                            0b00000 };
            Characters[0xC4] = new byte[] { 0b01000,
                                            0b01000,
                                            0b01000,
                                            0b01100,
                                            0b01010,
                                            0b01000, 
                                            0b01000, 
                                            0b00000 };
            Characters[0xC5] = new byte[] { 0b00100,
                                            0b00100,
                                            0b11111,
                                            0b00100,
                                            0b00100,
                                            0b01000,
                                            0b10000, 
                                            0b00000 };
            Characters[0xC6] = new byte[] { 0b00000,
                                            0b01110,
                                            0b00000,
                                            0b00000,
                                            0b00000,
                                            0b00000,
                                            0b11111,
                                            0b00000 };
            Characters[0xC7] = new byte[] { 0b00000,
                                            0b11111,
                                            0b00001,
                                            0b01010,
                                            0b00100,
                                            0b01010,
                                            0b10000, 
                                            0b00000 };
            Characters[0xC8] = new byte[] { 0b00100,
                                            0b11111,
                                            0b00010,
                                            0b00100,
                                            0b01110,
                                            0b10101,
                                            0b00100, 
                                            0b00000 };
            Characters[0xC9] = new byte[] { 0b00010,
                                            0b00010,
                                            0b00010,
                                            0b00010,
                                            0b00010,
                                            0b00100,
                                            0b01000,
                                            0b00000 };
            Characters[0xCA] = new byte[] { 0b00000,
                                            0b00100,
                                            0b00010,
                                            0b10001,
                                            0b10001,
                                            0b10001,
                                            0b10001,
                                            0b00000 };
            Characters[0xCB] = new byte[] { 0b10000,
                                            0b10000,
                                            0b11111,
                                            0b10000,
                                            0b10000,
                                            0b10000,
                                            0b01111,
                                            0b00000 };
            Characters[0xCC] = new byte[] { 0b00000,
                                            0b11111,
                                            0b00001,
                                            0b00001,
                                            0b00001,
                                            0b00010,
                                            0b01100, 
                                            0b00000 };
            Characters[0xCD] = new byte[] { 0b00000,
                                            0b01000,
                                            0b10100,
                                            0b00010,
                                            0b00001,
                                            0b00001, 
                                            0b00000, 
                                            0b00000 };
            Characters[0xCE] = new byte[] { 0b00100,
                                            0b11111,
                                            0b00100,
                                            0b00100,
                                            0b10101,
                                            0b10101,
                                            0b00100,
                                            0b00000 };
            Characters[0xCF] = new byte[] { 0b00000,
                                            0b11111,
                                            0b00001,
                                            0b00001,
                                            0b01010,
                                            0b00100,
                                            0b00010,
                                            0b00000 };
            Characters[0xD0] = new byte[] { 0b00000, 
                                            0b01110, 
                                            0b00000, 
                                            0b01110, 
                                            0b00000, 
                                            0b01110, 
                                            0b00001, 
                                            0b00000 };
            Characters[0xD1] = new byte[] { 0b00000,
                                            0b00100,
                                            0b01000,
                                            0b10000,
                                            0b10001,
                                            0b11111,
                                            0b00001,
                                            0b00000 };
            Characters[0xD2] = new byte[] { 0b00000,
                                            0b00001,
                                            0b00001,
                                            0b01010,
                                            0b00100,
                                            0b01010,
                                            0b10000,
                                            0b00000 };
            Characters[0xD3] = new byte[] { 0b00000,
                                            0b11111,
                                            0b01000,
                                            0b11111,
                                            0b01000,
                                            0b01000,
                                            0b00111,
                                            0b00000 };
            Characters[0xD4] = new byte[] { 0b01000,
                                            0b01000,
                                            0b11111,
                                            0b01001,
                                            0b01010,
                                            0b01000,
                                            0b01000,
                                            0b00000 };
            Characters[0xD5] = new byte[] { 0b00000,
                                            0b01110,
                                            0b00010, 
                                            0b00010, 
                                            0b00010, 
                                            0b00010, 
                                            0b11111, 
                                            0b00000 };
            Characters[0xD6] = new byte[] { 0b00000,
                                            0b11111,
                                            0b00001,
                                            0b11111,
                                            0b00001,
                                            0b00001,
                                            0b11111, 
                                            0b00000 };
            Characters[0xD7] = new byte[] { 0b01110,
                                            0b00000,
                                            0b11111,
                                            0b00001,
                                            0b00001,
                                            0b00010,
                                            0b00100,
                                            0b00000 };
            Characters[0xD8] = new byte[] { 0b10010,
                                            0b10010,
                                            0b10010,
                                            0b10010,
                                            0b00010,
                                            0b00100,
                                            0b01000,
                                            0b00000 };
            Characters[0xD9] = new byte[] { 0b00000, 
                                            0b00100, 
                                            0b10100, 
                                            0b10100, 
                                            0b10101, 
                                            0b10101, 
                                            0b10110, 
                                            0b00000 };
            Characters[0xDA] = new byte[] { 0b00000, 
                                            0b10000, 
                                            0b10000, 
                                            0b10001, 
                                            0b10010, 
                                            0b10100, 
                                            0b11000, 
                                            0b00000 };
            Characters[0xDB] = new byte[] { 0b00000,
                                            0b11111,
                                            0b10001,
                                            0b10001,
                                            0b10001,
                                            0b10001,
                                            0b11111, 
                                            0b00000 };
            Characters[0xDC] = new byte[] { 0b00000,
                                            0b11111,
                                            0b10001,
                                            0b10001,
                                            0b00001,
                                            0b00010,
                                            0b00100,
                                            0b00000 };
            Characters[0xDD] = new byte[] { 0b00000, 
                                            0b11000, 
                                            0b00000, 
                                            0b00001, 
                                            0b00001, 
                                            0b00010, 
                                            0b11100, 
                                            0b00000 };
            Characters[0xDE] = new byte[] { 0b00100,
                                            0b10010,
                                            0b01000,
                                            0b00000,
                                            0b00000,
                                            0b00000,
                                            0b00000, 
                                            0b00000 };
            Characters[0xDF] = new byte[] { 0b11100,
                                            0b10100,
                                            0b11100,
                                            0b00000,
                                            0b00000,
                                            0b00000,
                                            0b00000, 
                                            0b00000 };
            Characters[0xE0] = new byte[] { 0b00000, 
                                            0b00000, 
                                            0b01001, 
                                            0b10101, 
                                            0b10010, 
                                            0b10010, 
                                            0b01101, 
                                            0b00000 };
            Characters[0xE1] = new byte[] { 0b01010,
                                            0b00000,
                                            0b01110,
                                            0b00001,
                                            0b01111,
                                            0b10001,
                                            0b01111,
                                            0b00000 };
            Characters[0xE2] = new byte[] { 0b00000,
                                            0b01110,
                                            0b10001,
                                            0b11110,
                                            0b10001,
                                            0b11110,
                                            0b10000, 
                                            0b00000 };
            Characters[0xE3] = new byte[] { 0b00000, 
                                            0b00000, 
                                            0b01110, 
                                            0b10000, 
                                            0b01100, 
                                            0b10001, 
                                            0b01110, 
                                            0b00000 };
            Characters[0xE4] = new byte[] { 0b00000, 
                                            0b10001, 
                                            0b10001, 
                                            0b10001, 
                                            0b10011, 
                                            0b11101, 
                                            0b10000, 
                                            0b00000 };
            Characters[0xE5] = new byte[] { 0b00000,
                                            0b00000,
                                            0b01111,
                                            0b10100,
                                            0b10010,
                                            0b10001,
                                            0b01110,
                                            0b00000 };
            Characters[0xE6] = new byte[] { 0b00000,
                                            0b00110,
                                            0b01001,
                                            0b10001,
                                            0b10001,
                                            0b11110,
                                            0b10000, 
                                            0b00000 };
            Characters[0xE7] = new byte[] { 0b00000,
                                            0b01111,
                                            0b10001,
                                            0b10001,
                                            0b10001,
                                            0b01111,
                                            0b00001, 
                                            0b00000 };
            Characters[0xE8] = new byte[] { 0b00000,
                                            0b00000,
                                            0b00111,
                                            0b00100,
                                            0b00100,
                                            0b10100,
                                            0b01000, 
                                            0b00000 };
            Characters[0xE9] = new byte[] { 0b00010, 
                                            0b11010, 
                                            0b00010, 
                                            0b00000, 
                                            0b00000, 
                                            0b00000, 
                                            0b00000, 
                                            0b00000 };
            Characters[0xEA] = new byte[] { 0b00010,
                                            0b00000,
                                            0b00110,
                                            0b00010,
                                            0b00010,
                                            0b00010,
                                            0b00010,
                                            0b00000 };
            Characters[0xEB] = new byte[] { 0b00000,
                                            0b10100,
                                            0b01000,
                                            0b10100,
                                            0b00000,
                                            0b00000, 
                                            0b00000, 
                                            0b00000 };
            Characters[0xEC] = new byte[] { 0b00100,
                                            0b01110,
                                            0b10100,
                                            0b10101,
                                            0b01110,
                                            0b00100, 
                                            0b00000, 
                                            0b00000 };
            Characters[0xED] = new byte[] { 0b01000,
                                            0b01000,
                                            0b11100,
                                            0b01000,
                                            0b11100,
                                            0b01000,
                                            0b01111,
                                            0b00000 };
            Characters[0xEE] = new byte[] { 0b01110,
                                            0b00000,
                                            0b10110, 
                                            0b11001, 
                                            0b10001, 
                                            0b10001, 
                                            0b10001,
                                            0b00000 };
            Characters[0xEF] = new byte[] { 0b01010,
                                            0b00000,
                                            0b01110,
                                            0b10001,
                                            0b10001,
                                            0b10001,
                                            0b01110, 
                                            0b00000 };
            Characters[0xF0] = new byte[] { 0b00000,
                                            0b10110, 
                                            0b11001, 
                                            0b10001, 
                                            0b10001, 
                                            0b11110, 
                                            0b10000, 
                                            0b00000 };
            Characters[0xF1] = new byte[] { 0b00000,
                                            0b01101,
                                            0b10011,
                                            0b10001,
                                            0b10001,
                                            0b01111,
                                            0b00001, 
                                            0b00000 };
            Characters[0xF2] = new byte[] { 0b01110,
                                            0b10001,
                                            0b11111,
                                            0b10001,
                                            0b10001,
                                            0b01110,
                                            0b00000, 
                                            0b00000 };
            Characters[0xF3] = new byte[] { 0b00000, 
                                            0b00000, 
                                            0b00000, 
                                            0b00000, 
                                            0b01011, 
                                            0b10101, 
                                            0b11010, 
                                            0b00000 };
            Characters[0xF4] = new byte[] { 0b00000,
                                            0b01110,
                                            0b10001,
                                            0b10001,
                                            0b01010,
                                            0b11011,
                                            0b00000, 
                                            0b00000 };
            Characters[0xF5] = new byte[] { 0b01010,
                                            0b00000,
                                            0b10001,
                                            0b10001,
                                            0b10001,
                                            0b10011,
                                            0b01101,
                                            0b00000 };
            Characters[0xF6] = new byte[] { 0b11111,
                                            0b10000,
                                            0b01000,
                                            0b00100,
                                            0b01000,
                                            0b10000, 
                                            0b11111, 
                                            0b00000 };
            Characters[0xF7] = new byte[] { 0b00000,
                                            0b11111,
                                            0b01010,
                                            0b01010,
                                            0b01010,
                                            0b10011,
                                            0b00000,
                                            0b00000 };
            Characters[0xF8] = new byte[] { 0b11111,
                                            0b00000,
                                            0b10001,
                                            0b01010,
                                            0b00100,
                                            0b01010,
                                            0b10001,
                                            0b00000 };
            Characters[0xF9] = new byte[] { 0b00000, 
                                            0b10001, 
                                            0b10001, 
                                            0b10001, 
                                            0b10001, 
                                            0b01111, 
                                            0b00001, 
                                            0b00000 };
            Characters[0xFA] = new byte[] { 0b00001, 
                                            0b11110, 
                                            0b00100, 
                                            0b11111, 
                                            0b00100, 
                                            0b00100, 
                                            0b00000, 
                                            0b00000 };
            Characters[0xFB] = new byte[] { 0b00000,
                                            0b11111,
                                            0b01000,
                                            0b01111,
                                            0b01001,
                                            0b10001,
                                            0b00000, 
                                            0b00000 };
            Characters[0xFC] = new byte[] { 0b00000,
                                            0b11111,
                                            0b10101,
                                            0b11111,
                                            0b10001,
                                            0b10001,
                                            0b00000, 
                                            0b00000 };
            Characters[0xFD] = new byte[] { 0b00000, 
                                            0b00000, 
                                            0b00100, 
                                            0b00000, 
                                            0b11111, 
                                            0b00000, 
                                            0b00100, 
                                            0b00000 };
            // Entry 0xFE is also all zero and draws no dots.
            Characters[0xFE] = new byte[] { 0b00000, 
                                            0b00000, 
                                            0b00000, 
                                            0b00000, 
                                            0b00000, 
                                            0b00000, 
                                            0b00000, 
                                            0b00000 };
            // Entry 0xFF is the last slot. After this assignment every index from 0x00 to 0xFF
            // holds an 8-row array, which is what the indexer and DrawCharacter rely on.
            Characters[0xFF] = new byte[] { 0b11111,
                                            0b11111,
                                            0b11111,
                                            0b11111,
                                            0b11111,
                                            0b11111,
                                            0b11111,
                                            0b00000 };
        }
    }
}
