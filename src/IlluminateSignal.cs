/*
 * Draws a square signal lamp whose colour shows one of five conditions, as a stack of filled
 * rectangles that shrink toward a point in the upper right and brighten as they go, framed by two
 * black outlines. On load the control fixes its size and the geometry fields; the Paint event and
 * SetCondition both call Redraw, which reads the stored condition and that geometry.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace ProjectPRIRATIX
/* A class for indicating the condition of the system. */
{
	public class IlluminateSignal : System.Windows.Forms.UserControl
	{
		private System.ComponentModel.Container components = null;

		/* Define lit condition. */
		public enum Condition
		{
			cdDefault=0,	// Standby
			cdError,		// Error
			cdRead,			// Image loading
			cdAllOk,		// Perfect
			cdWarning,		// Warnings to images
		}
		/// <summary>
		/// One RGB row per condition, indexed by the switch in Redraw; values are scaled by a
		/// brightness factor and clamped to 255 before use.
		/// </summary>
		static short[][] ColorData = {
				new short[] {200, 200, 200},
				new short[] {200,  32,  32},
				new short[] { 16, 180,  16},
				new short[] { 72,  72, 256},
				new short[] {224, 112,  56}
			};

		private IlluminateSignal.Condition DispColorNum;
		private int iWidth;
		private int iHeight;

		private int iDrawDelta;
		private int iCenterX;
		private int iCenterY;

		/* Constructor. */
		public IlluminateSignal()
		{
			InitializeComponent();
		}

		/* Release resources. */
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		/* Designer generated code. */
		private void InitializeComponent()
		{
			this.BackColor = System.Drawing.Color.Gainsboro;
			this.Name = "IlluminateSignal";
			this.Size = new System.Drawing.Size(128, 128);
			this.Load += new System.EventHandler(this.IlluminateSignal_Load);
			this.Paint += new System.Windows.Forms.PaintEventHandler(this.IlluminateSignal_Paint);
		}
	
		private void IlluminateSignal_Load(object sender, System.EventArgs e)
		{
			this.DispColorNum = IlluminateSignal.Condition.cdDefault;
			this.iWidth = this.Width;
			this.iHeight = this.Height;
			if (this.iWidth < 8) {
				this.iWidth = this.Width = 8;
			}
			else {
				// Rounds up to a multiple of four, e.g. 130 becomes 132; sizes below 8 are raised
				// to 8.
				this.iWidth = this.Width = (this.iWidth + 3) / 4 * 4;
			}
			if (this.iHeight < 8) {
				this.iHeight = this.Height = 8;
			}
			else {
				this.iHeight = this.Height = (this.iHeight + 3) / 4 * 4;
			}
			// The point the rectangles shrink toward: two thirds across and one third down, e.g.
			// 85,42 for a 128-pixel square, giving iDrawDelta 42 steps.
			this.iCenterX = this.iWidth * 2 / 3;
			this.iCenterY = this.iHeight / 3;
			this.iDrawDelta = Math.Min(this.iCenterX, this.iCenterY);

			Graphics g = CreateGraphics();	// Make a Graphics
			Redraw(g);
		}
		
		private void IlluminateSignal_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
			Graphics g = e.Graphics;
			Redraw(g);
		}

		/* Public method. */
		public void SetCondition(IlluminateSignal.Condition Value)
		{
			this.DispColorNum = Value;
			Graphics g = CreateGraphics();	// Make a Graphics
			Redraw(g);
		}

		/* Public method. */
		public IlluminateSignal.Condition GetCondition()
		{
			return this.DispColorNum;
		}

		/* Private method. */
		private void Redraw(Graphics Grp)
		{
			Pen blackPen = new Pen(Color.Black);
			int iData;
			switch (this.DispColorNum) {
				case IlluminateSignal.Condition.cdDefault:
					iData = 0;
					break;
				case IlluminateSignal.Condition.cdError:
					iData = 1;
					break;
				case IlluminateSignal.Condition.cdRead:
					iData = 2;
					break;
				case IlluminateSignal.Condition.cdAllOk:
					iData = 3;
					break;
				case IlluminateSignal.Condition.cdWarning:
					iData = 4;
					break;
				// Values outside the enum fall back to the standby colour.
				default:
					iData = 0;
					break;
			}

			int Red0   = ColorData[iData][0];
			int Green0 = ColorData[iData][1];
			int Blue0  = ColorData[iData][2];

			for (int i = 0; i < this.iDrawDelta; i++) {
				// j climbs from about 80 to 320 over the steps, so channel = base*j/255 runs from
				// dim to brighter; with 42 steps the first j is 85, turning 200 into 66, and the
				// last is 320, turning 200 into 250.
				int j = 80 + (i + 1) * 240 / this.iDrawDelta;
				int Red   = Red0   *j / 255;
				if (Red   > 255) { Red   = 255; }
				int Green = Green0 *j / 255;
				if (Green > 255) { Green = 255; }
				int Blue  = Blue0  *j / 255;
				if (Blue  > 255) { Blue  = 255; }
				Brush lightBrush = new SolidBrush(Color.FromArgb(Red, Green, Blue));
				Grp.FillRectangle(lightBrush, 
					i*this.iCenterX/this.iDrawDelta, 
					i*this.iCenterY/this.iDrawDelta, 
					this.iWidth - i*(this.iWidth - this.iCenterX)/this.iDrawDelta - i*this.iCenterX/this.iDrawDelta, 
					this.iHeight- i*(this.iHeight- this.iCenterY)/this.iDrawDelta - i*this.iCenterY/this.iDrawDelta);
			}
			Grp.DrawRectangle(blackPen, 0, 0, this.iWidth - 1 - 0,     this.iHeight - 1 - 0);
			Grp.DrawRectangle(blackPen, 2, 2, this.iWidth - 1 - 2 - 2, this.iHeight - 1 - 2 - 2);
		}
	}
}
