/*
 * Runs a maintenance page for testing a heater at 65 or 90 degrees and a cooler, through Modbus
 * channel 0. The operator picks a mode with one of three buttons, which recolors the buttons and
 * enables Start. Start writes a setpoint where needed and switches the chosen output on. Done, or
 * leaving the page, switches both outputs off. A background thread started in the constructor
 * polls the shared temperature readings about once a second while the page is loaded and passes
 * them to the UI thread, where the value shown follows the selected mode.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace PCRPrepare.Maintain
{
    /// <summary>
    /// HeaterTestPage.xaml 的交互逻辑
    /// </summary>
    public partial class HeaterTestPage : Page
    {
        /// <summary>
        /// The selected test stays None until a mode button is clicked, and the display shows
        /// dashes while it is None.
        /// </summary>
        enum TestTempMode
        {
            None,
            Cooler,     // 降温 
            Heater65,   // 加热到65 
            Heater90    // 加热到90
        }

        /// <summary>
        /// The polling thread is created and started once per page instance and is never stopped;
        /// it idles while m_isContinue is false.
        /// </summary>
        System.Threading.Thread m_KeepCommunicate;

        /// <summary>
        /// Has the same signature as UpdateTempDataToUI, so that method can call itself again
        /// through the dispatcher.
        /// </summary>
        private delegate void TempChangeInvoker( double heater, double coller );

        /// <summary>
        /// The light brush is the unselected button background and the text color on the selected
        /// button.
        /// </summary>
        System.Windows.Media.SolidColorBrush M_BRUSH_SELECT_FORGROUND = (SolidColorBrush)new BrushConverter().ConvertFrom( "#FFEDF1F7" );
        /// <summary>
        /// The dark brush is the selected button background and the text color on unselected
        /// buttons; UpdateButton swaps the two brushes per mode.
        /// </summary>
        System.Windows.Media.SolidColorBrush M_BRUSH_SELECT_BACKGOUND = (SolidColorBrush)new BrushConverter().ConvertFrom( "#FF6182BC" );

        TestTempMode m_TestMode = TestTempMode.None;

        public HeaterTestPage()
        {
            InitializeComponent();

            m_KeepCommunicate = new System.Threading.Thread( ReadTemperature );
            m_KeepCommunicate.IsBackground = true;
            m_KeepCommunicate.Start();
        }

        /// <summary>
        /// Page_Loaded sets this and Page_Unloaded clears it; the polling thread checks it on each
        /// pass of its loop.
        /// </summary>
        bool m_isContinue = false;

        private void ReadTemperature()
        {
            // Loops for the life of the process; because it is a background thread, it does not
            // keep the application alive.
            while ( true )
            {
                if( m_isContinue == false )
                {
                    // wait.
                    System.Threading.Thread.Sleep( 100 );
                }
                else
                {
                    // Sleeping before the read puts the first update about one second after
                    // loading, and later ones about a second apart plus the UI dispatch time.
                    System.Threading.Thread.Sleep( 1000 );

                    double heatervalue = ProcessMonitor.HeaterTemp;
                    double cooler = BZoneProcessMonitor.CoolerTemp;
                    // Both readings are taken on every pass whatever the mode; UpdateTempDataToUI
                    // picks which one to show.
                    UpdateTempDataToUI( heatervalue , cooler );
                }
            }
        }

        private void btnBackToSetting_Click( object sender, RoutedEventArgs e )
        {
            ScreenManager.ToMaintain();
        }

        private void btnNext_Click( object sender, RoutedEventArgs e )
        {
            CanvasBeforeRunHint.Visibility = Visibility.Hidden;
        }

        private void btnHeaterTest_MouseEnter( object sender, MouseEventArgs e )
        {
            // The selected button keeps its dark background, so hover handling is skipped for it;
            // the 90 and cooler handlers follow the same pattern.
            if( m_TestMode == TestTempMode.Heater65 )
            {
                return;
            }
            else
            {
                btnHeaterTest.Background = System.Windows.Media.Brushes.LightBlue;
            }
        }

        private void btnHeaterTest_MouseLeave( object sender, MouseEventArgs e )
        {
            if( m_TestMode == TestTempMode.Heater65 )
            {
                return;
            }
            else
            {
                // Restores the unselected light brush, not whatever background the button had
                // before the hover.
                btnHeaterTest.Background = M_BRUSH_SELECT_FORGROUND;
            }
        }

        private void btnHeaterTest90_MouseEnter( object sender, MouseEventArgs e )
        {
            if( m_TestMode == TestTempMode.Heater90 )
            {
                return;
            }
            else
            {
                btnHeaterTest90.Background = System.Windows.Media.Brushes.LightBlue;
            }
        }

        private void btnHeaterTest90_MouseLeave( object sender, MouseEventArgs e )
        {
            if( m_TestMode == TestTempMode.Heater90 )
            {
                return;
            }
            else
            {
                btnHeaterTest90.Background = M_BRUSH_SELECT_FORGROUND;
            }
        }

        private void btnCoolerTest_MouseEnter( object sender, MouseEventArgs e )
        {
            if( m_TestMode == TestTempMode.Cooler )
            {
                return;
            }
            else
            {
                btnCoolerTest.Background = System.Windows.Media.Brushes.LightBlue;
            }
        }

        private void btnCoolerTest_MouseLeave( object sender, MouseEventArgs e )
        {
            if( m_TestMode == TestTempMode.Cooler )
            {
                return;
            }
            else
            {
                btnCoolerTest.Background = M_BRUSH_SELECT_FORGROUND;
            }
        }

        private void UpdateButton( TestTempMode testTempMode )
        {
            // There is no case for None, so calling this with None leaves every control unchanged.
            switch( testTempMode )
            {
                case TestTempMode.Heater65:
                    btnHeaterTest.Background = M_BRUSH_SELECT_BACKGOUND;
                    HeaterC.Foreground = M_BRUSH_SELECT_FORGROUND;
                    HeaterShowDevider.Fill = M_BRUSH_SELECT_FORGROUND;
                    HeaterF.Foreground = M_BRUSH_SELECT_FORGROUND;

                    btnHeaterTest90.Background = M_BRUSH_SELECT_FORGROUND;
                    HeaterC90.Foreground = M_BRUSH_SELECT_BACKGOUND;
                    HeaterShowDevider90.Fill = M_BRUSH_SELECT_BACKGOUND;
                    HeaterF90.Foreground = M_BRUSH_SELECT_BACKGOUND;

                    btnCoolerTest.Background = M_BRUSH_SELECT_FORGROUND;
                    CoolerC.Foreground = M_BRUSH_SELECT_BACKGOUND;
                    CoolerShowDevider.Fill = M_BRUSH_SELECT_BACKGOUND;
                    CoolerF.Foreground = M_BRUSH_SELECT_BACKGOUND;
                    break;

                case TestTempMode.Heater90:
                    btnHeaterTest.Background = M_BRUSH_SELECT_FORGROUND;
                    HeaterC.Foreground = M_BRUSH_SELECT_BACKGOUND;
                    HeaterShowDevider.Fill = M_BRUSH_SELECT_BACKGOUND;
                    HeaterF.Foreground = M_BRUSH_SELECT_BACKGOUND;

                    btnHeaterTest90.Background = M_BRUSH_SELECT_BACKGOUND;
                    HeaterC90.Foreground = M_BRUSH_SELECT_FORGROUND;
                    HeaterShowDevider90.Fill = M_BRUSH_SELECT_FORGROUND;
                    HeaterF90.Foreground = M_BRUSH_SELECT_FORGROUND;

                    btnCoolerTest.Background = M_BRUSH_SELECT_FORGROUND;
                    CoolerC.Foreground = M_BRUSH_SELECT_BACKGOUND;
                    CoolerShowDevider.Fill = M_BRUSH_SELECT_BACKGOUND;
                    CoolerF.Foreground = M_BRUSH_SELECT_BACKGOUND;
                    break;

                case TestTempMode.Cooler:
                    btnHeaterTest.Background = M_BRUSH_SELECT_FORGROUND;
                    HeaterC.Foreground = M_BRUSH_SELECT_BACKGOUND;
                    HeaterShowDevider.Fill = M_BRUSH_SELECT_BACKGOUND;
                    HeaterF.Foreground = M_BRUSH_SELECT_BACKGOUND;

                    btnHeaterTest90.Background = M_BRUSH_SELECT_FORGROUND;
                    HeaterC90.Foreground = M_BRUSH_SELECT_BACKGOUND;
                    HeaterShowDevider90.Fill = M_BRUSH_SELECT_BACKGOUND;
                    HeaterF90.Foreground = M_BRUSH_SELECT_BACKGOUND;

                    btnCoolerTest.Background = M_BRUSH_SELECT_BACKGOUND;
                    CoolerC.Foreground = M_BRUSH_SELECT_FORGROUND;
                    CoolerShowDevider.Fill = M_BRUSH_SELECT_FORGROUND;
                    CoolerF.Foreground = M_BRUSH_SELECT_FORGROUND;
                    break;
            }
        }

        private void btnHeaterTest_Click( object sender, RoutedEventArgs e )
        {
            // The colors are applied before the mode is stored; from the next mouse event on, the
            // hover handlers see the new mode and leave this button's selected color alone.
            UpdateButton( TestTempMode.Heater65 );
            m_TestMode = TestTempMode.Heater65;
            btnStart.IsEnabled = true;
        }

        private void btnHeaterTest90_Click( object sender, RoutedEventArgs e )
        {
            UpdateButton( TestTempMode.Heater90 );
            m_TestMode = TestTempMode.Heater90;
            btnStart.IsEnabled = true;
        }

        private void CoolerTest_Click( object sender, RoutedEventArgs e )
        {
            UpdateButton( TestTempMode.Cooler );
            m_TestMode = TestTempMode.Cooler;
            btnStart.IsEnabled = true;
        }

        private void UpdateTempDataToUI( double HeaterValue, double CoolerValue )
        {
            if( this.Dispatcher.CheckAccess() == false )
            {
                // Invoke blocks the polling thread until the UI thread has run the update, so
                // readings do not queue up faster than the UI handles them.
                this.Dispatcher.Invoke( new TempChangeInvoker( this.UpdateTempDataToUI ), HeaterValue, CoolerValue );
            }
            else
            {
                string heater_c = HeaterValue.ToString( "0.0" ) + "ºC";
                // Fahrenheit is C × 9/5 + 32, formatted to one decimal: 65.0 gives 149.0ºF, and
                // 4.0 gives 39.2ºF.
                string heater_f = (HeaterValue * 9.0 / 5.0 + 32.0).ToString( "0.0" ) + "ºF";

                string cooler_c = CoolerValue.ToString( "0.0" ) + "ºC";
                string cooler_f = (CoolerValue * 9.0 / 5.0 + 32.0).ToString( "0.0" ) + "ºF";

                // Both heater modes show the heater reading, and cooler mode shows the cooler
                // reading.
                if( m_TestMode == TestTempMode.Heater65 ||
                    m_TestMode == TestTempMode.Heater90 )
                {
                    TempMonitorC.Content = heater_c;
                    TempMonitorF.Content = heater_f;
                }
                else if( m_TestMode == TestTempMode.Cooler )
                {
                    TempMonitorC.Content = cooler_c;
                    TempMonitorF.Content = cooler_f;
                }
                else
                {
                    TempMonitorC.Content = "-";
                    TempMonitorF.Content = "-";
                }
            }
        }

        private void Page_Loaded( object sender, RoutedEventArgs e )
        {
            // Resumes polling; the thread itself has been running since construction.
            m_isContinue = true;
        }

        private void Page_Unloaded( object sender, RoutedEventArgs e )
        {
            // Stops polling first, then hides the monitor and switches both outputs off, whichever
            // mode was started.
            m_isContinue = false;

            CanvasHeaterMonotor.Visibility = Visibility.Hidden;

            // turn off signal
            PLCCommunicateTool.CommunicateBase mm = MODBUSTest.ModbusManager.modbusChannels[0];
            mm.WriteMValue( 75, false );    // heater off
            mm.WriteMValue( 412, false ); // cooler off
        }

        private void btnDone_Click( object sender, RoutedEventArgs e )
        {
            // Does the same shutdown as Page_Unloaded but keeps polling and the selected mode, so
            // Start can be pressed again.
            CanvasHeaterMonotor.Visibility = Visibility.Hidden;

            // turn off signal
            PLCCommunicateTool.CommunicateBase mm = MODBUSTest.ModbusManager.modbusChannels[0];
            mm.WriteMValue( 75, false );    // heater off
            mm.WriteMValue( 412, false ); // cooler off
        }

        private void btnStart_Click( object sender, RoutedEventArgs e )
        {
            // The monitor is shown even when m_TestMode is None; in that case no switch case runs
            // and nothing is written.
            CanvasHeaterMonotor.Visibility = Visibility.Visible;

            // 選擇溫度
            int newvalue = 0;

            switch( m_TestMode )
            {
                case TestTempMode.Heater65:
                    lblMode.Content = "Heating...";
                    // The setpoint is the target scaled by the shared coefficients, in tenths, and
                    // the int cast truncates it toward zero: with TempCoeA 1.0 and TempCoeB 0.5,
                    // (65 + 0.5) × 10 = 655.
                    newvalue = (int)((65.0 * ProcessMonitor.TempCoeA + ProcessMonitor.TempCoeB) * 10.0);
                    // The setpoint is written before the heater is switched on.
                    MODBUSTest.ModbusManager.modbusChannels[0].WriteDValue( 47, newvalue );

                    // 開啟 heater
                    MODBUSTest.ModbusManager.modbusChannels[0].WriteMValue( 75, true ); // heater on

                    break;

                case TestTempMode.Heater90:
                    lblMode.Content = "Heating...";
                    // Uses the same formula with 90: with TempCoeA 1.0 and TempCoeB 0.5, it gives
                    // 905.
                    newvalue = (int)((90.0 * ProcessMonitor.TempCoeA + ProcessMonitor.TempCoeB) * 10.0);
                    MODBUSTest.ModbusManager.modbusChannels[0].WriteDValue( 47, newvalue );

                    // 開啟 heater
                    MODBUSTest.ModbusManager.modbusChannels[0].WriteMValue( 75, true ); // heater on
                    break;

                case TestTempMode.Cooler:
                    // Cooling writes no setpoint; it only switches the cooler output on.
                    lblMode.Content = "Cooling...";
                    // 開啟 cooler
                    MODBUSTest.ModbusManager.modbusChannels[0].WriteMValue( 412, true );  // cooler on
                    break;
            }
        }
    }
}
