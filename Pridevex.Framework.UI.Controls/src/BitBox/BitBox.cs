using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Pridevex.Framework.UI.Controls.BitBox
{
    /// <summary>
    /// BitBox asks the user to enter bit range and draws the current range when it's valid
    /// we get two numbers from BitBox at the end of the process
    /// (for instance, startbit=2; endbit=6)
    /// BitBox is a windows forms control that's drawn similar to progress bar which has a Minimum Value and Maximum Value properties. Similarly, 
    /// BitBox has two properties which are Start Bit and End Bit properties. The user enters a valid range into BitBox and valid range mean that
    /// eigbt bit's (this is fixed) start bit is larger than or equal to 0 and smaller than or equal to 7 and end bit is larger than or equal to start bit (startbit >= 0 and startbit <= 7 and endbit >= 0 and endbit <= 7)
    /// </summary>
    public class BitBox : System.Windows.Forms.UserControl
    {
        /// <summary>
        /// Constructor for BitBox
        /// </summary>
        public BitBox()
        {
            // This call is required by the Windows.Forms Designer.
            this.InitializeComponent();
            // Double buffering keeps the bits from flickering while they are repainted on every
            // mouse move during a drag.
            this.DoubleBuffered = true;
        }

        /// <summary>
        /// Raised from ChangeRange on every mouse down and drag step, even when a locked bit stops
        /// the fill before any bit changes. SetBitRange and the lock methods do not raise it.
        /// </summary>
        public event EventHandler RangeChanged;

        #region Input Properties
        /// <summary>
        /// Specifies the bit range to be drawn as a filled bit
        /// </summary>
        bool[] innerbits = new bool[8];

        /// <summary>
        /// Specifies the bit range to be drawn as locked bit
        /// </summary>
        bool[] lockedbits = new bool[8];

        /// <summary>
        /// The start bit that will be drawn as a filled bit 
        /// </summary>
        public int BitRangeStart
        {
            // Lowest selected bit, or -1 when nothing is selected. Gaps are not detected: with
            // bits 1 and 5 set and nothing between, this gives 1 and BitRangeEnd gives 5.
            get
            {
                for (int i = 0; i < 8; i++)
                {
                    if (innerbits[i])
                    {
                        return i;
                    }
                }
                return -1;
            }
        }

        /// <summary>
        /// The end bit that will be drawn as a filled bit 
        /// </summary>
        public int BitRangeEnd
        {
            // Highest selected bit, or -1 when nothing is selected.
            get
            {
                for (int i = 7; i > -1; i--)
                {
                    if (innerbits[i])
                    {
                        return i;
                    }
                }
                return -1;
            }
        }

        private Color mFilledBitColor = SystemColors.ControlDark;

        /// <summary>
        /// Color of the filled bit
        /// </summary>
        public Color FilledBitColor
        {
            get { return mFilledBitColor; }
            set { mFilledBitColor = value; }
        }

        private Color mEmptyBitColor = SystemColors.Window;

        /// <summary>
        /// Color of the empty bit
        /// </summary>
        public Color EmptyBitColor
        {
            get { return mEmptyBitColor; }
            set { mEmptyBitColor = value; }
        }

        private Color mLockedBitColor = SystemColors.ControlDarkDark;
        /// <summary>
        /// Color of the locked bit
        /// </summary>
        public Color LockedBitColor
        {
            get { return mLockedBitColor; }
            set { mLockedBitColor = value; }
        }

        private Color mSeparatorColor = SystemColors.ControlDarkDark;

        /// <summary>
        /// Color of separator lines between bits
        /// </summary>
        public Color SeparatorColor
        {
            get { return mSeparatorColor; }
            set { mSeparatorColor = value; }
        }

        private SeparatorWidth mSeparatorWidth;

        /// <summary>
        /// Width of the separator
        /// </summary>
        public SeparatorWidth SeparatorWidth
        {
            get { return mSeparatorWidth; }
            set { mSeparatorWidth = value; }
        }

        private bool mInversed;

        /// <summary>
        /// If true, drawing order of bits will be inversed
        /// </summary>
        public bool Inversed
        {
            get { return mInversed; }
            set { mInversed = value; }
        }

        private bool mShowBitCaptions;

        /// <summary>
        /// If true, a number that represents bit will be written on each bit
        /// </summary>
        public bool ShowBitCaptions
        {
            get { return mShowBitCaptions; }
            set { mShowBitCaptions = value; }
        }

        SolidBrush mFilledBitBrush;
        SolidBrush FilledBitBrush
        {
            get
            {
                // The brush is created lazily and rebuilt only when the color has changed. Setting
                // FilledBitColor therefore shows only at the next paint, because the setter does
                // not invalidate.
                if (mFilledBitBrush == null)
                    mFilledBitBrush = new SolidBrush(mFilledBitColor);
                else if (mFilledBitBrush.Color != mFilledBitColor)
                {
                    mFilledBitBrush.Dispose();
                    mFilledBitBrush = null;
                    // After the field is nulled, the recursive call goes down the create branch
                    // and returns a brush with the current color.
                    mFilledBitBrush = FilledBitBrush;
                }
                return mFilledBitBrush;
            }
        }
        SolidBrush mEmptyBitBrush;
        SolidBrush EmptyBitBrush
        {
            get
            {
                if (mEmptyBitBrush == null)
                    mEmptyBitBrush = new SolidBrush(mEmptyBitColor);
                else if (mEmptyBitBrush.Color != mEmptyBitColor)
                {
                    mEmptyBitBrush.Dispose();
                    mEmptyBitBrush = null;
                    mEmptyBitBrush = EmptyBitBrush;
                }
                return mEmptyBitBrush;
            }
        }

        SolidBrush mLockedBitBrush;
        SolidBrush LockedBitBrush
        {
            get
            {
                if (mLockedBitBrush == null)
                    mLockedBitBrush = new SolidBrush(mLockedBitColor);
                else if (mLockedBitBrush.Color != mLockedBitColor)
                {
                    mLockedBitBrush.Dispose();
                    mLockedBitBrush = null;
                    mLockedBitBrush = LockedBitBrush;
                }
                return mLockedBitBrush;
            }
        }

        /// <summary>
        /// Pen of the separator line between bits
        /// </summary>
        Pen mSeparatorPen;
        Pen SeparatorPen
        {
            get
            {
                // The pen is rebuilt when either the color or the SeparatorWidth has changed.
                if (mSeparatorPen == null)
                {
                    mSeparatorPen = new Pen(mSeparatorColor);
                    mSeparatorPen.Width = (float)mSeparatorWidth;
                }
                else if (mSeparatorPen.Color != mSeparatorColor || mSeparatorPen.Width != (int)mSeparatorWidth)
                {
                    mSeparatorPen.Dispose();
                    mSeparatorPen = null;
                    mSeparatorPen = SeparatorPen;
                }
                return mSeparatorPen;
            }
        }


        /// <summary>
        /// Check's whether bit range is valid or not
        /// </summary>
        public bool HasValidRange
        {
            // An empty selection gives -1 for both ends. -1 <= -1 passes, but start >= 0 fails, so
            // an empty selection is never a valid range.
            get
            {
                bool result = BitRangeStart <= BitRangeEnd;
                if (result == true)
                    result = BitRangeStart >= 0;
                else
                    return result;

                if (result == true)
                    result = BitRangeEnd < 8;
                else
                    return result;

                return result;
            }
        }

        #region Method

        /// <summary>
        /// Sets BitRange
        /// </summary>
        /// <param name="startRange">Start bit of the range</param>
        /// <param name="endRange">End bit of the range</param>
        public void SetBitRange(int startRange, int endRange)
        {
            // Bits in the range are added to the current selection, and bits already set outside
            // it stay set. Locked bits are not checked, and RangeChanged is not raised.
            if (startRange <= endRange && startRange >= 0 && startRange < 8 && endRange >= 0 && endRange < 8)
            {
                for (int i = startRange; i <= endRange; i++)
                {
                    innerbits[i] = true;
                }
                Invalidate();
                Refresh();
            }
            else
            {
                throw new ApplicationException("The startRange value should be less than endRange value. Both values should be in range 0..7");
            }
        }

        /// <summary>
        /// Locks All selected or non-locked bits
        /// </summary>
        public void LockAndClearCurrentRange()
        {
            // Selected bits become locked and the selection is emptied, so afterwards
            // BitRangeStart and BitRangeEnd return -1.
            for (int i = 0; i < 8; i++)
            {
                if (innerbits[i])
                {
                    lockedbits[i] = true;
                }
            }
            ClearInnerBits();
            Invalidate();
            Refresh();
        }

        /// <summary>
        /// start and end must lie in 0..7, or the array index throws. When start &gt; end, nothing
        /// changes.
        /// </summary>
        public void UnLockRange(int start, int end)
        {
            for (int i = start; i <= end; i++)
            {
                lockedbits[i] = false;
            }
            Invalidate();
            Refresh();
        }

        public void LockRange(int start, int end)
        {
            for (int i = start; i <= end; i++)
            {
                lockedbits[i] = true;
            }
            Invalidate();
            Refresh();
        }

        /// <summary>
        /// Nothing is repainted here. The old state stays on screen until the next paint.
        /// </summary>
        public void ClearLockedBits()
        {
            for (int i = 0; i < 8; i++)
            {
                lockedbits[i] = false;
            }
        }

        void ClearInnerBits()
        {
            for (int i = 0; i < 8; i++)
            {
                innerbits[i] = false;
            }
        }

        /// <summary>
        /// Like ClearLockedBits, this does not invalidate the control.
        /// </summary>
        public void ClearBits()
        {
            ClearInnerBits();
            ClearLockedBits();
        }

        #endregion

        #endregion

        #region Paint support
        /// <summary>
        /// Asks each bit to paint itself 
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            // All eight bits are drawn on every paint, whatever the clip rectangle.
            base.OnPaint(e);
            for (int i = 0; i < 8; i++)
            {
                this.DrawBit(i, e);
            }
        }

        /// <summary>
        /// Draws a bit with given bit number
        /// </summary>
        /// <param name="bitNo">Bit number that will be drawed</param>
        /// <param name="e">Paint event </param>
        void DrawBit(int bitNo, PaintEventArgs e)
        {
            if (bitNo < 0 || bitNo > 7)
            {
                throw new ApplicationException("The bitNo value should be in range 0..7");
            }
            // With Inversed, bit 0 takes the rightmost slot and bit 7 the leftmost. GetBitNo
            // applies the same mapping, so clicks hit the bit that is drawn there.
            Rectangle bitRect;
            // calculated rectangle area of the bit
            if (Inversed == true)
                bitRect = GetBitRectangle(7 - bitNo, this.ClientRectangle);
            else
                bitRect = GetBitRectangle(bitNo, this.ClientRectangle);

            // If this bit is selected, it will be painted with the filled bit color
            if (innerbits[bitNo] == true)
            {
                // draw rectangle area of the filled bit
                e.Graphics.FillRectangle(FilledBitBrush, bitRect);
            }
            // Else, it will be painted with the empty bit color
            else
            {
                // draw rectangle area of an empty bit
                e.Graphics.FillRectangle(EmptyBitBrush, bitRect);
            }
            // The locked fill is painted after the filled or empty fill, so a locked bit looks the
            // same whether it is selected or not.
            if (lockedbits[bitNo])
            {
                e.Graphics.FillRectangle(LockedBitBrush, bitRect);
            }

            if (SeparatorPen.Width > 0)
                e.Graphics.DrawRectangle(SeparatorPen, bitRect);
            if (ShowBitCaptions == true)
            {
                // Captions of locked bits are gray, and all others are black.
                if (lockedbits[bitNo])
                {
                    e.Graphics.DrawString(bitNo.ToString(), Font, Brushes.Gray, bitRect);
                }
                else
                {
                    e.Graphics.DrawString(bitNo.ToString(), Font, Brushes.Black, bitRect);
                }
            }
        }


        /// <summary>
        /// The bit number changes the area
        /// For instance, the rectangle of the third bit (2.bit) differents from the forth bit's (3.bit)
        /// </summary>
        /// <param name="bitNo">A bit number whose rectangle will be found</param>
        /// <param name="fromRectangle">Client rectangle of BitBox</param>
        /// <returns>The area of the bitNo.th bit</returns>
        Rectangle GetBitRectangle(int bitNo, Rectangle fromRectangle)
        {
            // Width left after one separator margin on each side, split into eight equal slots.
            // Example: if SeparatorWidth casts to 1, a 264x80 client gives (264 - 2) / 8 = 32, so
            // slot n starts at x = 32n + 1 and is 78 high. The 7 pixels left over after integer
            // division stay empty on the right.
            int bitWidth = (fromRectangle.Width - 2 * (int)this.SeparatorWidth) / 8;
            return new Rectangle(new Point(bitWidth * bitNo + (int)this.SeparatorWidth, this.ClientRectangle.Top + (int)this.SeparatorWidth), new Size(bitWidth, fromRectangle.Height - 2 * (int)this.SeparatorWidth));
        }
        #endregion

        #region Overrided methods

        /// <summary>
        /// Ask user to enter a range when BitBox is clicked
        /// Redraw when mouse is moved within bit box
        /// </summary>
        private void BitBox_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            // Dragging only extends from the bit picked on mouse down. Moves over a locked bit or
            // outside every slot give -1 and are ignored.
            if (e.Button == MouseButtons.Left)
            {
                int bitno = GetBitNo(e);
                if (startbit != -1 && bitno != -1 && endbit != bitno)
                {
                    endbit = bitno;
                    ChangeRange();
                }
                Invalidate();
            }
        }

        /// <summary>
        /// Returns the bit number under the cursor, or -1 when the cursor is over no slot or over a
        /// locked bit. i is the screen slot, and bitNo is the bit drawn in it.
        /// </summary>
        int GetBitNo(MouseEventArgs e)
        {
            for (int i = 0; i < 8; i++)
            {
                int bitNo;
                if (Inversed == true)
                    bitNo = 7 - i;
                else
                    bitNo = i;
                if (lockedbits[bitNo] == false)
                {
                    if (GetBitRectangle(i, ClientRectangle).Contains(e.Location))
                    {
                        return bitNo;
                    }
                }
            }
            return -1;
        }

        /// <summary>
        /// Anchor and current end of a drag. -1 means no drag has been started on an unlocked bit.
        /// </summary>
        int startbit = -1;
        int endbit = -1;

        private void BitBox_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            // Pressing on a locked bit or outside the slots gives -1 and keeps the current
            // selection.
            startbit = GetBitNo(e);
            endbit = startbit;
            if (startbit != -1)
            {
                ClearInnerBits();
                ChangeRange();
                Invalidate();
            }
        }

        /// <summary>
        /// This function changes range
        /// </summary>
        void ChangeRange()
        {
            // The fill runs from the anchor toward the current end and stops at the first locked
            // bit, so a selection never spans a locked bit. Earlier bits are not cleared here, so
            // a drag that shrinks leaves them set.
            if (startbit <= endbit)
            {
                for (int i = startbit; i <= endbit; i++)
                {
                    if (lockedbits[i])
                        break;
                    else
                        innerbits[i] = true;
                }
            }
            else
            {
                for (int i = startbit; i >= endbit; i--)
                {
                    if (lockedbits[i])
                        break;
                    else
                        innerbits[i] = true;
                }
            }
            if (RangeChanged != null)
                RangeChanged(this, EventArgs.Empty);
        }

        #endregion

        #region Component Designer generated code
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // BitBox
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "BitBox";
            this.Size = new System.Drawing.Size(264, 80);
            this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.BitBox_MouseDown);
            this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.BitBox_MouseMove);
            this.ResumeLayout(false);
        }
        #endregion

        #endregion
    }
}
