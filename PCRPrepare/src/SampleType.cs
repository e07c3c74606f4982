using System.Collections.Generic;


namespace PCRPrepare
{
    /// <summary>
    /// The positions match SampleSourceData.SampleType values 0 to 5, so add and reorder entries in
    /// both together.
    /// </summary>
    public class SampleType:List<string>
    {
        /// <summary>
        /// 试剂类型 
        /// </summary>
       public SampleType()
        {
            Add("unknown");//未知
            Add("Standard");//标准品
            Add("Positive Control");//阳性品
            Add("Negative Control");//阴性品
            Add("NTC");//这也是非模板对照
            Add("NRT");//反转染对照
        }
    }

    
}
