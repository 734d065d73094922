/*
 * Shows a form page where the user edits the player display options, with three check boxes and a
 * group of three board-size radio buttons, plus Menu, Back and OK buttons whose actions also
 * appear as menu items. The Options property converts between the controls and a PlayerOptions
 * object in both directions. Each time the form is shown it snapshots the control state. Back
 * restores that snapshot and closes with Cancel, while OK closes with OK and keeps the edits.
 * Controls are placed at fixed coordinates and then moved or doubled to suit the screen
 * orientation and resolution.
 */
using System;
using System.Resources;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using Rendario.Utility; 
using Rendario.Controls; 

namespace Rendario.TrainingApps.Common
{
  public class OptionsVirtualForm: VirtualForm
  {
    private CheckBox invertBoardBox; 
    private CheckBox showHighlightedBox; 
    private CheckBox showWindowHeaderBox; 
    private Panel boardSizePanel; 
    private Label boardSizeLabel;
    private RadioButton smallSizeButton;  
    private RadioButton mediumSizeButton;  
    private RadioButton largeSizeButton; 

    private MenuItem miOk;
    private MenuItem miBack;
    private Button menuButton;
    private ImageButton backButton;
    private ImageButton okButton;

    /// <summary>
    /// Builds a fresh object on each call. When neither Small nor Medium is checked it reports
    /// Large, and this includes the case where no radio button is checked.
    /// </summary>
    public PlayerOptions Options
    {
      get
      {
        PlayerOptions options = new PlayerOptions();
        options.InvertBoard = invertBoardBox.Checked;
        options.ShowHighlighted = showHighlightedBox.Checked;
        options.ShowWindowHeader = showWindowHeaderBox.Checked;
        if (smallSizeButton.Checked)
          options.BoardSize = BoardSize.Small;
        else if (mediumSizeButton.Checked)
          options.BoardSize = BoardSize.Medium;
        else
          options.BoardSize = BoardSize.Large;
        return options;  
      }
      
      // A BoardSize outside the three named values leaves all three radio buttons unchecked, which
      // the getter then reads back as Large.
      set
      {
        invertBoardBox.Checked = value.InvertBoard;
        showHighlightedBox.Checked = value.ShowHighlighted;
        showWindowHeaderBox.Checked = value.ShowWindowHeader;
        smallSizeButton.Checked = value.BoardSize == BoardSize.Small;
        mediumSizeButton.Checked = value.BoardSize == BoardSize.Medium;
        largeSizeButton.Checked = value.BoardSize == BoardSize.Large;
      }
    }

    /// <summary>
    /// Snapshot of the controls, taken in OnShow and read back only by RestoreSettings.
    /// </summary>
    private bool saveInvertBoard;
    private bool saveShowHighlighted;
    private bool saveShowWindowHeader;
    private BoardSize saveBoardSize;

    public OptionsVirtualForm(VirtualFormManager manager): base(manager)
    {
      // These English captions are placeholders that OnLanguageChanged replaces with localized
      // text.
      Caption = "Options";
      InitControls();
      InitButtons();
      // This must run after InitControls and InitButtons, because it moves the buttons and resizes
      // the panel's children through these fields.
      CheckScreenResolution();
      // сохраняем текущее положение, для вычисления положения формы в дальнейшем
      this.SavePortair();
    }

    // расширяем меню
    protected override MenuItem[] GetCustomMenuItems()
    {
      // создаем меню
      ArrayList items = new ArrayList();
      miOk = new MenuItem();
      miBack = new MenuItem();
      // регистрируем обработчики
      miOk.Click += new EventHandler(okButton_Click);
      // The menu items reuse the on-screen button handlers, so choosing OK or Back from the menu
      // behaves the same as pressing the buttons.
      miBack.Click += new EventHandler(backButton_Click);
      // устанавливаем текст пунктов меню
      miOk.Text = Manager.LocaleManager["OK"];
      miBack.Text = Manager.LocaleManager["BACK"];
      // добавляем пункты меню
      items.Add(miOk);
      // The items are added OK first, then Back, and the menu shows them in that order.
      items.Add(miBack);
      // возвращаем массив пунктов
      return (MenuItem[])items.ToArray(typeof(MenuItem));
    }

    // меняем язык формы и ее элементов
    protected override void OnLanguageChanged()
    {
      // The base call runs first, then this form's own controls get their texts from the manager's
      // LocaleManager.
      base.OnLanguageChanged();
      
      // устанавливаем локализованный текст элементов управления
      LocaleManager lm = Manager.LocaleManager;
      Caption = lm["OPTIONS"];
      menuButton.Text = lm["MENU"];
      invertBoardBox.Text = lm["INVERT_BOARD"];
      showHighlightedBox.Text = lm["SHOW_TIPS"];
      showWindowHeaderBox.Text = lm["SHOW_WINDOW_HEADER"];
      // Unlike the other texts, the label gets a colon appended to the looked-up string.
      boardSizeLabel.Text = lm["BOARD_SIZE"] + ":";
      smallSizeButton.Text = lm["SMALL"];
      mediumSizeButton.Text = lm["MEDIUM"];
      largeSizeButton.Text = lm["LARGE"];
      okButton.Text = lm["APPLY"];
    }
    
