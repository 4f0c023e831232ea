/*
 * Gives both scene components and data assets a shared IDRecorder field.
 */
using UnityEngine;

public abstract class MonoBehaviourWithID : MonoBehaviour {
    public IDRecorder ID;
}

public abstract class ScriptableObjectWithID : ScriptableObject {
    public IDRecorder ID;
}
