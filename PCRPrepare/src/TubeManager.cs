using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace PCRPrepare
{
    /// <summary>
    /// The tube types: every Tube\*.xml file, by its Name attribute (Tubes; GetTubeFromDataBase hands out copies).
    /// </summary>
    public static class TubeManager
    {
        public static IDictionary<string, Tube> Tubes = new Dictionary<string, Tube>();

        public static void Init()
        {
            Dictionary<string, Tube> tubes = new Dictionary<string, Tube>();
            foreach (string file in Directory.GetFiles("Tube", "*.xml"))
            {
                Tube tube = Tube.Load(file);
                tubes[tube.Name] = tube;
            }
            Tubes = tubes;
        }

        /// <summary>
        /// A new tube of that type, or null for an unknown (or unset) type name.
        /// </summary>
        public static Tube GetTubeFromDataBase(string tubeTypeName)
        {
            Tube tube;
            if (tubeTypeName == null || !Tubes.TryGetValue(tubeTypeName, out tube))
                return null;
            return tube.Clone();
        }

        /// <summary>
        /// The names of the tube types a rack can hold: every type but the tip (a tip has no volume calibration).
        /// </summary>
        public static List<string> GetRackTubeNames()
        {
            return Tubes.Values.Where(tube => !tube.isTip).Select(tube => tube.Name).ToList();
        }
    }
}
