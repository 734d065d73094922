/*
 * Lets the user build a chess position and read or write it as an EPD string. A SimpleBoard sits
 * on top, and two panels share the area below, swapped by one button. The first panel holds the
 * BoardSelector palette, which is handed to the board, along with Clear and Initial buttons. The
 * second holds the castling boxes, the en passant square, the move number and the side to move.
 * The EPD getter joins the board placement with these fields, the setter parses them back, and the
 * move number stays outside the string.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using System.Text;

namespace Rendario.Controls
{
	public class PositionSetup : System.Windows.Forms.Control
	{
		private SimpleBoard board;
		private BoardSelector selector;
		private Button clearButton;
		private Button initialButton;
		/// <summary>
		/// Indexes 0 to 3 hold K, Q, k and q; both the EPD parser and ConstructEPD rely on this
		/// order.
		/// </summary>
		private CheckBox[] castlingsBoxes;
		private TextBox epBox;
		private TextBox moveNumberBox;
		private RadioButton whiteButton;
		private RadioButton blackButton;
		private Panel page1;
		private Panel page2;
		private Button nextPrevButton;

		public string EPD
		{
			get
			{
				if (!IsCorrect()) return null;
				return ConstructEPD();
			}
			set
			{
				try
				{
					board.BoardEPD = value;
					string strEPD = value;
					int pos = 0;
					int i;
					// Side to move: any letter but 'w' selects black. The step pos + 2 then skips
					// that letter and its space.
					pos = strEPD.IndexOf(' ') + 1;
					if (strEPD[pos] == 'w')
						whiteButton.Checked = true;
					else
						blackButton.Checked = true;
					pos = pos + 2;
					i = strEPD.IndexOf(' ', pos);
					// If no space follows the castling field, IndexOf gives -1 and Substring
					// throws, which sends control to the catch. Letters other than KQkq are
					// ignored.
					string strCast = strEPD.Substring(pos, i - pos);
					for (int j = 0; j < 4; j++) castlingsBoxes[j].Checked = false;
					for (int j = 0; j < strCast.Length; j++)
					{
						switch (strCast[j])
						{
							case 'K':
								castlingsBoxes[0].Checked = true;
								break;
							case 'Q':
								castlingsBoxes[1].Checked = true;
								break;
							case 'k':
								castlingsBoxes[2].Checked = true;
								break;
							case 'q':
								castlingsBoxes[3].Checked = true;
								break;
						}
					}
					// Same as pos = i + 1: the en passant field runs to the next space or to the
					// end of the string. Example: the placement followed by "b Kq e3" selects
					// black, checks K and q, and puts e3 in the box.
					pos = pos + ( i - pos ) + 1;
					i = strEPD.IndexOf(' ', pos);
					if (i < 0) i = strEPD.Length;
					string strEP = strEPD.Substring(pos, i - pos);
					if (strEP != "-")
						epBox.Text = strEP;
					else
						epBox.Text = "";
				}
				catch
				{
					// Any exception while parsing, including one from the board, resets everything
					// to the initial position.
					SetInitial();
				}
			}
		}

		public int MoveNumber
		{
			get
			{
				try
				{
					// Empty, non-numeric or out-of-range text yields 1.
					return Convert.ToInt32(moveNumberBox.Text);
				}
				catch
				{
					return 1;
				}
			}
			set
			{
				moveNumberBox.Text = value.ToString();
			}
		}
 
		public int SelectedPage
		{
			get
			{
				if (page1.Visible)
					return 1;
				else
					return 2;
			}
			set
			{
				// Any value other than 1 shows page 2.
				ShowPage(value);
			}
		}

		public PositionSetup(string brdBitmapStr, string pcsBitmapStr)
		{
			// Size is set first because InitControls lays everything out from Width and Height.
			Size = new Size(240,268);
			InitControls(brdBitmapStr, pcsBitmapStr);
			SetInitial();
		}

		private void InitControls(string brdBitmapStr, string pcsBitmapStr)
		{
			board = new Rendario.Controls.SimpleBoard(brdBitmapStr, pcsBitmapStr);
			board.Location = new Point((Width - board.Width)/2,2);
            Controls.Add(board);
			page1 = new System.Windows.Forms.Panel();
			page1.Location = new System.Drawing.Point(0,board.Bottom+2);
			// Both pages share this spot and size, leaving 20 pixels below them. With Height 268,
			// a page ends at 248 whatever the board height, so the button starts at 250 and is 16
			// pixels tall.
			page1.Size = new System.Drawing.Size(Width, Height - page1.Top - 20);
			page1.Visible = true;
			Controls.Add(page1);
			page2 = new System.Windows.Forms.Panel();
			page2.Location = new System.Drawing.Point(0,board.Bottom+2);
			page2.Size = new System.Drawing.Size(Width, Height - page2.Top - 20);
			page2.Visible = false;
			Controls.Add(page2);
			nextPrevButton = new Button();
			nextPrevButton.Location = new Point((Width - 60)/2, page1.Bottom + 2);
			nextPrevButton.Size = new System.Drawing.Size(60, Height - nextPrevButton.Top - 2);
			nextPrevButton.Text = "Next >";
			nextPrevButton.Click += new EventHandler(nextPrevButton_Click);
			Controls.Add(nextPrevButton);
			
			
			// Page 1
			selector = new Rendario.Controls.BoardSelector(brdBitmapStr, pcsBitmapStr);
			selector.Location = new Point(2,0);
			page1.Controls.Add(selector);

			board.Selector = selector;

			clearButton = new Button();
			clearButton.Location = new Point(selector.Right+2, selector.Top);
			// The buttons fill the width beside the palette after 2-pixel margins and a gap. Each
			// takes half the palette height less 2 pixels, so a palette 82 pixels high gives 40
			// each.
			clearButton.Size = new Size(Width - selector.Width - 6, (selector.Height - 2) / 2);
			clearButton.Text = "Clear";
			clearButton.Click += new EventHandler(clearButton_Click);
			page1.Controls.Add(clearButton);
			
			initialButton = new Button();
			initialButton.Location = new Point(selector.Right+2, clearButton.Bottom+2);
			initialButton.Size = new Size(Width - selector.Width - 6, (selector.Height - 2) / 2);
			initialButton.Text = "Initial";
			initialButton.Click += new EventHandler(initialButton_Click);
			page1.Controls.Add(initialButton);

			// Page 2
			Label label;
			label = new Label();
			label.Location = new Point(0, 4);
			label.Size = new Size(50, 20);
			label.Text = "Castlings:";
			page2.Controls.Add(label);

			castlingsBoxes = new CheckBox[4];
			castlingsBoxes[0] = new CheckBox();
			castlingsBoxes[0].Text = "K";
			castlingsBoxes[0].Size = new Size(28, 20);
			castlingsBoxes[0].Location = new Point(label.Right + 2, 2);
			page2.Controls.Add(castlingsBoxes[0]);

			castlingsBoxes[1] = new CheckBox();
			castlingsBoxes[1].Text = "Q";
			castlingsBoxes[1].Size = new Size(28, 20);
			castlingsBoxes[1].Location = new Point(castlingsBoxes[0].Right+2, 2);
			page2.Controls.Add(castlingsBoxes[1]);

			castlingsBoxes[2] = new CheckBox();
			castlingsBoxes[2].Text = "k";
			castlingsBoxes[2].Size = new Size(28, 20);
			castlingsBoxes[2].Location = new Point(castlingsBoxes[1].Right + 2, 2);
			page2.Controls.Add(castlingsBoxes[2]);

			castlingsBoxes[3] = new CheckBox();
			castlingsBoxes[3].Text = "q";
			castlingsBoxes[3].Size = new Size(28, 20);
			castlingsBoxes[3].Location = new Point(castlingsBoxes[2].Right + 2, 2);
			page2.Controls.Add(castlingsBoxes[3]);

			// Centres the label and the four boxes: the row spans 0 to 170, so with width 240
			// everything moves right by (240 - 170) / 2 = 35.
			int shift =  (Width - (castlingsBoxes[3].Right - label.Left)) / 2;
			label.Left += shift;
			for (int i = 0; i < 4 ; i++)
				castlingsBoxes[i].Left += shift;
			
			Label label2;
			label2 = new Label();
			label2.Location = new Point(8, label.Bottom + 4);
			label2.Size = new Size(41, 20);
			label2.Text = "EP Sq:";
			page2.Controls.Add(label2);


			epBox = new TextBox();
			epBox.Size = new Size(24, 18);
			epBox.Location = new Point(label2.Right + 2, label.Bottom + 2);
			page2.Controls.Add(epBox);

			Label label3;
			label3 = new Label();
			label3.Location = new Point(epBox.Right+ 4, label.Bottom + 4);
			label3.Size = new Size(34, 20);
			label3.Text = "Move";
			page2.Controls.Add(label3);

			moveNumberBox = new TextBox();
			moveNumberBox.Size = new Size(24, 18);
			moveNumberBox.Location = new Point(label3.Right + 2, label.Bottom + 2);
			moveNumberBox.Text = "1";
			page2.Controls.Add(moveNumberBox);

			Label label4;
			label4 = new Label();
			label4.Location = new Point(moveNumberBox.Right + 2, label.Bottom + 4);
			label4.Size = new Size(20, 20);
			label4.Text = "of";
			page2.Controls.Add(label4);

			whiteButton = new RadioButton();
			whiteButton.Text = "W";
			whiteButton.Size = new Size(32, 20);
			whiteButton.Location = new Point(label4.Right + 2, label.Bottom + 3);
			whiteButton.Checked = true;
			page2.Controls.Add(whiteButton);

			blackButton = new RadioButton();
			blackButton.Text = "B";
			blackButton.Size = new Size(32, 20);
			blackButton.Location = new Point(whiteButton.Right + 3, label.Bottom + 3);
			page2.Controls.Add(blackButton);
		}

		private void nextPrevButton_Click(object sender, EventArgs e)
		{
			if (page1.Visible)
				ShowPage(2);
			else
				ShowPage(1);
		}

		private void ShowPage(int pageNumber)
		{
			// Page 1 offers Next and page 2 offers Prev, so the button always names the other
			// page.
			if (pageNumber == 1)
			{
				page1.Visible = true;
				page2.Visible = false;
				nextPrevButton.Text = "Next >";
			}
			else
			{
				page1.Visible = false;
				page2.Visible = true;
				nextPrevButton.Text = "< Prev";
			}
		}

		public void Clear()
		{
			// Empties the board and unchecks every castling box, while SetInitial checks all four.
			// Both reset the en passant square, the move number to 1 and white to move.
			board.Clear();
			foreach(CheckBox cb in castlingsBoxes)
				cb.Checked = false;
			epBox.Text = "";
			moveNumberBox.Text = "1";
			whiteButton.Checked = true;
		}

		public void SetInitial()
		{
			board.SetInitial();
			foreach(CheckBox cb in castlingsBoxes)
				cb.Checked = true;
			epBox.Text = "";
			moveNumberBox.Text = "1";
			whiteButton.Checked = true;		
		}

		private void clearButton_Click(object sender, EventArgs e)
		{
			Clear();
		}

		private void initialButton_Click(object sender, EventArgs e)
		{
			SetInitial();
		}

		private bool IsCorrect()
		{
			return true;
		}

		private string ConstructEPD()
		{
			StringBuilder sb = new StringBuilder();
			sb.Append(board.BoardEPD);
			sb.Append(' ');
			sb.Append(whiteButton.Checked ? 'w' : 'b');
			sb.Append(' ');
			// Castling letters keep the fixed K, Q, k, q order, or '-' when none is checked.
			// Example: black to move with Q and k checked and no en passant square gives the
			// placement followed by " b Qk -".
			if ((castlingsBoxes[0].Checked) || (castlingsBoxes[1].Checked) || (castlingsBoxes[2].Checked) || (castlingsBoxes[3].Checked))
			{
				if (castlingsBoxes[0].Checked) sb.Append('K');
				if (castlingsBoxes[1].Checked) sb.Append('Q');
				if (castlingsBoxes[2].Checked) sb.Append('k');
				if (castlingsBoxes[3].Checked) sb.Append('q');
			}
			else
				sb.Append('-');
			sb.Append(' ');
			// An empty box becomes '-', and other text is appended as typed.
			sb.Append(epBox.Text == "" ? "-" : epBox.Text);
			return (sb.ToString());
		}
	}
}
