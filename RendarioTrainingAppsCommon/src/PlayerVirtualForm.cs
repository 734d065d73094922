/*
 * Runs a single chess exercise or theory example on a board and lays the screen out for three
 * board sizes and both screen orientations. Start loads the active exercise from the task manager
 * and branches on TaskMode. In Theory mode the board stays locked and the user browses a notation
 * list. In other modes an XMLPlayer drives the exercise through events: UICommand and AskUser
 * update the board and labels, board move events feed moves back through ProvideInfo, and pauses
 * end through the delay timer, which calls player.Continue. SetMode must run after Start, and
 * again after any size or orientation change, because it positions every control and reloads the
 * board bitmaps.
 */
using System;
using System.Collections;
using System.Text;
using System.Windows.Forms;
using System.Resources;
using System.Drawing;
using Rendario.Utility;
using Rendario.Controls;
using Rendario.Chess.Gamer;
using Rendario.TrainingApps.Player;

namespace Rendario.TrainingApps.Common
{
	public class PlayerVirtualForm : VirtualForm
	{
		private Label			infoLabel;
		private Label			timeLabel;
		private Label			scoreLabel;
		private Label			timeStaticLabel;
		private Label			scoreStaticLabel;
		private Label			notationLabel;
		/// <summary>
		/// Move-list control, shown only for Medium and Small boards. Changing its selection raises
		/// Elements_SelectedChanged, which moves the browsing copy of the game and redraws the
		/// board.
		/// </summary>
		private Notation		notation;
		/// <summary>
		/// Holds the menu, navigation, notation, size and move-stepping buttons. SetMode resizes it
		/// and moves the buttons inside it for each layout.
		/// </summary>
		private Panel			buttonsPanel;
		private Button			menuButton;
		private ImageButton		navigatorButton;
		private ImageButton		prevButton;
		private ImageButton		nextButton;
		private ImageButton		notationButton;
		private ImageButton		advancedButton;
		private ImageButton		prevMoveButton;
		private ImageButton		nextMoveButton;
		private ImageButton		curMoveButton;

		/// <summary>
		/// Green arrow images for the move-stepping buttons. Small layouts use the small pair and
		/// the others use the large pair. On 480x640 screens InitControls replaces all four with
		/// copies scaled to twice their size.
		/// </summary>
		private System.Drawing.Image smallLeftGreenArrowImage;
		private System.Drawing.Image smallRightGreenArrowImage;
		private System.Drawing.Image largeLeftGreenArrowImage;
		private System.Drawing.Image largeRightGreenArrowImage;

		/// <summary>
		/// Context-menu items, created in GetCustomMenuItems and then picked up again by index in
		/// InitControls. They share the Click handlers of the matching buttons.
		/// </summary>
		private MenuItem		miNavigator;
		private MenuItem		miAdvanced;
		private MenuItem		miNotation;
		private MenuItem		miSeparator1;
		private MenuItem		miPrev;
		private MenuItem		miNext;
		private MenuItem		miSeparator2;
		private MenuItem		miPrevMove;
		private MenuItem		miNextMove;
		private MenuItem		miCurMove;

		/// <summary>
		/// Separate full-screen notation view. notationButton_Click copies the current selection
		/// into it before showing it.
		/// </summary>
		private NotationVirtualForm	notationForm;
        /// <summary>
        /// One-shot pause. DelayAndContinue sets its interval and enables it, and timer_Tick
        /// disables it again before resuming the player.
        /// </summary>
        private Timer           timer;				// delay timer
        private Timer           exerciseTimer;		// exercise timer
        /// <summary>
        /// Elapsed whole seconds of the current exercise. Start resets it to 0, and it is saved as
        /// a short in player_TaskEnd.
        /// </summary>
        private int             exerciseTime;		// exercise time

        private	Board			board;				// game chess board
		private XMLPlayer		player;				// exercise player
		/// <summary>
		/// Second Nota built from the exercise and used only for browsing positions from the
		/// notation list and the arrow buttons. It is kept apart from the object the player steps
		/// through.
		/// </summary>
		private Nota			notationGamer;		// exercise notation
		/// <summary>
		/// Position counter at which the player begins the task. Browsing back to list entry 0
		/// jumps here instead of to counter 0.
		/// </summary>
		private int				startCounter;		// exercise start position
		/// <summary>
		/// Short running text of recent moves, shown in notationLabel in the Large layout.
		/// </summary>
		private NotationQueue	notationQueue;		// exercise notation
		/// <summary>
		/// Set when the player reports a wrong move, so that timer_Tick removes that move from
		/// notationQueue after the pause.
		/// </summary>
		private bool			errorRecover;		// error recover flag

		private ContentManager		contentManager;	// reference to ContentManager
		private AccountManager		accountManager;	// reference to AccountManager
		private TaskManager			taskManager;	// reference to TaskManager

		/// <summary>
		/// Records which message infoLabel shows, so that OnLanguageChanged can show it again in
		/// the new language.
		/// </summary>
		private InfoText		infoText;
		/// <summary>
		/// Side to move in the exercise (nota.Player), and 0 until Start runs. Only the value 1
		/// allows board inversion.
		/// </summary>
		private byte			exercisePlayer;

		#region Properties

		private Options options;
		/// <summary>
		/// Board size saved by RotateForm so that LoadPortair can restore it after the forced Small
		/// layout.
		/// </summary>
		private BoardSize boardSize;
		public Options Options
		{
			get { return options; }
			set 
			{ 
				// The board settings are read from the incoming value before it is stored.
				// Inversion applies only when the exercise's player is 1, so an exercise for
				// player 0 is never shown flipped. SetMode then lays the form out for the new
				// size.
				board.InvertBoard = exercisePlayer == 1 && value.PlayerOptions.InvertBoard;
				board.ShowHighlighted = value.PlayerOptions.ShowHighlighted;
				options = value; 
				SetMode(value.PlayerOptions.BoardSize,value.PlayerOptions.ShowWindowHeader);
			}
		}

		public ContentManager ContentManager
		{
			get { return contentManager; }
			set 
			{
				// Reassigning the same manager does nothing. A different one triggers
				// OnLanguageChanged, which also restarts any active exercise.
				if (contentManager != value)
				{
					contentManager = value; 
					OnLanguageChanged();
				}
			}
		}
		#endregion		

		/// <summary>
		/// Landscape entry point. It saves the user's board size, forces Small (the only size with
		/// a landscape layout), hides the size button because cycling sizes is not offered here,
		/// and resets the notation control to the new geometry.
		/// </summary>
		public override void RotateForm()
		{
			notationForm.RotateForm();
			advancedButton.Visible		= false;
			miAdvanced.Enabled			= false;
			boardSize					= options.PlayerOptions.BoardSize;
			options.PlayerOptions.BoardSize = Rendario.TrainingApps.Common.BoardSize.Small;
			SetMode(Rendario.TrainingApps.Common.BoardSize.Small,options.PlayerOptions.ShowWindowHeader);
			notation.Reset();
		}

		/// <summary>
		/// Portrait entry point and the counterpart of RotateForm. It restores the board size saved
		/// there, re-enables the size button, and puts infoLabel back to centred text, because the
		/// landscape layout switches it to top-left.
		/// </summary>
		public override void LoadPortair()
		{
			base.LoadPortair ();
			notationForm.LoadPortair ();
			advancedButton.Visible	= true;
			miAdvanced.Enabled		= true;
			infoLabel.TextAlign		= ContentAlignment.TopCenter;
			options.PlayerOptions.BoardSize = boardSize;
			SetMode(options.PlayerOptions.BoardSize,options.PlayerOptions.ShowWindowHeader);
			notation.Reset();
		}

