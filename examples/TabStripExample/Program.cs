// An example of the TabStrip in BRITETIX/TabStrip: tabs in two tab sets, skinned from the PNG
// files in Skin/, and one extra button that switches between the sets. The label below lists the events raised.
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using BRITETIX.TabStrip;

namespace TabStripExample
{
    public class ExampleForm : Form
    {
        public readonly TabStrip Strip = new TabStrip();
        public readonly Label Events = new Label();

        public ExampleForm()
        {
            // Skin images are looked up in a Skin folder beside the executable.
            string skin = Path.Combine(Path.GetDirectoryName(Application.ExecutablePath), "Skin");
            Text = "TabStrip example";
            ClientSize = new Size(640, 160);
            // The label is added before the strip. WinForms docks the last-added control first, so
            // the strip takes the top edge and the label fills what is left.
            Events.Dock = DockStyle.Fill;
            Controls.Add(Events);
            Strip.Dock = DockStyle.Top;
            Strip.GraphicsFolder = skin;
            Strip.DefaultTabWidth = 150;
            Controls.Add(Strip);

            // Tab set 0 already exists, but the second set has to be added before AddTabs can fill
            // index 1.
            AddTabs(Strip.TabSets[0], "Puzzles", "A tab with a name much too long to fit", "Scores");
            Strip.TabSets.Add();
            AddTabs(Strip.TabSets[1], "Red", "Green");
            // Buttons.Add takes the up, down and over images and returns the new button's index,
            // which the following lines use.
            int button = Strip.Buttons.Add(Path.Combine(skin, "button up.png"), Path.Combine(skin, "button down.png"), Path.Combine(skin, "button over.png"));
            Strip.Buttons[button].Alignment = TabStripButtonAlignment.Right;
            Strip.Buttons[button].X = 4;
            Strip.Buttons[button].Y = 4;

            Strip.TabSelectionChanging += (sender, e) => Show("changing from " + Name(e.Tab));
            Strip.TabSelectionChanged += (sender, e) => Show("changed to " + Name(e.Tab));
            Strip.TabCloseClicked += (sender, e) => Show("close clicked on " + Name(e.Tab));
            Strip.ButtonClicked += (sender, e) =>
            {
                // With two tab sets, 1 - index flips 0 to 1 and 1 to 0.
                Strip.TabSets.SelectedIndex = 1 - Strip.TabSets.SelectedIndex;
                Show("button " + e.ButtonIndex + " clicked: tab set " + Strip.TabSets.SelectedIndex);
            };
        }

        static void AddTabs(TabCollection tabs, params string[] names)
        {
            foreach (string name in names)
                tabs[tabs.Add()].Text = name;
            tabs.SelectedTabIndex = 0;
        }

        static string Name(Tab tab)
        {
            // The event's tab can be null, and is then shown as none.
            return tab == null ? "none" : tab.Text;
        }

        void Show(string message)
        {
            // Each new message is put in front, so the newest event is listed first.
            Events.Text = message + "\n" + Events.Text;
        }

        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.Run(new ExampleForm());
        }
    }
}
