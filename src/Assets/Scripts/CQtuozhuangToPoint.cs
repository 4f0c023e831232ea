/*
 * Drag-to-target control: while the pointer is held the object follows the mouse, and on release
 * it runs the linked node's completion check if it lies close enough to toPoint, then snaps back
 * to where it started.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Core.Easing;
using DG.Tweening.Plugins;
using DG.Tweening.Plugins.Core.PathCore;
using DG.Tweening.Plugins.Options;
using UnityEngine.EventSystems;

public class CQtuozhuangToPoint : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    public NodeController ActionAfterFinish;
    Vector3 startpos;
    Vector3 startlocapos;
    public Vector2 toPoint;
    public float wucha = 1f;
    bool isgs=false;
    Camera cam;
    // Use this for initialization
    void Start()
    {
        startpos = transform.position;
        startlocapos = transform.localPosition;
        if (cam == null)
        {
            // Prefers the camera at SceneCanvas/SceneCamera and falls back to Camera.main when
            // that object or its Camera is absent.
            cam = GameObject.Find("SceneCanvas/SceneCamera")?.GetComponent<Camera>();
            if (cam == null)
            {
                cam = Camera.main;
            }
        }

    }
    // Update is called once per frame
    void Update()
    {
        if (isgs)
        {
           
            Vector3 tempos=cam.ScreenToWorldPoint(Input.mousePosition);
            // Keeps the starting z so only x and y follow the pointer.
            transform.position = new Vector3(tempos.x, tempos.y, startpos.z);
        }
    }
    public void OnPointerDown(PointerEventData eventData)
    {
        isgs = true;
    }
    public void OnPointerUp(PointerEventData eventData)
    {
        isgs = false;
        // Compares local x and y with toPoint: with toPoint (100, 50) and wucha 1, a release at
        // (100.5, 50) gives distance 0.5 and counts as reached.
        if (Vector2.Distance(transform.localPosition,toPoint)<wucha)
        {
            if (ActionAfterFinish!=null)
            {
                ActionAfterFinish.CheckCompletion();
            }
        }
        // Resets the position whether or not the target was reached.
        transform.localPosition = startlocapos;
    }
}