		/// <summary>
		/// Lays out every control for a board size, the header setting, the task mode and the
		/// orientation. Coordinates are written for a 240-pixel-wide screen and multiplied by m. It
		/// also reloads the board and piece bitmaps that match the size, so it must run whenever
		/// any of these inputs changes.
		/// </summary>
		private void SetMode(BoardSize size, bool showHeader)
		{
			// Scale factor for coordinates. For example, a 24-pixel button spacing becomes 48
			// pixels on a 480x640 screen.
			int m = VirtualForm.Is480x640 ? 2 : 1;

			// The Large layout has no room for the move list, so it shows the one-line
			// notationLabel instead. Theory mode has no move queue, so neither is shown there.
			notation.Visible		= size != BoardSize.Large;
			notationLabel.Visible	= size == BoardSize.Large && taskManager.TaskMode != TaskMode.Theory;

			// Bitmap file names are appended directly, so the configured MediaPath must end with a
			// path separator.
			string mediaPath = Config.GetString("MediaPath");

			// The Large board fills the width, so the buttons go below it in a horizontal strip
			// rather than in a side column.
			if (size == BoardSize.Large)
			{
				board.LoadBrd(mediaPath + (VirtualForm.Is480x640 ?  "Standard_60_brd.bmp" : "Standard_30_brd.bmp"));
				board.LoadPcs(mediaPath + (VirtualForm.Is480x640 ?  "Standard_60_pcs.bmp" : "Standard_30_pcs.bmp"));
				board.Location			= new Point(-1,0);

				// Theory layout uses two rows. The top row holds prev/next exercise at the edges
				// and the move arrows at the centre, and the bottom row holds the menu and the
				// other buttons.
				if (taskManager.TaskMode == TaskMode.Theory)
				{
					buttonsPanel.Location	= new Point(0,board.Bottom+2*m);
					buttonsPanel.Size		= new Size(Manager.Host.Width,50*m);
					menuButton.Location		= new Point(2*m,25*m);
					menuButton.Size			= new Size(51*m,24*m);
					navigatorButton.Location= new Point(57*m,25*m);
					notationButton.Location	= new Point(85*m,25*m);
					advancedButton.Location	= new Point(111*m,25*m);
					prevButton.Location		= new Point(2*m,0);
					nextButton.Location		= new Point(Manager.Host.Right-26*m,0);

					// The two arrows sit either side of the horizontal centre. With a host width
					// of 240 and m=1, prev starts at 95 and next at 121, leaving a 2-pixel gap.
					prevMoveButton.Location = new Point(Manager.Host.Width/2-25*m,1*m);
					prevMoveButton.Size		= new Size(24*m,22*m);
					prevMoveButton.Image	= largeLeftGreenArrowImage;
					prevMoveButton.Visible	= true;
					nextMoveButton.Location	= new Point(Manager.Host.Width/2+1*m,1*m);
					nextMoveButton.Size		= new Size(24*m,22*m);
					nextMoveButton.Image	= largeRightGreenArrowImage;
					nextMoveButton.Visible	= true;

					curMoveButton.Visible	= false;
				
				}
				else
				{
					// Outside Theory mode there are no move arrows in this layout, so all six
					// buttons fit in one row anchored 54*m above the host's bottom edge.
					buttonsPanel.Location	= new Point(0,Manager.Host.Bottom-54*m);
					buttonsPanel.Size		= new Size(Manager.Host.Width,28*m);
					menuButton.Location		= new Point(2*m,2*m);
					menuButton.Size			= new Size(51*m,24*m);
					navigatorButton.Location= new Point(57*m,2*m);
					prevButton.Location		= new Point(85*m,2*m);
					nextButton.Location		= new Point(111*m,2*m);
					notationButton.Location	= new Point(139*m,2*m);
					advancedButton.Location	= new Point(165*m,2*m);
					prevMoveButton.Visible	= false;
					nextMoveButton.Visible	= false;
					curMoveButton.Visible	= false;

				}
				// Status labels sit just under the board. The time and score values are placed to
				// the right of their captions.
				infoLabel.Location		= new Point(0,board.Bottom-1*m);
				infoLabel.Size			= new Size(140*m,14*m);

				timeStaticLabel.Location= new Point(143*m,board.Bottom-2*m);
				scoreStaticLabel.Location= new Point(143*m,timeStaticLabel.Bottom);
				timeLabel.Location		= new Point(183*m,board.Bottom-2*m);
				scoreLabel.Location		= new Point(183*m,timeLabel.Bottom);
			}
			else
			{
				// The Medium board leaves a right-hand column for the buttons and space below for
				// the move list.
				if (size == BoardSize.Medium)
				{
					board.LoadBrd(mediaPath + (VirtualForm.Is480x640 ?  "Standard_48_brd.bmp" : "Standard_24_brd.bmp"));
					board.LoadPcs(mediaPath + (VirtualForm.Is480x640 ?  "Standard_48_pcs.bmp" : "Standard_24_pcs.bmp"));
					board.Location			= new Point(2,2);

					notation.Location	= new Point(2*m,199*m);
					// The move-list height grows by three 9-pixel rows when the header is hidden
					// and again in Theory mode, where the status labels are hidden. For example,
					// with m=1 the height is 67; with the header hidden in Theory mode it is
					// 67+27+27=121.
					int notHeight = (64 + 3) * m;
					notHeight += showHeader ? 0 : 3*9*m;
					notHeight += taskManager.TaskMode == TaskMode.Theory ? 3*9*m : 0;
					notation.Size		= new Size(236*m,notHeight);
					// Theory mode gets large move arrows and no current-move button. Exercise mode
					// fits small arrows plus the current-move button into the same column.
					if (taskManager.TaskMode == TaskMode.Theory)
					{
						buttonsPanel.Location	= new Point(197*m,2*m);
						buttonsPanel.Size		= new Size(44*m,196*m);
						menuButton.Location		= new Point(0*m,0*m);
						menuButton.Size			= new Size(42*m,18*m);
						navigatorButton.Location= new Point(9*m,20*m);
						prevButton.Location		= new Point(9*m,46*m);
						nextButton.Location		= new Point(9*m,71*m);
						notationButton.Location	= new Point(9*m,97*m);
						advancedButton.Location	= new Point(9*m,122*m);
						prevMoveButton.Location = new Point(9*m,148*m);
						prevMoveButton.Size		= new Size(24*m,22*m);
						prevMoveButton.Image	= largeLeftGreenArrowImage;
						prevMoveButton.Visible	= true;
						nextMoveButton.Location	= new Point(9*m,171*m);
						nextMoveButton.Size		= new Size(24*m,22*m);
						nextMoveButton.Image	= largeRightGreenArrowImage;
						nextMoveButton.Visible	= true;

						curMoveButton.Visible	= false;

					}
					else
					{
						buttonsPanel.Location	= new Point(197*m,2*m);
						buttonsPanel.Size		= new Size(44*m,196*m);
						menuButton.Location		= new Point(0*m,0*m);
						menuButton.Size			= new Size(42*m,18*m);
						navigatorButton.Location= new Point(9*m,20*m);
						prevButton.Location		= new Point(9*m,46*m);
						nextButton.Location		= new Point(9*m,71*m);
						notationButton.Location	= new Point(9*m,97*m);
						advancedButton.Location	= new Point(9*m,122*m);

						// Small arrows side by side, with the current-move button below them. This
						// keeps the column the same height as in Theory mode.
						prevMoveButton.Location = new Point(9*m,156*m);
						prevMoveButton.Size		= new Size(11*m,12*m);
						prevMoveButton.Image	= smallLeftGreenArrowImage;
						prevMoveButton.Visible	= true;
						nextMoveButton.Location	= new Point(22*m,156*m);
						nextMoveButton.Size		= new Size(11*m,12*m);
						nextMoveButton.Image	= smallRightGreenArrowImage;
						nextMoveButton.Visible	= true;
						curMoveButton.Location	= new Point(9*m,170*m);
						curMoveButton.Visible	= true;
					}
				}
				else 	// small
				{
					// The Small board is the only size with both a portrait layout and a landscape
					// layout.
					board.LoadBrd(mediaPath + (VirtualForm.Is480x640 ?  "Standard_36_brd.bmp" : "Standard_18_brd.bmp"));
					board.LoadPcs(mediaPath + (VirtualForm.Is480x640 ?  "Standard_36_pcs.bmp" : "Standard_18_pcs.bmp"));
					board.Location			= new Point(2*m,2*m);

					if (VirtualForm.IsPortair)
					{	// portair size
						notation.Location	= new Point(2*m,151*m);
						// Same rule as in the Medium layout, but starting from 115 because the
						// smaller board leaves more room. With m=1 and the header shown this gives
						// 115.
						int notHeight = (90 + 25) * m;
						notHeight += showHeader ? 0 : 3*9*m;
						notHeight += taskManager.TaskMode == TaskMode.Theory ? 3*9*m : 0;
						notation.Size		= new Size(236*m,notHeight);
						if (taskManager.TaskMode == TaskMode.Theory)
						{
							buttonsPanel.Location	= new Point(151*m,2*m);
							buttonsPanel.Size		= new Size(89*m,148*m);
							menuButton.Location		= new Point(37*m,0*m);
							menuButton.Size			= new Size(51*m,20*m);
							navigatorButton.Location= new Point(64*m,22*m);
							notationButton.Location	= new Point(64*m,48*m);
							advancedButton.Location	= new Point(64*m,74*m);
							prevButton.Location		= new Point(0*m,0*m);
							nextButton.Location		= new Point(0*m,25*m);
							prevMoveButton.Location = new Point(0*m,101*m);
							prevMoveButton.Size		= new Size(24*m,22*m);
							prevMoveButton.Image	= largeLeftGreenArrowImage;
							prevMoveButton.Visible	= true;
							nextMoveButton.Location	= new Point(0*m,124*m);
							nextMoveButton.Size		= new Size(24*m,22*m);
							nextMoveButton.Image	= largeRightGreenArrowImage;
							nextMoveButton.Visible	= true;

							curMoveButton.Visible	= false;

						}
						else
						{
							buttonsPanel.Location	= new Point(151*m,2*m);
							buttonsPanel.Size		= new Size(89*m,148*m);
							menuButton.Location		= new Point(37*m,0*m);
							menuButton.Size			= new Size(51*m,20*m);
							navigatorButton.Location= new Point(64*m,22*m);
							notationButton.Location	= new Point(64*m,48*m);
							advancedButton.Location	= new Point(64*m,74*m);

							prevButton.Location		= new Point(0*m,0*m);
							nextButton.Location		= new Point(0*m,25*m);
							prevMoveButton.Location = new Point(0*m,101*m);
							prevMoveButton.Size		= new Size(24*m,22*m);
							prevMoveButton.Image	= largeLeftGreenArrowImage;
							prevMoveButton.Visible	= true;
							nextMoveButton.Location	= new Point(0*m,124*m);
							nextMoveButton.Size		= new Size(24*m,22*m);
							nextMoveButton.Image	= largeRightGreenArrowImage;
							nextMoveButton.Visible	= true;
							curMoveButton.Location	= new Point(0*m,63*m);
							curMoveButton.Visible	= true;
						}

					}
					else if (!VirtualForm.IsPortair)
					{	// landscape size		
						// Within this branch IsPortair is false, so the screen bounds' width is
						// what limits the area to the right of the board.
						int screenHeight = VirtualForm.IsPortair ? VirtualForm.ScreenBounds.Height : VirtualForm.ScreenBounds.Width;

						notation.Location	= new Point(board.Right+2*2,board.Location.Y);
						// The move list takes 49/50 of the width left beside the board, minus a
						// 4-pixel gap. For example, a 320-pixel screen with a 144-pixel board
						// gives 176*49/50=172 (integer division), then 168.
						notation.Size		= new Size((screenHeight-board.Width)*49/50 - 2*2,board.Height);
						// In landscape the buttons fill the rest of the height under the move
						// list. The arrows are chained rightward from prevButton so the row adapts
						// to the button sizes.
						buttonsPanel.Location = new Point(notation.Location.X,notation.Bottom+2*2);
						buttonsPanel.Size	= new Size(notation.Width,screenHeight-notation.Bottom);

						prevButton.Location	= new Point(0*m,0*m);
						nextButton.Location	= new Point(prevButton.Right+2*m,prevButton.Location.Y);
						prevMoveButton.Location = new Point(nextButton.Right+4*2*m,prevButton.Location.Y);
						prevMoveButton.Size		= new Size(24*m,22*m);
						prevMoveButton.Image	= largeLeftGreenArrowImage;
						prevMoveButton.Visible	= true;
						nextMoveButton.Location	= new Point(prevMoveButton.Right+2*m,prevButton.Location.Y);
						nextMoveButton.Size		= new Size(24*m,22*m);
						nextMoveButton.Image	= largeRightGreenArrowImage;
						nextMoveButton.Visible	= true;

						menuButton.Location = new Point(0*m,prevButton.Bottom+4*m);
						menuButton.Size		= new Size(51*m,20*m);
						navigatorButton.Location=new Point(menuButton.Right+4*m,menuButton.Location.Y);
						notationButton.Location=new Point(navigatorButton.Right+4*m,menuButton.Location.Y);

						// The status labels go under the board on the left, and each value label
						// is placed 10 pixels to the right of its caption.
						infoLabel.Location	= new Point(0*m,board.Bottom+4);
					    infoLabel.TextAlign = ContentAlignment.TopLeft;
						timeStaticLabel.Location = new Point(infoLabel.Location.X,infoLabel.Bottom + 4);
						timeLabel.Location		= new Point(timeStaticLabel.Right+10,timeStaticLabel.Location.Y);

						scoreStaticLabel.Location = new Point(infoLabel.Location.X,timeLabel.Bottom + 4);
						scoreLabel.Location		= new Point(scoreStaticLabel.Right+10,scoreStaticLabel.Location.Y);
						// The current-move button is only placed in exercise modes. SetMode's
						// final block disables it in Theory mode anyway.
						if (taskManager.TaskMode == TaskMode.Theory)
						{
							curMoveButton.Visible	= false;
						}
						else
						{
							curMoveButton.Location	= new Point(nextMoveButton.Right+8*m,prevButton.Location.Y);
							curMoveButton.Visible	= true;
						}
					}
				}
				// Covers every non-Large layout except Small landscape, which placed its labels
				// itself. The status rows sit at fixed heights, moved down 27*m when the header is
				// hidden. For example, with m=1 and no header the info row is at 292.
				if (VirtualForm.IsPortair ||  (size != BoardSize.Small))
				{
					infoLabel.Location	= new Point(0*m,265*m + (showHeader ? 0 : 3*9*m));
					infoLabel.Size		= new Size(240*m,14*m);

					timeStaticLabel.Location= new Point(0*m,280*m + (showHeader ? 0 : 3*9*m));
					timeLabel.Location		= new Point(42*m,280*m + (showHeader ? 0 : 3*9*m));
					scoreStaticLabel.Location= new Point(105*m,280*m + (showHeader ? 0 : 3*9*m));
					scoreLabel.Location		= new Point(147*m,280*m + (showHeader ? 0 : 3*9*m));			
				}
			}
			// Theory mode shows no timing, score or prompts. The block after it re-enables them
			// for other modes, because an earlier call may have hidden them.
			if (taskManager.TaskMode == TaskMode.Theory)
			{
				notationLabel.Visible	= false;
				timeLabel.Visible		= false;
				timeStaticLabel.Visible	= false;
				scoreLabel.Visible		= false;
				scoreStaticLabel.Visible= false;
				infoLabel.Visible		= false;

				curMoveButton.Enabled	= false;
			}
			else
			{
				// This reads the stored option rather than the size argument, so the two can
				// differ after RotateForm forces Small without changing the user's saved size.
				notationLabel.Visible	= options.PlayerOptions.BoardSize == BoardSize.Large;
				timeLabel.Visible		= true;
				timeStaticLabel.Visible	= true;
				scoreLabel.Visible		= true;
				scoreStaticLabel.Visible= true;
				infoLabel.Visible		= true;

				curMoveButton.Enabled	= true;
			}
		}

