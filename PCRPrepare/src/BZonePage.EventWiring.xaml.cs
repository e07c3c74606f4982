/*
 * Subscribes the page's named controls to their handler methods, grouped by the page's regions:
 * sample and tube types, serial dilution, premix kits, the four reaction assays, the deck layout,
 * execution steps and the pre-run report. Many controls share one handler, so those handlers can
 * tell their controls apart only through the sender argument. A change to a shared handler
 * therefore affects every control wired to it here. None of these handlers can fire until
 * ConnectLayoutEvents has run.
 */
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace PCRPrepare
{
    public partial class BZonePage : Page
    {
        #region ################################### eventHandlers ###################################

        /// <summary>
        /// Subscribes every control's events to the page's handlers. Each += adds another
        /// subscription, so this must run only once per page instance, or every handler would fire
        /// twice. It also dereferences nearly every named control of BZonePage.xaml, so it runs right
        /// after InitializeComponent, which assigns them.
        /// </summary>
        void ConnectLayoutEvents()
        {
            // WPF raises Loaded each time the page enters the visual tree, so Page_Loaded can run
            // more than once per page instance even though it is subscribed only once.
            Loaded += Page_Loaded;
            // MouseUp is a bubbling routed event, so Page_MouseUp also receives releases over any
            // child element, including the deck canvases below, unless an earlier handler sets
            // e.Handled.
            MouseUp += Page_MouseUp;

            // The same handler is wired to btnExcuteBZone_Debug at the end of the method, so both
            // buttons run one code path.
            btnExcuteBZone.Click += btnExcuteBZone_Click;
            // SelectionChanged bubbles in WPF, so selection changes from any ComboBox, DataGrid or
            // list nested inside this tab control also reach
            // TabGroupBZoneSettings_SelectionChanged, unless the handler checks the event's source
            // or those events are marked handled.
            tabGroupBZoneSettings.SelectionChanged += TabGroupBZoneSettings_SelectionChanged;

            #region ########## Samples and Sample Tube ##########
            // The standard tube pair uses two different handlers, btnStandardTubeTypeShow_Click
            // and btnStandardubeType_Click. The negative, positive, sample and NTC pairs below
            // each route both of their buttons to one shared handler.
            btnStandardTubeTypeShow.Click += btnStandardTubeTypeShow_Click;
            btnStandardTubeType.Click += btnStandardubeType_Click;
            btnNegativeTubeTypeShow.Click += btnNegativeTubeType_Click;
            btnNegativeTubeType.Click += btnNegativeTubeType_Click;
            btnPositiveTubeTypeShow.Click += btnPositiveTubeType_Click;
            btnPositiveTubeType.Click += btnPositiveTubeType_Click;
            btnSampleTubeTypeShow.Click += btnSampleTubeType_Click;
            // Like any Loaded handler, dgv_Sample_Loaded runs again whenever the grid re-enters
            // the visual tree, for example when a tab control swaps its content back in, so any
            // setup it does repeats.
            dgv_Sample.Loaded += dgv_Sample_Loaded;
            // All six count selectors (samples, NTC, repeat times, positive controls, standards,
            // negative controls) funnel into cbx_Sample_SelectionChanged, so changing any single
            // count runs the same handler.
            cbx_SampleNumber.SelectionChanged += cbx_Sample_SelectionChanged;
            cbx_NTCNumber.SelectionChanged += cbx_Sample_SelectionChanged;
            cbx_RepeatTimes.SelectionChanged += cbx_Sample_SelectionChanged;
            cbx_PositiveControlNumber.SelectionChanged += cbx_Sample_SelectionChanged;
            cbx_StandardNumber.SelectionChanged += cbx_Sample_SelectionChanged;
            cbx_NegativeControlNumber.SelectionChanged += cbx_Sample_SelectionChanged;
            // btnSampleTubeType_Click is also wired to the two dilution sample-tube buttons in the
            // Serial Samples region, and btnNTCTubeType_Click to the two water-tube buttons there,
            // so editing either handler changes behaviour in both regions.
            btnSampleTubeType.Click += btnSampleTubeType_Click;
            btnNTCTubeTypeShow.Click += btnNTCTubeType_Click;
            btnNTCTubeType.Click += btnNTCTubeType_Click;
            #endregion

            #region ########## Serial Samples ##########
            // CellEditEnding fires before the edited value is committed to the row's bound item,
            // so reading the item inside dgv_SerialSample_CellEditEnding still gives the old
            // value. It fires on cancel too, and e.EditAction tells a commit from a cancel.
            dgv_SerialSample.CellEditEnding += dgv_SerialSample_CellEditEnding;
            cbx_SerialSampleCount.SelectionChanged += cbx_SerialSampleCount_SelectionChanged;
            cbx_SerialRepeatTimes.SelectionChanged += cbx_SerialRepeatTimes_SelectionChanged;
            // Each dilution factor has its own handler.
            btnDiluteTo2x.Click += btnDiluteTo2x_Click;
            btnDiluteTo4x.Click += btnDiluteTo4x_Click;
            btnDiluteTo10x.Click += btnDiluteTo10x_Click;
            btnDiluteSampleTubeTypeShow.Click += btnSampleTubeType_Click;
            btnSampleTubeType_Copy.Click += btnSampleTubeType_Click;
            btnWaterTubeTypeShow.Click += btnNTCTubeType_Click;
            btnWaterTubeType.Click += btnNTCTubeType_Click;
            #endregion

            #region ########## Premix ##########
            // The same CellEditEnding timing applies here. MouseDoubleClick is raised for a double
            // click anywhere on the grid, including headers and empty space, so the handler is not
            // told which row, if any, was hit.
            dgv_PremixKitSetting.CellEditEnding += dgv_PremixKitSetting_CellEditEnding;
            dgv_PremixKitSetting.MouseDoubleClick += dgv_PremixKitSetting_MouseDoubleClick;
            dgv_PremixKitSetting.Loaded += dgv_PremixKitSetting_Loaded;
            // The four setup canvases (dilute kit, manual, agent name, automatic) share one enter,
            // leave and down handler trio, so those handlers learn which canvas is involved only
            // from sender.
            CanvasDiluteKitSetup.MouseEnter += CanvasPremixMode_MouseEnter;
            CanvasDiluteKitSetup.MouseLeave += CanvasPremixMode_MouseLeave;
            CanvasDiluteKitSetup.MouseDown += CanvasPremixMode_MouseDown;
            cbx_KitList.SelectionChanged += cbx_KitList_SelectionChanged;
            CanvasManualSetup.MouseEnter += CanvasPremixMode_MouseEnter;
            CanvasManualSetup.MouseLeave += CanvasPremixMode_MouseLeave;
            CanvasManualSetup.MouseDown += CanvasPremixMode_MouseDown;
            CanvasAgentName.MouseEnter += CanvasPremixMode_MouseEnter;
            CanvasAgentName.MouseLeave += CanvasPremixMode_MouseLeave;
            CanvasAgentName.MouseDown += CanvasPremixMode_MouseDown;
            CanvasAutomaticSetup.MouseEnter += CanvasPremixMode_MouseEnter;
            CanvasAutomaticSetup.MouseLeave += CanvasPremixMode_MouseLeave;
            CanvasAutomaticSetup.MouseDown += CanvasPremixMode_MouseDown;
            #endregion

            #region ########## Assay #########
            // The aspirate and dispense mix check boxes of all four reactions share
            // cbxInReaction_Checked and cbxInReaction_Unchecked. Which reaction and which step
            // changed is known only from sender. Both events also fire when code sets IsChecked,
            // not only on clicks.
            cbxReactionA_TemplateMixAspirate.Unchecked += cbxInReaction_Unchecked;
            cbxReactionA_TemplateMixAspirate.Checked += cbxInReaction_Checked;
            cbxReactionA_TemplateMixDispense.Unchecked += cbxInReaction_Unchecked;
            cbxReactionA_TemplateMixDispense.Checked += cbxInReaction_Checked;
            // Each volume box gets both KeyDown and LostFocus. Typing into a box and then leaving
            // it runs the KeyDown handler once per key press and the LostFocus handler once more
            // for the same box.
            tbxReactionA_TemplateVolume.KeyDown += tbxReactionA_Volume_KeyDown;
            tbxReactionA_TemplateVolume.LostFocus += tbxReactionA_Volume_LostFocus;
            tbxReactionA_PremixVolume.KeyDown += tbxReactionA_Volume_KeyDown;
            tbxReactionA_PremixVolume.LostFocus += tbxReactionA_Volume_LostFocus;
            tbxReactionA_TotalVolume.LostFocus += tbxReactionA_Volume_LostFocus;
            tbxReactionA_TotalVolume.KeyDown += tbxReactionA_Volume_KeyDown;

            // Reactions C, B and D repeat reaction A's wiring, each with its own pair of volume
            // handlers. The order of these blocks has no effect, since every line targets a
            // different control.
            cbxReactionC_TemplateMixAspirate.Unchecked += cbxInReaction_Unchecked;
            cbxReactionC_TemplateMixAspirate.Checked += cbxInReaction_Checked;
            cbxReactionC_TemplateMixDispense.Unchecked += cbxInReaction_Unchecked;
            cbxReactionC_TemplateMixDispense.Checked += cbxInReaction_Checked;
            tbxReactionC_TemplateVolume.KeyDown += tbxReactionC_Volume_KeyDown;
            tbxReactionC_TemplateVolume.LostFocus += tbxReactionC_Volume_LostFocus;
            tbxReactionC_PremixVolume.KeyDown += tbxReactionC_Volume_KeyDown;
            tbxReactionC_PremixVolume.LostFocus += tbxReactionC_Volume_LostFocus;
            tbxReactionC_TotalVolume.KeyDown += tbxReactionC_Volume_KeyDown;
            tbxReactionC_TotalVolume.LostFocus += tbxReactionC_Volume_LostFocus;

            cbxReactionB_TemplateMixAspirate.Unchecked += cbxInReaction_Unchecked;
            cbxReactionB_TemplateMixAspirate.Checked += cbxInReaction_Checked;
            cbxReactionB_TemplateMixDispense.Unchecked += cbxInReaction_Unchecked;
            cbxReactionB_TemplateMixDispense.Checked += cbxInReaction_Checked;
            tbxReactionB_TemplateVolume.LostFocus += tbxReactionB_Volume_LostFocus;
            tbxReactionB_TemplateVolume.KeyDown += tbxReactionB_Volume_KeyDown;
            tbxReactionB_PremixVolume.LostFocus += tbxReactionB_Volume_LostFocus;
            tbxReactionB_PremixVolume.KeyDown += tbxReactionB_Volume_KeyDown;
            tbxReactionB_TotalVolume.KeyDown += tbxReactionB_Volume_KeyDown;
            tbxReactionB_TotalVolume.LostFocus += tbxReactionB_Volume_LostFocus;

            cbxReactionD_TemplateMixAspirate.Unchecked += cbxInReaction_Unchecked;
            cbxReactionD_TemplateMixAspirate.Checked += cbxInReaction_Checked;
            cbxReactionD_TemplateMixDispense.Unchecked += cbxInReaction_Unchecked;
            cbxReactionD_TemplateMixDispense.Checked += cbxInReaction_Checked;
            tbxReactionD_TemplateVolume.KeyDown += tbxReactionD_Volume_KeyDown;
            tbxReactionD_TemplateVolume.LostFocus += tbxReactionD_Volume_LostFocus;
            tbxReactionD_PremixVolume.KeyDown += tbxReactionD_Volume_KeyDown;
            tbxReactionD_PremixVolume.LostFocus += tbxReactionD_Volume_LostFocus;
            tbxReactionD_TotalVolume.KeyDown += tbxReactionD_Volume_KeyDown;
            tbxReactionD_TotalVolume.LostFocus += tbxReactionD_Volume_LostFocus;
            #endregion

            #region ########## Deck ##########
            // DeckLayoutGrid_MouseUp receives every release that bubbles from its child elements,
            // and Page_MouseUp receives it after that, unless a handler marks the event handled.
            DeckLayoutGrid.MouseUp += DeckLayoutGrid_MouseUp;
            // The 24-position and 48-position sample racks each have their own down, enter and
            // leave handlers rather than a shared set.
            Pre_Sample_24.MouseDown += Pre_Sample_24_MouseDown;
            Pre_Sample_24.MouseEnter += Pre_Sample_24_MouseEnter;
            Pre_Sample_24.MouseLeave += Pre_Sample_24_MouseLeave;
            Pre_Sample_48.MouseDown += Pre_Sample_48_MouseDown;
            Pre_Sample_48.MouseEnter += Pre_Sample_48_MouseEnter;
            Pre_Sample_48.MouseLeave += Pre_Sample_48_MouseLeave;
            CanvasTipArea.MouseDown += CanvasTipArea_MouseDown;
            // Canvas_P0 through Canvas_P8, nine canvases listed out of numeric order, share
            // Canvas_MouseUp, Canvas_MouseEnter and Canvas_MouseLeave. These respond to the
            // release rather than the press, and the handlers tell the positions apart by sender.
            Canvas_P0.MouseUp += Canvas_MouseUp;
            Canvas_P0.MouseEnter += Canvas_MouseEnter;
            Canvas_P0.MouseLeave += Canvas_MouseLeave;
            Canvas_P1.MouseEnter += Canvas_MouseEnter;
            Canvas_P1.MouseUp += Canvas_MouseUp;
            Canvas_P1.MouseLeave += Canvas_MouseLeave;
            Canvas_P2.MouseEnter += Canvas_MouseEnter;
            Canvas_P2.MouseUp += Canvas_MouseUp;
            Canvas_P2.MouseLeave += Canvas_MouseLeave;
            Canvas_P3.MouseEnter += Canvas_MouseEnter;
            Canvas_P3.MouseUp += Canvas_MouseUp;
            Canvas_P3.MouseLeave += Canvas_MouseLeave;
            Canvas_Preview.MouseDown += Canvas_Preview_MouseDown;
            Canvas_Preview.MouseEnter += Canvas_Preview_MouseEnter;
            Canvas_Preview.MouseLeave += Canvas_Preview_MouseLeave;
            CanvasRepareArea.MouseDown += CanvasRepareArea_MouseDown;
            // PreviewP4 to PreviewP9 share Preview_MouseDown, as do ExcutePreview4 to
            // ExcutePreview9 in the Excute region, so one handler serves twelve preview elements
            // across two regions.
            PreviewP4.MouseDown += Preview_MouseDown;
            PreviewP5.MouseDown += Preview_MouseDown;
            PreviewP6.MouseDown += Preview_MouseDown;
            PreviewP7.MouseDown += Preview_MouseDown;
            PreviewP8.MouseDown += Preview_MouseDown;
            PreviewP9.MouseDown += Preview_MouseDown;
            Canvas_P5.MouseEnter += Canvas_MouseEnter;
            Canvas_P5.MouseUp += Canvas_MouseUp;
            Canvas_P5.MouseLeave += Canvas_MouseLeave;
            Canvas_P6.MouseEnter += Canvas_MouseEnter;
            Canvas_P6.MouseUp += Canvas_MouseUp;
            Canvas_P6.MouseLeave += Canvas_MouseLeave;
            Canvas_P7.MouseEnter += Canvas_MouseEnter;
            Canvas_P7.MouseUp += Canvas_MouseUp;
            Canvas_P7.MouseLeave += Canvas_MouseLeave;
            Canvas_P8.MouseEnter += Canvas_MouseEnter;
            Canvas_P8.MouseUp += Canvas_MouseUp;
            Canvas_P8.MouseLeave += Canvas_MouseLeave;
            Canvas_P4.MouseEnter += Canvas_MouseEnter;
            Canvas_P4.MouseUp += Canvas_MouseUp;
            Canvas_P4.MouseLeave += Canvas_MouseLeave;
            btnClearTray.Click += btnClearTray_Click;
            // The tip list and the prepare tree report selection through different events,
            // SelectionChanged for the list and SelectedItemChanged for the tree view.
            ListTipTray.SelectionChanged += ListTipTray_SelectionChanged;
            TreePrepareTray.SelectedItemChanged += TreePrepareTray_SelectedItemChanged;
            // Rec_Output_MouseDown and Rec_Output_MouseEnter are shared by Rec_Output, the four
            // reaction borders and DiluteOutput. The two transfer outputs use
            // Rec_Transfer_MouseDown for presses but the shared Rec_Output hover handlers.
            Rec_Output.MouseDown += Rec_Output_MouseDown;
            Rec_Output.MouseEnter += Rec_Output_MouseEnter;
            Rec_Output.MouseLeave += Rec_Output_MouseLeave;
            BorderReactionA.MouseDown += Rec_Output_MouseDown;
            BorderReactionA.MouseEnter += Rec_Output_MouseEnter;
            BorderReactionB.MouseDown += Rec_Output_MouseDown;
            BorderReactionB.MouseEnter += Rec_Output_MouseEnter;
            BorderReactionC.MouseDown += Rec_Output_MouseDown;
            BorderReactionC.MouseEnter += Rec_Output_MouseEnter;
            BorderReactionD.MouseDown += Rec_Output_MouseDown;
            BorderReactionD.MouseEnter += Rec_Output_MouseEnter;
            DiluteOutput.MouseDown += Rec_Output_MouseDown;
            DiluteOutput.MouseEnter += Rec_Output_MouseEnter;
            Rec_TranferOutput.MouseDown += Rec_Transfer_MouseDown;
            Rec_TranferOutput.MouseEnter += Rec_Output_MouseEnter;
            Rec_TranferOutput.MouseLeave += Rec_Output_MouseLeave;
            TranferOutput.MouseDown += Rec_Transfer_MouseDown;
            TranferOutput.MouseEnter += Rec_Output_MouseEnter;
            TranferOutput.MouseLeave += Rec_Output_MouseLeave;
            #endregion

            #region ########## Excute ##########
            cbxTip.Checked += cbxTip_Checked;
            cbxTip.Unchecked += cbxTip_Unchecked;
            // Canvas_ExcuteTray reuses the deck's CanvasTipArea_MouseDown, so both tip-area
            // canvases run the same code when pressed.
            Canvas_ExcuteTray.MouseDown += CanvasTipArea_MouseDown;
            ExcutePreview4.MouseDown += Preview_MouseDown;
            ExcutePreview5.MouseDown += Preview_MouseDown;
            ExcutePreview6.MouseDown += Preview_MouseDown;
            ExcutePreview7.MouseDown += Preview_MouseDown;
            ExcutePreview8.MouseDown += Preview_MouseDown;
            ExcutePreview9.MouseDown += Preview_MouseDown;
            // The same CellEditEnding timing as the other grids applies to
            // dgv_PreMixSetting_CellEditEnding.
            dgv_PreMixSetting.CellEditEnding += dgv_PreMixSetting_CellEditEnding;
            cbxSelectMeasureAll.Checked += cbxSelectMeasureAll_Checked;
            cbxSelectMeasureAll.Unchecked += cbxSelectMeasureAll_Unchecked;
            btnTestPremix.Click += btnTestPremix_Click;
            cbxVolume.Checked += cbxVolume_Checked;
            cbxVolume.Unchecked += cbxVolume_Unchecked;
            btn_TestFinished.Click += btn_TestFinished_Click;
            // The four first-run step boxes send both Checked and Unchecked to
            // CheckRunOneAllChecked, which also runs when code sets their IsChecked. chkAll has
            // its own pair of handlers instead.
            chkPlaceInTip.Checked += CheckRunOneAllChecked;
            chkPlaceInTip.Unchecked += CheckRunOneAllChecked;
            chkPlaceInSample.Checked += CheckRunOneAllChecked;
            chkPlaceInSample.Unchecked += CheckRunOneAllChecked;
            chkScan.Checked += CheckRunOneAllChecked;
            chkScan.Unchecked += CheckRunOneAllChecked;
            chkAll.Checked += chkAll_Checked;
            chkAll.Unchecked += chkAll_Unchecked;
            chkAndConfirm.Checked += CheckRunOneAllChecked;
            chkAndConfirm.Unchecked += CheckRunOneAllChecked;
            // The second run mirrors this with five step boxes feeding CheckSecondRunAllChecked,
            // while chkSecondAll has its own pair of handlers.
            chkDiscardFisrtTip.Unchecked += CheckSecondRunAllChecked;
            chkDiscardFisrtTip.Checked += CheckSecondRunAllChecked;
            chkPlaceInSecondTip.Unchecked += CheckSecondRunAllChecked;
            chkPlaceInSecondTip.Checked += CheckSecondRunAllChecked;
            chkPlaceInSecondSample.Unchecked += CheckSecondRunAllChecked;
            chkPlaceInSecondSample.Checked += CheckSecondRunAllChecked;
            chkSecondScan.Unchecked += CheckSecondRunAllChecked;
            chkSecondScan.Checked += CheckSecondRunAllChecked;
            chkSecondAll.Unchecked += chkSecondAll_Unchecked;
            chkSecondAll.Checked += chkSecondAll_Checked;
            chkSecondAndConfirm.Checked += CheckSecondRunAllChecked;
            chkSecondAndConfirm.Unchecked += CheckSecondRunAllChecked;
            #endregion

            #region ########## PreRunReport ##########
            btnPrint.Click += ButtonPrint_Click;
            #endregion

            btnClearAllBZoneSettings.Click += btnClearAllBZoneSettings_Click;
            btnBackToAZone.Click += btnBackToAZone_Click;
            // Both start buttons share btn_Start_Click, so the handler can tell the first start
            // from the second only through sender.
            btn_StartAZone.Click += btn_Start_Click;
            btn_StartAZoneSecond.Click += btn_Start_Click;
            btn_SaveSetting.Click += btn_SaveSetting_Click;
            // Shares btnExcuteBZone_Click with btnExcuteBZone, so pressing either button runs
            // identical code.
            btnExcuteBZone_Debug.Click += btnExcuteBZone_Click;
        }

        #endregion
    }
}
