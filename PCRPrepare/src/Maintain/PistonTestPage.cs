/*
 * Drives a maintenance page that runs a piston test in one of four modes, W1 to W4. Each run loads
 * a command script, converts it to integer arrays and sends it through ProcessMonitor to the PLC.
 * The user picks a mode, confirms a preparation hint and then starts a move. Each completion
 * reported by ProcessMonitor.MaintainTestFinished advances a per-mode step state machine held in
 * the step flags and m_isAllFinished. W1 and W4 take two runs (test position, then initial
 * position), while W2 and W3 take three, with a Next button between their first and second runs;
 * pause, continue and abort act on the running sequence.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace PCRPrepare.Maintain
{
    /// <summary>
    /// Interaction logic for PistonTestPage.xaml
    /// </summary>
    public partial class PistonTestPage : Page
    {
        /// <summary>
        /// Mode chosen by the W buttons. It decides which scripts are loaded and which branch the
        /// finished handler takes. It starts as None, which matches no script case.
        /// </summary>
        private PistonMode m_pistonMode = PistonMode.None;
        private bool m_isMotorMoving = false;
        /// <summary>
        /// Each step flag is set when the matching run of its mode reports completion. It is
        /// cleared when the mode's sequence is restarted by btnContinueToTest_Click, completes, or
        /// is aborted. W1 and W4 use one flag; W2 and W3 use two.
        /// </summary>
        private bool m_isW1_1StepFinished = false;
        private bool m_isW2_1StepFinished = false;
        private bool m_isW2_2StepFinished = false;
        private bool m_isW3_1StepFinished = false;
        private bool m_isW3_2StepFinished = false;
        private bool m_isW4_1StepFinished = false;
        /// <summary>
        /// Set by the finished handler once the final return run of the current mode completes;
        /// btnDone_Click then only closes the canvases instead of sending another script.
        /// </summary>
        private bool m_isAllFinished = false;
        /// <summary>
        /// Paired brushes: an unselected button uses the first as background while its label uses
        /// the second as foreground, and the selected button swaps them (see
        /// SwitchPoistonButtonHighLight).
        /// </summary>
        private SolidColorBrush M_BRUSH_SELECT_FORGROUND = (SolidColorBrush)new BrushConverter().ConvertFrom("#FFEDF1F7");
        private SolidColorBrush M_BRUSH_SELECT_BACKGOUND = (SolidColorBrush)new BrushConverter().ConvertFrom("#FF6182BC");

        public PistonTestPage()
        {
            InitializeComponent();
            // The two handlers subscribed here check Dispatcher.CheckAccess and IsLoaded, so they
            // work whether the event is raised on the UI thread or another, and whether or not the
            // page is loaded.
            ProcessMonitor.MaintainTestFinished += ProcessMonitor_MaintainTestFinished;
            ProcessMonitor.AbortingFinished += ProcessMonitor_AbortingFinished;
            this.Loaded += PistonTestPage_Loaded;
            this.Unloaded += PistonTestPage_Unloaded;
        }

        delegate void AbortingFinishedInvoker();
        /// <summary>
        /// Resets every step flag, m_isAllFinished and m_isExcute so the next run starts from step
        /// one, then hides the aborting canvas if the page is loaded. When called off the UI thread
        /// it re-invokes itself synchronously through the Dispatcher and does the work there.
        /// </summary>
        private void ProcessMonitor_AbortingFinished()
        {
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.Invoke(new AbortingFinishedInvoker(ProcessMonitor_AbortingFinished));
            }
            else
            {
                m_isW1_1StepFinished = false;
                m_isW2_1StepFinished = false;
                m_isW2_2StepFinished = false;
                m_isW3_1StepFinished = false;
                m_isW3_2StepFinished = false;
                m_isW4_1StepFinished = false;
                m_isAllFinished = false;
                m_isExcute = false;
                if (this.IsLoaded)
                {
                    CanvasAborting.Visibility = Visibility.Hidden;
                }
            }
        }

        /// <summary>
        /// Clears M value 79 on the first Modbus channel, the counterpart of the write in
        /// PistonTestPage_Loaded, so that value is true only while the page is loaded.
        /// </summary>
        private void PistonTestPage_Unloaded(object sender, RoutedEventArgs e)
        {
            MODBUSTest.ModbusManager.modbusChannels[0].WriteMValue(79, false);
        }

        private void PistonTestPage_Loaded(object sender, RoutedEventArgs e)
        {
            MODBUSTest.ModbusManager.modbusChannels[0].WriteMValue(79, true);
        }



        private void btnBackToSetting_Click(object sender, RoutedEventArgs e)
        {
            ScreenManager.ToMaintain();
        }
        /// <summary>
        /// Selects W1: highlights its button and label and shows the W1Test image resource; the W2
        /// to W4 click handlers below do the same for their own modes.
        /// </summary>
        private void btnW1_Click(object sender, RoutedEventArgs e)
        {
            SwitchPoistonButtonHighLight(PistonMode.W1);
            ImagePistonTest.Source = this.FindResource("W1Test") as ImageSource;
        }

        /// <summary>
        /// Hover highlight for an unselected button; the selected button returns early so its
        /// selection colour is kept, and MouseLeave likewise restores only the unselected
        /// background.
        /// </summary>
        private void btnW1_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (m_pistonMode == PistonMode.W1)
            {
                return;
            }
            btnW1.Background = Brushes.LightBlue;
        }

        private void btnW1_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (m_pistonMode == PistonMode.W1)
            {
                return;
            }
            btnW1.Background = M_BRUSH_SELECT_FORGROUND;
        }

        private void btnW2_Click(object sender, RoutedEventArgs e)
        {
            SwitchPoistonButtonHighLight(PistonMode.W2);
            ImagePistonTest.Source = this.FindResource("W2Test") as ImageSource;
        }

        private void btnW2_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (m_pistonMode == PistonMode.W2)
            {
                return;
            }
            btnW2.Background = Brushes.LightBlue;
        }

        private void btnW2_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (m_pistonMode == PistonMode.W2)
            {
                return;
            }
            btnW2.Background = M_BRUSH_SELECT_FORGROUND;
        }

        private void btnW3_Click(object sender, RoutedEventArgs e)
        {
            SwitchPoistonButtonHighLight(PistonMode.W3);
            ImagePistonTest.Source = this.FindResource("W3Test") as ImageSource;
        }

        private void btnW3_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (m_pistonMode == PistonMode.W3)
            {
                return;
            }
            btnW3.Background = Brushes.LightBlue;
        }

        private void btnW3_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (m_pistonMode == PistonMode.W3)
            {
                return;
            }
            btnW3.Background = M_BRUSH_SELECT_FORGROUND;
        }

        private void btnW4_Click(object sender, RoutedEventArgs e)
        {
            SwitchPoistonButtonHighLight(PistonMode.W4);
            ImagePistonTest.Source = this.FindResource("W4Test") as ImageSource;
        }

        private void btnW4_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (m_pistonMode == PistonMode.W4)
            {
                return;
            }
            btnW4.Background = Brushes.LightBlue;
        }

        private void btnW4_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (m_pistonMode == PistonMode.W4)
            {
                return;
            }
            btnW4.Background = M_BRUSH_SELECT_FORGROUND;
        }

        /// <summary>
        /// Stores the mode and recolours all four buttons and labels in one pass, so at most one
        /// pair shows the selected colours. For example, for W3, btnW3 gets the selected background
        /// and lblW3 the light foreground, while the other three pairs get the reverse; for None no
        /// pair is selected.
        /// </summary>
        private void SwitchPoistonButtonHighLight(PistonMode pistonMode)
        {
            m_pistonMode = pistonMode;
            btnW1.Background = pistonMode == PistonMode.W1 ? M_BRUSH_SELECT_BACKGOUND : M_BRUSH_SELECT_FORGROUND;
            btnW2.Background = pistonMode == PistonMode.W2 ? M_BRUSH_SELECT_BACKGOUND : M_BRUSH_SELECT_FORGROUND;
            btnW3.Background = pistonMode == PistonMode.W3 ? M_BRUSH_SELECT_BACKGOUND : M_BRUSH_SELECT_FORGROUND;
            btnW4.Background = pistonMode == PistonMode.W4 ? M_BRUSH_SELECT_BACKGOUND : M_BRUSH_SELECT_FORGROUND;
            lblW1.Foreground = pistonMode == PistonMode.W1 ? M_BRUSH_SELECT_FORGROUND : M_BRUSH_SELECT_BACKGOUND;
            lblW2.Foreground = pistonMode == PistonMode.W2 ? M_BRUSH_SELECT_FORGROUND : M_BRUSH_SELECT_BACKGOUND;
            lblW3.Foreground = pistonMode == PistonMode.W3 ? M_BRUSH_SELECT_FORGROUND : M_BRUSH_SELECT_BACKGOUND;
            lblW4.Foreground = pistonMode == PistonMode.W4 ? M_BRUSH_SELECT_FORGROUND : M_BRUSH_SELECT_BACKGOUND;
        }

        /// <summary>
        /// Closes the preparation hint without starting a run.
        /// </summary>
        private void btnBackToPistonSetting_Click(object sender, RoutedEventArgs e)
        {
            CanvasBeforeRunHint.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Starts the first run of the selected mode. It builds a right divider followed by the
        /// mode's "-1" script, converts the list to int arrays, sends it to the PLC and starts it
        /// with RunMaintain. With mode None no case matches and only the divider is sent.
        /// </summary>
        private void btnRunPiston_Click(object sender, RoutedEventArgs e)
        {
            //Move Motor
            List<FunctionBase> cmdPairBase = new List<FunctionBase>();
            cmdPairBase.Add(new FunctionDevider("Divider_Right"));
            switch (m_pistonMode)
            {
                case PistonMode.W1:
                    cmdPairBase.AddRange(FunctionProcessor.GetBaseFunctionFromFile(@"Maintainance\PistonTest\W1-1.rsp", null, null));
                    break;
                case PistonMode.W2:
                    cmdPairBase.AddRange(FunctionProcessor.GetBaseFunctionFromFile(@"Maintainance\PistonTest\W2-1.rsp", null, null));
                    break;
                case PistonMode.W3:
                    cmdPairBase.AddRange(FunctionProcessor.GetBaseFunctionFromFile(@"Maintainance\PistonTest\W3-1.rsp", null, null));
                    break;
                case PistonMode.W4:
                    cmdPairBase.AddRange(FunctionProcessor.GetBaseFunctionFromFile(@"Maintainance\PistonTest\W4-1.rsp", null, null));
                    break;
            }

            List<int[]> cmdPair = FunctionProcessor.ConvertListFunciotnBaseToIntArray(cmdPairBase);

            ProcessMonitor.SendCmdCodeToPLC(cmdPair);
            ProcessMonitor.RunMaintain();
            lblMotorTest.Content = "Moving to piston test position";
            // ShowMotorMoving sets m_isExcute, which the finished handler requires before it will
            // act on the completion of this run.
            ShowMotorMoving();
        }

        /// <summary>
        /// True from the moment a run is started until its completion is handled or an abort
        /// finishes; the finished handler ignores events while it is false.
        /// </summary>
        private bool m_isExcute = false;

        /// <summary>
        /// Marks a run as pending and swaps the finished canvas for the moving canvas.
        /// </summary>
        private void ShowMotorMoving()
        {
            m_isExcute = true;
            CanvasRunFinished.Visibility = Visibility.Hidden;
            CanvasExcuteMovingMotor.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Prepares a fresh sequence for the selected mode. It clears m_isAllFinished and that
        /// mode's step flags, fills the hint labels with mode-specific tip, well and tube names,
        /// and then shows the hint canvas.
        /// </summary>
        private void btnContinueToTest_Click(object sender, RoutedEventArgs e)
        {
            m_isAllFinished = false;
            switch (m_pistonMode)
            {
                case PistonMode.W1:
                    m_isW1_1StepFinished = false;
                    lblTipName.Content = "FS Tip";
                    lblPistonSelect.Content = "W1";
                    lblWName.Content = "W1";
                    lblTubeName.Content = "Elution Tube";
                    lblAnotherWName.Content = "W2";
                    break;
                case PistonMode.W2:
                    m_isW2_1StepFinished = false;
                    m_isW2_2StepFinished = false;
                    lblTipName.Content = "Tip Holder Set";
                    lblPistonSelect.Content = "W2";
                    lblWName.Content = "W2";
                    lblTubeName.Content = "Sample Tube";
                    lblAnotherWName.Content = "W1";
                    break;
                case PistonMode.W3:
                    m_isW3_1StepFinished = false;
                    m_isW3_2StepFinished = false;
                    lblTipName.Content = "Tip Holder Set";
                    lblPistonSelect.Content = "W3";
                    lblWName.Content = "W3";
                    lblTubeName.Content = "Sample Tube";
                    lblAnotherWName.Content = "W1";
                    break;
                case PistonMode.W4:
                    m_isW4_1StepFinished = false;
                    lblTipName.Content = "200μl SP Tip";
                    lblPistonSelect.Content = "W4";
                    lblWName.Content = "W4";
                    lblTubeName.Content = "Sample Tube";
                    lblAnotherWName.Content = "W1";
                    break;
            }
            CanvasBeforeRunHint.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Pauses the running sequence and swaps the moving canvas for the pause canvas;
        /// btnContinue_Click reverses both.
        /// </summary>
        private void btnRunPause_Click(object sender, RoutedEventArgs e)
        {
            ProcessMonitor.Pause();
            CanvasExcuteMovingMotor.Visibility = Visibility.Hidden;
            CanvasPause.Visibility = Visibility.Visible;
        }

        private void btnContinue_Click(object sender, RoutedEventArgs e)
        {
            ProcessMonitor.Continue();
            CanvasExcuteMovingMotor.Visibility = Visibility.Visible;
            CanvasPause.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Writes M value 56 on the first channel and sends the Abort.rsp script. Abort() then sets
        /// ProcessMonitor.isAborting and writes M value 55. The aborting canvas stays visible until
        /// ProcessMonitor_AbortingFinished hides it.
        /// </summary>
        private void btnAbort_Click(object sender, RoutedEventArgs e)
        {
            MODBUSTest.ModbusManager.modbusChannels[0].WriteMValue(56, true);
            MODBUSTest.ModbusManager.modbusChannels[0].WriteMValue(56, true);

            List<FunctionBase> cmdPairBase = FunctionProcessor.GetBaseFunctionFromFile(@"Abort\Abort.rsp", null, null);
            List<int[]> cmdPair = FunctionProcessor.ConvertListFunciotnBaseToIntArray(cmdPairBase);
            ProcessMonitor.SendCmdCodeToPLC(cmdPair);
            Abort();
            CanvasExcuteMovingMotor.Visibility = Visibility.Hidden;
            CanvasPause.Visibility = Visibility.Hidden;
            CanvasAborting.Visibility = Visibility.Visible;
        }

        void Abort()
        {
            ProcessMonitor.isAborting = true;
            MODBUSTest.ModbusManager.modbusChannels[0].WriteMValue(55, true);
        }

        /// <summary>
        /// Calls the finished handler directly as if a run had completed; it has an effect only
        /// while m_isExcute is true.
        /// </summary>
        private void btnTest_Click(object sender, RoutedEventArgs e)
        {
            ProcessMonitor_MaintainTestFinished();
        }

        private void btnTest_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
        }

        private void btnTest_PreviewMouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
        }

        /// <summary>
        /// If the whole sequence is done, this only hides the hint, moving and finished canvases.
        /// Otherwise it sends the mode's return script (W1-2, W2-3, W3-3 or W4-2) after a right
        /// divider and labels the move as going to the initial position. The completion of that run
        /// is the one that sets m_isAllFinished; for W2 and W3 this return is the third run, after
        /// the second run started by btnW23Next_Click.
        /// </summary>
        private void btnDone_Click(object sender, RoutedEventArgs e)
        {
            List<FunctionBase> cmdPairBase = new List<FunctionBase>();
            if (m_isAllFinished)
            {
                m_isAllFinished = false;
                CanvasBeforeRunHint.Visibility = Visibility.Hidden;
                CanvasExcuteMovingMotor.Visibility = Visibility.Hidden;
                CanvasRunFinished.Visibility = Visibility.Hidden;
            }
            else
            {
                cmdPairBase.Add(new FunctionDevider("Divider_Right"));
                switch (m_pistonMode)
                {
                    case PistonMode.W1:
                        cmdPairBase.AddRange(FunctionProcessor.GetBaseFunctionFromFile(@"Maintainance\PistonTest\W1-2.rsp", null, null));
                        break;
                    case PistonMode.W2:
                        cmdPairBase.AddRange(FunctionProcessor.GetBaseFunctionFromFile(@"Maintainance\PistonTest\W2-3.rsp", null, null));
                        break;
                    case PistonMode.W3:
                        cmdPairBase.AddRange(FunctionProcessor.GetBaseFunctionFromFile(@"Maintainance\PistonTest\W3-3.rsp", null, null));
                        break;
                    case PistonMode.W4:
                        cmdPairBase.AddRange(FunctionProcessor.GetBaseFunctionFromFile(@"Maintainance\PistonTest\W4-2.rsp", null, null));
                        break;
                }

                List<int[]> cmdPair = FunctionProcessor.ConvertListFunciotnBaseToIntArray(cmdPairBase);

                ProcessMonitor.SendCmdCodeToPLC(cmdPair);
                ProcessMonitor.RunMaintain();
                lblMotorTest.Content = "Moving to initial position";
                ShowMotorMoving();
            }
        }

        delegate void FinishedInvoker();
        /// <summary>
        /// Advances the per-mode state machine each time a run started by this page completes. The
        /// m_isExcute guard drops events when no run is pending. Off the UI thread the method
        /// re-invokes itself through the Dispatcher, where the guard is checked again. Clearing
        /// m_isExcute first means a further event for the same run is ignored.
        /// </summary>
        private void ProcessMonitor_MaintainTestFinished()
        {
            if (!m_isExcute)
            {
                return;
            }
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.Invoke(new FinishedInvoker(ProcessMonitor_MaintainTestFinished));
            }
            else
            {
                m_isExcute = false;
                // ProcessMonitor.isRunFinished is reset only while this page is loaded; the canvas
                // updates below run either way.
                if (this.IsLoaded)
                {
                    ProcessMonitor.isRunFinished = false;
                }
                CanvasBeforeRunHint.Visibility = Visibility.Hidden;
                CanvasExcuteMovingMotor.Visibility = Visibility.Hidden;
                lblFinishedPiston.Content = m_pistonMode.ToString();
                switch (m_pistonMode)
                {
                    // W1 and W4 have two runs. On the first completion the flag is false, so it is
                    // set and the finished canvas is shown. The completion of the return run from
                    // btnDone_Click finds the flag true, sets m_isAllFinished and hides the
                    // canvas.
                    case PistonMode.W1:
                        if (m_isW1_1StepFinished)
                        {
                            m_isAllFinished = true;
                            CanvasRunFinished.Visibility = Visibility.Hidden;
                        }
                        else
                        {
                            m_isW1_1StepFinished = true;
                            CanvasRunFinished.Visibility = Visibility.Visible;
                        }
                        CanvasW23Sequence.Visibility = Visibility.Hidden;
                        btnW23Next.Visibility = Visibility.Hidden;
                        lblRunFinishedWarning.Content = "Ensure liquid level\nis even";
                        // The resource key is the mode name plus "Finshed", so W1 loads
                        // "W1Finshed".
                        RunFinishedImage.Source = this.FindResource(m_pistonMode.ToString() + "Finshed") as ImageSource;
                        break;
                    case PistonMode.W4:
                        if (m_isW4_1StepFinished)
                        {
                            m_isAllFinished = true;
                            CanvasRunFinished.Visibility = Visibility.Hidden;
                        }
                        else
                        {
                            m_isW4_1StepFinished = true;
                            CanvasRunFinished.Visibility = Visibility.Visible;
                        }
                        CanvasW23Sequence.Visibility = Visibility.Hidden;
                        btnW23Next.Visibility = Visibility.Hidden;
                        lblRunFinishedWarning.Content = "Ensure liquid level\nis even";
                        RunFinishedImage.Source = this.FindResource(m_pistonMode.ToString() + "Finshed") as ImageSource;
                        break;
                    // W2 and W3 have three runs, tracked by two flags. With both false, the first
                    // run is done: the canvas shows "1/2" and the Next button. With only the first
                    // set, the second run from btnW23Next_Click is done: the canvas shows "2/2"
                    // and Next is hidden. With both set, the return run is done: both flags are
                    // cleared and m_isAllFinished is set.
                    case PistonMode.W2:
                        CanvasW23Sequence.Visibility = Visibility.Visible;
                        if (m_isW2_1StepFinished && m_isW2_2StepFinished)
                        {
                            m_isW2_1StepFinished = false;
                            m_isW2_2StepFinished = false;
                            m_isAllFinished = true;
                            CanvasRunFinished.Visibility = Visibility.Hidden;
                        }
                        else if (m_isW2_1StepFinished && !m_isW2_2StepFinished)
                        {
                            m_isW2_2StepFinished = true;
                            btnW23Next.Visibility = Visibility.Hidden;
                            lblW23RunSequence.Content = "2/2";
                            lblRunFinishedWarning.Content = "Ensure liquid level\nis even";
                            RunFinishedImage.Source = this.FindResource("W22Finshed") as ImageSource;
                            CanvasRunFinished.Visibility = Visibility.Visible;
                        }
                        else
                        {
                            m_isW2_1StepFinished = true;
                            btnW23Next.Visibility = Visibility.Visible;
                            lblW23RunSequence.Content = "1/2";
                            lblRunFinishedWarning.Content = "Ensure tip holder\nremains in the well";
                            RunFinishedImage.Source = this.FindResource("W21Finshed") as ImageSource;
                            CanvasRunFinished.Visibility = Visibility.Visible;
                        }
                        break;
                    // Same three-step sequence as W2, using the W3 flags and the W31Finshed and
                    // W32Finshed images.
                    case PistonMode.W3:
                        CanvasW23Sequence.Visibility = Visibility.Visible;
                        if (m_isW3_1StepFinished && m_isW3_2StepFinished)
                        {
                            m_isW3_1StepFinished = false;
                            m_isW3_2StepFinished = false;
                            m_isAllFinished = true;
                            CanvasRunFinished.Visibility = Visibility.Hidden;
                        }
                        else if (m_isW3_1StepFinished && !m_isW3_2StepFinished)
                        {
                            m_isW3_2StepFinished = true;
                            btnW23Next.Visibility = Visibility.Hidden;
                            lblW23RunSequence.Content = "2/2";
                            lblRunFinishedWarning.Content = "Ensure liquid level\nis even";
                            RunFinishedImage.Source = this.FindResource("W32Finshed") as ImageSource;
                            CanvasRunFinished.Visibility = Visibility.Visible;
                        }
                        else
                        {
                            m_isW3_1StepFinished = true;
                            btnW23Next.Visibility = Visibility.Visible;
                            lblW23RunSequence.Content = "1/2";
                            lblRunFinishedWarning.Content = "Ensure tip holder\nremains in the well";
                            RunFinishedImage.Source = this.FindResource("W31Finshed") as ImageSource;
                            CanvasRunFinished.Visibility = Visibility.Visible;
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Starts the second run of W2 or W3 with its "-2" script after a right divider; for W1 or
        /// W4 only the divider is sent. The finished handler shows this button only between the
        /// first and second W2 or W3 runs.
        /// </summary>
        private void btnW23Next_Click(object sender, RoutedEventArgs e)
        {
            List<FunctionBase> cmdPairBase = new List<FunctionBase>();
            cmdPairBase.Add(new FunctionDevider("Divider_Right"));
            if (m_pistonMode == PistonMode.W2)
            {
                cmdPairBase.AddRange(FunctionProcessor.GetBaseFunctionFromFile(@"Maintainance\PistonTest\W2-2.rsp", null, null));
            }
            if (m_pistonMode == PistonMode.W3)
            {
                cmdPairBase.AddRange(FunctionProcessor.GetBaseFunctionFromFile(@"Maintainance\PistonTest\W3-2.rsp", null, null));
            }

            List<int[]> cmdPair = FunctionProcessor.ConvertListFunciotnBaseToIntArray(cmdPairBase);

            ProcessMonitor.SendCmdCodeToPLC(cmdPair);
            ProcessMonitor.RunMaintain();
            lblMotorTest.Content = "Moving to piston test position";
            ShowMotorMoving();
        }

        /// <summary>
        /// Shares the pause behaviour of the main pause button.
        /// </summary>
        private void btnW23Pause_Click(object sender, RoutedEventArgs e)
        {
            btnRunPause_Click(sender, e);
        }

        private void btnTest_PreviewMouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // Moving the mouse over the test button also calls the finished handler, under the
            // same m_isExcute guard as btnTest_Click.
            ProcessMonitor_MaintainTestFinished();
        }

        /// <summary>
        /// None is 0, the default value before any mode is chosen. The finished handler uses the
        /// mode's ToString for the finished label and for the W1 and W4 image resource keys.
        /// </summary>
        private enum PistonMode
        {
            W1 = 1,
            W2 = 2,
            W3 = 3,
            W4 = 4,
            None=0,
        }
    }
}