		/// <summary>
		/// The managers are stored before InitControls, because InitControls and later SetMode
		/// calls read taskManager.
		/// </summary>
		public PlayerVirtualForm(VirtualFormManager manager, ContentManager contentManager, AccountManager accountManager, TaskManager taskManager)
			: base(manager) 
		{
			this.taskManager	= taskManager;
			this.contentManager = contentManager;
			this.accountManager = accountManager;

			InitControls();
			exercisePlayer	= 0;
			
			// The player's events are the only way an exercise moves forward. Each pause or
			// animation ends by calling player.Continue from a timer or board handler.
			player = new XMLPlayer();
			player.TaskStart += new TaskStatusEventHandler(player_TaskStart);
			player.TaskEnd += new TaskStatusEventHandler(player_TaskEnd);
			player.AskUser += new System.EventHandler(player_AskUser);
			player.UICommand += new UIEventHandler(player_UICommand);

			// delay timer
			timer = new Timer();
			timer.Tick += new System.EventHandler(timer_Tick);

			// exercise timer (1sec)
			exerciseTimer = new Timer();
			// Ticks once per second, so exerciseTime counts whole seconds.
			exerciseTimer.Interval = 1000;
			exerciseTimer.Tick += new System.EventHandler(exerciseTimer_Tick);

			// Notation view and its parent link are set up here, but its Gamer is only assigned in
			// Start.
			notationQueue	= new NotationQueue(2);
			notationForm = new NotationVirtualForm(manager);
			notationForm.Parent = this;
			notationForm.TaskManager = taskManager;

			// On 480x640 screens the fixed-size controls are doubled here. SetMode only moves
			// these controls; the move arrows and menu button instead get sizes multiplied by m
			// there.
			if (VirtualForm.Is480x640)
			{
				System.Drawing.SizeF size = new SizeF(2,2);
				prevButton.Scale(size);
				nextButton.Scale(size);
				navigatorButton.Scale(size);
				advancedButton.Scale(size);
				notationButton.Scale(size);

				infoLabel.Scale(size);
				timeLabel.Scale(size);
				scoreLabel.Scale(size);
				timeStaticLabel.Scale(size);
				scoreStaticLabel.Scale(size);
				notationLabel.Scale(size);

				curMoveButton.Scale(size);
			}

			SavePortair();
		}

