using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace PCRPrepare
{
    /// <summary>
    /// 连续稀释比
    /// </summary>
    public class SerialDilute
    {
        #region 属性

        /// <summary>
        /// 标本编号
        /// </summary>
        public int SampleNumber { get; set; }

        /// <summary>
        /// 显示样本背景颜色
        /// </summary>
        public Brush BackColor { get { return (Brush)m_BackColor; } set { m_BackColor = value; } }
        object m_BackColor;

        /// <summary>
        /// 条码名
        /// </summary>
        public string SampleBarcodeName { get; set; }

        /// <summary>
        /// 一同一行的浓度单位完成一样
        /// </summary>
        public string Concentration { get; set; }

        /// <summary>
        /// 稀释比
        /// </summary>
        public int Dilute { get; set; }

        /// <summary>
        /// 稀释的次数
        /// </summary>
        public int RepeatTimes { get; set; }

        /// <summary>
        /// 标本数据类
        /// </summary>
        public List<SerialDiluteSubData> SerialDiluteSubDataList { get; set; }
        /// <summary>
        /// Stays false until set.
        /// </summary>
        public bool isSetFinished { get; set; }

        #endregion 属性
    }

    /// <summary>
    /// One row per dilution step of a SerialDilute.
    /// </summary>
    public class SerialDiluteSubData
    {
        #region 属性

        /// <summary>
        /// An image rather than a bool, so the view can show a finished mark.
        /// </summary>
        public System.Windows.Media.ImageSource SetFinished { get { return (ImageSource)m_SetFinished; } set { m_SetFinished = value; } }
        object m_SetFinished;   // the WPF-typed values are held as objects so the model loads where WPF does not

        /// <summary>
        /// 子标本的编号
        /// </summary>
        public string Number { get; set; }

        /// <summary>
        /// 标本编号
        /// </summary>
        public int SampleNumber { get; set; }

        /// <summary>
        /// 编号
        /// </summary>
        public int SubNumber { get; set; }

        /// <summary>
        /// 显示样本背景颜色
        /// </summary>
        public Brush BackColor { get { return (Brush)m_BackColor; } set { m_BackColor = value; } }
        object m_BackColor;

        /// <summary>
        /// 条码名
        /// </summary>
        public string SampleBarcodeName { get; set; }

        /// <summary>
        /// 初始浓度值
        /// </summary>
        public string Concentration { get; set; }

        /// <summary>
        /// 初始浓度值
        /// </summary>
        public string ConcentrationString { get; set; }

        /// <summary>
        /// 稀释比
        /// </summary>
        public string Dilute { get; set; }

        /// <summary>
        /// 托盘号
        /// </summary>
        public int TrayID { get; set; }

        /// <summary>
        /// BoxToTip的PointID
        /// </summary>
        public int PointID { get; set; }

        /// <summary>
        /// 加入稀释液的体积
        /// </summary>
        public double WaterVolume { get; set; }

        /// <summary>
        /// 混匀次数
        /// </summary>
        public double MixVolume { get; set; }

        #endregion 属性
    }
}