    // переход в портретную и ландшафтную ориентации
    public override void RotateForm()
    {
      // The multiplication comes before the division so that integer math does not turn 4/5 into
      // zero. For a height of 320 this gives 320*4/5-2 = 254. X positions are kept.
      int menuButtonY = ScreenBounds.Height * 4 / 5 - 2;

      menuButton.Location =
        new Point(menuButton.Location.X, menuButtonY);
      backButton.Location =
        new Point(backButton.Location.X, menuButton.Location.Y);
      okButton.Location =
        new Point(okButton.Location.X, menuButton.Location.Y);
    }

    // обработка обновления разрешения формы
    public override void CheckScreenResolution()
    {
      base.CheckScreenResolution();
      // получаем актуальное значение высоты формы
      int formHeight = 
       IsPortair ? ScreenBounds.Height : ScreenBounds.Width;

      // меняем позицию кнопок меню
      menuButton.Location =
        new Point(menuButton.Location.X, formHeight * 17 / 20 - 2);
      // Menu was just placed at 17/20 of the form height less 2; with a form height of 320 that is
      // 320*17/20-2 = 270. Back and OK copy its Y so that all three stay on one row.
      backButton.Location =
        new Point(backButton.Location.X, menuButton.Location.Y);
      okButton.Location =
        new Point(okButton.Location.X, menuButton.Location.Y);

      // увеличение окна и элементов при смене разрешения
      if (Is480x640)
      {
        Control ctrl = null; 
        // сдвигаем
        for(int i = 0; i < boardSizePanel.Controls.Count; i++)
        {
          ctrl = boardSizePanel.Controls[i];
          // The base call has doubled the panel with the other added controls, to 460x120; its
          // children double here. At the last button this gives Y = 80 and height = 40.
          ctrl.Location = new Point(ctrl.Location.X * 2, ctrl.Location.Y * 2);
          // Doubling both position and size keeps the buttons stacked without gaps: Small stays at
          // (0,0), Medium moves from (0,20) to (0,40), and each becomes 400x40.
          ctrl.Size = new Size(ctrl.Size.Width * 2, ctrl.Size.Height * 2);
        }
        // изменяем размер кнопок
        ImageList imageList = new ImageList();
        // Both button images are read back through a new list sized 58x32, twice the 29x16 list
        // built in InitButtons.
        imageList.Images.Add(backButton.Image);
        imageList.Images.Add(okButton.Image);
        imageList.ImageSize = new Size(58, 32);
        backButton.Image = imageList.Images[0];
        okButton.Image = imageList.Images[1];
      }        
    }
    
    // инициализация остальных элементов управления
    private void InitControls()
    {
      boardSizeLabel = new Label();
      // The label sits at Y 5 and the size panel spans Y 25 to 85. The three check boxes follow at
      // Y 87, 107 and 127, each 20 high.
      boardSizeLabel.Location = new Point(2, 5);
      boardSizeLabel.Size = new Size(230, 20);
      boardSizeLabel.Text = "Board size:";
      boardSizeLabel.Font = new Font("System", 10, FontStyle.Bold);
      AddControl(boardSizeLabel);

      boardSizePanel = new Panel();
      boardSizePanel.Location = new Point(5, 25);
      boardSizePanel.Size = new Size(230, 60);
      // The Khaki background sets the board-size group apart. The radio buttons share this panel,
      // so checking one unchecks the others.
      boardSizePanel.BackColor = Color.Khaki;
      AddControl(boardSizePanel);

      // Small   
      smallSizeButton = new RadioButton();
      // The buttons stack at Y 0, 20 and 40, filling the panel's 60-pixel height.
      smallSizeButton.Location = new Point(0, 0);
      smallSizeButton.Size = new Size(200, 20);
      smallSizeButton.Text = "Small";
      smallSizeButton.Font = new Font("System", 10, FontStyle.Bold);
      boardSizePanel.Controls.Add(smallSizeButton);
      // Medium
      mediumSizeButton = new RadioButton();
      mediumSizeButton.Location = new Point(0, 20);
      mediumSizeButton.Size = new Size(200, 20);
      mediumSizeButton.Text = "Medium";
      mediumSizeButton.Font = new Font("System", 10, FontStyle.Bold);
      boardSizePanel.Controls.Add(mediumSizeButton);
      // Large
      largeSizeButton = new RadioButton();
      largeSizeButton.Location = new Point(0, 40);
      largeSizeButton.Size = new Size(200, 20);
      largeSizeButton.Text = "Large";
      largeSizeButton.Font = new Font("System", 10, FontStyle.Bold);
      boardSizePanel.Controls.Add(largeSizeButton);
     
      // ShowWindowHeader
      showWindowHeaderBox = new CheckBox();
      showWindowHeaderBox.Location = new Point(2, 87);
      showWindowHeaderBox.Size = new Size(230, 20);
      showWindowHeaderBox.Text = "Show window header";
      showWindowHeaderBox.Font = new Font("System", 10, FontStyle.Bold);
      AddControl(showWindowHeaderBox);

      // InvertBoard
      invertBoardBox = new CheckBox();
      invertBoardBox.Location = new Point(2, 107);
      invertBoardBox.Size = new Size(230, 20);
      invertBoardBox.Text = "Invert board for black";
      invertBoardBox.Font = new Font("System", 10, FontStyle.Bold);
      AddControl(invertBoardBox);
    
      // ShowHighlighted         
      showHighlightedBox = new CheckBox();
      showHighlightedBox.Location = new Point(2, 127);
      showHighlightedBox.Size = new Size(230, 20);
      showHighlightedBox.Text = "Show tips";
      showHighlightedBox.Font = new Font("System", 10, FontStyle.Bold);
      AddControl(showHighlightedBox);
    }