		/// <summary>
		/// Translate chess information
		/// Translate move numbers and comments form Unicode to current encoding 
		/// </summary>
		private void TranslateChessData(Nota pos)
		{
			//
			// prepare system messages given in selected language
			//
			LocaleManager lm = Manager.LocaleManager;

			// prepare figure names
			Move.FigureSymbols = lm["FIGURES"];
			// The locale manager returns the key itself when no translation exists, so that case
			// falls back to the default letter set. The symbol string must keep one character per
			// piece with single separators, because the figure entries below read the even indexes
			// 0 through 10.
			if (Move.FigureSymbols == "FIGURES")
				Move.FigureSymbols = "P N B R Q K";
			
			// prepare comment markers
			Hashtable markers	= new Hashtable();
			// Each byte key stands for a single-byte comment symbol. Its value is the localized
			// text put in its place. Each key must be unique, because Hashtable.Add throws on a
			// duplicate.
			markers.Add((byte) 157,		" " + lm["WHITE_HAS_A_DECISIVE_ADVANTAGE"]);
			markers.Add((byte) 176,		" " + lm["BLACK_HAS_A_DECISIVE_ADVANTAGE"]);
			markers.Add((byte) 178,		" " + lm["WHITE_STANDS_SLIGHTLY_BETTER"]);
			markers.Add((byte) 179,		" " + lm["BLACK_STANDS_SLIGHTLY_BETTER"]);
			markers.Add((byte) 177,		" " + lm["WHITE_HAS_THE_UPPER_HAND"]);
			markers.Add((byte) 181,		" " + lm["BLACK_HAS_THE_UPPER_HAND"]);
			markers.Add((byte) 155,		" " + lm["UNCLEAR"]);
			// other
			markers.Add((byte) 169,		"(" + lm["WITH_COMPENSATION_FOR_THE_MATERIAL"] + ")");
			markers.Add((byte) 133,		      lm["WITH_THE_IDEA"]    );
			markers.Add((byte) 153,		"("	+ lm["ONLY_MOVE"] + ")");
			markers.Add((byte) 185,		"(" + lm["BETTER_IS"] + ")");
			markers.Add((byte) 135,		"(" + lm["ZUGZWANG"] + ")");
			markers.Add((byte) 137,		"(" + lm["DEVELOPMENT_ADVANTAGE"] + ")");
			markers.Add((byte) 134,		"(" + lm["GREATER_BOARD_ROOM"] + ")");
			markers.Add((byte) 148,		"(" + lm["CENTER"] + ")");
			markers.Add((byte) 132,		"(" + lm["WITH_COUNTER_PLAY"] + ")");
			markers.Add((byte) 130,		"(" + lm["WITH_ATTACK"] + ")");
			markers.Add((byte) 131,		"(" + lm["WITH_INITIATIVE"] + ")");
			markers.Add((byte) 146,		"(" + lm["DIAGONAL"] + ")");
			markers.Add((byte) 172,		"(" + lm["ENDING"] + ")");
			markers.Add((byte) 173,		"(" + lm["PAIR_OF_BISHOPS"] + ")");
			markers.Add((byte) 174,		"(" + lm["BISHOPS_OF_OPPOSITE_COLOR"] + ")");
			markers.Add((byte) 175,		"(" + lm["BISHOPS_OF_THE_SAME_COLOR"] + ")");
			markers.Add((byte) 147,		"(" + lm["TIME2"] + ")");
			markers.Add((byte) 141,		"(" + lm["PASSED_PAWN"] + ")");
			markers.Add((byte) 142,		"(" + lm["PASSED_PAWN"] + ")");
			markers.Add((byte) 145,		"(" + lm["FILE"] + ")");
			// figures
			markers.Add((byte) 167,		Move.FigureSymbols[0].ToString());
			markers.Add((byte) 164,		Move.FigureSymbols[2].ToString());
			markers.Add((byte) 165,		Move.FigureSymbols[4].ToString());
			markers.Add((byte) 166,		Move.FigureSymbols[6].ToString());
			markers.Add((byte) 163,		Move.FigureSymbols[8].ToString());
			markers.Add((byte) 162,		Move.FigureSymbols[10].ToString());
			// other (common)
			markers.Add((byte) 224,		"a");
			markers.Add((byte) 229,		"e");
			markers.Add((byte) 245,		"x");
			markers.Add((byte) 241,		"c");

			// transform comment markers to Unicode
			Hashtable umarkers = new Hashtable();
			// Each single-byte key is decoded with the system default code page into one Unicode
			// character. The resulting characters are what TranslateComments matches against, so
			// the same byte can map to different characters on devices with different code pages.
			foreach (DictionaryEntry de in markers)
			{
				byte[] @sbyte	= new byte[1];
				@sbyte[0]		= (byte) de.Key;
				byte[] ubyte	= System.Text.Encoding.Convert(System.Text.Encoding.Default,System.Text.Encoding.Unicode,@sbyte,0,1);
				char[] smark	= System.Text.Encoding.Unicode.GetChars(ubyte);
				string umark	= (string) de.Value;
				umarkers.Add(smark[0],umark);
			}

			// translate comment markers and remove move number delimiter
			pos.TranslateComments(umarkers);
		}

		/// <summary>
		/// Start current exercise.
		/// </summary>
		public void Start()
		{
			// The exercise is read fresh on every call, so Start also serves as a restart after a
			// language change or navigation. The browsing copy is built before TranslateChessData
			// rewrites the comments of nota.
			Nota nota= taskManager.ReadActiveExercise();
			notationGamer = new Nota(nota);
			
			TranslateChessData(nota);
			UpdateCaption();
			
			exercisePlayer	= nota.Player;
			board.Markers			= null;
			// Inversion uses the same rule as the Options setter, now that the exercise's player
			// is known.
			board.InvertBoard		= options.PlayerOptions.InvertBoard && exercisePlayer == 1;

			// theory mode
			if (taskManager.TaskMode == TaskMode.Theory)
			{	// stop exercise timer
				// In Theory mode the whole game is loaded into the move list at once, with entry 0
				// selected and the browsing copy shown at its initial position.
				exerciseTimer.Enabled = false;
				notation.SetGamer(nota,nota.MaxCounter);
				notation.SelectedCounter	= 0;
				notation.ScrollToBegin();
				board.Position = notationGamer;
				board.Markers = null;

				// find and show sample diagram
				for (int i=0;i<=notationGamer.MaxCounter;++i)
				{
					// Shows the markers of the first position that has a markers comment as the
					// example diagram. If no position has one, the board stays without markers.
					string str = notationGamer.GetMarkersComment(i);
					if (str != null)
					{
						board.Markers = Marker.ParseString(str);
						break;
					}
				}
				// Theory positions are only browsed, so the board never accepts moves here.
				board.Locked			= true;
			}
			else
			{	// exercise or test mode
				// clear notation and show starting marker
				notationQueue.Restart(nota.Player);
				// Clears the move text and seeds it with the starting side before any move is
				// played.
				SetNotationText(notationQueue.AsString);

				// start exercise in player
				player.Gamer		= nota;
				player.StartTask();
				// Saved after StartTask so that list entry 0 can map to the position the task
				// actually starts from.
				startCounter		= player.TaskStartCounter;

				// start exercise timer
				exerciseTimer.Enabled	= true;

				// update status
				scoreLabel.Text			= String.Format("0/{0}",player.TotalScore);
				// Score and time are reset before the player's first AskUser. The score shows 0
				// out of the player's total.
				exerciseTime			= 0;
				timeLabel.Text			= "00:00:00";

				// prepare notation control for user input
				notation.Gamer			= nota;
				notation.SelectedCounter= 0;
			}

			// prepare notation form
			notationForm.Notation.Gamer			= nota;

			// now set board size
			SetMode(options.PlayerOptions.BoardSize,options.PlayerOptions.ShowWindowHeader);

			// prepare controls
			prevButton.Enabled	= taskManager.TaskMode != TaskMode.Test;
			nextButton.Enabled	= taskManager.TaskMode != TaskMode.Test;

			// enable/disable quick-jump buttons
			if (taskManager.IsFirstExercise()) prevButton.Enabled = false;
			if (taskManager.IsLastExercise()) nextButton.Enabled = false;
		}

