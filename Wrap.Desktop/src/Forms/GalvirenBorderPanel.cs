/*
 * Builds a decorative frame inside a panel from eight picture boxes, each showing a border image
 * from the project resources. The four edge strips are docked to the sides and tile their images
 * along them. The four corner squares are placed by the panel's current size, anchored to their
 * corners and raised above the strips. Call InitializeBorder once the panel has its final size,
 * because the corner positions are computed from it.
 */
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Wrap.Desktop.Forms
{
	/// <summary>
	/// A Panel whose frame is added only when InitializeBorder is called; the constructor alone
	/// draws no border.
	/// </summary>
	[ComVisible(false)]
	public class GalvirenBorderPanel : Panel
	{
		// Fields
		private PictureBox picTop;

		private PictureBox picLeft;

		private PictureBox picRight;

		private PictureBox picBottom;

		private PictureBox picLeftTop;

		private PictureBox picLeftBottom;

		private PictureBox picRightTop;

		private PictureBox picRightBottom;

		// Constructors
		public GalvirenBorderPanel()
		{
			BackColor = Color.White;
		}

		// Methods
		public void InitializeBorder(Color pictureBackColor)
		{
			picTop = new PictureBox();
			picLeft = new PictureBox();
			picRight = new PictureBox();
			picBottom = new PictureBox();
			picLeftTop = new PictureBox();
			picLeftBottom = new PictureBox();
			picRightTop = new PictureBox();
			picRightBottom = new PictureBox();
			// Chained assignment gives all eight boxes the same back color, shown wherever their
			// background image leaves area uncovered.
			picRightTop.BackColor = (picRightBottom.BackColor = (picLeftBottom.BackColor = (picLeftTop.BackColor = (picBottom.BackColor = (picRight.BackColor = (picLeft.BackColor = (picTop.BackColor = pictureBackColor)))))));
			// Keeps the decorative boxes out of the Tab key order.
			picTop.TabStop = (picLeft.TabStop = (picRight.TabStop = (picBottom.TabStop = (picLeftTop.TabStop = (picLeftBottom.TabStop = picRightTop.TabStop = (picRightBottom.TabStop = false))))));
			picTop.BackgroundImage = global::Wrap.Desktop.Properties.Resources.border_top;
			picLeft.BackgroundImage = global::Wrap.Desktop.Properties.Resources.border_left;
			picRight.BackgroundImage = global::Wrap.Desktop.Properties.Resources.border_right;
			picBottom.BackgroundImage = global::Wrap.Desktop.Properties.Resources.border_bottom;
			picLeftTop.BackgroundImage = global::Wrap.Desktop.Properties.Resources.border_left_top;
			picLeftBottom.BackgroundImage = global::Wrap.Desktop.Properties.Resources.border_left_bottom;
			picRightTop.BackgroundImage = global::Wrap.Desktop.Properties.Resources.border_right_top;
			picRightBottom.BackgroundImage = global::Wrap.Desktop.Properties.Resources.border_right_bottom;
			picTop.Dock = DockStyle.Top;
			picLeft.Dock = DockStyle.Left;
			picRight.Dock = DockStyle.Right;
			picBottom.Dock = DockStyle.Bottom;
			picTop.Dock = DockStyle.Top;
			picLeft.Dock = DockStyle.Left;
			picRight.Dock = DockStyle.Right;
			picBottom.Dock = DockStyle.Bottom;
			picTop.TabIndex = 1;
			picLeft.TabIndex = 2;
			picRight.TabIndex = 3;
			picBottom.TabIndex = 4;
			picLeftTop.TabIndex = 5;
			picLeftBottom.TabIndex = 6;
			picRightTop.TabIndex = 7;
			picRightBottom.TabIndex = 8;
			// Docking stretches each edge along its side, so only the 20-pixel thickness of these
			// sizes takes effect.
			picTop.Size = new Size(1, 20);
			picLeft.Size = new Size(20, 1);
			picRight.Size = new Size(20, 1);
			picBottom.Size = new Size(1, 20);
			picLeftTop.Size = new Size(20, 20);
			picLeftBottom.Size = new Size(20, 20);
			picRightTop.Size = new Size(20, 20);
			picRightBottom.Size = new Size(20, 20);
			// Edge images repeat along the strip, while the corner images are drawn once from the
			// box's top-left.
			picTop.BackgroundImageLayout = ImageLayout.Tile;
			picLeft.BackgroundImageLayout = ImageLayout.Tile;
			picRight.BackgroundImageLayout = ImageLayout.Tile;
			picBottom.BackgroundImageLayout = ImageLayout.Tile;
			picLeftTop.BackgroundImageLayout = ImageLayout.None;
			picLeftBottom.BackgroundImageLayout = ImageLayout.None;
			picRightBottom.BackgroundImageLayout = ImageLayout.None;
			picRightBottom.BackgroundImageLayout = ImageLayout.None;
			Controls.Add(picTop);
			Controls.Add(picLeft);
			Controls.Add(picRight);
			Controls.Add(picBottom);
			picLeftTop.Location = new Point(0, 0);
			// For a 300 by 200 panel the bottom-right corner lands at (280, 180), flush with the
			// panel's edges.
			picLeftBottom.Location = new Point(0, base.Size.Height - 20);
			picRightTop.Location = new Point(base.Size.Width - 20, 0);
			picRightBottom.Location = new Point(base.Size.Width - 20, base.Size.Height - 20);
			// Anchors keep each corner pinned to its own corner when the panel is resized later.
			picLeftTop.Anchor = AnchorStyles.Top | AnchorStyles.Left;
			picLeftBottom.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
			picRightTop.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			picRightBottom.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			Controls.Add(picLeftTop);
			Controls.Add(picLeftBottom);
			Controls.Add(picRightTop);
			Controls.Add(picRightBottom);
			// Corners overlap the ends of the docked strips, so they are raised in front of them.
			picLeftTop.BringToFront();
			picLeftBottom.BringToFront();
			picRightTop.BringToFront();
			picRightBottom.BringToFront();
		}
	}
}
