/*
 * Drives a maintenance page that moves individual motors and runs axis tests over the first MODBUS
 * channel. A background thread started in the constructor polls position flags once a second while
 * the page is loaded. It turns them into Position values for the divider and the prevent-drop
 * mechanism and hands them to the UI thread, which colours the buttons and stores the values. The
 * axis-test buttons start only when both stored positions are Home and the flag at address 0 is
 * set. They then build a command list, send it to ProcessMonitor (A zone) or BZoneProcessMonitor
 * (B zone) and start it. Each monitor's MaintainTestFinished event swaps the testing overlay for
 * the finished one, and Pause, Continue and Abort act on whichever monitor is busy or paused.
 */
using System.Collections.Generic;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
namespace PCRPrepare.Maintain
{
    public partial class MotorTest : Page
    {      
        /// <summary>
        /// Polling thread that runs for the life of the process. It is a background thread, so it
        /// does not keep the process alive, and it never exits on its own; m_isTimerOn only makes
        /// it skip reads.
        /// </summary>
        Thread m_KeepCommunicate = null;
        /// <summary>
        /// Decoded position of a mechanism. None means no position flag was read as set. Home is
        /// shown on the Center buttons.
        /// </summary>
        private enum Position
        { 
            None=0,
            Left=1,
            Right=2,
            Home=3
        }
        /// <summary>
        /// Last polled positions, written only on the UI thread by UpdateMachnicalPosition. Both
        /// start at None, the enum default, so tests are refused until the first poll has reported
        /// Home for both.
        /// </summary>
        private Position m_DeviderPosition;
        private Position m_PreventDropPosition;
        /// <summary>
        /// Set by Loaded and cleared by Unloaded on the UI thread, and read by the polling thread
        /// to decide whether to touch the MODBUS channel.
        /// </summary>
        private bool m_isTimerOn = false;
        /// <summary>
        /// True from the moment a test run is started until a finished event is handled. Finished
        /// events that arrive while it is false are ignored.
        /// </summary>
        private bool m_isTesting = false;
        public MotorTest()
        {
            InitializeComponent();
            Loaded += MotorTest_Loaded;
            Unloaded += MotorTest_Unloaded;
            // These subscriptions are never removed, so the handlers must tolerate being raised
            // while this page is not shown.
            ProcessMonitor.MaintainTestFinished += ProcessMonitor_MaintainTestFinished;
            BZoneProcessMonitor.MaintainTestFinished += BZoneProcessMonitor_MaintainTestFinished;            

            // Started last, after the event wiring, so the first poll happens about one second
            // after construction.
            m_KeepCommunicate = new Thread(KeepCommunicate);
            m_KeepCommunicate.IsBackground = true;
            m_KeepCommunicate.Start();
        }

        /// <summary>
        /// Delegate type for re-invoking the B-zone finished handler on the UI thread.
        /// </summary>
        private delegate void BZoneFinishedInvoker();