		protected override void OnLanguageChanged()
		{
			base.OnLanguageChanged ();
			UpdateCaption();

			// update static texts
			LocaleManager lm = Manager.LocaleManager;
			menuButton.Text			= lm["MENU"];
			timeStaticLabel.Text	= lm["TIME"] + ':';
			scoreStaticLabel.Text	= lm["SCORE"] + ':';

			// update info label
			string str = null;
			// Rebuilds the current status message from the recorded InfoText, so a language switch
			// does not leave it in the old language. Empty leaves the text null.
			switch (infoText)
			{
				case InfoText.Right:
					str = lm["RIGHT"] + '!';
					break;
				case InfoText.Wrong:
					str = lm["WRONG"] + '!';
					break;
				case InfoText.WhiteToMove:
					str = lm["WHITE_TO_MOVE"];
					break;
				case InfoText.BlackToMove:
					str = lm["BLACK_TO_MOVE"];
					break;
				case InfoText.EndOfExercise:
					str = lm["END_OF_EXERCISE"];
					break;
			}
			// Restarting through Start resets the exercise timer, score and move progress of the
			// active exercise.
			infoLabel.Text = str;

			// restart exercise if an active exercise is selected
			if (taskManager.ActiveExercise != -1)
				Start();
		}

		/// <summary>
		/// Creates ten items in a fixed order: three view items, a separator, two
		/// exercise-navigation items, another separator and three move items. Each reuses a
		/// button's Click handler.
		/// </summary>
		protected override MenuItem[] GetCustomMenuItems()
		{
			// create context menu options
			ArrayList mi = new ArrayList();
			miNavigator = new MenuItem();
			miAdvanced = new MenuItem();
			miNotation = new MenuItem();
			miSeparator1 = new MenuItem();
			miPrev = new MenuItem();
			miNext = new MenuItem();
			miSeparator2 = new MenuItem();
			miPrevMove = new MenuItem();
			miNextMove = new MenuItem();
			miCurMove = new MenuItem();

			miNavigator.Click += new System.EventHandler(navigatorButton_Click);
			miAdvanced.Click += new System.EventHandler(advancedButton_Click);
			miNotation.Click += new System.EventHandler(notationButton_Click);
			miPrev.Click += new System.EventHandler(prevButton_Click);
			miNext.Click += new System.EventHandler(nextButton_Click);
			miPrevMove.Click += new System.EventHandler(prevMoveButton_Click);
			miNextMove.Click += new System.EventHandler(nextMoveButton_Click);
			miCurMove.Click += new System.EventHandler(curMoveButton_Click);

			miNavigator.Text = Manager.LocaleManager["NAVIGATOR"];
			miAdvanced.Text = Manager.LocaleManager["ADVANCED"];
			miNotation.Text = Manager.LocaleManager["NOTATION"];
			// A MenuItem whose text is "-" is drawn as a separator line in Windows Forms.
			miSeparator1.Text = "-";
			miPrev.Text = Manager.LocaleManager["PREV"];
			miNext.Text = Manager.LocaleManager["NEXT"];
			miSeparator2.Text = "-";
			miPrevMove.Text = Manager.LocaleManager["PREVMOVE"];
			miNextMove.Text = Manager.LocaleManager["NEXTMOVE"];
			miCurMove.Text = Manager.LocaleManager["CURMOVE"];

			mi.Add(miNavigator);
			mi.Add(miAdvanced);
			mi.Add(miNotation);
			mi.Add(miSeparator1);
			mi.Add(miPrev);
			mi.Add(miNext);
			mi.Add(miSeparator2);
			mi.Add(miPrevMove);
			mi.Add(miNextMove);
			mi.Add(miCurMove);

			return (MenuItem[]) mi.ToArray(typeof(MenuItem));
		}

		#region Controls and event handlers

