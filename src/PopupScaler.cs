/*
 * Scales the object linearly with its squared distance to target, from min_scale up to max_scale
 * at max_range_sqr. With the defaults, 50 units (2500) gives 1 + 4 × 0.25 = 2.
 */
using UnityEngine;

public class PopupScaler : MonoBehaviour
{
    public Transform target;
    public float max_scale = 5;
    public float min_scale = 1;
    public float max_range_sqr = 10000;
    Vector3 one = Vector3.one;

    void Update()
    {
        float dist = Vector3.SqrMagnitude(target.position - transform.position);

        dist = Mathf.Clamp(dist, 0, max_range_sqr);

        float value = dist / max_range_sqr;

        transform.localScale = one * (min_scale + (max_scale - min_scale) * value);
    }
}
