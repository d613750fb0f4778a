/*
 * Food item the player can eat. Eated reads the health and hunger amounts from values, shows them
 * in the popup and raises OnEat with this item. The IInterractable members expose the configured
 * interaction type and the component itself.
 */
using UnityEngine;
using System;

public class Food : MonoBehaviour, IInterractable
{
    [Header("Food info")]
    public StatValuePair[] values;
    [SerializeField]
    protected InterractableType obj_interractable_type;
    [SerializeField]
    private FoodType type_of_food;
    public FoodType TypeOfFood { get { return type_of_food; } }
    public string[] task_keys;
    public event Action<Food> OnEat;
    public bool enable_to_eat = true;

    public virtual void Eated()
    {
        int hp = 0, hunger = 0;
        // When several pairs share a type, the last one wins. A type with no pair shows 0. For
        // example, health 5 and hunger 10 show "Health +5" and "Food +10".
        foreach (StatValuePair pair in values)
        {
            if (pair.type == StatType.health)
            {
                hp = pair.value;
            }
            if (pair.type == StatType.hunger)
            {
                hunger = pair.value;
            }
        }
        MainConroller.Instance.popup.Show(string.Format("Health +{0} \n Food +{1}", hp, hunger));
        // Listeners are only called when at least one is subscribed.
        if (OnEat != null)
        {
            OnEat.Invoke(this);
        }
    }

    #region IInterractable
    public virtual InterractableType interractale_type
    { get { return obj_interractable_type; } }
    public MonoBehaviour GetMB()
    {
        return this;
    }
    #endregion
}

[System.Serializable]
public class StatValuePair
{
    public StatType type;
    public int value;
}
