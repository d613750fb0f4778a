/*
 * Fills the statistics panel from StaticData: gold, level, a hint text when the player has no
 * allies or no children, and one icon per ally and per child.
 */
using UnityEngine;
using UnityEngine.UI;

public class StatisticBox : MonoBehaviour
{
    public Text level;

    public GameObject[] herd;
    public GameObject[] breed;

    public RectTransform herd_parent;

    public Text message_herd;
    public Text message_breed;

    public float herd_width_base=100f;

    public Text Gold;
    public Slider ExpSlider;
    
    void Start()
    {
        Show();
    }

    public void Show()
    {
        gameObject.SetActive(true);

        Gold.text = StaticData.GoldCurrent.ToString();
        level.text = StaticData.PlayerLevel.ToString();
        
        message_herd.gameObject.SetActive(StaticData.ally_info.AllyCount == 0);
        message_breed.gameObject.SetActive(StaticData.ally_info.ChildCount == 0);

        // The herd area widens by herd_width_base per ally, so 3 allies at 100 give a width of
        // 300.
        herd_parent.sizeDelta = new Vector2(herd_width_base * StaticData.ally_info.AllyCount, herd_parent.sizeDelta.y);

        // Icons are only ever switched on here. herd and breed must be at least as long as the
        // counts.
        for (int i = 0; i < StaticData.ally_info.AllyCount; i++)
        {
            herd[i].SetActive(true);
        }

        for (int i = 0; i < StaticData.ally_info.ChildCount; i++)
        {
            breed[i].SetActive(true);
        }
    }

    public void AddToHerd()
    {
        // Hides the herd hint and re-enables the icons without resizing herd_parent.
        message_herd.gameObject.SetActive(false);

        for (int i =0;i<StaticData.ally_info.AllyCount;i++)
        {
            herd[i].SetActive(true);
        }
    }
    public void AddToBreed()
    {
        message_breed.gameObject.SetActive(false);

        for (int i = 0; i < StaticData.ally_info.ChildCount; i++)
        {
            breed[i].SetActive(true);
        }
    }
}
