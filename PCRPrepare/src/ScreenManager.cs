/*
 * Routes page navigation through static events: UI code subscribes handlers to the Callback
 * events, and any caller switches pages through the matching To or Set method, which raises that
 * event with its arguments. Each method invokes its event directly, so a handler must be
 * subscribed before the first call or the call throws NullReferenceException. With several
 * handlers, they run in subscription order. ToAZone and ToBZone also store the chosen page type
 * after their handlers return, so other code can read which variant is shown.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Controls.Primitives;

namespace PCRPrepare
{
    public static class  ScreenManager
    {
        /// <summary>
        /// Zone A page variants; APageCurrentType starts as Normal (0) until ToAZone sets it.
        /// </summary>
        public enum APageType
        {
            Normal,
            ELER,
            Constant_Dilute,
        }
        /// <summary>
        /// Zone B adds Serial_Dilute, so numbers differ from APageType past ELER: Constant_Dilute
        /// is 2 in APageType but 3 here.
        /// </summary>
        public enum BPageType
        {
            Normal,
            ELER,
            Serial_Dilute,
            Constant_Dilute,
        }

        public delegate void SaveEvent();
        /// <summary>
        /// Raised only by SaveSettings; as a static event it keeps its subscribers reachable for
        /// the life of the process unless they unsubscribe.
        /// </summary>
        public static event SaveEvent SaveEventCallback;

        /// <summary>
        /// Public static field that any code may write; ToAZone updates it only after every handler
        /// returns without throwing.
        /// </summary>
        public static APageType APageCurrentType;

        /// <summary>
        /// Set by ToBZone but not by ToBZoneAndSwitchToReport, so after the latter it still holds
        /// the earlier value.
        /// </summary>
        public static BPageType BPageCurrentType;

        //=======Category A
        public delegate void SwitchToRDPage(bool isAdvanced);
        public static event SwitchToRDPage SwitchToRDPageCallback;


        public delegate void SwitchToAZoneParamSelectResult();
        public static event SwitchToAZoneParamSelectResult SwitchToAZoneParamSelectResultCallback;

        public delegate void SwitchToAZoneMonitor();
        public static event SwitchToAZoneMonitor SwitchToAZoneMonitorCallback;

        public delegate void SwitchToAZoneBarcode();
        public static event SwitchToAZoneBarcode SwitchToAZoneBarcodeCallback;

        public delegate void SwitchToAZoneReport(string szFileName);
        public static event SwitchToAZoneReport SwitchToAZoneReportCallback;

        public delegate void SwitchToAZonePreRunReport();
        public static event SwitchToAZonePreRunReport SwitchToAZonePreRunReportCallback;

        public delegate void SetAZonePreRunReportRecipeSetting(object AzoneRecipeSetting);
        public static event SetAZonePreRunReportRecipeSetting SetAZonePreRunReportRecipeSettingCallback;

        public delegate void SetAZoneFinalReportRecipeSetting(object AzoneRecipeSetting);
        public static event SetAZoneFinalReportRecipeSetting SetAZoneFinalReportRecipeSettingCallback;
        //===============================

        //=====Category B
        public delegate void SwitchToBZoneRDPage(bool isAdvanced);
        public static event SwitchToBZoneRDPage SwitchToBZoneRDPageCallback;

        public delegate void SwitchToBZoneMonitor();
        public static event SwitchToBZoneMonitor SwitchToBZoneMonitorCallback;


        /// <summary>
        /// Hands the report handler the B page type and the WPF canvases to show; the list and
        /// canvases pass as the same references.
        /// </summary>
        public delegate void SwitchToBZoneReport(BPageType bPageType, List<Canvas> ReactionSettingCanvas, Canvas SampleSetting, Canvas TipSetting, Canvas TraySetting, Canvas ELERSetting, Canvas PreMixMeasure);
        public static event SwitchToBZoneReport SwitchToBZoneReportCallback;

        public delegate void SwitchToBZoneFinalReport(string szFileName);
        public static event SwitchToBZoneFinalReport SwitchToBZoneFinalReportCallback;

        public delegate void SwitchToBZone( BPageType ZonePageType);
        public static event SwitchToBZone SwitchToBZoneCallback;

        public delegate void SwitchToBZoneAndSwitchToReport(BPageType ZonePageType);
        public static event SwitchToBZoneAndSwitchToReport SwitchToBZoneAndSwithcToReportCallback;
        //=========================

        //======category C
        public delegate void SwitchToAZone(APageType pageType);
        public static event SwitchToAZone SwitchToAZoneCallback;
        //=========================
        public delegate void BackToHome();
        public static event BackToHome BackToHomeCallback;

        public delegate void SwitchToViewManual();

        public static event SwitchToViewManual SwitchToViewManualCallback;

        public delegate void SwitchToSettingPage();

        public static event SwitchToSettingPage SwitchToSettingPageCallback;


        public delegate void UpdatePageName(String szPageName);
        /// <summary>
        /// Raised by UpdateCurrentPageName with the page name text.
        /// </summary>
        public static event UpdatePageName UpdateCurrentPageNameCallback;

        public delegate void SwitchToSystemInfoPage();

        public static event SwitchToSystemInfoPage SwitchToSystemInfoPageCallback;


        public delegate void SwitchToEjectTipPage();
        public static event SwitchToEjectTipPage SwitchToEjectTipPageCallback;


        public delegate void SwitchToMaintainPage();
        public static event SwitchToMaintainPage SwitchToMaintainPageCallback;

        public delegate void SwitchToUVSterilizationPage();
        public static event SwitchToUVSterilizationPage SwitchToUVSterilizationPageCallback;

        public delegate void SwitchToOringReplacePage();
        public static event SwitchToOringReplacePage SwitchToOringReplacePageCallback;

        public delegate void SwitchToCleanNeedlePage();
        public static event SwitchToCleanNeedlePage SwitchToCleanNeedlePageCallback;

        public delegate void SwitchToMotorTestPage();
        public static event SwitchToMotorTestPage SwitchToMotorTestPageCallback;

        public delegate void SwitchTHeaterTestPage();
        public static event SwitchTHeaterTestPage SwitchTHeaterTestPageCallback;

        public delegate void SwitchToPistonTestPage();
        public static event SwitchToPistonTestPage SwitchToPistonTestPageCallback;

        public delegate void SwitchToAlarmHistoryPage();
        public static event SwitchToAlarmHistoryPage SwitchToSwitchToAlarmHistoryPageCallback;

        public delegate void SwitchToIOTablePage();
        public static event SwitchToIOTablePage SwitchToToIOTablePageCallback;


        /// <summary>
        /// Raises BackToHomeCallback; with no subscriber the event field is null and this call
        /// throws.
        /// </summary>
        public static void ToHome()
        {
            BackToHomeCallback();
        }

        /// <summary>
        /// Handlers run before the type is stored, so inside a handler APageCurrentType still holds
        /// the previous page type.
        /// </summary>
        public static void ToAZone(APageType pageType)
        {
            SwitchToAZoneCallback(pageType);
            APageCurrentType = pageType;
        }

        public static void ToAZoneParamSelect()
        {
            SwitchToAZoneParamSelectResultCallback();
        }

        public static void ToAZoneMonitor()
        {
            SwitchToAZoneMonitorCallback();
        }

        public static void ToAZoneBarcode()
        {
            SwitchToAZoneBarcodeCallback();
        }

        /// <summary>
        /// Forwards the file name unchanged to the report handlers.
        /// </summary>
        public static void ToAZoneReport(string szFileName)
        {
            SwitchToAZoneReportCallback(szFileName);
        }

        public static void ToBZoneFinalReport(string szFileName)
        {
            SwitchToBZoneFinalReportCallback(szFileName);
        }

        public static void ToAZonePreRunReport()
        {
            SwitchToAZonePreRunReportCallback();
        }

        /// <summary>
        /// Raises SaveEventCallback; an exception in one handler stops the handlers after it from
        /// running.
        /// </summary>
        public static void SaveSettings()
        {
            SaveEventCallback();
        }

        /// <summary>
        /// Arguments go through in the order the SwitchToBZoneReport delegate declares them.
        /// </summary>
        public static void ToBZoneReport(BPageType bPageType, List<System.Windows.Controls.Canvas> ReactionSettingCanvas, System.Windows.Controls.Canvas SampleSetting, System.Windows.Controls.Canvas TipSetting, System.Windows.Controls.Canvas TraySetting, System.Windows.Controls.Canvas ELERSetting, System.Windows.Controls.Canvas PreMixMeasure)
        {
            SwitchToBZoneReportCallback(bPageType, ReactionSettingCanvas, SampleSetting,  TipSetting,  TraySetting,  ELERSetting, PreMixMeasure);
        }

        /// <summary>
        /// Handlers receive the recipe setting typed only as object.
        /// </summary>
        public static void SetAZonePreRunReportRecipe(object CanvasRecipeSetting)
        {
            SetAZonePreRunReportRecipeSettingCallback(CanvasRecipeSetting);
        }

        public static void SetAZoneFinalReportRecipe(object CanvasRecipeSetting)
        {
            SetAZoneFinalReportRecipeSettingCallback(CanvasRecipeSetting);
        }

        public static void ToRDPage(bool isAdvanced)
        {
            SwitchToRDPageCallback(isAdvanced);
        }

        public static void ToBZoneRDPage( bool isAdvanced)
        {
            SwitchToBZoneRDPageCallback(isAdvanced);
        }
        /// <summary>
        /// Works like ToAZone: handlers run first, then BPageCurrentType takes the new value.
        /// </summary>
        public static void ToBZone(BPageType bzonePageType)
        {
            SwitchToBZoneCallback( bzonePageType);
            BPageCurrentType = bzonePageType;
        }

        /// <summary>
        /// Raises SwitchToBZoneAndSwithcToReportCallback and leaves BPageCurrentType as it was.
        /// </summary>
        public static void ToBZoneAndSwitchToReport( BPageType bZonePageType)
        {
            SwitchToBZoneAndSwithcToReportCallback( bZonePageType);
        }


        public static void ToBZoneMonitor()
        {
            SwitchToBZoneMonitorCallback();
        }


        /// <summary>
        /// Raises SwitchToViewManualCallback under the same null rule as the other To methods.
        /// </summary>
        public static void ToViewMaunal()
        {
            SwitchToViewManualCallback();
        }

        public static void ToSettingPage()
        {
            SwitchToSettingPageCallback();
        }

        public static void ToSystemInfo()
        {
            SwitchToSystemInfoPageCallback();
        }

        public static void ToEjectTip()
        {
            SwitchToEjectTipPageCallback();
        }

        public static void ToMaintain()
        {
            SwitchToMaintainPageCallback();
        }

        public static void ToUVSterilization()
        {
            SwitchToUVSterilizationPageCallback();
        }

        public static void ToOringReplace()
        {
            SwitchToOringReplacePageCallback();
        }
        public static void ToMotorTest()
        {
            SwitchToMotorTestPageCallback();
        }
        public static void ToCleanNeedle()
        {
            SwitchToCleanNeedlePageCallback();
        }

        public static void ToHeaterTest()
        {
            SwitchTHeaterTestPageCallback();
        }

        public static void ToPistonTest()
        {
            SwitchToPistonTestPageCallback();
        }

        /// <summary>
        /// Raises SwitchToSwitchToAlarmHistoryPageCallback, the event paired with this method.
        /// </summary>
        public static void ToAlarmHistory()
        {
            SwitchToSwitchToAlarmHistoryPageCallback();
        }

        /// <summary>
        /// Raises SwitchToToIOTablePageCallback, the event paired with this method.
        /// </summary>
        public static void ToIOTable()
        {
            SwitchToToIOTablePageCallback();
        }

        /// <summary>
        /// Passes szPageName through as given, null included.
        /// </summary>
        public static void UpdateCurrentPageName(String szPageName)
        {
            UpdateCurrentPageNameCallback(szPageName);
        }

     
    }
}
