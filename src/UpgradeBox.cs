/*
 * Shows the player's gold, level and stats, and lets gold buy stat levels. Awake builds the map
 * from stat types to UpgradeItem rows and calls Show. IncreaseStat charges the price, raises the
 * stored level, notifies PlayerController and saves. It then calls Show again to refresh every
 * label and slider.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class UpgradeBox : MonoBehaviour 
{
	public Text levelText;
	public Text healthText;
	public Text energyText;
	public Text hungerText;
	public Text waterText;
    public Text AvalvlText;

    public UpgradeItem health;
	public UpgradeItem energy;
	public UpgradeItem hunger;
	public UpgradeItem water;
	[Space(5)]
	public Text gold;

	public Image crit;
	[Space(5)]
	public Sprite crit_locked;
	public Sprite crit_unlocked;

	/// <summary>
	/// Lets Show update each row by stat type from StaticData.StatLevels.
	/// </summary>
	Dictionary<StatType, UpgradeItem> items;

	void Awake()
	{
		Init();
	}

	public void Init()
	{
		items = new Dictionary<StatType, UpgradeItem>();
		items.Add (StatType.health, health);
		items.Add (StatType.energy, energy);
		items.Add (StatType.hunger, hunger);
		items.Add (StatType.water, water);
		Show();
	}

	public void Show()
	{
		gameObject.SetActive(true);

		gold.text = StaticData.GoldCurrent.ToString();
        var level = StaticData.PlayerLevel.ToString();
		levelText.text = level;
        AvalvlText.text = level;
		healthText.text = PlayerController.Instance.Stats[StatType.health].ToString();
		energyText.text = PlayerController.Instance.Stats[StatType.energy].ToString();
		hungerText.text = PlayerController.Instance.Stats[StatType.hunger].ToString();
		waterText.text = PlayerController.Instance.Stats[StatType.water].ToString();

        MainConroller.Instance.gold.text = StaticData.GoldCurrent.ToString();

		foreach (var item in items)
		{
			// Stat levels map to tenths, so level 4 gives 0.4. Level 10 gives 1, which hides that
			// row's buy button.
			var percent = StaticData.StatLevels[item.Key] / 10f;
			item.Value.SetValue(percent, StaticData.GetUpgradePrice(item.Key));
		}

        // The crit sprite is unlocked from player level 21 upward.
        crit.sprite = StaticData.PlayerLevel >= 21 ? crit_unlocked : crit_locked;
    }

	/// <summary>
	/// Takes an int so UI buttons can pass the StatType value. Nothing changes when gold is below
	/// the price.
	/// </summary>
	public void IncreaseStat(int s_type)
	{
		var type = (StatType)s_type;
		if (StaticData.GoldCurrent < StaticData.GetUpgradePrice(type)) return;
		StaticData.GoldCurrent -= StaticData.GetUpgradePrice(type);
		StaticData.StatLevels[type]++;
		PlayerController.Instance.StatIncreased (type);
		StaticData.Save();
		Show();
	}
}
