/*
 * Runs the main window of a desktop controller that talks to a receiver over a serial port. User
 * actions on radio buttons, check boxes, sliders, a rotary knob and a keypad build byte frames
 * that start with 0xFE and end with 0xFD. SendCommand writes them only while Connected is true.
 * Connecting opens the port with the saved settings and sends a series of state queries.
 * SerialPort_DataReceived reads each reply one frame at a time, switches on its command byte at
 * index 4 and updates the controls through the dispatcher. Frequency is held in Hz and sent as
 * four BCD bytes, least significant byte first.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Media;
using System.IO.Ports;
using KeyPad;
using System.Text.RegularExpressions;
using System.Windows.Media.Animation;
using System.Globalization;
using System.Threading;

namespace IC_R75
{
    /// <summary>
    /// Логика взаимодействия для MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        ///  вычисление определённого элемента в дереве контролов, из которого вызывается наше событие
        /// </summary>
        public static class MyHelper
        {
            /// <summary>
            /// Walks up the visual tree starting from the parent of current, so current is never
            /// returned even if it is a T. The result is the nearest ancestor of type T. It is null
            /// once the parents run out, or when a parent is not a FrameworkElement, because the as
            /// cast turns that parent into null.
            /// </summary>
            public static T FindParent<T>(FrameworkElement current) where T : FrameworkElement
            {
                do
                {
                    current = VisualTreeHelper.GetParent(current) as FrameworkElement;
                    if (current is T)
                    {
                        return (T)current; 
                    }
                }
                while (current != null);
                return null;
            }

            /// <summary>
            /// Maps value onto degrees of a full turn by its share of maximum minus minimum: value
            /// 50 with maximum 100 and minimum 0 gives 180. Exactly 360 is returned as 359.999, so
            /// a full-scale value never gives the same angle as zero.
            /// </summary>
            public static double GetAngle(double value, double maximum, double minimum)
            {
                double Angle = (value / (maximum - minimum)) * 360;
                if (Angle == 360)
                    Angle = 359.999;
                return Angle;
            }

            /// <summary>
            /// Returns the angle of pos around the point (radius, radius) in radians, measured
            /// clockwise on screen from straight up, from 0 up to 2π. Acos of the upward offset
            /// over the distance gives 0 to π on either side, so a point left of the centre is
            /// mirrored to 2π minus that value. With radius 40, (40,0) gives 0, (80,40) gives π/2,
            /// (40,80) gives π and (0,40) gives 3π/2.
            /// </summary>
            public static double GetAngleR(Point pos, double radius)
            {
                Point center = new Point(radius, radius);
                double x2 = (center.X - pos.X);
                double y2 = (center.Y - pos.Y);
                double dist = Math.Sqrt(x2 * x2 + y2 * y2);

                double radians = Math.Acos(
                (center.Y - pos.Y) / dist);

                if (pos.X < radius)
                    radians = 2 * Math.PI - radians;

                // When pos is the centre itself, dist is 0 and the division gives NaN, which is
                // reported as angle 0.
                if (Double.IsNaN(radians))
                    return 0;
                else
                    return radians;
            }
        }

        /// <summary>
        /// Capacity of bufferRX. A frame may hold up to this many bytes, terminator included, and a
        /// longer one is dropped by SerialPort_DataReceived.
        /// </summary>
        static int buffer_size = 256;
        private WindowComPort windowComPort;
        private bool connectedState = false;

        private string decimalSeparator = NumberFormatInfo.CurrentInfo.NumberDecimalSeparator;
        private char[] charSeparators = new char[] { ':', '\r', '\n' };
        /// <summary>
        /// Hz added or subtracted each time the knob enters a new sector; the step radio buttons
        /// set it.
        /// </summary>
        private int StepFrequency = 1;
        /// <summary>
        /// Current frequency in Hz. The knob and the keypad keep it between 30,000 and 60,000,000,
        /// and frequency replies parsed on the serial thread overwrite it.
        /// </summary>
        private int Frequency = 60000000;
        /// <summary>
        /// The last mode, width, AGC and amplifier selections. The start values match the radio
        /// buttons that Window_Loaded checks, and ModeFilterSwitches needs both mode and width
        /// because one frame carries both.
        /// </summary>
        private int ModeSwitches = 0;
        private int FilterSwitces = 2;
        private int AGC = 3;
        private int AMP = 0;
        /// <summary>
        /// Created once in the constructor and reused for every connect and disconnect, so the
        /// DataReceived handler attached in Window_Loaded stays attached across reconnects.
        /// </summary>
        private SerialPort objComPort;
        /// <summary>
        /// Receive buffer shared by every call of SerialPort_DataReceived, which refills it for
        /// each frame and leaves the terminator's index in count.
        /// </summary>
        private byte[] bufferRX = new byte[buffer_size];
        private int count = 0;
        /// <summary>
        /// True between a left-button press and a release on the knob canvas; the mouse-move
        /// handler ignores movement otherwise.
        /// </summary>
        private bool mouseDown = false;
        /// <summary>
        /// Knob sector (0 to 9) where the last move ended. It is briefly -1 or 10 while a move
        /// crosses between sectors 9 and 0.
        /// </summary>
        private int oldTic = 0;

        public MainWindow()
        {
            InitializeComponent();
            objComPort = new SerialPort(); 
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // The title is built from the saved port and baud rate; buttonOptions_Click rebuilds
            // it the same way after its dialog.
            Title = "ICOM IC-R75  " + Properties.Settings.Default.ComPort +" "+ Properties.Settings.Default.Baudrate.ToString();
            objComPort.DataReceived += new SerialDataReceivedEventHandler(SerialPort_DataReceived);
            // Setting IsChecked in code raises Checked but not Click, so these defaults send
            // nothing; they only match the start values of StepFrequency, ModeSwitches,
            // FilterSwitces, AGC and AMP.
            radioButton1Hz.IsChecked = true;
            radioButtonAntenna1.IsChecked = true;
            radioButtonLSB.IsChecked = true;
            radioButtonNormalWidth.IsChecked = true;
            radioButtonAGC_slow.IsChecked = true;
            radioButtonAmpOff.IsChecked = true;
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Persists Properties.Settings, including the port name and baud rate that the
            // Connected setter reads.
            Properties.Settings.Default.Save();
        }

        /// <summary>
        /// Setting true opens the port and setting false closes it; setting the current value again
        /// does nothing. The button text changes only when the change succeeds.
        /// </summary>
        public bool Connected
        {
            get { return this.connectedState; }
            set
            {
                if (value == this.connectedState)
                    return;

                if (value)
                {
                    this.objComPort.PortName = Properties.Settings.Default.ComPort;
                    this.objComPort.BaudRate = Properties.Settings.Default.Baudrate;
                    this.objComPort.DataBits = 8;
                    this.objComPort.StopBits = StopBits.One;
                    this.objComPort.Handshake = Handshake.None;
                    this.objComPort.WriteTimeout = 1000;
                    this.objComPort.ReadTimeout = 1000;
                    // The state is raised before Open and lowered again by each caught failure.
                    // After a failed Open the property reads false, the button still says Connect,
                    // and the setter returns early.
                    connectedState = true;
                    try
                    {
                        this.objComPort.Open();
                    }
                    catch (UnauthorizedAccessException)
                    {
                        connectedState = false;
                    }
                    catch (InvalidOperationException)
                    {
                        connectedState = false;
                    }
                    catch (ArgumentException)
                    {
                        connectedState = false;
                    }
                    catch (System.IO.IOException)
                    {
                        connectedState = false;
                    }

                    if (!this.connectedState) return;

                    this.buttonConnect.Content = "Disconnect";
                }
                else
                {
                    // State and button text change before Close, so the window treats the port as
                    // disconnected even when Close throws one of the swallowed exceptions.
                    this.connectedState = false; 
                    this.buttonConnect.Content = "Connect";
                    try
                    {
                        this.objComPort.Close();
                    }
                    catch (InvalidOperationException) { }
                    catch (UnauthorizedAccessException) { }
                    catch (System.IO.IOException) { }
                }
            }
        }

        private void buttonConnect_Click(object sender, RoutedEventArgs e)
        {
            // Toggles the connection; the state queries below run only if that toggle left the
            // port open.
            Connected = !connectedState;
            if (connectedState)
            {
                // A pause follows each query, 1,150 ms in all, on the UI thread, so the window
                // does not respond meanwhile, and the control updates the replies queue with
                // BeginInvoke run only after this handler returns. SerialPort_DataReceived reads
                // one frame per call, and the pauses space the queries so their replies arrive
                // apart.
                ReadingFrequency();
                Thread.Sleep(250);
                ReadingMode();
                Thread.Sleep(100);
                ReadingAGC();
                Thread.Sleep(100);
                ReadingAF();
                Thread.Sleep(100);
                ReadingRF();
                Thread.Sleep(100);
                ReadingSQL();
                Thread.Sleep(100);
                ReadingPBT455();
                Thread.Sleep(100);
                ReadingPBT9();
                Thread.Sleep(100);
                ReadingAntenna();
                Thread.Sleep(100);
                ReadingAttenuator();
                Thread.Sleep(100);
                ReadingNoiseBlanker();
            }
        }
        
        private void SendCommand(byte[] beffer, int length)
        {
            // Every write is dropped while disconnected. A failed write (an unplugged adapter or a
            // timeout) disconnects, so the button shows Connect again.
            if (!connectedState) return;
            try
            {
                // Writes length bytes from the start of the array, and every caller passes the
                // full array length. A failing write sets Connected to false, which runs the
                // setter's close branch from here; a null array is ignored without disconnecting.
                objComPort.Write(beffer, 0, length);
            }
            catch (UnauthorizedAccessException) { Connected = false; }
            catch (InvalidOperationException) { Connected = false; }
            catch (ArgumentNullException) { }
            catch (TimeoutException) { Connected = false; } 
            catch (System.IO.IOException) { Connected = false; } 
        }

        /// <summary>
        /// Runs on the thread the SerialPort raises its events on, not the UI thread. Each call
        /// reads at most one frame, byte by byte, under the port's 1000 ms read timeout, then hands
        /// the decoded values to the UI thread.
        /// </summary>
        private void SerialPort_DataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            bool noRead = false; 
            // Clears indices 0 to 254, so bytes that a shorter frame does not reach read as 0 and
            // not as leftovers from an earlier frame.
            for (int i = 0; (i < buffer_size - 1); i++) bufferRX[i] = 0;
            try
            {
                count = 0;
                // Only a frame starting with 0xFE is collected; any other first byte is dropped
                // without being parsed.
                bufferRX[count] = (byte)objComPort.ReadByte(); 
                if (bufferRX[count] == 0xFE)
                {
                    // Reading stops once 0xFD has been stored, so count ends as the index of the
                    // terminator. A frame that fills index 255 without it is dropped.
                    while (bufferRX[count] != 0xFD)
                    {
                        if (count != buffer_size - 1)
                            count++;
                        else return; 
                        bufferRX[count] = (byte)objComPort.ReadByte(); 
                    } //while
                }
                else return;

            } // try
            catch (TimeoutException)
            {
                noRead = true;
            }
            catch (System.IO.IOException) 
            {
                noRead = true;
            } 
            catch (ObjectDisposedException) 
            {
                noRead = true;
            } 
            catch (NullReferenceException) 
            {
                noRead = true;
            } 
            catch (InvalidOperationException) 
            {
                noRead = true;
            }
            
            // A timeout, a closed port or a missing port during the read drops the partial frame.
            // Bytes already taken from the port are not put back.
            if (noRead) return;

            // Controls are updated with BeginInvoke, so this thread never waits for the UI thread,
            // which may itself wait in Close for this handler. The next frame reuses bufferRX, so
            // each update reads its own copy of this one.
            byte[] frame = (byte[])bufferRX.Clone();
            int frameEnd = count;

            // The switch is on index 4, where the outgoing frames in this class place their
            // command byte; data starts at index 5.
            switch (bufferRX[4])
            {
                // Bytes 5 to 8 hold the frequency as BCD, least significant byte first, the layout
                // SetFrequency sends. Dec2Hex turns each BCD byte into its two decimal digits, so
                // joining them from byte 8 down gives the number. Example: 00 50 12 07 gives
                // "07125000", Frequency 7,125,000 and display "07.125.000". A byte with a hex
                // digit above 9 makes Int32.Parse fail, and the frame is ignored.
                case 0:
                case 3:
                    {
                        string input, lg1, lg2, rg1, rg2; 
                        lg1 = Dec2Hex(bufferRX[8]);
                        lg2 = Dec2Hex(bufferRX[7]);
                        rg1 = Dec2Hex(bufferRX[6]);
                        rg2 = Dec2Hex(bufferRX[5]);
                        input = lg1 + lg2 + rg1 + rg2;
                        try { Frequency = Int32.Parse(input); }
                        catch (FormatException) { break; }
                        input = input.Insert(2, ".");
                        input = input.Insert(6, ".");
                        // The display text is computed here and captured by the lambda, so this
                        // case does not need the frame copy.
                        this.Dispatcher.BeginInvoke(new Action(() => textBoxFrequency.Text = input)); 
                        break;
                    }

                case 1:
                case 4:
                    {
                        // Index 5 uses the same numbering the mode buttons store in ModeSwitches;
                        // any other value, 6 included, leaves the buttons unchanged. Only index 5
                        // is read. Setting IsChecked raises no Click, so no mode frame is sent
                        // back.
                        this.Dispatcher.BeginInvoke(new Action(() => 
                        { 
                            // The lambda reads frame, so the next frame cannot change it before
                            // the UI thread runs it.
                            switch (frame[5])
                            {
                                case 0:
                                    radioButtonLSB.IsChecked = true;
                                    break;
                                case 1:
                                    radioButtonUSB.IsChecked = true;
                                    break;
                                case 2:
                                    radioButtonAM.IsChecked = true;
                                    break;
                                case 3:
                                    radioButtonCW.IsChecked = true;
                                    break;
                                case 4:
                                    radioButtonRTTY.IsChecked = true;
                                    break;
                                case 5:
                                    radioButtonFM.IsChecked = true;
                                    break;
                                case 7:
                                    radioButtonCWR.IsChecked = true;
                                    break;
                                case 8:
                                    radioButtonRTTYR.IsChecked = true;
                                    break;
                            }
                        } ));
                        break;
                    }

                case 0x11:
                    {
                        // 0x20 checks the attenuator box and 0x00 clears it, the same values
                        // checkBoxATT_Checked and checkBoxATT_Unchecked send. A change here raises
                        // those handlers, so the state just read is written back to the receiver
                        // while connected.
                        this.Dispatcher.BeginInvoke(new Action(() => 
                        { 
                            switch (frame[5])
                            {
                                case 0x00:
                                    checkBoxATT.IsChecked = false;
                                    break;
                                case 0x20:
                                    checkBoxATT.IsChecked = true;
                                    break;
                            }
                        } )); 
                        break;
                    }

                case 0x12:
                    {
                        // 0 and 1 select the first and second antenna, the values the antenna
                        // Click handlers send. IsChecked changes raise no Click, so nothing is
                        // sent back.
                        this.Dispatcher.BeginInvoke(new Action(() => 
                        { 
                            switch (frame[5])
                            {
                                case 0x00:
                                    radioButtonAntenna1.IsChecked = true;
                                    break;
                                case 0x01:
                                    radioButtonAntenna2.IsChecked = true;
                                    break;
                            }
                        } )); 
                        break;
                    }

                case 0x14:
                    {
                        
                        // The sub-byte at index 5 picks the slider, matching the Tag values that
                        // sliderPreviewMouseUp switches on. Setting Value sends nothing, because
                        // that handler runs only on a mouse release. A reply of any other length
                        // leaves the slider unchanged.
                        this.Dispatcher.BeginInvoke(new Action(() => 
                        {
                            switch (frame[5])
                            {
                                case 0x01:
                                    // frameEnd 7 means the terminator is at index 7, so there is one
                                    // data byte. frameEnd 8 means two bytes, which are joined in the
                                    // same hundreds-and-units split that sliderPreviewMouseUp
                                    // sends. Example: 02 55 gives 2*100+55 = 255.
                                    if (frameEnd == 7) sliderAF.Value = frame[6];
                                    if (frameEnd == 8) sliderAF.Value = (frame[6] * 100)+frame[7]; 
                                    break;
                                case 0x02:
                                    if (frameEnd == 7) sliderRF.Value = frame[6];
                                    if (frameEnd == 8) sliderRF.Value = (frame[6] * 100) + frame[7]; 
                                    break;
                                case 0x03:
                                    if (frameEnd == 7) sliderSQL.Value = frame[6];
                                    if (frameEnd == 8) sliderSQL.Value = (frame[6] * 100) + frame[7]; 
                                    break;
                                case 0x07:
                                    if (frameEnd == 7) slider455kHz.Value = frame[6];
                                    if (frameEnd == 8) slider455kHz.Value = (frame[6] * 100) + frame[7]; 
                                    break;
                                case 0x08:
                                    if (frameEnd == 7) slider9mHz.Value = frame[6];
                                    if (frameEnd == 8) slider9mHz.Value = (frame[6] * 100) + frame[7]; 
                                    break;
                            } 
                        } ));
                        break; 
                    }

                case 0x16:
                    {
                        // The sub-byte is read from bufferRX before this handler returns, while
                        // the value at index 6 is read later from the copy on the UI thread. 0x12
                        // carries AGC with the same numbering as the AGC field, and 0x22 carries
                        // the noise blanker. Any other sub-byte, including the 0x02 that
                        // AmpSelected sends, updates nothing.
                        switch (bufferRX[5])
                        {
                            case 0x12:
                                this.Dispatcher.BeginInvoke(new Action(() => 
                                {
                                    switch (frame[6])
                                    {
                                        case 0:
                                            radioButtonAGC_off.IsChecked = true;
                                            break;
                                        case 1:
                                            radioButtonAGC_middle.IsChecked = true;
                                            break;
                                        case 2:
                                            radioButtonAGC_fast.IsChecked = true;
                                            break;
                                        case 3:
                                            radioButtonAGC_slow.IsChecked = true;
                                            break;
                                    } 
                                } )); 
                                break;
                            case 0x22:
                                // A change of checkBoxNB here raises its Checked or Unchecked
                                // handler, which sends the same state back while connected.
                                this.Dispatcher.BeginInvoke(new Action(() => 
                                {
                                    switch (frame[6])
                                    {
                                        case 0:
                                            checkBoxNB.IsChecked = false;
                                            break;
                                        case 1:
                                            checkBoxNB.IsChecked = true;
                                            break;
                                    } 
                                } ));
                                break; 
                            default: break; 
                        }
                    } break; 
                // These command bytes, and any not listed in this switch, update no control.
                case 0x02:
                case 0x13:
                case 0x15:
                    break;
            }
        }
        
        /// <summary>
        /// Left-pads an odd-length string with one '0', so "A" becomes "0A"; an even-length string
        /// is returned unchanged.
        /// </summary>
        public static string CheckHex(string input)
        {
            string result = input;
            if (input.Length % 2 != 0)
                result = '0' + result;
            return result;
        }

        /// <summary>
        /// Parses hex digits into a byte, so "0A" gives 10. Text that is not hex, or is above FF,
        /// throws.
        /// </summary>
        public static byte Hex2Dec(string input)
        {
            return Byte.Parse(input, NumberStyles.HexNumber);
        }

        /// <summary>
        /// Formats as uppercase hex padded to two digits: 7 gives "07" and 255 gives "FF". For a
        /// BCD byte these are its two decimal digits, which is how the frequency reply is read.
        /// </summary>
        public static string Dec2Hex(byte input)
        {
            return CheckHex(input.ToString("X"));
        }

        /// <summary>
        /// Joins two hex digits per byte in array order, so { 0x07, 0x12 } gives "0712", and an
        /// empty array gives an empty string. The outer CheckHex never changes the already
        /// even-length text.
        /// </summary>
        public static string DecArr2HexStr(byte[] input)
        {
            string result = string.Empty;
            foreach (byte item in input)
            {
                result += CheckHex(Dec2Hex(item));
            }
            return result;
        }

        /// <summary>
        /// While the button is held, the knob image turns to the cursor's angle around the point
        /// (40, 40) of the canvas. The turn is cut into ten 36-degree sectors. Each time the cursor
        /// enters a new sector, Frequency moves by one StepFrequency, however many sectors were
        /// skipped, and SetFrequency then shows it and sends it.
        /// </summary>
        private void canvasRotary_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            if (!mouseDown) return;
            Point position = e.GetPosition(canvasRotary);
            RotateTransform rt = imageKnob.RenderTransform as RotateTransform;
            double a = MyHelper.GetAngleR(position, 40);
            // The degrees are truncated to a whole number from 0 to 359, so sector runs from 0 to
            // 9.
            rt.Angle = (int)(360 * a / (2 * Math.PI));
            int sector = (int)(rt.Angle / 36);
            if (oldTic == sector) return;
            // Moving from sector 9 into 0 counts as a step up, and from 0 into 9 as a step down.
            // oldTic becomes -1 or 10 so the comparisons below see the right direction: old 9 and
            // new 0 gives -1 < 0, an increase.
            if ((oldTic == 9) && (sector == 0)) oldTic = -1;
            if ((oldTic == 0) && (sector == 9)) oldTic = 10;
            if (oldTic < sector)
            {
                // The frequency wraps between the limits: above 60,000,000 it restarts at 30,000,
                // and below 30,000 it restarts at 60,000,000. The step comes before the check, so
                // a value never passes a limit.
                Frequency = Frequency + StepFrequency; 
                // Example: at 59,500,000 with a 1,000,000 step, the sum 60,500,000 wraps to
                // 30,000.
                if (Frequency > 60000000) Frequency = 30000; 
            }

            if (oldTic > sector)
            {
                Frequency = Frequency - StepFrequency; 
                // Example: 30,500 minus a 1,000 step gives 29,500, which wraps to 60,000,000.
                if (Frequency < 30000) Frequency = 60000000; 
            }

            oldTic = sector;
            SetFrequency();
        }

        /// <summary>
        /// Shows Frequency in the display and, when connected, sends it to the receiver.
        /// </summary>
        private void SetFrequency()
        {
            // Eight digits with leading zeros fit every value up to 60,000,000, so Frequency
            // 7,125,000 shows as "07.125.000".
            string input = String.Format("{0:00000000}", Frequency); 
            input= input.Insert(2, ".");
            input = input.Insert(6, ".");
            // Both callers already run on the UI thread, so Invoke runs the update at once.
            this.Dispatcher.Invoke(new Action(() => textBoxFrequency.Text = input));
            // The display changes even while disconnected; only the send is skipped.
            if (connectedState == false) return;

            string digits = String.Format("{0:00000000}", Frequency);
            Regex r = new Regex("");
            // Splitting on an empty pattern with a count of 8 gives an empty entry at index 0, one
            // digit each at indices 1..6, and the last two digits together at index 7.
            string[] parts = r.Split(digits, digits.Length, digits.IndexOf(""));
            // Each pair of decimal digits is parsed as hex to give the BCD byte. The least
            // significant pair goes first, into byte 5. Example: "07125000" gives 00 50 12 07.
            byte RG1 = byte.Parse(parts[7], NumberStyles.HexNumber);
            byte LG1 = byte.Parse((parts[5] + parts[6]), NumberStyles.HexNumber);
            byte RG2 = byte.Parse((parts[3] + parts[4]), NumberStyles.HexNumber);
            byte LG2 = byte.Parse((parts[1] + parts[2]), NumberStyles.HexNumber); 
            // Index 4 stays 0x00 as the command byte; the receive handler decodes command bytes 0
            // and 3 with this same layout.
            byte[] Frequencies = { 0xFE, 0xFE, 0x5A, 0xE0, 0x00, 0x00, 0x00, 0x00, 0x00, 0xFD };
            Frequencies[5] = RG1;
            Frequencies[6] = LG1;
            Frequencies[7] = RG2;
            Frequencies[8] = LG2; 
            SendCommand(Frequencies, Frequencies.Length); 
        }
        
        private void canvasRotary_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Pressing arms knob turning and gives the canvas a red gradient as feedback; the
            // release handler disarms it and restores the orange one.
            mouseDown = true;
            RadialGradientBrush myRadialGradientBrush = new RadialGradientBrush();
            myRadialGradientBrush.GradientStops.Add(
                new GradientStop(Colors.Red, 0.0));
            myRadialGradientBrush.GradientStops.Add(
                new GradientStop(Color.FromArgb(0, 255, 112, 0), 0.878));
            myRadialGradientBrush.GradientStops.Add(
                new GradientStop(Color.FromArgb(253, 196, 0, 0), 0.785));

            canvasRotary.Background = myRadialGradientBrush;
        }

        private void canvasRotary_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            mouseDown = false;
            RadialGradientBrush myRadialGradientBrush = new RadialGradientBrush();
            myRadialGradientBrush.GradientStops.Add(
                new GradientStop(Colors.Orange, 0.0));
            myRadialGradientBrush.GradientStops.Add(
                new GradientStop(Color.FromArgb(0, 255, 174, 0), 0.878));
            myRadialGradientBrush.GradientStops.Add(
                new GradientStop(Color.FromArgb(253, 255, 169, 0), 0.785));

            canvasRotary.Background = myRadialGradientBrush;
        }

        private void radioButtonLSB_Click(object sender, RoutedEventArgs e)
        {
            // Each mode handler stores the mode's number, which ModeFilterSwitches sends unchanged
            // and the mode reply case maps back to the same button. No button uses 6.
            ModeSwitches = 0;
            ModeFilterSwitches();
        }

        private void radioButtonUSB_Click(object sender, RoutedEventArgs e)
        {
            ModeSwitches = 1;
            ModeFilterSwitches();
        }

        private void radioButtonAM_Click(object sender, RoutedEventArgs e)
        {
            ModeSwitches = 2;
            ModeFilterSwitches();
        }

        private void radioButtonCW_Click(object sender, RoutedEventArgs e)
        {
            ModeSwitches = 3;
            ModeFilterSwitches();
        }

        private void radioButtonRTTY_Click(object sender, RoutedEventArgs e)
        {
            ModeSwitches = 4;
            ModeFilterSwitches();
        }

        private void radioButtonFM_Click(object sender, RoutedEventArgs e)
        {
            ModeSwitches = 5;
            ModeFilterSwitches();
        }

        private void radioButtonCWR_Click(object sender, RoutedEventArgs e)
        {
            ModeSwitches = 7;
            ModeFilterSwitches();
        }

        private void radioButtonRTTYR_Click(object sender, RoutedEventArgs e)
        {
            ModeSwitches = 8;
            ModeFilterSwitches();
        }
        
        private void radioButtonNarrowWidth_Click(object sender, RoutedEventArgs e)
        {
            // Width values run from 1 for wide to 3 for narrow. Changing the width resends the
            // current mode in the same frame.
            FilterSwitces = 3;
            ModeFilterSwitches();
        }

        private void radioButtonNormalWidth_Click(object sender, RoutedEventArgs e)
        {
            FilterSwitces = 2;
            ModeFilterSwitches();
        }

        private void radioButtonWideWidth_Click(object sender, RoutedEventArgs e)
        {
            FilterSwitces = 1;
            ModeFilterSwitches();
        }

        /// <summary>
        /// Sends one frame with command byte 0x06, carrying the mode at index 5 and the width at
        /// index 6. The switches copy each value into its byte. A value not listed would leave that
        /// byte at 0, but every handler stores a listed one. Nothing is sent while disconnected.
        /// </summary>
        private void ModeFilterSwitches()
        {
            if (!connectedState) return;
            byte[] Mode = { 0xFE, 0xFE, 0x5A, 0xE0, 0x6, 0x0, 0x0, 0xFD };
            switch (ModeSwitches)
            {
                case 0:
                    Mode[5] = 0;
                    break;
                case 1:
                    Mode[5] = 1;
                    break;
                case 2:
                    Mode[5] = 2;
                    break;
                case 3:
                    Mode[5] = 3;
                    break;
                case 4:
                    Mode[5] = 4;
                    break;
                case 5:
                    Mode[5] = 5;
                    break;
                case 7:
                    Mode[5] = 7;
                    break;
                case 8:
                    Mode[5] = 8;
                    break;
            }

            switch (FilterSwitces)
            {
                case 1:
                    Mode[6] = 1;
                    break;
                case 2:
                    Mode[6] = 2;
                    break;
                case 3:
                    Mode[6] = 3;
                    break;
            }
            
            SendCommand(Mode, Mode.Length);
        }

        private void radioButtonAGC_off_Click(object sender, RoutedEventArgs e)
        {
            // The AGC numbering is off 0, middle 1, fast 2 and slow 3, the same values the AGC
            // reply case maps back to the buttons.
            AGC = 0;
            AGCSwitches();
        }

        private void radioButtonAGC_slow_Click(object sender, RoutedEventArgs e)
        {
            AGC = 3;
            AGCSwitches();
        }

        private void radioButtonAGC_middle_Click(object sender, RoutedEventArgs e)
        {
            AGC = 1;
            AGCSwitches();
        }

        private void radioButtonAGC_fast_Click(object sender, RoutedEventArgs e)
        {
            AGC = 2;
            AGCSwitches();
        }

        private void AGCSwitches()
        { 
            if (!connectedState) return;
            // The frame carries command 0x16 with sub-byte 0x12, and the AGC value goes to index
            // 6.
            byte[] AGCswithes = { 0xFE, 0xFE, 0x5A, 0xE0, 0x16, 0x12, 0x00, 0xFD };
            switch (AGC)
            {
                case 0: AGCswithes[6] = 0;
                    break;
                case 1: AGCswithes[6] = 1;
                    break;
                case 2: AGCswithes[6] = 2;
                    break;
                case 3: AGCswithes[6] = 3;
                    break;
            }
            SendCommand(AGCswithes, AGCswithes.Length);
        }

        private void radioButtonAmpOff_Click(object sender, RoutedEventArgs e)
        {
            AMP = 0; 
            AmpSelected();
        }

        private void radioButtonAmp1_Click(object sender, RoutedEventArgs e)
        {
            AMP = 1; 
            AmpSelected();
        }

        private void radioButtonAmp2_Click(object sender, RoutedEventArgs e)
        {
            AMP = 2;
            AmpSelected();
        }

        private void AmpSelected()
        {
            if (!connectedState) return;
            // The frame carries command 0x16 with sub-byte 0x02, and the AMP value 0, 1 or 2 goes
            // to index 6.
            byte[] AMPSeleted= { 0xFE, 0xFE, 0x5A, 0xE0, 0x16, 0x2, 0x00, 0xFD };
            switch (AMP)
            {
                case 0: AMPSeleted[6] = 0x00;
                    break;
                case 1: AMPSeleted[6] = 0x01;
                    break;
                case 2: AMPSeleted[6] = 0x02;
                    break;
            }
            SendCommand(AMPSeleted, AMPSeleted.Length);
        }

        private void checkBoxATT_Checked(object sender, RoutedEventArgs e)
        {
            // There is no connectedState check here; SendCommand drops the frame while
            // disconnected. This handler also runs when an attenuator reply checks the box.
            byte[] ATT = { 0xFE, 0xFE, 0x5A, 0xE0, 0x11, 0x20, 0xFD };
            SendCommand(ATT, ATT.Length);
        }

        private void checkBoxATT_Unchecked(object sender, RoutedEventArgs e)
        {
            byte[] ATT = { 0xFE, 0xFE, 0x5A, 0xE0, 0x11, 0x00, 0xFD };
            SendCommand(ATT, ATT.Length);
        }

        private void checkBoxNB_Checked(object sender, RoutedEventArgs e)
        {
            // Sends command 0x16, sub-byte 0x22, with 1 for on or 0 for off; the noise blanker
            // reply case sets the box with the same values.
            byte[] NB = { 0xFE, 0xFE, 0x5A, 0xE0, 0x16, 0x22, 0x01, 0xFD };
            SendCommand(NB, NB.Length);
        }

        private void checkBoxNB_Unchecked(object sender, RoutedEventArgs e)
        {
            byte[] NB = { 0xFE, 0xFE, 0x5A, 0xE0, 0x16, 0x22, 0x00, 0xFD };
            SendCommand(NB, NB.Length);
        }

        private void radioButtonAntenna1_Click(object sender, RoutedEventArgs e)
        {
            if (!connectedState) return; 
            // Sends command 0x12 with 0 for the first antenna and 1 for the second.
            byte[] Ant1checked = { 0xFE, 0xFE, 0x5A, 0xE0, 0x12, 0x00, 0xFD };
            SendCommand(Ant1checked, Ant1checked.Length);
        }

        private void radioButtonAntenna2_Click(object sender, RoutedEventArgs e)
        {
            if (!connectedState) return; 
            byte[] Ant2checked = { 0xFE, 0xFE, 0x5A, 0xE0, 0x12, 0x01, 0xFD };
            SendCommand(Ant2checked, Ant2checked.Length);
        }

        private void radioButton1Hz_Click(object sender, RoutedEventArgs e)
        {
            // Each step value is the Hz added per knob sector; radioButton1mHz sets one million.
            StepFrequency = 1;
        }

        private void radioButton10Hz_Click(object sender, RoutedEventArgs e)
        {
            StepFrequency = 10;
        }

        private void radioButton100Hz_Click(object sender, RoutedEventArgs e)
        {
            StepFrequency = 100;
        }

        private void radioButton1kHz_Click(object sender, RoutedEventArgs e)
        {
            StepFrequency = 1000;
        }

        private void radioButton1mHz_Click(object sender, RoutedEventArgs e)
        {
            StepFrequency = 1000000;
        }

        private void ReadingFrequency()
        {
            if (!connectedState) return;
            // Each Reading method sends a query frame with only a command byte, plus a sub-byte
            // where one is needed, and no data. The reply comes back through
            // SerialPort_DataReceived under the same command byte: 0x03 is decoded as a frequency
            // and 0x04 as a mode.
            byte[] frequency = { 0xFE, 0xFE, 0x5A, 0xE0, 0x3, 0xFD };
            SendCommand(frequency, frequency.Length);
        }

        private void ReadingMode()
        {
            if (!connectedState) return;
            byte[] Mode = { 0xFE, 0xFE, 0x5A, 0xE0, 0x4, 0xFD };
            SendCommand(Mode, Mode.Length);
        }

        private void ReadingAttenuator()
        {
            if (!connectedState) return;
            byte[] Att = { 0xFE, 0xFE, 0x5A, 0xE0, 0x11, 0xFD };
            SendCommand(Att, Att.Length);
        }

        private void ReadingNoiseBlanker()
        {
            if (!connectedState) return;
            byte[] NB = { 0xFE, 0xFE, 0x5A, 0xE0, 0x16, 0x22, 0xFD };
            SendCommand(NB, NB.Length);
        }

        private void ReadingAGC()
        {
            if (!connectedState) return;
            byte[] AGCreading = { 0xFE, 0xFE, 0x5A, 0xE0, 0x16, 0x12, 0xFD }; 
            SendCommand(AGCreading, AGCreading.Length);
        }

        private void ReadingAF()
        {
            if (!connectedState) return;
            byte[] AF = { 0xFE, 0xFE, 0x5A, 0xE0, 0x14, 0x01, 0xFD };
            SendCommand(AF, AF.Length);
        }

        private void ReadingRF()
        {
            if (!connectedState) return;
            byte[] RF = { 0xFE, 0xFE, 0x5A, 0xE0, 0x14, 0x02, 0xFD };
            SendCommand(RF, RF.Length);
        }

        private void ReadingSQL()
        {
            if (!connectedState) return;
            byte[] SQL = { 0xFE, 0xFE, 0x5A, 0xE0, 0x14, 0x03, 0xFD };
            SendCommand(SQL, SQL.Length);
        }

        private void ReadingPBT455()
        {
            if (!connectedState) return;
            byte[] PBT455 = { 0xFE, 0xFE, 0x5A, 0xE0, 0x14, 0x07, 0xFD };
            SendCommand(PBT455, PBT455.Length);
        }

        private void ReadingPBT9()
        {
            if (!connectedState) return;
            byte[] PBT9 = { 0xFE, 0xFE, 0x5A, 0xE0, 0x14, 0x08, 0xFD };
            SendCommand(PBT9, PBT9.Length);
        }

        private void ReadingAntenna()
        {
            if (!connectedState) return;
            byte[] Antenna = { 0xFE, 0xFE, 0x5A, 0xE0, 0x12, 0xFD };
            SendCommand(Antenna, Antenna.Length);
        }

        /// <summary>
        /// Установка RF, SQL, AF, PBT455, PBT9
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void sliderPreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            if (!connectedState) return; 

            // The slider's Tag picks the level sub-command: "1" AF, "2" RF, "3" SQL, and "7" and
            // "8" for slider455kHz and slider9mHz. The level is sent on mouse release, not while
            // dragging.
            string input = (string)((FrameworkElement)sender).Tag;
            byte subCommand = 0;
            byte level = 0;

            switch (input)
            {
                // The cast to byte drops any fraction of the slider value, so 45.7 sends 45.
                case "1": subCommand = 1; level = (byte)sliderAF.Value;
                    break;
                case "2": subCommand = 2; level = (byte)sliderRF.Value;
                    break;
                case "3": subCommand = 3; level = (byte)sliderSQL.Value;
                    break;
                case "7": subCommand = 7; level = (byte)slider455kHz.Value;
                    break;
                case "8": subCommand = 8; level = (byte)slider9mHz.Value;
                    break;
            }

            byte[] Command;
            // Levels above 99 are split into a hundreds byte and a remainder byte as plain decimal
            // values, making a nine-byte frame: 255 sends 2 and 55, and 180 sends 1 and 80. Levels
            // up to 99 go in one byte. The level reply case joins the same split.
            if (level > 99)
            {
                Command = new byte[] { 0xFE, 0xFE, 0x5A, 0xE0, 0x14, 0x00, 0x00, 0x00, 0xFD };
                Command[5] = subCommand;
                Command[6] = (byte)(level / 100);
                Command[7] = (byte)(level % 100);

            }
            else
            {
                Command = new byte[] { 0xFE, 0xFE, 0x5A, 0xE0, 0x14, 0x00, 0x00, 0xFD };
                Command[5] = subCommand;
                Command[6] = level;
            }
            SendCommand(Command, Command.Length); 
        }

        private void buttonOptions_Click(object sender, RoutedEventArgs e)
        {
            // Port settings can be changed only while disconnected. The dialog opens modally,
            // offset from this window, and the title is rebuilt from the settings after it closes.
            if (connectedState) return; 
            windowComPort = new WindowComPort();
            windowComPort.Left = Left + 50;
            windowComPort.Top = Top + 100;
            windowComPort.ShowDialog();
            Title = "ICOM IC-R75  " + Properties.Settings.Default.ComPort + " " + Properties.Settings.Default.Baudrate.ToString();
        }

        private void textBoxFrequency_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            TextBox txt = sender as TextBox; 
            // The keypad dialog opens modally beside the frequency box and is given the box and
            // this window.
            Keypad keypad1 = new Keypad(txt, this);
            keypad1.Left = this.Left + 157;
            keypad1.Top = this.Top + 120; 
            bool? dialogResult;
            dialogResult = keypad1.ShowDialog();
            // The typed value, less its dots, becomes Frequency when it is a whole number of Hz
            // within the limits; anything else leaves the display and Frequency as they were.
            int typed;
            // NumberStyles.None rejects signs, spaces and any separator other than the removed
            // dots, so "07.125.000" becomes 7,125,000, while "7,125,000" is refused.
            if (dialogResult == true && Int32.TryParse(keypad1.Result.Replace(".", ""), NumberStyles.None, CultureInfo.InvariantCulture, out typed)
                && typed >= 30000 && typed <= 60000000)
            {
                Frequency = typed;
                SetFrequency();
            }
        }
    }
}
