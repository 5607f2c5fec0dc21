namespace BraneNor.CrossPromo
{
    /// <summary>
    /// Cross-promo kinds; XmlSerializer reads them by member name.
    /// </summary>
    public enum CrossPromoType
    {
        video,
        interstitial
    }

    public enum CrossPromoOrientation
    {
        horizontal,
        vertical
    }
}
