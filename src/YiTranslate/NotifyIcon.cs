/*
 * Wraps a Windows Forms tray icon for the WPF program. The constructor loads the icon from an
 * application resource, wires three menu items and the double-click to MainWindow, and sets the
 * localized texts. Show then makes it visible. RefreshTrayTitle can be called again after the
 * interface language changes to relabel the tooltip and menu.
 */
using System;
using Forms = System.Windows.Forms;

namespace YiTranslate
{
    /// <summary>
    /// The program's tray icon. Its menu and double-click run MainWindow's handlers.
    /// </summary>
    public class NotifyIcon
    {
        private readonly Forms.NotifyIcon notifyIcon = new Forms.NotifyIcon();
        private readonly Forms.ToolStripMenuItem settingItem = new Forms.ToolStripMenuItem();
        private readonly Forms.ToolStripMenuItem openItem = new Forms.ToolStripMenuItem();
        private readonly Forms.ToolStripMenuItem exitItem = new Forms.ToolStripMenuItem();

        public NotifyIcon()
        {
            // The icon path from NotifyIconModel is a relative URI, resolved against the
            // application's resources.
            Uri iconUri = new Uri(new NotifyIconModel().IconSource, UriKind.Relative);
            notifyIcon.Icon = new System.Drawing.Icon(System.Windows.Application.GetResourceStream(iconUri).Stream);
            // Each handler looks up App.mainWindow only when clicked, so the main window need not
            // exist while the icon is built.
            settingItem.Click += (s, e) => App.mainWindow.OpenSetView_Click(s, e);
            openItem.Click += (s, e) => App.mainWindow.Normal_Click(s, e);
            exitItem.Click += (s, e) => App.mainWindow.CloseMenuItem_Click(s, e);
            notifyIcon.MouseDoubleClick += (s, e) => App.mainWindow.notifyIcon_MouseDoubleClick(s, e);
            notifyIcon.ContextMenuStrip = new Forms.ContextMenuStrip();
            notifyIcon.ContextMenuStrip.Items.AddRange(new Forms.ToolStripItem[] { settingItem, openItem, exitItem });
            // Removes the icon from the tray when the program ends.
            System.Windows.Application.Current.Exit += (s, e) => notifyIcon.Dispose();
            RefreshTrayTitle();
        }

        public void Show()
        {
            notifyIcon.Visible = true;
        }

        /// <summary>
        /// Sets the tooltip and the menu texts in the current interface language.
        /// </summary>
        public void RefreshTrayTitle()
        {
            System.Windows.Application app = System.Windows.Application.Current;
            // TryFindResource returns null for a missing key, which leaves that text empty.
            notifyIcon.Text = app.TryFindResource("new_title") as string;
            settingItem.Text = app.TryFindResource("setting") as string;
            openItem.Text = app.TryFindResource("open_the_main_window") as string;
            exitItem.Text = app.TryFindResource("exit_AI_mouse") as string;
        }
    }
}
