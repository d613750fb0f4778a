/*
 * Mission panel with a task text, an icon and an "x/y" progress text. Start makes the icon and
 * progress visible.
 */
using UnityEngine;
using UnityEngine.UI;

public class MissionBox : MonoBehaviour
{
    public Text task, progress;
    public Image icon;
    public void Start()
    {
        icon.gameObject.SetActive(true);
        progress.gameObject.SetActive(true);
    }
    public void SetText(string text)
    {
        task.text = text;
    }
    public void SetProgress(int now, int req)
    {
        // For example, 3 and 10 show "3/10".
        progress.text = string.Format("{0}/{1}", now.ToString(), req.ToString());
    }
    public void HideProgress()
    {
        // Empties the text but leaves the progress object active.
        progress.text = string.Empty;
    }
}
