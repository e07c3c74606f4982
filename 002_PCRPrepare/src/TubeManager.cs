using System.Collections.Generic;
using System.IO;

namespace PCRPrepare
{
    /// <summary>
    /// The tube types: every Tube\*.xml file, by its Name attribute.
    /// </summary>
    public static class TubeManager
    {
        static Dictionary<string, Tube> m_Tubes = new Dictionary<string, Tube>();

        public static void Init()
        {
            m_Tubes = new Dictionary<string, Tube>();
            foreach (string file in Directory.GetFiles("Tube", "*.xml"))
            {
                Tube tube = Tube.Load(file);
                m_Tubes[tube.Name] = tube;
            }
        }

        /// <summary>
        /// A new tube of that type, or null for an unknown (or unset) type name.
        /// </summary>
        public static Tube GetTubeFromDataBase(string tubeTypeName)
        {
            Tube tube;
            if (tubeTypeName == null || !m_Tubes.TryGetValue(tubeTypeName, out tube))
                return null;
            return tube.Clone();
        }
    }
}
