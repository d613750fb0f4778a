/*
 * Switches between above-water and underwater presentation when the player crosses the water level
 * offset by anim_camera_target_position.y. The switch covers fog, the camera animation, the water
 * plane's scale, the music, the tagged object sets and extra effect components.
 */
using UnityEngine;

public class CameraUnderwater : MonoBehaviour
{
    public Transform water_trans;
    public Transform camera_target;
    public Animator anim;
    public MonoBehaviour[] shaders;
    public Vector3 anim_camera_target_position;
    bool underwater_prev_frame;
    GameObject[] above_water_objects, under_water_objects;

    public AudioSource music;
    public AudioClip underwater_music,
        abovewater_music;

    void Start() {
        above_water_objects = GameObject.FindGameObjectsWithTag("AboveWater");
        under_water_objects = GameObject.FindGameObjectsWithTag("UnderWater");
    }

    public bool IsUnderwater { get {
                return PlayerController.Instance.position.y < PlayerController.Instance.water_level + anim_camera_target_position.y
                ;
            }
    }
    

    void Update()
    {
        
        bool is_under_water = IsUnderwater;
        // Effects are applied only when the state changes. The previous state starts as false, so
        // starting underwater triggers the switch on the first frame, and starting above water
        // does nothing.
        if (is_under_water != underwater_prev_frame)
        {
            SetUnderwaterEffect(is_under_water);
        }

        underwater_prev_frame = is_under_water;
    }

    void SetUnderwaterEffect(bool value) {
        RenderSettings.fog = value;
        anim.Play(value ? "ToUnderWater" : "ToAboveWater");
        // Negates the water plane's y scale while underwater, which mirrors it.
        water_trans.localScale = new Vector3(water_trans.localScale.x, value ? -1 : 1, water_trans.localScale.z);
        
        
        music.Stop();
        music.clip = value ? underwater_music : abovewater_music;
        // Underwater music plays at 0.8 volume and surface music at 0.05.
        music.volume = value ? 0.8f : 0.05f;
        music.Play();
        foreach (var o in under_water_objects) {
            o.SetActive(value);
        }
        foreach (var o in above_water_objects)
        {
            o.SetActive(!value);
        }
        foreach (var s in shaders) {
            s.enabled = value;
        }

    }
}
