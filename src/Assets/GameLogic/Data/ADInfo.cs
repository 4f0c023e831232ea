/*
 * Holds the ad identifiers as a ScriptableObject asset: a Unity Ads game id, then app and
 * placement ids for two more ad networks, each entered separately for Android and iOS in the
 * Inspector. Most per-network fields are private and serialized, so other code reads them only
 * through the read-only properties. Each of those properties returns the Android value, so the id
 * handed out is the same whatever platform runs the build. Nothing in the class checks whether the
 * strings are filled in; an empty field comes back as it was entered.
 */
using UnityEngine;
using DG.Tweening;


public class ADInfo : ScriptableObject
{
    [SerializeField]
    public string Unity_Ad_GameId_Android;
    [SerializeField]
    public string Unity_Ad_GameId_IOS;

    #region 穿山甲

    /// <summary>
    /// Space(10) only adds a visual gap in the Inspector between the Unity ids and this Android
    /// group; it does not change serialization.
    /// </summary>
    [Space(10), SerializeField]
    string TT_AppName_Android;
    [SerializeField]
    string TT_AdId_Android;
    [SerializeField]
    string TT_BannerCodeID_Android;
    [SerializeField]
    string TT_CubeCodeID_Android;
    [SerializeField]
    string TT_InterteristalCodeID_Android;
    [SerializeField]
    string TT_FullScreenVideoCodeID_Android;
    [SerializeField]
    string TT_RewardVideoCodeID_Android;

    [Space(10), SerializeField]
    string TT_AppName_IOS;
    [SerializeField]
    string TT_AdId_IOS;
    [SerializeField]
    string TT_BannerCodeID_IOS;
    [SerializeField]
    string TT_CubeCodeID_IOS;
    [SerializeField]
    string TT_InterteristalCodeID_IOS;
    [SerializeField]
    string TT_FullScreenVideoCodeID_IOS;
    [SerializeField]
    string TT_RewardVideoCodeID_IOS;

    /// <summary>
    /// Each TT_ property returns its _Android field; none of them reads the matching _IOS field.
    /// </summary>
    public string TT_AppName { get { return TT_AppName_Android; } }
    public string TT_AdId { get { return TT_AdId_Android; } }
    public string TT_BannerCodeID { get { return TT_BannerCodeID_Android; } }
    public string TT_CubeCodeID { get { return TT_CubeCodeID_Android; } }
    public string TT_InterteristalCodeID { get { return TT_InterteristalCodeID_Android; } }
    public string TT_FullScreenVideoCodeID { get { return TT_FullScreenVideoCodeID_Android; } }
    public string TT_RewardVideoCodeID { get { return TT_RewardVideoCodeID_Android; } }

    #endregion

    #region 谷歌
    [Space(20), SerializeField]
    string GoogleAD_appId_Android;
    [SerializeField]
    string GoogleAD_adUnitId_Banner_Android;
    [SerializeField]
    string GoogleAD_adUnitId_Interstitial_Android;
    [SerializeField]
    string GoogleAD_adUnitId_RewardVideo_Android;

    [Space(10), SerializeField]
    string GoogleAD_appId_IOS;
    [SerializeField]
    string GoogleAD_adUnitId_Banner_IOS;
    [SerializeField]
    string GoogleAD_adUnitId_Interstitial_IOS;
    [SerializeField]
    string GoogleAD_adUnitId_RewardVideo_IOS;

    /// <summary>
    /// These getters follow the same pattern and return the Android app id and ad unit ids.
    /// </summary>
    public string GoogleAD_appId { get { return GoogleAD_appId_Android; } }
    public string GoogleAD_adUnitId_Banner { get { return GoogleAD_adUnitId_Banner_Android; } }
    public string GoogleAD_adUnitId_Interstitial { get { return GoogleAD_adUnitId_Interstitial_Android; } }
    public string GoogleAD_adUnitId_RewardVideo { get { return GoogleAD_adUnitId_RewardVideo_Android; } }
    #endregion



    /// <summary>
    /// Returns the Android game id. Callers that need the iOS id read the public
    /// Unity_Ad_GameId_IOS field directly.
    /// </summary>
    public string Unity_Ad_GameId { get { return Unity_Ad_GameId_Android; } }
}
