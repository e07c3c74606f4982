using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace PCRPrepare
{
    /// <summary>
    /// The kit library (every Kit\**\*.xml, premix agent kits under Kit\Agent Kit\&lt;brand&gt;\) and the deck:
    /// Kits[0..3] tip positions, [4..8] preparation positions, [9] tip waste, [10] the ELER position.
    /// Call after TubeManager.Init. KitAuthority holds the brand switches of Authority\KitAuthority.prm, which
    /// SystemEnviroment.GetAuthorities fills before (Home); Init adds the brands it finds without a line, switched
    /// on, and leaves the kits of a brand switched off out of KitLibrary.
    /// </summary>
    public static class KitManager
    {
        const int DECK_POSITION_COUNT = 11;

        public static List<Kit> Kits = NewDeck();
        public static IDictionary<string, Kit> KitLibrary = new Dictionary<string, Kit>();
        public static List<KitAuthority> KitAuthority = new List<KitAuthority>();

        static List<Kit> NewDeck()
        {
            return Enumerable.Range(0, DECK_POSITION_COUNT).Select(i => new Kit()).ToList();
        }

        public static void Init()
        {
            Kits = NewDeck();
            Dictionary<string, Kit> library = new Dictionary<string, Kit>();
            foreach (string file in Directory.GetFiles("Kit", "*.xml", SearchOption.AllDirectories).OrderBy(f => f))
            {
                Kit kit = Kit.Load(file);
                KitAuthority authority = KitAuthority.Find(a => a.KitBrand == kit.KitBrand);
                if (authority == null)
                {
                    authority = new KitAuthority { KitBrand = kit.KitBrand, IsAuthorityEnable = true };
                    KitAuthority.Add(authority);
                }
                if (authority.IsAuthorityEnable)
                    library[kit.KitName] = kit;
            }
            KitLibrary = library;
            // Position 10 holds the ELER rack for good: BZonePage only gives it its tray and centre, and never
            // clears it, and puts the ELER samples on it as on a sample rack.
            Kit eler = library.Values.FirstOrDefault(k => k.UseTray != null && k.UseTray.Name.IndexOf("ELER") != -1);
            if (eler != null)
                Kits[10] = GetKitFromDataBase(eler.KitName);
        }

        /// <summary>
        /// A new copy of a library kit, to be placed on the deck; null for a name not in the library.
        /// </summary>
        public static Kit GetKitFromDataBase(string kitName)
        {
            Kit kit;
            if (kitName == null || !KitLibrary.TryGetValue(kitName, out kit))
                return null;
            return Kit.Load(kit.KitFilePath);
        }

        /// <summary>The first kit of that usage on the deck, or null.</summary>
        public static Kit GetTargetKit(KitUsage kitUsage)
        {
            return Kits.FirstOrDefault(k => k != null && k.KitUsage == kitUsage);
        }

        /// <summary>The kits of that usage on the deck in position order, or null when there is none.</summary>
        public static List<Kit> GetTargetKits(KitUsage kitUsage)
        {
            List<Kit> kits = Kits.FindAll(k => k != null && k.KitUsage == kitUsage);
            return kits.Count == 0 ? null : kits;
        }

        /// <summary>Deck positions without a tray.</summary>
        public static List<Kit> GetEmptyKits()
        {
            return Kits.FindAll(k => k == null || k.UseTray == null);
        }

        /// <summary>Tips left on the deck.</summary>
        public static int TotalTip
        {
            get { return Kits.Where(k => k != null && k.KitUsage == KitUsage.Tip).Sum(k => k.TipCount); }
        }

        /// <summary>Points of the output kits on the deck.</summary>
        public static int TotalOutputPositionCount
        {
            get { return Kits.Where(k => k != null && k.KitUsage == KitUsage.Output).Sum(k => k.Tubes.Count); }
        }

        public static bool isTipKitSet()
        {
            return GetTargetKit(KitUsage.Tip) != null;
        }

        public static bool isPreMixSet()
        {
            return GetTargetKit(KitUsage.PreMix) != null;
        }
    }
}
