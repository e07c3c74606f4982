using System.Collections.Generic;
using System.Windows.Controls;

namespace PCRPrepare
{
    /// <summary>
    /// This state is static, so every page shares one sample set and kit barcode.
    /// </summary>
    public static class SampleSourceData
    {
        /// <summary>
        /// 初始化SampleSource对象，数量=numberInRow*numberInColumnt
        /// </summary>
        public static void InitSampleData(int nCount)
        {
            // Each call replaces the list, dropping earlier members.
            Members = new List<Member>();

            // An nCount of 0 or less leaves an empty list. For 8 rows by 12 columns, nCount is 96.
            for(int i=0;i<nCount;i++)
            {
                Members.Add(new Member());
            }
        }

        /// <summary>
        /// 组数据成员
        /// </summary>
        public static List<Member> Members { get; set; }

        /// <summary>
        /// Null until assigned.
        /// </summary>
        public static string KitBarcode { get; set; }

        //试剂类型
        public enum SampleType
        {
            /// <summary>
            /// unknown
            /// </summary>
            unknown = 0,
            /// <summary>
            /// 标准品
            /// </summary>
            Standard = 1,
            /// <summary>
            /// 阳性对照
            /// </summary>
            PositiveControl,
            /// <summary>
            /// 阴性对照
            /// </summary>
            NegativeControl,
            /// <summary>
            /// NTC，非模板对照
            /// </summary>
            NTC,
            /// <summary>
            /// NRT，反转录对照
            /// </summary>
            NRT,
        }
    }
}
