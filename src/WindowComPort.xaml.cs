using System.IO.Ports;
using System.Windows;

namespace IC_R75
{
    /// <summary>
    /// Options dialog: the serial port and the CI-V baud rate that Connect opens.
    /// </summary>
    public partial class WindowComPort : Window
    {
        // The baud rates the receiver's CI-V port can be set to.
        private static readonly int[] baudrates = { 300, 1200, 4800, 9600, 19200 };

        public WindowComPort()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            comboBoxPort.ItemsSource = SerialPort.GetPortNames();
            comboBoxPort.SelectedItem = Properties.Settings.Default.ComPort;
            comboBoxBaudrate.ItemsSource = baudrates;
            comboBoxBaudrate.SelectedItem = Properties.Settings.Default.Baudrate;
        }

        private void buttonOK_Click(object sender, RoutedEventArgs e)
        {
            // With no port selected the saved one stays, since Connected cannot open an empty name.
            if (comboBoxPort.SelectedItem != null)
                Properties.Settings.Default.ComPort = (string)comboBoxPort.SelectedItem;
            if (comboBoxBaudrate.SelectedItem != null)
                Properties.Settings.Default.Baudrate = (int)comboBoxBaudrate.SelectedItem;
            // Saved to disk by MainWindow's Window_Closing.
            Close();
        }
    }
}
