/*
 * Serializes, as an asset, which ad networks to list for banner, interstitial and rewarded video,
 * per location code, plus a separate default set.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


public class ADLogicInfo : ScriptableObject
{
    public enum ADType
    {
        Unity,
        谷歌,
        穿山甲,
    };

    [System.Serializable]
    public class LocationBasedADLogic
    {
        public string LocationCode;

        public ADLogic Logic;
    }



    [System.Serializable]
    public class ADLogic
    {
        public List<ADType> BannerLogic;

        public List<ADType> InterstitialLogic;

        public List<ADType> RewardVideoLogic;
    }


    /// <summary>
    /// Location entries are plain list items, so duplicate LocationCode values are not prevented
    /// here.
    /// </summary>
    public List<LocationBasedADLogic> LocationBasedLogic;

    [Space(10)]
    public ADLogic DefaultLogic;

}