		/// <summary>
		/// Builds every control with placeholder Large-size positions. SetMode later overwrites the
		/// positions, so these values only hold until the first Start or Options assignment.
		/// </summary>
		private void InitControls()
		{
			string mediaPath = Config.GetString("MediaPath");
			// The board starts with the 30-pixel set (60 on 480x640), matching the Large bitmaps
			// SetMode loads.
			board		= new Board(mediaPath + (VirtualForm.Is480x640 ?  "Standard_60_brd.bmp" : "Standard_30_brd.bmp"),mediaPath + (VirtualForm.Is480x640 ?  "Standard_60_pcs.bmp" : "Standard_30_pcs.bmp"));
			board.MoveMade			+= new MoveMadeEventHandler(board_MoveMade);
			board.MoveAnimated		+= new MoveMadeEventHandler(board_MoveAnimated);
			board.BlinkEnded		+= new EventHandler(board_BlinkEnded);
			// The board stays locked until player_AskUser requests a move.
			board.Locked			= true;

			board.Location			= new Point(-1,0);

			timeStaticLabel			= new Label();
			timeStaticLabel.Location= new Point(140,board.Bottom-2);
			timeStaticLabel.Size	= new Size(46,13);
			timeStaticLabel.Text	= "Time:";
			timeStaticLabel.ForeColor=Color.MediumBlue;

			scoreStaticLabel		= new Label();
			scoreStaticLabel.Location= new Point(140,timeStaticLabel.Bottom);
			scoreStaticLabel.Size	= new Size(43,13);
			scoreStaticLabel.Text	= "Score:";
			scoreStaticLabel.ForeColor=Color.MediumBlue;

			timeLabel				= new Label();
			timeLabel.Location		= new Point(191,board.Bottom-2);
			timeLabel.Size			= new Size(57,13);
			timeLabel.Font			= new Font("System", 9, FontStyle.Bold);
			timeLabel.TextAlign		= ContentAlignment.TopRight;

			scoreLabel				= new Label();
			scoreLabel.Location		= new Point(191,timeLabel.Bottom);
			scoreLabel.Size			= new Size(57,13);
			scoreLabel.Font			= new Font("System", 9, FontStyle.Bold);
			scoreLabel.TextAlign	= ContentAlignment.TopRight;

			infoLabel				= new Label();
			infoLabel.Location		= new Point(0,board.Bottom-1);
			infoLabel.Font			= new Font("System", 9, FontStyle.Bold);
			infoLabel.Size			= new Size(140,14);
			infoLabel.TextAlign		= ContentAlignment.TopCenter;
			infoLabel.ForeColor		=Color.MediumBlue;
			// No message is recorded yet, so OnLanguageChanged leaves infoLabel empty until the
			// player reports something.
			infoText				= InfoText.Empty;

			notationLabel			= new Label();
			notationLabel.Location	= new Point(0,infoLabel.Bottom-2);
			notationLabel.Size		= new Size(165,22);

			// Button images are taken by position from this list: navigator 0, prev 1, next 2,
			// notation 3, size 4, current move 5. The list's ImageSize is what sets the drawn
			// size, which is doubled on 480x640.
			ImageList il			= new ImageList();
			ResourceManager rm		= new ResourceManager(typeof (MainFormBase));
			// arrows
			il.Images.Add((Image) (rm.GetObject("resource2")));
			il.Images.Add((Image) (rm.GetObject("resource3")));
			il.Images.Add((Image) (rm.GetObject("resource4")));
			il.Images.Add((Image) (rm.GetObject("resource9")));
			il.Images.Add((Image) (rm.GetObject("resource13")));
			il.Images.Add((Image) (rm.GetObject("resource16")));
			il.ImageSize			= new Size(16,16);

			if (VirtualForm.Is480x640)
				il.ImageSize = new Size(il.ImageSize.Width*2,il.ImageSize.Height*2);

			smallLeftGreenArrowImage	= (Image) rm.GetObject("resource14");
			smallRightGreenArrowImage	= (Image) rm.GetObject("resource15");
			largeLeftGreenArrowImage	= (Image) rm.GetObject("resource18");
			largeRightGreenArrowImage	= (Image) rm.GetObject("resource19");

			// scale green move nav image
			if (VirtualForm.Is480x640)
			{
				// Putting each pair in an ImageList with twice the image's size and reading the
				// images back gives copies drawn at the doubled size.
				ImageList smallArrowImages = new ImageList();
				ImageList largeArrowImages = new ImageList();
				smallArrowImages.Images.Add(smallLeftGreenArrowImage);
				smallArrowImages.Images.Add(smallRightGreenArrowImage);
				smallArrowImages.ImageSize = new Size(smallLeftGreenArrowImage.Width*2,smallLeftGreenArrowImage.Height*2);
				largeArrowImages.Images.Add(largeLeftGreenArrowImage);
				largeArrowImages.Images.Add(largeRightGreenArrowImage);
				largeArrowImages.ImageSize = new Size(largeLeftGreenArrowImage.Width*2,largeLeftGreenArrowImage.Height*2);
				smallLeftGreenArrowImage = smallArrowImages.Images[0];
				smallRightGreenArrowImage = smallArrowImages.Images[1];
				largeLeftGreenArrowImage = largeArrowImages.Images[0];
				largeRightGreenArrowImage = largeArrowImages.Images[1];
			}

			// initialize buttons
			buttonsPanel					= new Panel();
			// Position and size are placeholders for the panel. SetMode sets both for each layout.
			buttonsPanel.Location			= new Point(206,2);
			buttonsPanel.Size				= new Size(34,196);
			buttonsPanel.BackColor			= Color.Khaki;
            AddControl	(buttonsPanel);
			
			menuButton						= new Button();
			menuButton.Location				= new Point(2, Manager.Host.Bottom - 47 - 2);
			menuButton.Size					= new Size(51,24);
			menuButton.Text					= "Menu";
			// The menu button goes to the manager's shared handler, not to a handler in this form.
			menuButton.Click				+= new EventHandler(Manager.MenuClickHandler);
			buttonsPanel.Controls.Add(menuButton);

			navigatorButton				= new ImageButton();
		    navigatorButton.Location	= new Point(0, 18);
			navigatorButton.Size		= new Size(24,24);
			navigatorButton.Click		+= new System.EventHandler(navigatorButton_Click);
			navigatorButton.Image		= il.Images[0];
			buttonsPanel.Controls.Add	(navigatorButton);

			prevButton					= new ImageButton();
			prevButton.Location			= new Point(0,46);
			prevButton.Size				= new Size(24,24);
			// Both buttons call the shared handler directly, so the sender tells it the direction.
			// The menu items use prevButton_Click and nextButton_Click to pass the right button as
			// sender.
			prevButton.Click			+= new System.EventHandler(prevnextButton_Click);
			prevButton.Image			= il.Images[1];
			buttonsPanel.Controls.Add	(prevButton);

			nextButton					= new ImageButton();
			nextButton.Location			= new Point(0,72);
			nextButton.Size				= new Size(24,24);
			nextButton.Click			+= new System.EventHandler(prevnextButton_Click);
			nextButton.Image			= il.Images[2];
			buttonsPanel.Controls.Add	(nextButton);

			notationButton				= new ImageButton();
			notationButton.Location		= new Point(0,100);
			notationButton.Size			= new Size(24,24);
			notationButton.Click		+= new System.EventHandler(notationButton_Click);
			notationButton.Image		= il.Images[3];
			buttonsPanel.Controls.Add	(notationButton);

			advancedButton				= new ImageButton();
			advancedButton.Location		= new Point(0,126);
			advancedButton.Size			= new Size(24,24);
			advancedButton.Click		+= new System.EventHandler(advancedButton_Click);
			advancedButton.Image		= il.Images[4];
			buttonsPanel.Controls.Add	(advancedButton);

			prevMoveButton				= new ImageButton();
			prevMoveButton.Location		= new Point(0,154);
			prevMoveButton.Size			= new Size(11,12);
			prevMoveButton.Click		+= new System.EventHandler(this.prevMoveButton_Click);
			prevMoveButton.Image		= smallLeftGreenArrowImage;
			buttonsPanel.Controls.Add	(prevMoveButton);

			nextMoveButton					= new ImageButton();
			nextMoveButton.Location			= new Point(13,154);
			nextMoveButton.Size				= new Size(11,12);
			nextMoveButton.Click			+= new System.EventHandler(this.nextMoveButton_Click);
			nextMoveButton.Image			= smallRightGreenArrowImage;
			buttonsPanel.Controls.Add		(nextMoveButton);

			curMoveButton					= new ImageButton();
			curMoveButton.Location			= new Point(0,168);
			curMoveButton.Size				= new Size(24,24);
			curMoveButton.Click				+= new System.EventHandler(this.curMoveButton_Click);
			curMoveButton.Image				= il.Images[5];
			buttonsPanel.Controls.Add		(curMoveButton);
			
			notation					= new Notation();
			notation.Location			= new Point(2,199);
			notation.Size				= new Size(236,94);
			notation.BackColor			= Color.Khaki;
			notation.Visible			= false;
			// Selection changes in the move list drive board browsing through
			// Elements_SelectedChanged.
			notation.Elements.SelectedChanged += new EventHandler(Elements_SelectedChanged);
			
			// add controls
			AddControl(notation);
			AddControl(board);
			AddControl(timeStaticLabel);
			AddControl(scoreStaticLabel);
			AddControl(infoLabel);
			AddControl(timeLabel);
			AddControl(scoreLabel);
			AddControl(notationLabel);

			// retrieve menu items
			MenuItem [] menuItems	= MenuItems;
			// These indexes match the order in which GetCustomMenuItems adds the items. Reordering
			// one list means reordering the other.
			miNavigator				= menuItems[0];
			miAdvanced				= menuItems[1];
			miNotation				= menuItems[2];
			miSeparator1			= menuItems[3];
			miPrev					= menuItems[4];
			miNext					= menuItems[5];
			miSeparator2			= menuItems[6];
			miPrevMove				= menuItems[7];
			miNextMove				= menuItems[8];
			miCurMove				= menuItems[9];
		}
		
		/// <summary>
		/// Locks the board first so the user cannot make a second move before the player answers.
		/// The move is shown in the queue at once; a wrong move is removed later through
		/// errorRecover.
		/// </summary>
		private void board_MoveMade(object sender, MoveMadeEventArgs e)
		{
			board.Locked		= true; // lock board for user
			notationQueue.AddMove(e.UserMove);
			SetNotationText(notationQueue.AsString);

			MoveInfo move		= new MoveInfo(e.UserMove);
			player.ProvideInfo(move);
		}

		/// <summary>
		/// Runs after the board finishes animating a reply move. It records the move, extends the
		/// move list to the player's latest counter, and only then lets the player continue.
		/// </summary>
		private void board_MoveAnimated(object sender, MoveMadeEventArgs e)
		{
			notationQueue.AddMove(e.UserMove);
			SetNotationText(notationQueue.AsString);
			notation.MaxCounter	= player.LastCounter;
			notation.SelectedCounter= player.LastCounter;
			notation.Refresh();
			player.Continue();
		}

		/// <summary>
		/// Blink prompts end here, so the player continues only after the blinking has finished.
		/// </summary>
		private void board_BlinkEnded(object sender, EventArgs e)
		{
			player.Continue();
		}

		#endregion

		#region Exercise execution routine

		/// <summary>
		/// Ends a pause started by DelayAndContinue. It clears the status message and, after a
		/// wrong move, removes that move from the queue before resuming the player.
		/// </summary>
		private void timer_Tick(object sender, System.EventArgs e)
		{
			infoLabel.Text		= null;
			infoText			= InfoText.Empty;
			if (errorRecover)
			{
				notationQueue.RemoveLastMove();
				SetNotationText(notationQueue.AsString);
				errorRecover	= false;
			}

			// Disabling the timer here makes each DelayAndContinue a single tick.
			timer.Enabled = false;
			player.Continue();
		}

		private void player_TaskStart(object sender, TaskStatusEventArgs e)
		{
			// do nothing
		}

