/*
 * Builds a fixed-width migration dialog in code and shows the MigrationDataCollection assigned to
 * it. Assigning MigrationData fills the release list and selects a release. That selection raises
 * SelectionChanged, and ShowSource then marks the release as current, records SourceVersionIndex
 * and rebuilds one check box per category. Ticking or clearing a box writes straight back into
 * that release's data. OK stays disabled until data with at least one release arrives, and OK or
 * Cancel closes the dialog through DialogResult.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Autodesk.AutoCAD.ValraTro;

namespace AdMigLib
{
    /// <summary>
    /// The migration window: the source release, the categories to migrate, help, OK and Cancel.
    /// </summary>
    public class MainWindow : Window
    {
        private readonly ComboBox m_sourceBox = new ComboBox();
        private readonly StackPanel m_categoryPanel = new StackPanel();
        private readonly Button m_okButton = new Button();
        private MigrationDataCollection m_migrationData;

        public MainWindow()
        {
            Width = 420;
            // The height follows the content, so the window grows or shrinks as each release shows
            // its own number of category boxes.
            SizeToContent = SizeToContent.Height;
            ResizeMode = ResizeMode.NoResize;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;

            StackPanel content = new StackPanel { Margin = new Thickness(12) };
            content.Children.Add(new Label { Content = LocalResources.GetString("UI_SOURCE_LABEL") });
            m_sourceBox.SelectionChanged += (s, e) => ShowSource(m_sourceBox.SelectedIndex);
            content.Children.Add(m_sourceBox);
            content.Children.Add(new GroupBox
            {
                Header = LocalResources.GetString("UI_CATEGORIES_HEADER"),
                Margin = new Thickness(0, 12, 0, 12),
                Content = m_categoryPanel
            });

            Button helpButton = MakeButton(LocalResources.GetString("BUTTON_HELP"));
            helpButton.HorizontalAlignment = HorizontalAlignment.Left;
            helpButton.Click += (s, e) => HelpAction?.Invoke();

            m_okButton.Content = LocalResources.GetString("BUTTON_OK");
            m_okButton.IsDefault = true;
            // Starts disabled and is enabled only by the MigrationData setter when there is at
            // least one release.
            m_okButton.IsEnabled = false;
            m_okButton.Width = 80;
            m_okButton.Margin = new Thickness(6, 0, 0, 0);
            // Setting DialogResult closes a window opened with ShowDialog and reports true to the
            // caller.
            m_okButton.Click += (s, e) => DialogResult = true;

            Button cancelButton = MakeButton(LocalResources.GetString("BUTTON_CANCEL"));
            cancelButton.IsCancel = true;
            cancelButton.Click += (s, e) => DialogResult = false;

            StackPanel okCancel = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
            okCancel.Children.Add(m_okButton);
            okCancel.Children.Add(cancelButton);

            DockPanel buttons = new DockPanel { LastChildFill = true };
            // Help keeps the left edge; with LastChildFill the OK/Cancel panel takes the remaining
            // width and aligns right.
            DockPanel.SetDock(helpButton, Dock.Left);
            buttons.Children.Add(helpButton);
            buttons.Children.Add(okCancel);
            content.Children.Add(buttons);

            Content = content;
        }

        /// <summary>
        /// Called when the user asks for help.
        /// </summary>
        public Action HelpAction { get; set; }

        /// <summary>
        /// The data the window shows; set after the window has loaded. Setting it fills the
        /// release list and shows the current release's categories.
        /// </summary>
        public MigrationDataCollection MigrationData
        {
            get { return m_migrationData; }
            set
            {
                m_migrationData = value;
                m_sourceBox.Items.Clear();
                if (value == null || value.Count == 0)
                {
                    // ShowSource returns early without data, so the old check boxes would
                    // otherwise stay on screen.
                    m_categoryPanel.Children.Clear();
                    m_okButton.IsEnabled = false;
                    return;
                }
                foreach (AdMigLib.MigrationData data in value)
                {
                    m_sourceBox.Items.Add(data.SourceName);
                }
                // IndexOf gives -1 when the current release is not in the list, and Math.Max turns
                // that into 0, e.g. a foreign CurrentMigrationData selects the first release.
                int index = value.CurrentMigrationData == null ? 0 : Math.Max(0, value.IndexOf(value.CurrentMigrationData));
                // Selecting the release shows its categories (SelectionChanged).
                m_sourceBox.SelectedIndex = index;
                m_okButton.IsEnabled = true;
            }
        }

        /// <summary>
        /// The index of the chosen source release in the release list.
        /// </summary>
        public int SourceVersionIndex { get; private set; }

        private static Button MakeButton(string text)
        {
            return new Button { Content = text, Width = 80, Margin = new Thickness(6, 0, 0, 0) };
        }

        /// <summary>
        /// Makes the release at the index the current one and shows one check box per category.
        /// </summary>
        private void ShowSource(int index)
        {
            // Also covers the -1 index the list reports when nothing is selected, for instance
            // after it is cleared.
            if (m_migrationData == null || index < 0 || index >= m_migrationData.Count)
            {
                return;
            }
            // Kept in step with CurrentMigrationData so the caller can read either after the
            // dialog closes.
            SourceVersionIndex = index;
            AdMigLib.MigrationData data = m_migrationData[index];
            m_migrationData.CurrentMigrationData = data;

            m_categoryPanel.Children.Clear();
            foreach (string name in data.CategoryNames)
            {
                string category = name;
                // IsChecked is set before the handlers below are attached, so the initial state
                // does not call SetCategoryChecked.
                CheckBox box = new CheckBox
                {
                    Content = category,
                    IsChecked = data.IsCategoryChecked(category),
                    Margin = new Thickness(6, 4, 6, 4)
                };
                // Each handler captures the release and category it was built for, so later
                // selections do not redirect it.
                box.Checked += (s, e) => data.SetCategoryChecked(category, true);
                box.Unchecked += (s, e) => data.SetCategoryChecked(category, false);
                m_categoryPanel.Children.Add(box);
            }
        }
    }
}
