/// <summary>
/// Kinds of ad. The values are the ad service's type codes, so an AdType is passed to it cast to
/// int, and its callbacks' codes are cast back.
/// </summary>
public enum AdType
{
    BannerAd,
    CandyAd,
    LockAd,
    ActivateADs,
}
