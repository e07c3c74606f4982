using System;
using System.Collections.Generic;

namespace PCRPrepare
{
    /// <summary>
    /// 这是Setting的实例,存储了Setting的参数,供Form界面取用
    /// </summary>
    public class RecipeParam
    {
        /// <summary>
        /// 编码编号
        /// </summary>
        public string CodeNumber;
        /// <summary>
        /// 可选的Sample Volume
        /// </summary>
        public int[] SampleVolume;
        /// <summary>
        /// 当前选择的Sample Volume
        /// </summary>
        public int SelectedSampleVolume
        {
            // Nothing here checks that this value is one of the entries in SampleVolume.
            get; set;
        }
        /// <summary>
        /// 是否选择DNase
        /// </summary>
        public bool isDNase;

        /// <summary>
        /// 当前选择的DNase
        /// </summary>
        public bool SelectedDNase
        {
            // Stored apart from the isDNase field; setting one never changes the other.
            get; set;
        }
        /// <summary>
        /// Elution Buffer
        /// </summary>
        public Elution_Buffer[] ElutionBuffer;
        /// <summary>
        /// 当前选择的Elution Buffer
        /// </summary>
        public Elution_Buffer SelectedElution_Buffer
        {
            // Not checked against the ElutionBuffer array; any value can be set.
            get; set;
        }
        /// <summary>
        /// Lysis Time
        /// </summary>
        public Lysis_Time[] LysisTime;
        /// <summary>
        /// 当前选择的Lysis Time
        /// </summary>
        public Lysis_Time SelectedLysis_Time
        {
            // Not checked against the LysisTime array either.
            get; set;
        }
        /// <summary>
        /// Internal Control
        /// </summary>
        public bool SelectedInternalControl
        {
            get; set;
        }

        public int SelectedElution
        {
            get; set;
        }

        
        /// <summary>
        /// Setting 各个 Volume的Elution 
        /// </summary>
        public List<int[]> ElutionArray;
        /// <summary>
        /// TactTime 
        /// </summary>
        public int[] TactTime;
        /// <summary>
        /// OPTICsTime
        /// </summary>
        public int[] OPTICStime;
        /// <summary>
        /// 当前使用的Recipe名称
        /// </summary>
        public string RecipeName;
        public int ProductMode;
        public bool isBufferTimeMode;

        /// <summary>
        /// Stored apart from the SelectedInternalControl property, so the two can disagree.
        /// </summary>
        public bool isInternalControl;

        public ControlMode ParamControlMode;

        public bool SelectedOptics
        {
            get;set;
        }

 
        public bool isCoolerOn;

    };
    
}
