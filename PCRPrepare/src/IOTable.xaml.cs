using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using MODBUSTest;

namespace PCRPrepare
{
    /// <summary>
    /// Shows the controller's inputs X0.. and outputs Y0.. as read on Load and on Refresh. The
    /// device numbers are octal, as the controller names them (X7 is followed by X10).
    /// </summary>
    public partial class IOTable : Page
    {
        private const int IO_AMOUNT = 32;

        public IOTable()
        {
            InitializeComponent();
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            UpdateIO();
        }

        private void btnRefresh_Click(object sender, RoutedEventArgs e)
        {
            UpdateIO();
        }

        private void btnBack_Click(object sender, RoutedEventArgs e)
        {
            ScreenManager.ToMaintain();
        }

        private void UpdateIO()
        {
            bool[] bX = ModbusManager.modbusChannels[(int)BasePage.ModelType.AZone].ReadXValue(0, IO_AMOUNT);
            bool[] bY = ModbusManager.modbusChannels[(int)BasePage.ModelType.AZone].ReadYValue(0, IO_AMOUNT);
            lbxX.ItemsSource = ToLines("X", bX);
            lbxY.ItemsSource = ToLines("Y", bY);
        }

        private static List<string> ToLines(string szDevice, bool[] bValue)
        {
            List<string> lines = new List<string>();
            for (int i = 0; i < bValue.Length; i++)
            {
                lines.Add(szDevice + Convert.ToString(i, 8) + "  " + (bValue[i] ? "ON" : "OFF"));
            }
            return lines;
        }
    }
}
