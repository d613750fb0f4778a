/*
 * Restores the herd at scene start from PlayerPrefs, creates the saved number of offspring and
 * lays everyone out behind the player. Every later taming rewrites the saved list of ally indices.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using System.Text;
public class AllyController : MonoBehaviour
{
    public List<Ally> allies;

    private readonly char[] separator = new char[] { ',' };

    public void Init() {
        int child_count = 0;
        int[] tamed_ids = GetTamedAlliesID();
        PlayerController player = MainConroller.Instance.player;
        Transform pl_trans = player.transform;
        if (tamed_ids != null)
        {
            for (int i = 0; i < tamed_ids.Length; i++)
            {
                allies[tamed_ids[i]].AddToHerd();
            }
        }
        List<Ally> childs = new List<Ally>();
        for (int i = 0; i < StaticData.ally_info.ChildCount; i++)
        {
            childs.Add(player.MakeBaby(allies[i]));
        }
        foreach (var ally in allies)
        {
            // The save handler is attached after the restored allies were added, so restoring them
            // never rewrites the save.
            ally.OnTame += (Ally obj) => { SaveTamedAlliedID(); };
            if (ally.ally)
            {

                // Tamed allies stand 25 units behind the player in a row spaced 15 apart: the
                // first at -30 along the right axis, then -15, 0, 15 and 30.
                ally.transform.position = (pl_trans.position + pl_trans.forward * -25) + pl_trans.right * (++child_count - 3) * 15;
            }
        }
        child_count = 0;
        foreach (var child in childs)
        {
            // Children form a second row 50 units back, 10 apart, starting on the player's line:
            // 0, 10, 20.
            child.transform.position = (pl_trans.position + pl_trans.forward * -50) + pl_trans.right * (++child_count - 1) * 10;
        }
    }
    int[] GetTamedAlliesID()
    {
        string st = PlayerPrefs.GetString("TamedAllies", string.Empty);
        if (st == string.Empty) return null;
        string[] arr = st.Split(separator);
        // A stored string such as "0,3" becomes {0, 3}, which are indices into allies.
        int[] new_arr = arr.Select(n => int.Parse(n)).ToArray();
        return new_arr;
    }
    void SaveTamedAlliedID()
    {
        StringBuilder sb = new StringBuilder();
        for (int i = 0; i < allies.Count; i++)
        {
            if (allies[i].ally) { sb.Append(i.ToString()); sb.Append(separator); }
        }
        // Drops the trailing comma, so tamed allies 0 and 3 are saved as "0,3".
        sb.Remove(sb.Length - 1, 1);
        PlayerPrefs.SetString("TamedAllies", sb.ToString());
    }
    [ContextMenu("ClearAllyData")]
    public void ClearAllyData()
    {
        PlayerPrefs.SetString("TamedAllies", string.Empty);
        PlayerPrefs.SetInt("ChildCount", 0);
        PlayerPrefs.SetInt("AllyCount", 0);
        StaticData.ally_info.Init(0, 0);
    }
    [ContextMenu("MaxAllies")]
    public void MaxAllies()
    {
        PlayerPrefs.SetString("TamedAllies", "0,1,2,3,4");
        PlayerPrefs.SetInt("ChildCount", 3);
        PlayerPrefs.SetInt("AllyCount", 5);
        StaticData.ally_info.Init(5, 3);
    }
}
