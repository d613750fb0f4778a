/*
 * Full map view. While enabled it forces the water's Y scale positive, turns on the map camera and
 * disables fog; disabling restores all three.
 */
using UnityEngine;

// дополнителная карта
public class MapBox : MonoBehaviour {

    public Transform water;
    public GameObject map_camera;

    private float water_sign = 1;

        /// <summary>
            /// Init
            /// </summary>
    void OnEnable()
    {
        // Stores the full Y scale, not just its sign. For example, -1 is stored, set to 1, then
        // restored to -1.
        water_sign = water.localScale.y;
        water.localScale = new Vector3(water.localScale.x, Mathf.Abs(water.localScale.y), water.localScale.z);
        map_camera.SetActive(true);
        RenderSettings.fog = false;
    }
    /// <summary>
        /// DeInit
        /// </summary>
    void OnDisable()
    {
        water.localScale = new Vector3(water.localScale.x, water_sign, water.localScale.z);
        map_camera.SetActive(false);
        RenderSettings.fog = true;
    }
}
