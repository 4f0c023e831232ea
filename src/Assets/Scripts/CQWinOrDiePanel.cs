/*
 * Offers a reward ad on the win-or-death panel that reveals the next locked hint of the current
 * level in a popup, using the same PlayerPrefs keys as CQTipPanelManager.
 */
using UnityEngine;
using UnityEngine.UI;
using Zenject;

public class CQWinOrDiePanel : MonoBehaviour
{
    public CQTipPanelManager cqpm;
    public GameObject tip;

    [Inject]private ADManager adm;
   
    // Use this for initialization
    void Start()
    {
       
        tip.SetActive(false);
    }

    public void DieLookAd()
    {
        // Refresh first so nowIndex, nowtipsCount and nowleveltips match the current level before
        // the callback reads them.
        cqpm.Refresh();
        if (adm.IsRewardVideoReady)
        {
            adm.ShowRewardVideo(() => {
                for (int i = 0; i < cqpm.nowtipsCount; i++)
                {
                    if (PlayerPrefs.GetInt(cqpm.savekey + cqpm.nowIndex + "_" + i) == 0)
                    {
                        PlayerPrefs.SetInt(cqpm.savekey + cqpm.nowIndex + "_" + i,1);

                       
                        // nowleveltips[i] already carries the heading line added by the tip
                        // manager.
                        tip.transform.GetChild(0).GetChild(0).GetChild(0).GetComponent<Text>().text = cqpm.nowleveltips[i];
                        tip.SetActive(true);
                        return;
                    }
                }
            });
        }
        print(2222222222222);
    }
    // Update is called once per frame
    void Update()
    {

    }
}
