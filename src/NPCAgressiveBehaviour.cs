using System.Collections;
using UnityEngine;

// Неписи
public class NPCAgressiveBehaviour : NPCBehaviour {

    public float agrro_range_sqr = 0;

    /// <summary>
    /// если расстояние меньше агро размаха
    /// то включить боевой режим,
    /// в противном случае - обычный режим
    /// </summary>
    private IEnumerator cr_Check()
    {
        var wfs = new WaitForSeconds(1);
        PlayerController player = PlayerController.Instance; 
        while (true)
        {
            yield return wfs;
            if ((player.position - transform.position).sqrMagnitude < agrro_range_sqr) {
                ToBattleState();
            }
            else
            {
                ToSimpleState();
            }
        }
    }
    
    public override void Init()
    {
        base.Init();
        StartCoroutine(cr_Check());
    }

}
