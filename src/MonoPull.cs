/*
 * Object pool keyed by name. Each child of this object is a slot whose name is the key. Its first
 * child is a template that is never handed out, and the remaining children are the pooled
 * instances. Pop hands out an inactive instance, or clones the template when none is free. Return
 * deactivates an instance and marks it free again. Init must run before any use, and it also sets
 * the static Instance.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

// пул объектов
public class MonoPull : MonoBehaviour {

    public static MonoPull Instance;
    private Dictionary<string, List<PullNode>> hash;
    private Dictionary<string, GameObject> aux;


    private class PullNode
    {
        public GameObject obj;
        public bool active;
    }

        /// <summary>
            /// инит пула
            /// </summary>
    public void Init()
    {
        Instance = this;
        hash = new Dictionary<string, List<PullNode>>();
        aux = new Dictionary<string, GameObject>();

        for (int i = 0; i < transform.childCount; i++){
            Transform slot_temp = transform.GetChild(i);
            // Duplicate slot names make Dictionary.Add throw.
            hash.Add(slot_temp.name, new List<PullNode>());
            aux.Add(slot_temp.name, slot_temp.GetChild(0).gameObject);
            // Starting at 1 skips the template at index 0.
            for (int j = 1; j < slot_temp.childCount; j++){
                hash[slot_temp.name].Add(new PullNode()
                {
                    obj = slot_temp.GetChild(j).gameObject
                });
            }
        }
    }

    public void InitForEditor()
    {
        aux = new Dictionary<string, GameObject>();

        for (int i = 0; i < transform.childCount; i++)
        {
            Transform slot_temp = transform.GetChild(i);
            aux.Add(slot_temp.name, slot_temp.GetChild(0).gameObject);
        }
    }

    public GameObject Get(string key)
    {
        return aux[key];
    }

    public GameObject Pop(string key)
    {
        // Takes the first free node in list order.
        PullNode node = hash[key].Find(x => !x.active);
        if (node == null){
            node = Extend(key);
        }
        Rigidbody rigidbody = node.obj.gameObject.GetComponent<Rigidbody>();
        if(rigidbody)
        {
            // Pooled rigidbodies are made dynamic each time they are handed out.
            rigidbody.isKinematic = false;
        }
        node.active = true;
        node.obj.SetActive(true);
        return node.obj;
    }

    public void Return(GameObject obj, string key)
    {
        PullNode node = hash[key].Find(x => x.obj == obj);
        node.active = false;
        node.obj.SetActive(false);
    }

    public void Return(GameObject obj)
    {
        // Searches every key. Linq First throws if the object belongs to no slot.
        string key = hash.First(x => x.Value.Find(y => y.obj == obj) != null).Key;
        Return(obj, key);
    }

    private PullNode Extend(string key)
    {
        GameObject obj = Instantiate(aux[key]);
        // The clone is placed under the same slot as the template, next to its siblings.
        obj.transform.SetParent(aux[key].transform.parent);
        PullNode node = new PullNode()
        {
            obj = obj
        };
        hash[key].Add(node);
        return node;
    }
}
