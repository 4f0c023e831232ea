/*
 * On every left-button release, spawns a clickgo copy under this transform at the cursor's world
 * position, keeping this object's z.
 */
using UnityEngine;

public class GameMouseClick : MonoBehaviour
{
    public GameObject clickgo;

    // Update is called once per frame
    void Update()
    {
        if (Input.GetMouseButtonUp(0))
        {
            Vector3 worldPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            Instantiate(clickgo, transform).transform.position = new Vector3(worldPos.x, worldPos.y, transform.position.z);
        }
    }
}