    // инициализация кнопок
    private void InitButtons()
    {
      // получаем изображения для кнопок диалога
      ResourceManager resources = new ResourceManager(typeof(MainFormBase));
      ImageList imageList = new ImageList();
      imageList.Images.Add((Image)resources.GetObject("resource10")); // стрелка назад
      imageList.Images.Add((Image)resources.GetObject("resource17")); // ok
      // Both images are held at 29x16 here. CheckScreenResolution rebuilds them at double size on
      // a 480x640 screen.
      imageList.ImageSize = new Size(29, 16);
      
      // инициализация кнопок  
      menuButton = new Button();
      // All three buttons start 49 pixels above the host's bottom edge until CheckScreenResolution
      // moves them. The X positions 2, 57 and 97, with widths 51, 38 and 38, leave gaps of 4 and 2
      // pixels between them.
      menuButton.Location = new Point(2, Manager.Host.Bottom - 47 - 2);
      menuButton.Size = new Size(51, 22);
      menuButton.Text = "Menu";
      // The manager handles the Menu button, not this form.
      menuButton.Click += new EventHandler(Manager.MenuClickHandler);
      AddControl(menuButton);
      
      backButton = new ImageButton();
      backButton.Location = 
        new Point(57, Manager.Host.Bottom - 47 - 2);
      backButton.Size = new Size(38, 22);
      backButton.Image = imageList.Images[0];
      backButton.Click += new EventHandler(backButton_Click);
      AddControl(backButton);
      
      okButton = new ImageButton();
      okButton.Location = 
        new Point(97, Manager.Host.Bottom - 47 - 2);
      okButton.Size = new Size(38, 22);
      okButton.Image = imageList.Images[1];
      okButton.Click += new EventHandler(okButton_Click);
      AddControl(okButton);
    }

    private void backButton_Click(object sender, EventArgs e)
    {
      // Restoring before closing returns the controls to the OnShow snapshot, so the Options
      // getter then reports the values the form had when it was shown.
      RestoreSettings();
      DialogResult = DialogResult.Cancel;
      Close();
    }
          
    private void okButton_Click(object sender, EventArgs e)
    {
      // Nothing is restored here, so the edited control state stays in place and is what Options
      // returns.
      DialogResult = DialogResult.OK;
      Close();
    }
          
    private void SaveSettings()
    {
      // This uses the same mapping as the Options getter, so a radio group with nothing checked is
      // saved as Large.
      saveInvertBoard = invertBoardBox.Checked;
      saveShowHighlighted = showHighlightedBox.Checked;
      saveShowWindowHeader = showWindowHeaderBox.Checked;
      if (smallSizeButton.Checked)
        saveBoardSize = BoardSize.Small;
      else if (mediumSizeButton.Checked)
        saveBoardSize = BoardSize.Medium;
      else
        saveBoardSize = BoardSize.Large;
    }
    
    private void RestoreSettings()
    {
      // When the snapshot holds one of the three sizes, exactly one radio button ends up checked.
      invertBoardBox.Checked = saveInvertBoard;
      showHighlightedBox.Checked = saveShowHighlighted;
      showWindowHeaderBox.Checked = saveShowWindowHeader;
      smallSizeButton.Checked = saveBoardSize == BoardSize.Small;
      mediumSizeButton.Checked = saveBoardSize == BoardSize.Medium;
      largeSizeButton.Checked = saveBoardSize == BoardSize.Large;
    }

    // сохраняем настройки формы, чтобы восстановить их, если юзер нажмет "Back"
    protected override void OnShow()
    {
      // Each show takes a new snapshot, so Back undoes only the changes made since the form was
      // last shown.
      base.OnShow ();
      SaveSettings();
    }
  }
}
