/*
 * Stores one reaction's choices and volumes as public fields with preset defaults; it holds no
 * logic.
 */
namespace PCRPrepare
{
    public class ReactionSetting
    {   
        public Reactions SelectReaciton;

        public PrepareInputMaterial PrepareInputMaterial;

        public bool isTemplateViscous;

        public string CalculateName;

        public bool isTemplateMixAspirate;

        public bool isTemplateMixDispense;

        public bool isPreMixViscous;

        public bool isPreMixMixAspirate;

        public bool isPreMixMixDispense = false;

        // Volume
        public double WaterVolume = 5.0;//UL

        public double TemplateVolume = 7.5;//UL

        public double PreMixVolume = 12.5;//UL

        /// <summary>
        /// Defaults add up: 5.0 + 7.5 + 12.5 = 25.0, but nothing here keeps TotalVolume in step
        /// when the others change.
        /// </summary>
        public double TotalVolume = 25.0;//UL

        public double RequireConcentrate = 25.00; //%

        public bool isEnable;
    }
}
