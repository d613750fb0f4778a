/*
 * Floating text shown at a world point. It faces the camera, rises, fades out over its last
 * fade_time seconds, and then returns itself to the pool under the "Popup" key.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class InGamePopup : MonoBehaviour {

    public TextMesh text;
    public float TTL, speed, fade_time = 1f;

    private Color color;
    private float special_ttl;
    public void Show(Vector3 point, Color col, string val, float ttl = 0)
    {
        transform.position = point;
        text.color = col;
        text.text = val;
        color = col;
        // A ttl of 0 means the default TTL is used.
        special_ttl = (ttl == 0) ? TTL : ttl;
        StartCoroutine("cr_Flash");
        text.GetComponent<Renderer>().sortingOrder = 10;
        gameObject.SetActive(true);
    }

    private IEnumerator cr_Flash()
    {
        float t = 0;
        Color col = color;
        while (t < special_ttl)
        {
           transform.LookAt(PlayerController.Instance.camera.transform);
           // Keeps only the yaw from LookAt plus 180 degrees, so the text stays upright and turned
           // toward the camera.
           transform.rotation=Quaternion.Euler(0,transform.eulerAngles.y+180,0);
            t += Time.deltaTime;
            transform.Translate(0f,speed * Time.deltaTime,0f);
            // Alpha stays at 1 until the last fade_time seconds, then falls linearly. For example,
            // ttl 3 and fade 1 give 0.5 at t = 2.5.
            col.a = t < (special_ttl - fade_time) ? 1 : ((special_ttl - t) / fade_time);
            text.color = col;
            yield return null;
        }
        MonoPull.Instance.Return(gameObject,"Popup");
        
    }
}
