/*
 * Asks MIBEVO_Show for an incentivized show when clicked. Each IncentivizedComplited event adds
 * 200 gold and refreshes the gold text.
 */
using UnityEngine;
using UnityEngine.UI;

public class EarnButton : MonoBehaviour
{

    public Text moneyText;
    public Button earnButton;
    void Start()
    {

    }

    private void ChangeMoneyText(int newVal)
    {
        moneyText.text = newVal.ToString();
    }

    public void GiveReward()
    {

        Debug.Log("GiveReward");
        StaticData.AddGold(200);
        ChangeMoneyText(StaticData.GoldCurrent);
    }

    void OnEnable()
    {
        // Listeners are cleared before the handler is added, so enabling the object repeatedly
        // never stacks click handlers. The static event is subscribed here and removed in
        // OnDisable.
        earnButton.onClick.RemoveAllListeners();
        earnButton.onClick.AddListener(EarnButtonHandler);
        MIBEVO_Show.IncentivizedComplited += GiveReward;
        ChangeMoneyText(StaticData.GoldCurrent);
    }
    void OnDisable()
    {
        MIBEVO_Show.IncentivizedComplited -= GiveReward;
    }

    public void EarnButtonHandler()
    {
        MIBEVO_Show.Instance.ShowIncentivized();
    }


    void Update()
    {
        // Polled each frame so that the button follows availability.
        earnButton.interactable = MIBEVO_Show.IncentivizedAvailable;
    }
}
