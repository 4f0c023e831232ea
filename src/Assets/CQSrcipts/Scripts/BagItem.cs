/*
 * A bag slot that can be dragged. Pressing it records its itemid in BagCon, hides its own image
 * and shows child 0, which then follows the pointer each frame. Releasing waits one frame, then
 * resets BagCon.selectItem to 999 and restores the slot.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections;

public class BagItem : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    private Vector3 startpos;
    public bool isgs = false;
    public Transform z;
    public Vector3 v;

    public Camera cam;

    public int itemid;

    public bool isHeChengItem = false;

    void Awake()
    {
        startpos = transform.position;
        if (cam == null)
        {
            cam = GameObject.Find("SceneCanvas/SceneCamera").GetComponent<Camera>();
            if (cam == null)
            {
                cam = Camera.main;
            }
        }
        z = transform.GetChild(0);
        // itemid starts at 999, the same value Up writes back to BagCon.selectItem.
        itemid = 999;
    }
    public void OnPointerDown(PointerEventData eventData)
    {
        BagCon.instance.selectItem = itemid;
        if (isHeChengItem)
        {
            BagCon.instance.selecthc = true;
        }
        else
        {
            BagCon.instance.selecthc = false;
        }
        print(111);
        isgs = true;
        transform.GetComponent<UnityEngine.UI.Image>().enabled = false;
        z.gameObject.SetActive(true);
    }
    public void OnPointerUp(PointerEventData eventData)
    {

        StartCoroutine(Up());
        print(222);
    }
    public IEnumerator Up()
    {
        // Waiting one frame keeps selectItem set through the release frame, so code that reads it
        // in that frame still sees this item.
        yield return 0;
        BagCon.instance.selectItem = 999;
        isgs = false;
        transform.GetComponent<UnityEngine.UI.Image>().enabled = true;

        z.gameObject.SetActive(false);
        // The dragged child snaps back to the slot's center, ready for the next press.
        z.localPosition = Vector3.zero;
    }


    void Update()
    {
        if (isgs)
        {
            Vector3 pos = cam.ScreenToWorldPoint(Input.mousePosition);
            // The pointer is converted to world space through cam, then placed at the slot's
            // original z and shifted by the offset v.
            z.position = new Vector3(pos.x, pos.y, startpos.z) + v;
        }
    }
}
