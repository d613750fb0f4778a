/*
 * Plays named sound effects through a small pool of AudioSource children on this object, reached
 * through the static Instance set in Awake. Refresh builds or collects the pool, and Play picks a
 * free source. Clips are looked up in StaticData.Audio, so StaticData.Init must have loaded them
 * first.
 */
using UnityEngine;

public class Sounder : MonoBehaviour
{
    public static Sounder Instance;

    public int SourcesCount = 5;
    AudioSource[] sources ;

    void Awake()
    {
        Instance = this;
        Refresh();
    }

    [ContextMenu("Refresh")]
    public void Refresh()
    {
        // The pool is rebuilt only when the child count differs from SourcesCount; otherwise the
        // existing children's sources are reused.
        if (transform.childCount != SourcesCount)
        {
            for (int i = transform.childCount - 1; i >= 0; i--)
            {
                DestroyImmediate(transform.GetChild(i).gameObject);
            }

            sources = new AudioSource[SourcesCount];
            for (int i = 0; i < SourcesCount; i++)
            {
                GameObject go = new GameObject("Source"+(i+1).ToString());
                go.transform.parent = transform;
                go.transform.localPosition = Vector3.zero;
                sources[i] = go.AddComponent<AudioSource>();
                sources[i].playOnAwake = false;
                sources[i].loop = false;
            }
        }
        else
        {
            sources = GetComponentsInChildren<AudioSource>();
        }
    }

    public void Play(string name)
    {
        Play(name, 1f);
    }
    public void Play(string name, float volume)
    {
        AudioClip clip = StaticData.Audio[name];
        // The first idle source wins. When all are busy, a random one (index 0 to SourcesCount-1)
        // is cut off and reused.
        for (int i = 0; i < sources.Length; i++)
        {
            if (!sources[i].isPlaying)
            {
                sources[i].clip = clip;
                sources[i].volume = volume;
                sources[i].Play();
                return;
            }
        }
        AudioSource source = sources[Random.Range(0, SourcesCount)];
        source.clip = clip;
        source.volume = volume;
        source.Play();
        return;
    }
    public bool IsPlaying(string name)
    {
        // True if any source holds this clip and is currently playing it.
        AudioClip clip = StaticData.Audio[name];
        for (int i = 0; i < sources.Length; i++)
        {
            if (sources[i].clip == clip && sources[i].isPlaying)
            {
                return true;
            }
        }
        return false;
    }

    public void PlayButtonSound()
    {
        Play("BtnDown");
    }
}
