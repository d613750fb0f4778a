/*
 * Health bar made of sprites. It shows a fraction by scaling the fill sprite's X relative to its
 * starting width. Init records that width once, and value converts between a fraction and a scale.
 * The show and hide coroutines fade the back and fill sprites in or out over anim_time.
 */
using System.Collections;
using UnityEngine;

public class HealthIndicator : SimpleIndicator {

    public SpriteRenderer sr_fill;
    private Transform fill_trans;
    private float base_x_scale, x_scale;

    public override void Init()
    {
        // Init runs only once; later calls return early.
        if (inited)
        {
            return;
        }
        if (!gameObject.activeInHierarchy)
        {
            gameObject.SetActive(true);
        }
        fill_trans = sr_fill.transform;
        base_x_scale = fill_trans.localScale.x;
        x_scale = base_x_scale;
        inited = true;
    }
    public float value
    {
        get
        {
            // For example, base width 2 and current width 1 read as 0.5.
            return (x_scale / base_x_scale);
        }
        set
        {
            x_scale = base_x_scale * value;
            tmp_vect.x = x_scale;
            // tmp_vect keeps Y and Z at 1, so every write also sets those axes to 1.
            fill_trans.localScale = tmp_vect;
        }
    }

    Vector3 tmp_vect = Vector3.one;



    protected override IEnumerator cr_Show()
    {
        Color col = Color.white;
        float time = 0;
        while (time < anim_time)
        {
            yield return null;
            time += Time.deltaTime;
            // Alpha rises linearly from 0 toward 1 as time reaches anim_time.
            col.a = time / anim_time;
           sr_back.color = col;
            sr_fill.color = col;
        }
    }

    protected override IEnumerator cr_Hide()
    {
        Color col = Color.white;
        float time = anim_time;
        while (time > 0)
        {
            yield return null;
            time -= Time.deltaTime;
            // Alpha falls from 1 toward 0 as time runs down.
            col.a = time / anim_time;
            sr_back.color = col;
            sr_fill.color = col;
        }
    }
}
