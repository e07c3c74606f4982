/*
 * Adds private nested types to the partial BZonePage class: two enums with explicit hexadecimal
 * values and a delegate that takes a TimeSpan.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace PCRPrepare
{
    /// <summary>
    /// B区配置页，边缘试剂和边缘样本配置
    /// </summary>
    public partial class BZonePage : Page
    {
        private enum PreMixMode
        {
            None = 0x0,
            ManualSetup = 0x1,
            AgentName = 0x2,
            AutomaticSetup = 0x3,
            DiluteKitSetup = 0x4,
        }

        /// <summary>
        /// Values run 0x0 to 0x6; None is 0, the default of an unset field.
        /// </summary>
        private enum DragType
        {
            None = 0x0,
            DragTray = 0x1,
            DragSample24 = 0x2,
            DragSample48 = 0x3,
            DragPreMix = 0x4,
            DragOutput = 0x5,
            DragTransfer = 0x6,
        }

        private delegate void FinishedInvoker(TimeSpan timeSpan);
    }
}
