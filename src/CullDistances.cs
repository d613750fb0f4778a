/*
 * Applies the per-layer cull distances to this camera every frame, so edits in the inspector take
 * effect live.
 */
using UnityEngine;

public class CullDistances : MonoBehaviour
{
    public float[] distances;
    void Update()
    {
        Camera c = GetComponent<Camera>();
        c.layerCullDistances = distances;
    }
}
