/*
 * Shows a white text message for show_time seconds, then fades its alpha to zero over flash_time
 * and hides the object. Show stops any running fade, so a new message restarts the timing at full
 * opacity.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class PopupInfo : MonoBehaviour
{
    public Text label;
    public float show_time;
    public float flash_time;

    public void Show(string text)
    {
        gameObject.SetActive(true);
        StopAllCoroutines();

        label.text = text;
        StartCoroutine("cr_Show");
    }

    IEnumerator cr_Show()
    {
        Color col = Color.white;
        float t = flash_time;
        label.color = col;

        yield return new WaitForSeconds(show_time);

        while (t > 0)
        {
            yield return null;

            t -= Time.deltaTime;
            col.a = t / flash_time;

            label.color = col;
        }

        gameObject.SetActive(false);
    }
}
