/*
 * Builds a course navigator screen: a combo box picks one course, a tree per course lists its
 * content, and a toolbar plus matching menu start practice, theory or a test on the selected node,
 * or open statistics and filter sub-forms. Choosing a course shows its tree, and selecting a node
 * recomputes which toolbar buttons are visible. RebuildToolbar lays out the buttons from those
 * visibility flags, and GetCustomMenuItems builds the menu from the same flags. Starting a task
 * goes through the TaskManager and closes this form with OK, while the test and filter sub-forms
 * report back through OnChildClose. Optional demo mode recolors nodes and blocks the ones that are
 * not available.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Resources;
using System.Windows.Forms;
using Rendario.Controls;
using Rendario.Utility;

namespace Rendario.TrainingApps.Common
{
    public class NavigatorVirtualForm : VirtualForm
    {
        /// <summary>
        /// Fore color used as the availability marker in demo mode. TryToSelect and
        /// TryToSelectForTheory compare a node's ForeColor against this value, so the color itself
        /// is what blocks a node.
        /// </summary>
        public static Color color_NonAvailable = Color.FromArgb(unchecked((int)0xFFFFCCCC));

        /// <summary>
        /// When true, SetDemo and InitTrees mark content as non-available; when false, no node is
        /// recolored and the availability arrays stay null.
        /// </summary>
        public static Boolean DEMO = false;

        private ComboBox combo;

        /// <summary>
        /// One tree per course, in the same order as the combo items, so a combo index is also a
        /// tree index.
        /// </summary>
        private TreeViewBonus[] trees;
        /// <summary>
        /// Index of the course whose tree is shown; -1 until the combo's first selection, and the
        /// click handlers do nothing while it is -1.
        /// </summary>
        private int activeTree = -1;

        private Button menuButton;
        private ImageButton cancelButton;
        private ImageButton practiceButton;
        private ImageButton theoryButton;
        private ImageButton testButton;
        private ImageButton statsButton;
        private ImageButton filterButton;

        private MenuItem miCancel;
        private MenuItem miSeparator1;
        private MenuItem miPractice;
        private MenuItem miTheory;
        private MenuItem miTest;
        private MenuItem miSeparator2;
        private MenuItem miStats;
        private MenuItem miFilter;

        private ContentManager contentManager;
        
        private TaskManager taskManager;

        private StatisticsVirtualForm statsForm;
        private FilterVirtualForm filterForm;
        private TestVirtualForm testForm;

        /// <summary>
        /// Per-index availability flags, filled only by SetDemo in demo mode and read only by the
        /// demo branch of InitTrees.
        /// </summary>
        private bool[] b_AvailableExercises;
        private bool[] b_AvailableExamples;

        /// <summary>
        /// These four flags drive both RebuildToolbar and GetCustomMenuItems, so the toolbar and
        /// the menu always show the same actions.
        /// </summary>
        private bool cancelVisible = false;
        private bool practiceVisible = false;
        private bool theoryVisible = false;
        private bool testVisible = false;

        public NavigatorVirtualForm(VirtualFormManager manager, 
            ContentManager contentManager, 
            AccountManager accountManager,
            TaskManager taskManager) : base(manager)
        {
            this.contentManager = contentManager;
            this.taskManager = taskManager;

            // The order matters: InitCombo sets SelectedIndex to 0, which runs the selection
            // handler, then ShowTree, ShowHideButtons and RebuildToolbar. Those steps read the
            // trees and the buttons, so both must already exist.
            InitTrees();
            InitButtons();
            InitCombo();

            // On the Juniper target, every tree is made 25 pixels shorter.
            if (Precompile.Target == Target.Juniper)
            {
                foreach (TreeViewBonus tree in trees)
                {
                    tree.Height -= 25;
                }
            }
            // Each sub-form has this form set as its Parent. OnChildClose identifies which one
            // closed by comparing against these references.
            statsForm = new StatisticsVirtualForm(manager, contentManager, accountManager);
            statsForm.Parent = this;

            filterForm = new FilterVirtualForm(manager, contentManager);
            filterForm.Parent = this;

            testForm = new TestVirtualForm(manager, contentManager, accountManager);
            testForm.Parent = this;

            // Runs last, because it resizes and repositions the combo, trees and buttons created
            // above.
            CheckScreenResolution();
            SavePortair();
        }

        /// <summary>
        /// Only stores the flag. The toolbar and menu pick it up the next time RebuildToolbar or
        /// GetCustomMenuItems runs.
        /// </summary>
        public Boolean CancelVisible
        {
            get { return cancelVisible; }
            set { cancelVisible = value; }
        }

        /// <summary>
        /// Sets the statistics and filter buttons directly. RebuildToolbar never touches their
        /// Visible property, so this setting persists.
        /// </summary>
        public void ShowNonTheoryButtons(Boolean show)
        {
            statsButton.Visible = show;
            filterButton.Visible = show;
        }

        public ContentManager ContentManager
        {
            get { return contentManager; }
            // A different instance makes OnLanguageChanged re-read the course names and tree nodes
            // from the new manager. Assigning the same instance does nothing.
            set
            {
                if (contentManager != value)
                {
                    contentManager = value;
                    OnLanguageChanged();
                }
            }
        }

        /// <summary>
        /// Returns the navigator to the first course, with every tree collapsed and its first
        /// top-level node selected. Setting SelectedIndex to 0 also shows the first tree through
        /// the combo handler.
        /// </summary>
        public void Restart()
        {
            combo.SelectedIndex = 0;
            trees[0].Focus();
            for (int i = 0; i < trees.Length; i++)
            {
                trees[i].CollapseAll();
                trees[i].SelectedNode = trees[i].Nodes[0];
            }
        }

        /// <summary>
        /// Refreshes the base form, then the toolbar layout, then all three sub-forms, so they stay
        /// in step with this one.
        /// </summary>
        public override void LoadPortair()
        {
            base.LoadPortair();
            RebuildToolbar();
            statsForm.LoadPortair();
            filterForm.LoadPortair();
            testForm.LoadPortair();
        }

        /// <summary>
        /// Sizes are taken from ScreenBounds. For example, a 320 by 240 screen gives a combo and
        /// trees 313 wide (320*49/50, integer division), trees 164 tall (240*7/10-4), and a button
        /// row at y=190 (240*4/5-2). Every toolbar button moves to x=0 on that row, and
        /// RebuildToolbar then sets its real left edge.
        /// </summary>
        public override void RotateForm()
        {
            combo.Size = new Size(ScreenBounds.Width * 49 / 50, combo.Height);
            for (int i = 0; i < contentManager.CourseCount; i++)
            {
                trees[i].Size = new Size(ScreenBounds.Width * 49 / 50, ScreenBounds.Height * 7 / 10 - 4);
            }
            menuButton.Location = new Point(menuButton.Location.X, ScreenBounds.Height * 4 / 5 - 2);
            cancelButton.Location = new Point(0, menuButton.Location.Y);
            practiceButton.Location = new Point(0, menuButton.Location.Y);
            theoryButton.Location = new Point(0, menuButton.Location.Y);
            testButton.Location = new Point(0, menuButton.Location.Y);
            statsButton.Location = new Point(0, menuButton.Location.Y);
            filterButton.Location = new Point(0, menuButton.Location.Y);
            RebuildToolbar();

            statsForm.RotateForm();
            filterForm.RotateForm();
            testForm.RotateForm();
        }

        /// <summary>
        /// With the 480x640 check, scale is 2, and positions, button sizes and image sizes are
        /// doubled. Button sizes are multiplied from their current values, not set from fixed ones.
        /// When IsPortair is false, width and height are swapped before use. For example, w=240 and
        /// h=320 give a combo 235 wide, trees 240 tall (320*3/4), and the button row at y=270
        /// (320*17/20-2).
        /// </summary>
        public override void CheckScreenResolution()
        {
            int scale = (Is480x640) ? 2 : 1;
            int w = IsPortair ? ScreenBounds.Width : ScreenBounds.Height;
            int h = IsPortair ? ScreenBounds.Height : ScreenBounds.Width;

            combo.Location = new Point(combo.Location.X * scale, combo.Location.Y * scale);
            combo.Size = new Size(w * 49 / 50, combo.Height);

            for (int i = 0; i < contentManager.CourseCount; i++)
            {
                trees[i].Location = new Point(trees[i].Location.X * scale, trees[i].Location.Y * scale);
                trees[i].Size = new Size(combo.Width, h * 3 / 4);
            }

            menuButton.Location = new Point(menuButton.Location.X, h * 17 / 20 - 2);
            menuButton.Size = new Size(menuButton.Width * scale, menuButton.Height * scale);
            cancelButton.Size = new Size(cancelButton.Width * scale, cancelButton.Height * scale);
            practiceButton.Size = new Size(practiceButton.Width * scale, practiceButton.Height * scale);
            theoryButton.Size = new Size(theoryButton.Width * scale, theoryButton.Height * scale);
            testButton.Size = new Size(testButton.Width * scale, testButton.Height * scale);
            statsButton.Size = new Size(statsButton.Width * scale, statsButton.Height * scale);
            filterButton.Size = new Size(filterButton.Width * scale, filterButton.Height * scale);

            cancelButton.Location = new Point(cancelButton.Location.X, menuButton.Location.Y);
            practiceButton.Location = new Point(practiceButton.Location.X, menuButton.Location.Y);
            theoryButton.Location = new Point(theoryButton.Location.X, menuButton.Location.Y);
            testButton.Location = new Point(testButton.Location.X, menuButton.Location.Y);
            statsButton.Location = new Point(statsButton.Location.X, menuButton.Location.Y);
            filterButton.Location = new Point(statsButton.Location.X, menuButton.Location.Y);
            RebuildToolbar();
            
            // Copies the current button images into a new ImageList with a scaled ImageSize, then
            // assigns them back. This resizes each button image to 21x17 times the scale.
            ImageList buttonImages = new ImageList();
            buttonImages.Images.Add(cancelButton.Image);
            buttonImages.Images.Add(practiceButton.Image);
            buttonImages.Images.Add(theoryButton.Image);
            buttonImages.Images.Add(testButton.Image);
            buttonImages.Images.Add(statsButton.Image);
            buttonImages.Images.Add(filterButton.Image);
            buttonImages.ImageSize = new Size(21 * scale, 17 * scale);
            cancelButton.Image = buttonImages.Images[0];
            practiceButton.Image = buttonImages.Images[1];
            theoryButton.Image = buttonImages.Images[2];
            testButton.Image = buttonImages.Images[3];
            statsButton.Image = buttonImages.Images[4];
            filterButton.Image = buttonImages.Images[5];

            // Rebuilds the tree image list at the scaled size from the same three resources that
            // InitTrees uses, and gives the new list to every tree.
            ResourceManager rm = new ResourceManager(typeof(MainFormBase));
            ImageList treeImages = new ImageList();
            treeImages.Images.Add((Image)rm.GetObject("resource20"));
            treeImages.Images.Add((Image)rm.GetObject("resource1"));
            treeImages.Images.Add((Image)rm.GetObject("resource"));
            treeImages.ImageSize = new Size(14 * scale, 14 * scale);

            for (int i = 0; i < contentManager.CourseCount; i++)
            {
                trees[i].ImageList = treeImages;
            }
        }

        /// <summary>
        /// Adds one item per course in course order, which keeps combo indices aligned with the
        /// trees array. The handler is attached before SelectedIndex is set, so the first tree is
        /// shown right away.
        /// </summary>
        private void InitCombo()
        {
            combo = new ComboBox();
            combo.Location = new Point(2, 2);
            combo.Size = new Size(this.Manager.Host.Width - 4, 20);
            for (int i = 0; i < contentManager.CourseCount; i++)
            {
                combo.Items.Add(contentManager.GetCourse(i).Name);
            }
            combo.SelectedIndexChanged += new EventHandler(combo_SelectedIndexChanged);
            AddControl(combo);
            combo.SelectedIndex = 0;
        }

        /// <summary>
        /// Places the menu button and the six image buttons in one row near the bottom of the host.
        /// The starting x positions are overwritten later by RebuildToolbar. The six images are
        /// taken from the list by index, in the order cancel, practice, theory, test, statistics,
        /// filter.
        /// </summary>
        private void InitButtons()
        {
            ResourceManager rm = new ResourceManager(typeof(MainFormBase));
            ImageList buttonImages = new ImageList();
            buttonImages.Images.Add((Image)rm.GetObject("resource5"));
            buttonImages.Images.Add((Image)rm.GetObject("resource6"));
            buttonImages.Images.Add((Image)rm.GetObject("resource7"));
            buttonImages.Images.Add((Image)rm.GetObject("resource8"));
            buttonImages.Images.Add((Image)rm.GetObject("resource11"));
            buttonImages.Images.Add((Image)rm.GetObject("resource12"));
            buttonImages.ImageSize = new Size(21, 17);

            menuButton = new Button();
            cancelButton = new ImageButton();
            practiceButton = new ImageButton();
            theoryButton = new ImageButton();
            testButton = new ImageButton();
            statsButton = new ImageButton();
            filterButton = new ImageButton();

            menuButton.Location = new Point(2, this.Manager.Host.Bottom - 47 - 2);
            menuButton.Size = new Size(51, 22);
            menuButton.Text = "Menu";
            // The menu button is wired to the manager's handler, not to a handler of this form.
            menuButton.Click += new EventHandler(this.Manager.MenuClickHandler);

            cancelButton.Location = new Point(57, this.Manager.Host.Bottom - 47 - 2);
            cancelButton.Size = new Size(25, 22);
            cancelButton.Image = buttonImages.Images[0]; 
            cancelButton.Click += new EventHandler(cancelButton_Click);

            practiceButton.Location = new Point(86, this.Manager.Host.Bottom - 47 - 2);
            practiceButton.Size = new Size(25, 22);
            practiceButton.Image = buttonImages.Images[1];
            practiceButton.Click += new EventHandler(practiceButton_Click);

            theoryButton.Location = new Point(113, this.Manager.Host.Bottom - 47 - 2);
            theoryButton.Size = new Size(25, 22);
            theoryButton.Image = buttonImages.Images[2];
            theoryButton.Click += new EventHandler(theoryButton_Click);

            testButton.Location = new Point(140, this.Manager.Host.Bottom - 47 - 2);
            testButton.Size = new Size(25, 22);
            testButton.Image = buttonImages.Images[3];
            testButton.Click += new EventHandler(testButton_Click);

            statsButton.Location = new Point(169, this.Manager.Host.Bottom - 47 - 2);
            statsButton.Size = new Size(25, 22);
            statsButton.Image = buttonImages.Images[4];
            statsButton.Click += new EventHandler(statsButton_Click);

            filterButton.Location = new Point(196, this.Manager.Host.Bottom - 47 - 2);
            filterButton.Size = new Size(25, 22);
            filterButton.Image = buttonImages.Images[5];
            filterButton.Click += new EventHandler(filterButton_Click);

            AddControl(menuButton);
            AddControl(cancelButton);
            AddControl(practiceButton);
            AddControl(theoryButton);
            AddControl(testButton);
            AddControl(statsButton);
            AddControl(filterButton);
        }

        /// <summary>
        /// The menu mirrors the toolbar: an optional cancel group, then whichever of practice,
        /// theory and test are visible, followed by a separator, then statistics and filter, which
        /// are always added. For example, with only cancel and theory visible, the items are
        /// cancel, separator, theory, separator, statistics, filter.
        /// </summary>
        protected override MenuItem[] GetCustomMenuItems()
        {
            ArrayList menuItems = new ArrayList();
            
            // Creates fresh menu items on every call, so their text always matches the current
            // locale.
            InitMenu();
            if (cancelVisible)
            {
                menuItems.Add(miCancel);
                menuItems.Add(miSeparator1);
            }
            if (practiceVisible || theoryVisible || testVisible)
            {
                if (practiceVisible)
                {
                    menuItems.Add(miPractice);
                }
                if (theoryVisible)
                {
                    menuItems.Add(miTheory);
                }
                if (testVisible)
                {
                    menuItems.Add(miTest);
                }
                menuItems.Add(miSeparator2);
            }
            menuItems.Add(miStats);
            menuItems.Add(miFilter);

            return (MenuItem[])menuItems.ToArray(typeof(MenuItem));
        }

        /// <summary>
        /// Each menu item is wired to the same handler as its toolbar button, so both routes behave
        /// the same. Texts come from the locale manager by key.
        /// </summary>
        private void InitMenu()
        {
            miCancel = new MenuItem();
            miSeparator1 = new MenuItem();
            miPractice = new MenuItem();
            miTheory = new MenuItem();
            miTest = new MenuItem();
            miSeparator2 = new MenuItem();
            miStats = new MenuItem();
            miFilter = new MenuItem();

            miSeparator1.Text = "-";
            miSeparator2.Text = "-";
            miCancel.Click += new EventHandler(cancelButton_Click);
            miPractice.Click += new EventHandler(practiceButton_Click);
            miTheory.Click += new EventHandler(theoryButton_Click);
            miTest.Click += new EventHandler(testButton_Click);
            miStats.Click += new EventHandler(statsButton_Click);
            miFilter.Click += new EventHandler(filterButton_Click);

            LocaleManager res = Manager.LocaleManager;
            miCancel.Text = res["CANCEL"];
            miPractice.Text = res["PRACTICE"];
            miTheory.Text = res["THEORY"];
            miTest.Text = res["TEST"];
            miStats.Text = res["STATISTICS"];
            miFilter.Text = res["FILTER"];            
        }

        /// <summary>
        /// Rewrites the combo item texts and refills each tree from its course's root nodes. Layout
        /// is suspended around these bulk changes.
        /// </summary>
        protected override void OnLanguageChanged()
        {
            base.OnLanguageChanged();

            // The selection index is saved first and restored afterwards. If the index changes on
            // restore, the handler re-shows the matching tree.
            int nOldIndex = combo.SelectedIndex;
            LocaleManager res = Manager.LocaleManager;
            menuButton.Text = res["MENU"];

            Manager.Host.SuspendLayout();
            for (int i = 0; i < contentManager.CourseCount; i++)
            {
                combo.Items[i] = contentManager.GetCourse(i).Name; 
            }
            for (int i = 0; i < contentManager.CourseCount; i++)
            {
                trees[i].Nodes.Clear();
                TreeNode root = contentManager.GetCourse(i).Root;
                foreach (TreeNode node in root.Nodes)
                { 
                    trees[i].Nodes.Add(node);
                }
            }
            combo.SelectedIndex = nOldIndex;
            Manager.Host.ResumeLayout();
        }

        /// <summary>
        /// Returns at once unless DEMO is true. Otherwise it sizes both arrays from the active
        /// course's totals, sets every entry to true, and then clears the first 100 entries of
        /// each.
        /// </summary>
        private void SetDemo()
        {
            if (!DEMO)
            {
                return;
            }

            b_AvailableExamples = new bool[contentManager.ActiveCourse.TotalExamples];
            b_AvailableExercises = new bool[contentManager.ActiveCourse.TotalExercises];
            for (int i = 0; i < b_AvailableExamples.Length; i++)
            {
                b_AvailableExamples[i] = true;
            }
            for (int i = 0; i < b_AvailableExercises.Length; i++)
            {
                b_AvailableExercises[i] = true;
            }
            if (DEMO)
            {
                for (int i = 0; i < 100; i++)
                {
                    b_AvailableExamples[i] = false;
                }

                for (int i = 0; i < 100; i++)
                {
                    b_AvailableExercises[i] = false;
                }
            }
        }

        /// <summary>
        /// Builds one hidden tree per course at a fixed size, with a shared image list and both
        /// selection and click handlers. The combo later shows one of them. SetDemo runs first,
        /// because the demo branch below reads its arrays.
        /// </summary>
        private void InitTrees()
        {
            SetDemo();

            ResourceManager rm = new ResourceManager(typeof(MainFormBase));
            ImageList treeImages = new ImageList();
            treeImages.Images.Add((Image)rm.GetObject("resource20"));
            treeImages.Images.Add((Image)rm.GetObject("resource1"));
            treeImages.Images.Add((Image)rm.GetObject("resource"));
            treeImages.ImageSize = new Size(14, 14);

            int nCourseCount = contentManager.CourseCount;
            trees = new TreeViewBonus[nCourseCount];
            for (int i = 0; i < nCourseCount; i++)
            {
                // In demo mode, theory and practice entries whose index is flagged unavailable get
                // the marker color. The color then spreads upward through the levels below.
                if (DEMO)
                {
                    bool bLooksGood = true;
                    bool bLooksBad = true;
                    Course course = contentManager.GetCourse(i);
                    TheoryEntry[] theory = course.TheoryData;
                    PracticeEntry[] practice = course.PracticeData;
                    for (int j = 0; j < course.TotalExamples; j++)
                    {
                        if (!b_AvailableExamples[j])
                        {
                            theory[j].TreeNode.ForeColor = color_NonAvailable;
                        }
                    }
                    for (int j = 0; j < course.TotalExercises; j++)
                    {
                        if (!b_AvailableExercises[j])
                        {
                            practice[j].TreeNode.ForeColor = color_NonAvailable;
                        }
                    }
                    // For three levels under the root: a second-level node gets the marker when
                    // none of its children is available. A node with no children counts as
                    // unavailable. A top-level node gets the marker when no third-level node
                    // anywhere beneath it is available. bLooksBad is reset for each top-level
                    // node, and bLooksGood for each second-level node.
                    foreach (TreeNode child in course.Root.Nodes)
                    {
                        bLooksBad = true;
                        foreach (TreeNode subchild in child.Nodes)
                        {
                            bLooksGood = true;
                            foreach (TreeNode subsubchild in subchild.Nodes)
                            {
                                if (subsubchild.ForeColor != color_NonAvailable)
                                {
                                    bLooksGood = false;
                                    bLooksBad = false;
                                    break;
                                }
                            }
                            if (bLooksGood)
                            {
                                subchild.ForeColor = color_NonAvailable;
                            }
                        }
                        if (bLooksBad)
                        {
                            child.ForeColor = color_NonAvailable;
                        }
                    }
                }

                trees[i] = new TreeViewBonus();
                trees[i].ShowPlusMinus = false;
                trees[i].ShowRootLines = false;
                trees[i].ImageList = treeImages;
                trees[i].Location = new Point(2, 24);
                trees[i].Size = new Size(Manager.Host.Width - 4, Manager.Host.Height - 49);
                trees[i].AfterSelect += new TreeViewEventHandler(tree_AfterSelect);
                trees[i].NodeMouseClick += new TreeViewBonus.TreeNodeMouseClickEventHandler(tree_NodeMouseClick);
                trees[i].Visible = false;

                // merge the tree
                TreeNode root = contentManager.GetCourse(i).Root;
                {
                    // The course root itself is not added; its top-level nodes become the tree's
                    // roots.
                    foreach (TreeNode node in root.Nodes)
                    {
                        trees[i].Nodes.Add(node);
                    }
                    AddControl(trees[i]);
                }
            }
        }

        /// <summary>
        /// Shows only the tree at treeIndex and hides every other one. Passing -1 hides them all.
        /// ShowHideButtons reads activeTree rather than treeIndex, so callers pass activeTree.
        /// </summary>
        private void ShowTree(int treeIndex)
        {
            for (int i = 0; i < trees.Length; i++)
            {
                if (i == treeIndex)
                {
                    trees[i].Visible = true;
                    trees[i].Focus();
                    ShowHideButtons();
                }
                else
                {
                    trees[i].Visible = false;
                }
            }
        }

        /// <summary>
        /// Runs both on user changes and on programmatic SelectedIndex assignments that change the
        /// value. It keeps activeTree in step with the visible tree.
        /// </summary>
        private void combo_SelectedIndexChanged(object sender, EventArgs e)
        {
            activeTree = combo.SelectedIndex;
            ShowTree(activeTree);
        }

        /// <summary>
        /// Acts only on a click count of 2 or more, and only once a course is active. An example
        /// node with a non-negative number starts theory. An exercise node with a non-negative
        /// number starts practice. Any other node is ignored.
        /// </summary>
        private void tree_NodeMouseClick(object sender, Rendario.Controls.TreeNodeMouseClickEventArgs e)
        {
            if (activeTree == -1 || e.Clicks < 2)
            {
                return;
            }

            TreeNode childnode = e.Node;

            if (childnode.Tag is ExampleTag && ((ExampleTag)childnode.Tag).ExampleNumber >= 0)
            {
                TryToSelectForTheory(childnode);
                return;
            }
            if (childnode.Tag is ExerciseTag && ((ExerciseTag)childnode.Tag).ExerciseNumber >= 0)
            {
                TryToSelect(childnode);
            }
        }

        /// <summary>
        /// A node with the marker color only shows a message. Otherwise, if TaskManager starts the
        /// practice, the tree selects the manager's active node, the cancel action becomes visible
        /// for the next time this form is shown, and the form closes with OK. If the start fails,
        /// the form stays open.
        /// </summary>
        private void TryToSelect(TreeNode node)
        {
            if (node.ForeColor == color_NonAvailable)
            {
                MessageBox.Show(@"Sorry, this exercise is not available in demo version.");
            }
            else
            {
                if (taskManager.StartPractice(activeTree, node))
                {
                    trees[activeTree].SelectedNode = taskManager.ActiveNode;
                    DialogResult = DialogResult.OK;
                    cancelVisible = true;
                    Close();
                }
            }
        }

        /// <summary>
        /// Works like TryToSelect but starts theory. Any exception thrown in the block is caught
        /// and ignored, which leaves the form open.
        /// </summary>
        private void TryToSelectForTheory(TreeNode node)
        {
            try
            {
                if (node.ForeColor == color_NonAvailable)
                {
                    MessageBox.Show(@"Sorry, this example is not available in demo version.");
                }
                else
                {
                    if (taskManager.StartTheory(activeTree, node))
                    {
                        trees[activeTree].SelectedNode = taskManager.ActiveNode;
                        DialogResult = DialogResult.OK;
                        CancelVisible = true;
                        Close();
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Resolves the node to a theme. A node whose tag is not a ThemeTag is replaced by its
        /// parent, or by the course root when it has no parent. Then the test form is loaded with
        /// that node's text, the theme tag (which may be null if the fallback node has no
        /// ThemeTag), and the course index.
        /// </summary>
        private void TryToSelectForTest(TreeNode node)
        {
            if (node == null)
            {
                return;
            }

            int nIndex = combo.SelectedIndex;

            ThemeTag themeTag;
            if ((node.Tag as ThemeTag) == null)
            {
                node = node.Parent;
                if (node == null)
                {
                    node = contentManager.GetCourse(nIndex).Root;
                }
                themeTag = node.Tag as ThemeTag;
            }
            else
            {
                themeTag = node.Tag as ThemeTag;
            }

            testForm.LoadData(node.Text, themeTag, nIndex);
            testForm.Show();
        }

        /// <summary>
        /// Skipped in test mode. Setting the combo index first updates activeTree through the
        /// handler, so the tree indexed next belongs to the active course. When the index is
        /// unchanged, activeTree already matches.
        /// </summary>
        public void SelectActiveNode()
        {
            if (taskManager.TaskMode != TaskMode.Test)
            {
                combo.SelectedIndex = contentManager.ActiveCourseIndex;
                trees[activeTree].SelectedNode = taskManager.ActiveNode;
            }
        }

        /// <summary>
        /// Re-applies tree visibility and the button state each time the form is shown, since the
        /// task state may have changed while it was hidden.
        /// </summary>
        protected override void OnShow()
        {
            base.OnShow();
            ShowTree(activeTree);
        }

        /// <summary>
        /// A test form closing with OK starts the test on the active course and closes this form
        /// with OK. A filter form closing with OK stores its filter in TaskManager and hides the
        /// cancel action. Any other closing form, or any other result, changes nothing.
        /// </summary>
        protected override void OnChildClose(VirtualForm form)
        {
            if (form == testForm)
            {
                if (form.DialogResult == DialogResult.OK)
                {
                    taskManager.StartTest(activeTree, testForm.TestInfo);
                    DialogResult = DialogResult.OK;
                    CancelVisible = true;
                    Close();
                }
            }
            else if (form == filterForm)
            {
                if (form.DialogResult == DialogResult.OK)
                {
                    taskManager.Filter = ((FilterVirtualForm)form).FilterInfo;
                    CancelVisible = false;
                }
            }
        }

        /// <summary>
        /// Lays buttons out left to right after the menu button. There is a big gap between groups
        /// and a small gap inside the practice, theory and test group; both gaps are doubled when
        /// the 480x640 check is true. For example, at normal scale with the menu button ending at
        /// 53 and cancel, practice and theory visible: cancel at 57, practice at 86, theory at 113,
        /// then 140-2+4 puts statistics at 142 and filter at 169.
        /// </summary>
        private void RebuildToolbar()
        {
            int btnWidth = cancelButton.Width;
            int dxBtnSmall = (Is480x640) ? 4 : 2;
            int dxBtnBig = (Is480x640) ? 8 : 4;

            // rearrange buttons
            int lastWidth = menuButton.Bounds.Right + dxBtnBig;
            if (cancelVisible)
            {
                cancelButton.Left = lastWidth;
                lastWidth += btnWidth + dxBtnBig;
            }
            if (practiceVisible || theoryVisible || testVisible)
            {
                if (practiceVisible)
                {
                    practiceButton.Left = lastWidth;
                    lastWidth += btnWidth + dxBtnSmall;
                }
                if (theoryVisible)
                {
                    theoryButton.Left = lastWidth;
                    lastWidth += btnWidth + dxBtnSmall;
                }
                if (testVisible)
                {
                    testButton.Left = lastWidth;
                    lastWidth += btnWidth + dxBtnSmall;
                }
                lastWidth -= dxBtnSmall;
                lastWidth += dxBtnBig;
            }
            statsButton.Left = lastWidth;
            lastWidth += btnWidth + dxBtnSmall;
            filterButton.Left = lastWidth;

            // Only these four buttons change visibility here; statistics and filter keep what
            // ShowNonTheoryButtons set. ForceMenuChanged then lets the menu be rebuilt from the
            // same flags.
            cancelButton.Visible = cancelVisible;
            practiceButton.Visible = practiceVisible;
            theoryButton.Visible = theoryVisible;
            testButton.Visible = testVisible;

            ForceMenuChanged();
        }

        /// <summary>
        /// Shared by the toolbar button and the menu item. It closes the navigator with Cancel and
        /// starts nothing.
        /// </summary>
        private void cancelButton_Click(object sender, EventArgs args)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }

        /// <summary>
        /// The practice, theory and test handlers act on the current selection of the active tree.
        /// They do nothing before a course is active.
        /// </summary>
        private void practiceButton_Click(object sender, EventArgs args)
        {
            if (activeTree != -1)
            {
                TreeNode node = trees[activeTree].SelectedNode;
                TryToSelect(node);
            }
        }

        private void theoryButton_Click(object sender, EventArgs args)
        {
            if (activeTree != -1)
            {
                TreeNode node = trees[activeTree].SelectedNode;
                TryToSelectForTheory(node);
            }
        }

        private void testButton_Click(object sender, EventArgs args)
        {
            if (activeTree != -1)
            {
                TreeNode node = trees[activeTree].SelectedNode;
                TryToSelectForTest(node);
            }
        }

        /// <summary>
        /// The statistics data is reloaded before each showing, so the form reflects results
        /// recorded since it was last open.
        /// </summary>
        private void statsButton_Click(object sender, EventArgs args)
        {
            statsForm.ReloadData();
            statsForm.Show();
        }

        private void filterButton_Click(object sender, EventArgs args)
        {
            filterForm.Show();
        }
        
        /// <summary>
        /// The selected node's tag decides the buttons. A theme shows practice and test when it has
        /// exercises, and theory when it has examples. An exercise shows practice and test. An
        /// example shows theory, plus test when its parent theme has exercises. No selection, or
        /// any other tag, hides all three.
        /// </summary>
        private void ShowHideButtons()
        {
            TreeViewBonus tree = trees[activeTree];
            bool bPractice = false;
            bool bTheory = false;
            bool bTest = false;

            if (tree.SelectedNode != null)
            {
                TreeNode node = tree.SelectedNode;
                if (node.Tag is ThemeTag)
                {
                    bPractice = ((ThemeTag)node.Tag).TotalExercises > 0;
                    bTheory = ((ThemeTag)node.Tag).TotalExamples > 0;
                    bTest = ((ThemeTag)node.Tag).TotalExercises > 0;
                }
                else if (node.Tag is ExerciseTag)
                {
                    bPractice = true;
                    bTheory = false;
                    bTest = true;
                }
                else if (node.Tag is ExampleTag)
                {
                    bPractice = false;
                    bTheory = true;
                    bTest = ((ThemeTag)node.Parent.Tag).TotalExercises > 0;
                }
            }
            practiceVisible = bPractice;
            theoryVisible = bTheory;
            testVisible = bTest;
            RebuildToolbar();
        }

        /// <summary>
        /// Each new selection recomputes the available actions and relays out the toolbar.
        /// </summary>
        private void tree_AfterSelect(object sender, TreeViewEventArgs e)
        {
            ShowHideButtons();
        }
    }
}
