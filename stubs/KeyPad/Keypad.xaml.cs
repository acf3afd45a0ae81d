// Stand-in for the on-screen keypad library that MainWindow uses (no registry serves it):
// only the members MainWindow calls. Typing starts from the owner text box's text.
using System.Windows;
using System.Windows.Controls;

namespace KeyPad
{
    public partial class Keypad : Window
    {
        /// <summary>
        /// What was typed; set when OK closes the keypad.
        /// </summary>
        public string Result { get; private set; }

        public Keypad(TextBox owner, Window wndOwner)
        {
            InitializeComponent();
            Owner = wndOwner;
            textBoxDisplay.Text = owner.Text;
        }

        private void buttonKey_Click(object sender, RoutedEventArgs e)
        {
            textBoxDisplay.Text += (string)((Button)sender).Content;
        }

        private void buttonBack_Click(object sender, RoutedEventArgs e)
        {
            string text = textBoxDisplay.Text;
            if (text.Length > 0)
                textBoxDisplay.Text = text.Substring(0, text.Length - 1);
        }

        private void buttonClear_Click(object sender, RoutedEventArgs e)
        {
            textBoxDisplay.Text = string.Empty;
        }

        private void buttonOK_Click(object sender, RoutedEventArgs e)
        {
            Result = textBoxDisplay.Text;
            DialogResult = true;
        }
    }
}