		/// <summary>
		/// Stops the clock and shows the final score, then saves score, total, penalty and seconds
		/// for the active exercise. The Refresh calls repaint the labels at once, before any
		/// message box below blocks.
		/// </summary>
		private void player_TaskEnd(object sender, TaskStatusEventArgs e)
		{
			// freeze exercise timer
			exerciseTimer.Enabled = false;

			// update GUI
			string str = Manager.LocaleManager["END_OF_EXERCISE"];
			infoLabel.Text			= str;
			infoText				= InfoText.EndOfExercise;
			scoreLabel.Text			= String.Format("{0}/{1}",player.Score,player.TotalScore);
			infoLabel.Refresh();
			scoreLabel.Refresh();
			notationLabel.Refresh();

			// save stats if needed
			ExerciseStatus status	= new ExerciseStatus();
			// The values are cast to short, so a value outside the short range would wrap in the
			// saved status.
			status.Score			= (short) player.Score;
			status.Total			= (short) player.TotalScore;
			status.Penalty			= (short) player.Penalty;
			status.Time				= (short) exerciseTime;
			taskManager.SaveActiveExerciseStatus(status);

			if (taskManager.TaskMode == TaskMode.Test)
			{	// check if test completed
				if (taskManager.TestEnded())
				{
					TestInfo testInfo	= taskManager.TestInfo;

					// compute total results
					int s	= 0,t = 0;
					// Adds up the saved score and total of every exercise in the test subset for
					// the active course, then turns them into a percentage. For example, 7 out of
					// 10 gives 70.
					ExerciseStatus[] stats = accountManager.ActiveUserStats.Statistics[contentManager.ActiveCourseIndex];
					foreach(int ex in testInfo.ExerciseSubset)
					{
						s += stats[ex].Score;
						t += stats[ex].Total;
					}
					// results in percent
					t		= (int) (100d*s/t);

					LocaleManager lm = Manager.LocaleManager;

					// show test results and close form
					// test type
					StringBuilder msg	= new StringBuilder();
					msg.Append(testInfo.ThemeName);
					msg.Append("\n\n");
					msg.Append(lm["EXERCISES2"] + ":\t" + testInfo.ExerciseSubset.Length.ToString());
					msg.Append('\n');
					string testType		= null;
					if (testInfo.ExercisesType == ExercisesType.New)	testType = lm["NEW2"];
					else if (testInfo.ExercisesType == ExercisesType.All)	testType = lm["ALL"];
					else testType = lm["ERRONEOUS"];
					msg.Append(lm["TEST_TYPE"] + ":\t" + testType);
					msg.Append('\n');
					msg.Append(lm["SUCCESS2"] + ":\t" + t.ToString() + '%');
					MessageBox.Show(msg.ToString(),lm["TEST_RESULTS"]);
					// After the results box is closed the form closes, and the return skips
					// re-enabling the next button.
					Close();
					return;
				}

				// show next exercise button
				nextButton.Enabled	= true;
			}
		}

		/// <summary>
		/// Only a MoveEventArgs counts as a move request. It unlocks the board and names the side
		/// to move from the board position's player, where 0 is shown as White.
		/// </summary>
		private void player_AskUser(object sender, EventArgs e)
		{
			// check if a move is requested
			MoveEventArgs me = e as MoveEventArgs;
			if (me != null)
			{
				board.Locked	= false;
				if (board.Position.Player == 0)
				{
					infoLabel.Text		= Manager.LocaleManager["WHITE_TO_MOVE"];
					infoText			= InfoText.WhiteToMove;
				}
				else
				{
					infoLabel.Text		= Manager.LocaleManager["BLACK_TO_MOVE"];
					infoText			= InfoText.BlackToMove;
				}
			}
		}

		/// <summary>
		/// Carries out the player's display commands. Most of them end by pausing through
		/// DelayAndContinue, and timer_Tick then calls player.Continue.
		/// </summary>
		private void player_UICommand(object sender, UIEventArgs e)
		{
			switch(e.Command)
			{
				case UICommands.BoardRedraw:
					board.Position	= (Rules) e.Data;
					break;
				case UICommands.AnimateMove:
					Move m			= (Move) e.Data;
					board.AnimateMove(m);
					break;
				// Pauses for one second with errorRecover set, so the wrong move disappears from
				// the notation text when the pause ends.
				case UICommands.Wrong:
					infoLabel.Text	= Manager.LocaleManager["WRONG"] + '!';
					infoText		= InfoText.Wrong;
					errorRecover	= true;
					DelayAndContinue(1000);
					break;
				// Shows the move list up to the player's latest counter before the one-second
				// pause, so the accepted move is visible at once.
				case UICommands.Right:
					infoLabel.Text	= Manager.LocaleManager["RIGHT"] + '!';
					infoText		= InfoText.Right;
					notation.MaxCounter= player.LastCounter;
					notation.SelectedCounter= player.LastCounter;
					notation.Refresh();
					DelayAndContinue(1000);
					break;
				case UICommands.HidePrompts:
					board.Markers	= null;
					break;
				// Blink items animate a cell, and Markers items replace the board's markers.
				case UICommands.ShowPrompt:
					Prompt pr		= (Prompt) e.Data;
					bool haveArrows	= false;
					foreach (PromptItem pi in pr.items)
					{
						if (pi.data != null)
							switch (pi.kind)
							{
								case Player.Tags.PromptItemKinds.Blink:		// arrow
									board.BlinkCell ((byte) pi.data);
									haveArrows = true;
									break;
								case Player.Tags.PromptItemKinds.Markers:		// markers
								{
									string markerString		= (string) pi.data;
									Marker[] markers		= Marker.ParseString(markerString);
									foreach (Marker mi in markers)
									{
										// Prompt markers are recoloured before display. Lines
										// become green arrows; red cells blink and green cells
										// turn red, and other colours are left as they are.
										if (mi is LineMarker)
										{
											mi.Clr			= MarkerColor.Green;
											((LineMarker) mi).SubType = LineMarkerType.Arrow;
										}
										else if (mi is CellMarker)
										{
											CellMarker cm	= (CellMarker) mi;
											if (cm.Clr == MarkerColor.Red) 
												cm.Clr		= MarkerColor.Blink; 
											else if (cm.Clr == MarkerColor.Green)
												cm.Clr		= MarkerColor.Red;
										}
									}
									board.Markers			= markers;
									break;
								}
							}
					}
					// When any cell blinks, board_BlinkEnded resumes the player. Otherwise a 100
					// ms pause does it, so exactly one path continues the task.
					if (!haveArrows) DelayAndContinue(100);
					break;
				// The dialog blocks until it is closed, and then a short pause resumes the player.
				case UICommands.ShowRightAnswer:
					MessageBox.Show("Right answer : " + (string) e.Data,"Answer");
					DelayAndContinue(100);
					break;
				default:
					break;
			}
		}

		/// <summary>
		/// Only starts the timer. The player continues in timer_Tick, so callers must not call
		/// player.Continue themselves.
		/// </summary>
		private void DelayAndContinue(int msec)
		{
			timer.Interval		= msec;
			timer.Enabled		= true;
		}

		#endregion

		/// <summary>
		/// Theory mode shows the localized example word and other modes the exercise word. Test
		/// mode also shows the position within the test, for example index 2 of 10 gives
		/// "&lt;word&gt; 3/10". Other modes show ActiveExercise+1.
		/// </summary>
		private void UpdateCaption()
		{
			string str = null;
			if (taskManager.TaskMode == TaskMode.Theory)
				str = Manager.LocaleManager["EXAMPLE"];
			else
				str = Manager.LocaleManager["EXERCISE"];
			if (taskManager.TaskMode == TaskMode.Test)
				Caption = String.Format("{2} {0}/{1}",
					taskManager.ActiveExerciseIndex+1,
					taskManager.TestInfo.Length,
					str);
			else
				Caption = String.Format("{1} {0}",taskManager.ActiveExercise+1,str);
		}
		
		/// <summary>
		/// Reapplies the caption and the size-dependent choice between the move list and the
		/// notation label each time the form is shown.
		/// </summary>
		protected override void OnShow()
		{
			base.OnShow();

			UpdateCaption();
			notation.Visible			= options.PlayerOptions.BoardSize != BoardSize.Large;
			notationLabel.Visible		= options.PlayerOptions.BoardSize == BoardSize.Large && taskManager.TaskMode != TaskMode.Theory;
		}

		/// <summary>
		/// Exercise timer execution method.
		/// </summary>
		private void exerciseTimer_Tick(object sender, System.EventArgs e)
		{
			// increment time and refresh label
			++exerciseTime;
			// The label shows the elapsed whole seconds as text produced by Utils.SecondsToString.
			timeLabel.Text = Utils.SecondsToString(exerciseTime);
		}

		/// <summary>
		/// Update notation read-only label
		/// </summary>
		/// <param name="str"></param>
		private void SetNotationText(string str)
		{
			// Strings of 23 characters or more are cut to 20 characters plus "...", so the label
			// never shows more than 23. For example, a 25-character string becomes 23 characters.
			if (str.Length >= 23)
				str = str.Substring(0,20) + "...";
			notationLabel.Text = str;
		}

		/// <summary>
		/// Closing this form is how the navigator button and menu item leave the exercise.
		/// </summary>
		private void navigatorButton_Click(object sender, EventArgs e)
		{
			Close();
		}
		/// <summary>
		/// These wrappers let menu items reuse prevnextButton_Click, which decides the direction by
		/// comparing sender with the buttons.
		/// </summary>
		private void prevButton_Click(object sender, EventArgs e)
		{
			prevnextButton_Click(prevButton,e);
		}

		private void nextButton_Click(object sender, EventArgs e)
		{
			prevnextButton_Click(nextButton,e);
		}

