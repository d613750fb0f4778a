/*
 * Lets animation events reach callbacks supplied from code. Init stores the actions in order, and
 * MethodN invokes the Nth one if that many were registered; otherwise it does nothing.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
public class AnimationEventRef : MonoBehaviour {
	List<System.Action> MethodsToCall;
	[Header ("Names of referred methods")]
	public string[] _methods;
    public void Init(params System.Action[] methods) {
        MethodsToCall = new List<System.Action>();
        MethodsToCall.AddRange(methods);
        // Fills the name list shown in the inspector, so the mapping from slot to method can be
        // checked in the editor.
        _methods = new string[methods.Length];
        for (int i = 0; i < methods.Length; i++)
        {
            _methods[i] = methods[i].Method.Name;
        }
    }
	/// <summary>
	/// Init must run before any of these fires, because the list is created there.
	/// </summary>
	public void Method1() {
		if(MethodsToCall.Count >= 1) {
            Debug.Log("Start metod "+ MethodsToCall.Count);
            MethodsToCall[0].Invoke();
        }
	}
	
	public void Method2() {
        if (MethodsToCall.Count >= 2)
        {
            Debug.Log("1Start metod " + MethodsToCall.Count);
            MethodsToCall[1].Invoke();
        }
	}
	
	public void Method3() {
		if(MethodsToCall.Count >= 3)
			MethodsToCall[2].Invoke();
	}
	
	public void Method4() {
		if(MethodsToCall.Count >= 4)
			MethodsToCall[3].Invoke();
	}
	
	public void Method5() {
		if(MethodsToCall.Count >= 5)
			MethodsToCall[4].Invoke();
	}
	
	public void Method6() {
		if(MethodsToCall.Count >= 6)
			MethodsToCall[5].Invoke();
	}
}
