/*
 * A button with a drop-down arrow. Clicks on the main part are re-raised as this control's Click
 * event. The arrow toggles the context menu attached to the template's mainButton and places it
 * below that button. The text and the mainButton reference are looked up by name in the control
 * template both when Text is set and on Loaded, so text assigned before the template exists is
 * applied when the control loads. Callers fill the menu through MenuItemsSource.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace eSprawozdania
{
    /// <summary>
    /// Interaction logic for SplitButton.xaml
    /// </summary>
    public partial class SplitButton : UserControl
    {
        private Button button;

        public SplitButton()
        {
            InitializeComponent();
        }

        public event RoutedEventHandler Click;

        private String text;

        public String Text {
            get { return text; }
            set {
                text = value;
                try
                {
                    // If the named template parts are not found yet, the resulting exception is
                    // swallowed, and the stored text is applied later by SplitButton_OnLoaded.
                    button = Template.FindName("mainButton", this) as Button;
                    (Template.FindName("Content_TextBlock",
                         this) as TextBlock).Text = text;
                }
                catch (Exception) { }
            }
        }

        private ObservableCollection<object> menuItemsSource = new ObservableCollection<object>();


        public Collection<object> MenuItemsSource
        {
            get { return menuItemsSource; }
        }

        private void onButtonClick(object sender, RoutedEventArgs e)
        {
            if (Click != null)
            {
                Click(this, e);
            }

        }

        private void OnArrowClick(object sender, RoutedEventArgs e)
        {
            var contextMenu = ContextMenuService.GetContextMenu(button);
            // Does nothing when there are no entries or no context menu.
            if (menuItemsSource.Count > 0 && contextMenu != null)
            {

                contextMenu.IsOpen = !contextMenu.IsOpen;
                contextMenu.PlacementTarget = button;
                contextMenu.Placement = PlacementMode.Bottom;
                e.Handled = true;
            }
        }

        private void SplitButton_OnLoaded(object sender, RoutedEventArgs e)
        {
            try
            {
                button = Template.FindName("mainButton", this) as Button;
                (Template.FindName("Content_TextBlock",
                    this) as TextBlock).Text = text;

            }
            catch (Exception exception)
            {
            }
        }
    }
}
