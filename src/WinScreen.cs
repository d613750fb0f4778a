using UnityEngine;
using UnityEngine.UI;

// The win window: shows the reward and stops time; its Next (hidden after the last mission), Restart and Menu buttons call MainConroller.
public class WinScreen : MonoBehaviour
{
    public Text reward;
    public GameObject next;

    public void Show(int reward)
    {
        gameObject.SetActive(true);
        this.reward.text = reward.ToString();
        next.SetActive(StaticData.MissionLevel < StaticData.MaxLevel);
        MainConroller.Instance.Pause();
    }
}