        /// <summary>
        /// May be raised from a non-UI thread. It re-enters itself through Dispatcher.Invoke, which
        /// blocks the raising thread until the UI work is done. It then swaps the overlays only
        /// when the page is loaded and a test was started here.
        /// </summary>
        private void BZoneProcessMonitor_MaintainTestFinished()
        {
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.Invoke(new BZoneFinishedInvoker(BZoneProcessMonitor_MaintainTestFinished));
                return;
            }
            // Calls made while the page is not loaded do nothing, so leaving the page does not
            // change its overlays.
            if(!IsLoaded)
            {
                return;
            }
            if(!m_isTesting)
            {
                return;
            }
            if(m_isTesting)
            {
                m_isTesting = false;

                // Hides both the testing and the aborting overlays, so a finish that follows an
                // abort also clears the aborting overlay.
                CanvasMotorTesting.Visibility = Visibility.Hidden;
                CanvasMotorFinished.Visibility = Visibility.Visible;
                CanvasAborting.Visibility = Visibility.Hidden;
            }
        }
         /// <summary>
         /// Delegate type for re-invoking the A-zone finished handler on the UI thread.
         /// </summary>
         private delegate void FinishedInvoker();
        /// <summary>
        /// A-zone counterpart of BZoneProcessMonitor_MaintainTestFinished, with the same thread
        /// marshalling, guards and overlay changes.
        /// </summary>
        private void ProcessMonitor_MaintainTestFinished()
        {
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.Invoke(new FinishedInvoker(ProcessMonitor_MaintainTestFinished));
                return;
            }
            if (!IsLoaded)
            {
                return;
            }
            if (!m_isTesting)
            {
                return;
            }
            if (m_isTesting)
            {
                m_isTesting = false;

                CanvasMotorTesting.Visibility = Visibility.Hidden;
                CanvasMotorFinished.Visibility = Visibility.Visible;
                CanvasAborting.Visibility = Visibility.Hidden;
            }            
        }
        /// <summary>
        /// Polling loop. Each second it reads the divider's three flags and the prevent-drop
        /// mechanism's six flags, builds one Position for each, and pushes both to the UI.
        /// </summary>
        private void KeepCommunicate()
        {
            while (true)
            {
                
                // The sleep comes before the m_isTimerOn check, so a page that has just loaded
                // waits up to one second before its first read.
                Thread.Sleep(1000);
               
                if (!m_isTimerOn)
                    continue;
                
                Position deviderPosition = Position.None;
                Position preventDropPosition = Position.None;
                // Each ReadMValue call reads one value and takes element 0 of the result.
                bool isDeviderAtHomePosition = MODBUSTest.ModbusManager.modbusChannels[0].ReadMValue(7027, 1)[0];
                bool isDeviderAtLeftPosition = MODBUSTest.ModbusManager.modbusChannels[0].ReadMValue(7025, 1)[0];
                bool isDeviderAtRightPosition = MODBUSTest.ModbusManager.modbusChannels[0].ReadMValue(7026, 1)[0];
                // Later checks overwrite earlier ones, so when several flags are set the priority
                // is Right, then Left, then Home. For example, with both the home and left flags
                // true the result is Left. With no flags set it stays None.
                if (isDeviderAtHomePosition)
                {
                    deviderPosition = Position.Home;
                }
                if (isDeviderAtLeftPosition)
                {
                    deviderPosition = Position.Left;
                }
                if (isDeviderAtRightPosition)
                {
                    deviderPosition = Position.Right;
                }

                // Each prevent-drop position needs two flags set together. For example, 7032 true
                // and 7035 false gives no Home, and the position stays None unless a Left or Right
                // pair is fully set.
                bool isPreventDropAtHomePosition = MODBUSTest.ModbusManager.modbusChannels[0].ReadMValue(7032, 1)[0] && MODBUSTest.ModbusManager.modbusChannels[0].ReadMValue(7035, 1)[0];
                bool isPreventDropAtLeftPosition = MODBUSTest.ModbusManager.modbusChannels[0].ReadMValue(7030, 1)[0] && MODBUSTest.ModbusManager.modbusChannels[0].ReadMValue(7033, 1)[0];
                bool isPreventDropAtRightPosition = MODBUSTest.ModbusManager.modbusChannels[0].ReadMValue(7031, 1)[0] && MODBUSTest.ModbusManager.modbusChannels[0].ReadMValue(7034, 1)[0];
                
                // Same last-wins priority as the divider: Right over Left over Home.
                if (isPreventDropAtHomePosition)
                {
                    preventDropPosition = Position.Home;
                }
                if (isPreventDropAtLeftPosition)
                {
                    preventDropPosition = Position.Left;
                }
                if (isPreventDropAtRightPosition)
                {
                    preventDropPosition = Position.Right;
                }
                UpdateMachnicalPosition(deviderPosition, preventDropPosition);
            }
        }
        /// <summary>
        /// Delegate type matching UpdateMachnicalPosition, used to marshal the polled values to the
        /// UI thread.
        /// </summary>
        private delegate void UpdateMachnicalPositionInvoker(Position deviderPosition, Position preventDropPosition);
        private void UpdateMachnicalPosition(Position deviderPosition,Position preventDropPosition)
        {
            // Dispatcher.Invoke is synchronous, so the polling thread waits for the UI update
            // before it sleeps again.
            if(!Dispatcher.CheckAccess())
            {
                Dispatcher.Invoke(new UpdateMachnicalPositionInvoker(UpdateMachnicalPosition) , new object[] { deviderPosition, preventDropPosition });
                return;
            }

            // Stores the positions that isDeviderAndPreventDropOK checks before any axis test.
            m_PreventDropPosition = preventDropPosition;
            m_DeviderPosition = deviderPosition;
            // Exactly one of the three divider buttons turns LightBlue for Left, Home (Center) or
            // Right, and all three turn White for None.
            switch (deviderPosition)
            { 
                case Position.None:
                    btnDeviderLeft.Background = System.Windows.Media.Brushes.White;
                    btnDeviderCenter.Background = System.Windows.Media.Brushes.White;
                    btnDeviderRight.Background = System.Windows.Media.Brushes.White;
                    break;
                case Position.Left:
                    btnDeviderLeft.Background = System.Windows.Media.Brushes.LightBlue;
                    btnDeviderCenter.Background = System.Windows.Media.Brushes.White;
                    btnDeviderRight.Background = System.Windows.Media.Brushes.White;
                    break;
                case Position.Home:
                    btnDeviderLeft.Background = System.Windows.Media.Brushes.White;
                    btnDeviderCenter.Background = System.Windows.Media.Brushes.LightBlue;
                    btnDeviderRight.Background = System.Windows.Media.Brushes.White;
                    break;
                case Position.Right:
                    btnDeviderLeft.Background = System.Windows.Media.Brushes.White;
                    btnDeviderCenter.Background = System.Windows.Media.Brushes.White;
                    btnDeviderRight.Background = System.Windows.Media.Brushes.LightBlue;
                    break;
            }
            // Same scheme for the prevent-drop buttons.
            switch (preventDropPosition)
            { 
                case Position.None:
                    BtnPreventLeft.Background = System.Windows.Media.Brushes.White;
                    BtnPreventCenter.Background = System.Windows.Media.Brushes.White;
                    BtnPreventRight.Background = System.Windows.Media.Brushes.White;
                    break;
                case Position.Left:
                    BtnPreventLeft.Background = System.Windows.Media.Brushes.LightBlue;
                    BtnPreventCenter.Background = System.Windows.Media.Brushes.White;
                    BtnPreventRight.Background = System.Windows.Media.Brushes.White;
                    break;
                case Position.Home:
                    BtnPreventLeft.Background = System.Windows.Media.Brushes.White;
                    BtnPreventCenter.Background = System.Windows.Media.Brushes.LightBlue;
                    BtnPreventRight.Background = System.Windows.Media.Brushes.White;
                    break;
                case Position.Right:
                    BtnPreventLeft.Background = System.Windows.Media.Brushes.White;
                    BtnPreventCenter.Background = System.Windows.Media.Brushes.White;
                    BtnPreventRight.Background = System.Windows.Media.Brushes.LightBlue;
                    break;
            }
        }
        void MotorTest_Unloaded(object sender, RoutedEventArgs e)
        {
            // Clears the value at 79 that Loaded set, and the polling thread stops reading from
            // its next pass.
            MODBUSTest.ModbusManager.modbusChannels[0].WriteMValue(79, false);
            m_isTimerOn = false;
        }
        void MotorTest_Loaded(object sender, RoutedEventArgs e)
        {
            // Sets the value at 79 and enables polling for as long as the page stays loaded.
            MODBUSTest.ModbusManager.modbusChannels[0].WriteMValue(79 , true);
            m_isTimerOn = true;
        }

        /// <summary>
        /// Hides the testing, finished and pause overlays before navigating, so they are not left
        /// showing when the page is visited again.
        /// </summary>
        private void btnBackToMaintain_Click(object sender, RoutedEventArgs e)
        {
            CanvasMotorTesting.Visibility = Visibility.Hidden;
            CanvasMotorFinished.Visibility = Visibility.Hidden;
            CanvasPause.Visibility = Visibility.Hidden;
            ScreenManager.ToMaintain();
        }

        /// <summary>
        /// Each divider and prevent-drop button only writes true to its own address on the channel.
        /// The resulting position shows up through polling, not through this handler.
        /// </summary>
        private void btnDeviderLeft_Click(object sender, RoutedEventArgs e)
        {
            MODBUSTest.ModbusManager.modbusChannels[0].WriteMValue(407, true);
        }

        private void btnDeviderRight_Click(object sender, RoutedEventArgs e)
        {
            MODBUSTest.ModbusManager.modbusChannels[0].WriteMValue(408, true);
        }

        private void btnDeviderCenter_Click(object sender, RoutedEventArgs e)
        {
            MODBUSTest.ModbusManager.modbusChannels[0].WriteMValue(406, true);
        }

        private void BtnPreventLeft_Click(object sender, RoutedEventArgs e)
        {
            MODBUSTest.ModbusManager.modbusChannels[0].WriteMValue(410, true);
        }

        private void BtnPreventRight_Click(object sender, RoutedEventArgs e)
        {
            MODBUSTest.ModbusManager.modbusChannels[0].WriteMValue(411, true);
        }

        private void BtnPreventCenter_Click(object sender, RoutedEventArgs e)
        {
            MODBUSTest.ModbusManager.modbusChannels[0].WriteMValue(409, true);
        }
        /// <summary>
        /// Fills the testing label, for example "Testing X Axis" for "X", and shows the testing
        /// overlay.
        /// </summary>
        private void ShowRunAxisHint(string szAxisName)
        {
            lblTestingAxis.Content = "Testing " +szAxisName+ " Axis";
            CanvasMotorTesting.Visibility = Visibility.Visible;
        }
        /// <summary>
        /// True only when both last-polled positions are Home. None, Left or Right on either
        /// mechanism refuses the test.
        /// </summary>
        private bool isDeviderAndPreventDropOK()
        {
            if(m_DeviderPosition != Position.Home || m_PreventDropPosition != Position.Home)
            {
                return false;
            }
        
            return true;
        }
        /// <summary>
        /// Starts an A-zone test. The command list begins with a FunctionDevider("Divider_Right")
        /// entry followed by the functions read from the named file under Maintainance\MotorTest.
        /// It is converted to int arrays and sent through ProcessMonitor.
        /// </summary>
        private void MoveAxisTest(string szFileName, string szAxisName)
        {
            if(!isDeviderAndPreventDropOK())
            {
                MessageBox.Show("Move Prevent Drop and Devider to home position");
                return;
            }
            // The flag at address 0 must be set. Otherwise the user gets a message and nothing is
            // sent.
            if(!MODBUSTest.ModbusManager.modbusChannels[0].ReadMValue(0, 1)[0])
            {
                MessageBox.Show("Waiting for Axis Initial finished");
                return;
            }
             List<FunctionBase> functionforMoveAxisTest = new List<FunctionBase>();
             functionforMoveAxisTest.Add(new FunctionDevider("Divider_Right"));
             functionforMoveAxisTest.AddRange(FunctionProcessor.GetBaseFunctionFromFile("Maintainance\\MotorTest\\" + szFileName, null, null));
             List<int[]> allCmdList = FunctionProcessor.ConvertListFunciotnBaseToIntArray(functionforMoveAxisTest);
            
            // The commands are sent before RunMaintain, and m_isTesting is set only after the hint
            // is shown. A finished event handled before that point is ignored.
            ProcessMonitor.SendCmdCodeToPLC(allCmdList);
            ProcessMonitor.RunMaintain();
            ShowRunAxisHint(szAxisName);
            m_isTesting = true;
        }
        /// <summary>
        /// B-zone counterpart of MoveAxisTest. The caller supplies the whole function list, and it
        /// goes to BZoneProcessMonitor instead of ProcessMonitor.
        /// </summary>
        private void MoveBAxisTest(List<FunctionBase> functionforMoveXAxis, string szAxisName)
        {
            if(!isDeviderAndPreventDropOK())
            {
                MessageBox.Show("Move Prevent Drop and Devider to home position");
                return;
            }
             if(!MODBUSTest.ModbusManager.modbusChannels[0].ReadMValue(0, 1)[0])
             {
                 MessageBox.Show("Waiting for Axis Initial finished");
                 return;
             }
            List<int[]> allCmdList = FunctionProcessor.ConvertListFunciotnBaseToIntArray(functionforMoveXAxis);
            BZoneProcessMonitor.SendCmdCodeToPLC(allCmdList);
            BZoneProcessMonitor.RunMaintain();
            ShowRunAxisHint(szAxisName);
            m_isTesting = true;
        }
        private void btnAZoneXAxis_Click(object sender, RoutedEventArgs e)
        {
            MoveAxisTest("AZoneXAxis.rsp", "X");
        }

        private void btnAZoneYAxis_Click(object sender, RoutedEventArgs e)
        {
            MoveAxisTest("AZoneYAxis.rsp", "Y");
        }

        private void btnAZoneVAxis_Click(object sender, RoutedEventArgs e)
        {
            MoveAxisTest("AZoneVAxis.rsp", "V");
        }
        private void btnAZoneCAxis_Click(object sender, RoutedEventArgs e)
        {
            MoveAxisTest("AZoneCAxis.rsp", "C");
        }
        /// <summary>
        /// Unlike the axis tests, the M-axis buttons check only the address-0 flag and not the
        /// divider and prevent-drop positions. They write directly to the channel without a command
        /// list.
        /// </summary>
        private void btnAZoneMAxis_Click(object sender, RoutedEventArgs e)
        {
            if(!MODBUSTest.ModbusManager.modbusChannels[0].ReadMValue(0, 1)[0])
            {
                MessageBox.Show("Waiting for Axis Initial finished");
                return;
            }
            // The up and down buttons differ only in the address written: 404 here, 405 for down.
            MODBUSTest.ModbusManager.modbusChannels[0].WriteMValue(404, true);
        }
        private void btnAZoneMAxisDown_Click(object sender, RoutedEventArgs e)
        {
            if (!MODBUSTest.ModbusManager.modbusChannels[0].ReadMValue(0, 1)[0])
            {
                MessageBox.Show("Waiting for Axis Initial finished");
                return;
            }
            MODBUSTest.ModbusManager.modbusChannels[0].WriteMValue(405, true);
        }
        private void btnAZoneAllAxis_Click(object sender, RoutedEventArgs e)
        {
            MoveAxisTest("AZoneAllAxis.rsp", "All");
        }

        /// <summary>
        /// Writes the same address, 77, as the B-zone initial button, so both buttons have the same
        /// effect from this page.
        /// </summary>
        private void btnAZoneAllAxisInitial_Click(object sender, RoutedEventArgs e)
        {
            MODBUSTest.ModbusManager.modbusChannels[0].WriteMValue(77, true);
        }

        /// <summary>
        /// Builds the B-zone X test list in this order: a FunctionDevider("Divider_Left") entry; X
        /// moves to 0 and 200 with second argument 150 in Mechanical mode; a
        /// FunctionIF("MOTOR_TEST", "1") and FunctionGoto("0") pair; a FunctionIF("END", ""); and a
        /// final X move to 0.
        /// </summary>
        private void btnBZoneXAxis_Click(object sender, RoutedEventArgs e)
        {
            List<FunctionBase> functionforMoveXAxis = new List<FunctionBase>();
            functionforMoveXAxis.Add(new FunctionDevider("Divider_Left"));
            functionforMoveXAxis.Add(new FunctionMoveX(0, 150, FunctionBase.MoveMode.Mechanical));
            functionforMoveXAxis.Add(new FunctionMoveX(200, 150, FunctionBase.MoveMode.Mechanical));
            functionforMoveXAxis.Add(new FunctionIF("MOTOR_TEST", "1"));
            functionforMoveXAxis.Add(new FunctionGoto("0"));
            functionforMoveXAxis.Add(new FunctionIF("END", ""));
            functionforMoveXAxis.Add(new FunctionMoveX(0, 150, FunctionBase.MoveMode.Mechanical));
            MoveBAxisTest(functionforMoveXAxis, "X");
        }

        /// <summary>
        /// Same layout as the X test, using Y moves to 0 and 75 with second argument 50.
        /// </summary>
        private void btnBZoneYAxis_Click(object sender, RoutedEventArgs e)
        {
            List<FunctionBase> functionforMoveXAxis = new List<FunctionBase>();
            functionforMoveXAxis.Add(new FunctionDevider("Divider_Left"));
            functionforMoveXAxis.Add(new FunctionMoveY(0, 50, FunctionBase.MoveMode.Mechanical));
            functionforMoveXAxis.Add(new FunctionMoveY(75, 50, FunctionBase.MoveMode.Mechanical));
            functionforMoveXAxis.Add(new FunctionIF("MOTOR_TEST", "1"));
            functionforMoveXAxis.Add(new FunctionGoto("0"));
            functionforMoveXAxis.Add(new FunctionIF("END", ""));
            functionforMoveXAxis.Add(new FunctionMoveY(0, 50, FunctionBase.MoveMode.Mechanical));
            MoveBAxisTest(functionforMoveXAxis, "Y");
        }

        /// <summary>
        /// Same layout, using FunctionMoveV to 0 and 19200 with second argument 7680 and no move
        /// mode.
        /// </summary>
        private void btnBZoneVAxis_Click(object sender, RoutedEventArgs e)
        {
            List<FunctionBase> functionforMoveXAxis = new List<FunctionBase>();
            functionforMoveXAxis.Add(new FunctionDevider("Divider_Left"));
            functionforMoveXAxis.Add(new FunctionMoveV(0, 7680));
            functionforMoveXAxis.Add(new FunctionMoveV(19200, 7680));
            functionforMoveXAxis.Add(new FunctionIF("MOTOR_TEST", "1"));
            functionforMoveXAxis.Add(new FunctionGoto("0"));
            functionforMoveXAxis.Add(new FunctionIF("END", ""));
            functionforMoveXAxis.Add(new FunctionMoveV(0, 7680));

            MoveBAxisTest(functionforMoveXAxis, "V");
        }

        /// <summary>
        /// Same layout, using C moves to 0 and 530 with second argument 150.
        /// </summary>
        private void btnBZoneCAxis_Click(object sender, RoutedEventArgs e)
        {
            List<FunctionBase> functionforMoveXAxis = new List<FunctionBase>();
            functionforMoveXAxis.Add(new FunctionDevider("Divider_Left"));
            functionforMoveXAxis.Add(new FunctionMoveC(0, 150, FunctionBase.MoveMode.Mechanical));
            functionforMoveXAxis.Add(new FunctionMoveC(530, 150, FunctionBase.MoveMode.Mechanical));
            functionforMoveXAxis.Add(new FunctionIF("MOTOR_TEST", "1"));
            functionforMoveXAxis.Add(new FunctionGoto("0"));
            functionforMoveXAxis.Add(new FunctionIF("END", ""));
            functionforMoveXAxis.Add(new FunctionMoveC(0, 150, FunctionBase.MoveMode.Mechanical));
            MoveBAxisTest(functionforMoveXAxis, "C");
        }

        /// <summary>
        /// Runs out-and-back moves for X, C, V and Y in turn before the MOTOR_TEST/Goto/END
        /// entries. After those entries it adds final moves to 0 for Y, X and C but not V.
        /// </summary>
        private void btnBZoneAllAxis_Click(object sender, RoutedEventArgs e)
        {
            List<FunctionBase> functionforMoveXAxis = new List<FunctionBase>();
            functionforMoveXAxis.Add(new FunctionDevider("Divider_Left"));
            functionforMoveXAxis.Add(new FunctionMoveX(0, 150, FunctionBase.MoveMode.Mechanical));
            functionforMoveXAxis.Add(new FunctionMoveX(200, 150, FunctionBase.MoveMode.Mechanical));
            functionforMoveXAxis.Add(new FunctionMoveX(0, 150, FunctionBase.MoveMode.Mechanical));
            functionforMoveXAxis.Add(new FunctionMoveC(0, 150, FunctionBase.MoveMode.Mechanical));
            functionforMoveXAxis.Add(new FunctionMoveC(530, 150, FunctionBase.MoveMode.Mechanical));
            functionforMoveXAxis.Add(new FunctionMoveC(0, 150, FunctionBase.MoveMode.Mechanical));
            functionforMoveXAxis.Add(new FunctionMoveV(0, 7680));
            functionforMoveXAxis.Add(new FunctionMoveV(19200, 7680));
            functionforMoveXAxis.Add(new FunctionMoveV(0, 7680));
            functionforMoveXAxis.Add(new FunctionMoveY(0, 50, FunctionBase.MoveMode.Mechanical));
            functionforMoveXAxis.Add(new FunctionMoveY(75, 50, FunctionBase.MoveMode.Mechanical));
            functionforMoveXAxis.Add(new FunctionMoveY(0, 50, FunctionBase.MoveMode.Mechanical));
            functionforMoveXAxis.Add(new FunctionIF("MOTOR_TEST", "1"));
            functionforMoveXAxis.Add(new FunctionGoto("0"));
            functionforMoveXAxis.Add(new FunctionIF("END", ""));
            functionforMoveXAxis.Add(new FunctionMoveY(0, 50, FunctionBase.MoveMode.Mechanical));
            functionforMoveXAxis.Add(new FunctionMoveX(0, 150, FunctionBase.MoveMode.Mechanical));
            functionforMoveXAxis.Add(new FunctionMoveC(0, 150, FunctionBase.MoveMode.Mechanical));
            MoveBAxisTest(functionforMoveXAxis, "All");
        }

        private void btnBZoneAllAxisInitial_Click(object sender, RoutedEventArgs e)
        {
            MODBUSTest.ModbusManager.modbusChannels[0].WriteMValue(77, true);
        }

        private void btnTest_Click(object sender, RoutedEventArgs e)
        {

        }

        private void btnTest_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            ProcessMonitor_MaintainTestFinished();
        }

        /// <summary>
        /// Resumes only the monitors that report isPause and then hides the pause overlay. It hides
        /// the overlay even when neither monitor was paused.
        /// </summary>
        private void btnContinue_Click(object sender, RoutedEventArgs e)
        {
            if (ProcessMonitor.isPause)
            {               
                ProcessMonitor.Continue();
            }
            if (BZoneProcessMonitor.isPause)
            {
                BZoneProcessMonitor.Continue();
            }
            CanvasPause.Visibility = Visibility.Hidden;
        }

        private void btnAbort_Click(object sender, RoutedEventArgs e)
        {
            CanvasPause.Visibility = Visibility.Hidden;

            // Each zone's run, if busy, is aborted and then resumed. This overlay is reached only
            // through Pause, which paused any busy monitor.
            if (ProcessMonitor.isBusy)
            {
                ProcessMonitor.AbortMotorTest();
                ProcessMonitor.Continue();
            }
            if (BZoneProcessMonitor.isBusy)
            {
                BZoneProcessMonitor.AbortMotorTest();
                BZoneProcessMonitor.Continue();               
            }
            // The aborting overlay stays visible until a MaintainTestFinished handler hides it,
            // and those handlers act only while m_isTesting is true.
            CanvasAborting.Visibility = Visibility.Visible;
                            
        }

        /// <summary>
        /// Pauses only busy monitors but always shows the pause overlay, which holds the Continue
        /// and Abort buttons.
        /// </summary>
        private void BtnPause_Click(object sender, RoutedEventArgs e)
        {
            if (ProcessMonitor.isBusy)
            {
                ProcessMonitor.Pause();               
            }
            if (BZoneProcessMonitor.isBusy)
            {
                BZoneProcessMonitor.Pause();
            }
            CanvasPause.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Clears isRunFinished on both monitors and hides the finished, testing and pause
        /// overlays, returning the page to its idle view.
        /// </summary>
        private void btnBackToMotorTest_Click(object sender, RoutedEventArgs e)
        {
            ProcessMonitor.isRunFinished = false;
            BZoneProcessMonitor.isRunFinished = false;
            CanvasMotorFinished.Visibility = Visibility.Hidden;
            CanvasMotorTesting.Visibility = Visibility.Hidden;
            CanvasPause.Visibility = Visibility.Hidden;

        }
    }
}
