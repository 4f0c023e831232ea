/*
 * A ScriptableObject that carries one GameObject, SceneGo, the prefab for a scene.
 */
using UnityEngine;

public class SceneInfoBase : ScriptableObject
{
    public GameObject SceneGo;
}