		private void prevnextButton_Click(object sender, EventArgs e)
		{
			// Checks whether the neighbouring entry in the same tree branch is marked unavailable
			// by its node colour. If so it shows a message and stops; otherwise it moves the task
			// manager and restarts the form on the new exercise.
			int index = taskManager.ActiveNode.Index;
			if (sender == prevButton)
			{	// we are going back
				if (index > 0)
				{	// if previous node is not available
					// The neighbour is looked up by ActiveExercise-1 in the theory or practice
					// data, depending on the mode. This check only runs when the node is not the
					// first in its branch.
					if ((taskManager.TaskMode == TaskMode.Theory && contentManager.ActiveCourse.TheoryData[taskManager.ActiveExercise-1].TreeNode.ForeColor == NavigatorVirtualForm.color_NonAvailable) 
						||
						((taskManager.TaskMode == TaskMode.Practice || taskManager.TaskMode == TaskMode.Test) && contentManager.ActiveCourse.PracticeData[taskManager.ActiveExercise-1].TreeNode.ForeColor == NavigatorVirtualForm.color_NonAvailable))
					{	// show message and ignore
						MessageBox.Show("Sorry, this " + (taskManager.TaskMode == TaskMode.Theory ? "example" : "exercise") + " is not available in demo version.");
						return;
					}
				}
			}
			else
			{	// we are moving next
				// The upper bound is the number of direct children of the current branch, so the
				// last node in a branch skips the availability check.
				if (index < taskManager.ActiveNode.Parent.GetNodeCount(false)-1)
				{	// if next node is not available
					if ((taskManager.TaskMode == TaskMode.Theory && contentManager.ActiveCourse.TheoryData[taskManager.ActiveExercise+1].TreeNode.ForeColor == NavigatorVirtualForm.color_NonAvailable) 
						||
						((taskManager.TaskMode == TaskMode.Practice || taskManager.TaskMode == TaskMode.Test ) && contentManager.ActiveCourse.PracticeData[taskManager.ActiveExercise+1].TreeNode.ForeColor == NavigatorVirtualForm.color_NonAvailable))
					{	// show message and ignore
						MessageBox.Show("Sorry, this " + (taskManager.TaskMode == TaskMode.Theory ? "example" : "exercise") + " is not available in demo version.");
						return;
					}										
				}
			}

			// disable ExerciseNextButton until current exercise is complete
			if (taskManager.TaskMode == TaskMode.Test)
			{
				// In Test mode the next button stays disabled until player_TaskEnd enables it
				// again for the new exercise.
				nextButton.Enabled	= false;
			}

			string str;
			TreeNode oldNode		= taskManager.ActiveNode;
			if (sender == prevButton)
				taskManager.PrevExercise();
			else
				taskManager.NextExercise();

			// enable/disable quick-jump buttons
			if (taskManager.IsFirstExercise()) prevButton.Enabled = false;
			if (taskManager.IsLastExercise()) nextButton.Enabled = false;

			TreeNode newNode		= taskManager.ActiveNode;
			// Outside Test mode, crossing into a different branch shows the new branch's name
			// before the exercise starts.
			if (taskManager.TaskMode != TaskMode.Test && oldNode.Parent != newNode.Parent)
			{
				if (sender == prevButton)
					str = Manager.LocaleManager["PREV_THEME"];
				else
					str = Manager.LocaleManager["NEXT_THEME"];
				MessageBox.Show(newNode.Parent.Text,str);
			}

			// Start reloads everything for the newly active exercise, including re-enabling the
			// navigation buttons.
			Start();
		}

		/// <summary>
		/// Copies the exercise number and the current move-list range and selection into the
		/// notation form before showing it.
		/// </summary>
		private void notationButton_Click(object sender, EventArgs e)
		{
			notationForm.ExerciseNumber	= taskManager.ActiveExercise+1;
			notationForm.Notation.MaxCounter= notation.MaxCounter;
			notationForm.Notation.SelectedCounter= notation.SelectedCounter;
			notationForm.Show();
		}

		/// <summary>
		/// Cycles Large, Medium, Small and back to Large. The layout is applied and the options are
		/// saved on every press.
		/// </summary>
		private void advancedButton_Click(object sender, EventArgs e)
		{
			if (options.PlayerOptions.BoardSize == BoardSize.Large)
				options.PlayerOptions.BoardSize = BoardSize.Medium;
			else if (options.PlayerOptions.BoardSize == BoardSize.Medium)
				options.PlayerOptions.BoardSize = BoardSize.Small;
			else
				options.PlayerOptions.BoardSize = BoardSize.Large;
			SetMode(options.PlayerOptions.BoardSize,options.PlayerOptions.ShowWindowHeader);
			options.Save();
		}

		private void Elements_SelectedChanged (object sender, EventArgs e)
		{
			// Only move entries move the board. A null selection or a non-move element is ignored.
			Element el		= notation.Elements.SelectedElement;
			if (el == null) return;
									
			if (el is MoveElement)
			{	
				int	counter	= ((MoveElement) el).Counter;

				// theory mode
				if (taskManager.TaskMode == TaskMode.Theory)
				{
					notationGamer.GoToPosition(counter,true);
					board.Position	= notationGamer;
					string str		= notationGamer.GetMarkersComment(counter);
					board.Markers	= Marker.ParseString(str);			
				}
				else
				{	// exercise or test mode
					// List entry 0 stands for the task's starting position, so it goes to
					// startCounter instead of counter 0.
					if (counter == 0)
					{	// starting position
						notationGamer.GoToPosition(startCounter,false);
					}
					else
						notationGamer.GoToPosition(counter,true);
					// The board accepts a move only at the player's latest position. At entry 0
					// that is when the player has no last counter yet (-1); otherwise the browsed
					// counter must equal player.LastCounter.
					board.Position	= notationGamer;
					if (counter == 0)
						board.Locked= player.LastCounter != -1;
					else
						board.Locked= notationGamer.Counter != player.LastCounter;
				}
			}
		}

		// move prev button
		private void prevMoveButton_Click(object sender, EventArgs e)
		{
			// Steps the browsing copy back one move and selects the matching list entry, which
			// then raises Elements_SelectedChanged.
			if (taskManager.TaskMode == TaskMode.Theory)
			{	// theory mode
				notationGamer.LnGotoPrev(true);
				notation.SelectedCounter		= notationGamer.Counter;
			}
			else
			{	// exercise or test mode
				notationGamer.LnGotoPrev(true);
				// Stepping back to counter 0 in exercise modes selects the starting entry, which
				// Elements_SelectedChanged maps to startCounter.
				if (notationGamer.Counter == 0)
				{	// starting position
					notationGamer.GoToPosition(startCounter,false);
					notation.SelectedCounter	= 0;
					return;
				}
				else
					notation.SelectedCounter	= notationGamer.Counter;
			}
		}

		// move next button
		private void nextMoveButton_Click(object sender, EventArgs e)
		{
			if (taskManager.TaskMode == TaskMode.Theory)
			{	// theory mode
				notationGamer.LnGotoNext(true);
				notation.SelectedCounter	= notationGamer.Counter;
			}
			else
			{	// exercise or test mode
				// Forward browsing stops at the player's latest counter and does nothing before
				// the first move (LastCounter -1). From entry 0 it goes to the start position and
				// otherwise advances one move.
				if (notation.SelectedCounter != 0 && notationGamer.Counter == player.LastCounter) return;
				if (player.LastCounter == -1) return;
				if (notation.SelectedCounter == 0)
				{	// starting position
					notationGamer.GoToPosition(startCounter,true);					
				}
				else
					notationGamer.LnGotoNext(true);
				notation.SelectedCounter= notationGamer.Counter;
			}
		}

		/// <summary>
		/// Jumps the list selection to the player's latest move, or to the starting entry when no
		/// move has been made yet. Theory mode does nothing here.
		/// </summary>
		private void curMoveButton_Click(object sender, EventArgs e)
		{
			if (taskManager.TaskMode != TaskMode.Theory)
			{	// exercise or test mode
				// update notation
				if (player.LastCounter == -1)
				{	// starting position
					notation.SelectedCounter = 0;
					return;
				}
				else
					notation.SelectedCounter	= player.LastCounter;
			}
		}

		/// <summary>
		/// Status messages infoLabel can show. They are stored so OnLanguageChanged can rebuild the
		/// text in the new language.
		/// </summary>
		private enum InfoText
		{
			Empty			= 0,
			Right			= 1,
			Wrong			= 2,
			WhiteToMove		= 3,
			BlackToMove		= 4,
			EndOfExercise	= 5
		}
	}
}
