namespace PCRPrepare
{
    /// <summary>
    /// Whether the kits of one brand may be used: a "Brand=True/False" line of Authority\KitAuthority.prm
    /// (listed and edited on the R&amp;D page, written back by BZoneRDPage.btn_WriteKitAuthority_Click).
    /// </summary>
    public class KitAuthority
    {
        public string KitBrand { get; set; }
        public bool IsAuthorityEnable { get; set; }
    }
}
