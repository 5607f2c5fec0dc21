// Cross-promo kinds; XmlSerializer reads them by member name.
namespace BraneNor.CrossPromo
{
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
