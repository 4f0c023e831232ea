/*
 * Keeps its GameObject active only when running as an iPhone or macOS player; on any other
 * platform it deactivates the object at Start.
 */
using UnityEngine;
public class CheckIsIos : MonoBehaviour
{

    void Start()
    {
        if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.OSXPlayer)
        {
            gameObject.SetActive(true);
            return;
        }
        gameObject.SetActive(false);
    }
}
