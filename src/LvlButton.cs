/*
 * Set renames the object to Level plus the number, shows the number and enables the Button only
 * when open; a tap stores the level in StaticData.MissionLevel before calling onTap.
 */
using UnityEngine;
using UnityEngine.UI;

// A level button of the menu; MenuController.OpenLevels opens it.
public class LvlButton : MonoBehaviour
{
    public Button btn;
    public Text label;
    public bool Open;

    public void Set(int level, System.Action onTap, bool open)
    {
        name = "Level" + level;
        if (label == null) label = GetComponentInChildren<Text>();
        label.text = level.ToString();
        Open = open;
        btn.interactable = open;
        btn.onClick.AddListener(() =>
        {
            StaticData.MissionLevel = level;
            onTap();
        });
    }
}
