/*
 * Turns trigger contacts into events about interactable objects. Init subscribes the given
 * handlers. Enter and exit look for an IInterractable on the other collider and raise the matching
 * event only when one is found.
 */
using UnityEngine;
using System;

public class InterractableSercher : MonoBehaviour {


    public event Action<IInterractable> OnObjectEnter, OnObjectExit;

    public void Init(Action<IInterractable> OnEnter, Action<IInterractable> OnExit)
    {
        // Handlers are added rather than replaced, so calling Init twice invokes each one twice.
        OnObjectEnter += OnEnter;
        OnObjectExit += OnExit;
    }

    private void OnTriggerEnter(Collider trigger)
    {
        IInterractable interractables = trigger.GetComponent<IInterractable>();
        if (interractables != null && OnObjectEnter != null)
        {
            OnObjectEnter.Invoke(interractables);
        }
    }

    private void OnTriggerExit(Collider trigger)
    {
        IInterractable interractables = trigger.GetComponent<IInterractable>();
        if (interractables != null && OnObjectExit != null)
        {
            OnObjectExit.Invoke(interractables);
        }
       
         
        }
    }
