/*
 * Turns a 0..1 UI slider into a -1..1 control that springs back to center when released. It also
 * reports whether a pointer is currently held down on it.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class HeigthSlider : MonoBehaviour, IPointerDownHandler, IPointerUpHandler {
    
    private bool interracting;
    public Slider slider;
    /// <summary>
    /// For example, slider 0.75 reads as 0.5, and setting -1 gives slider 0.
    /// </summary>
    public float value { get { return (slider.value - .5f) * 2f; } set { slider.value = Mathf.Clamp((value / 2 + .5f), 0, 1); } }

    public bool Interracting { get { return interracting; } }

    public void OnPointerDown(PointerEventData eventData)
    {
        interracting = true;
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        interracting = false;
        // Releasing the pointer resets the control to 0, which puts the slider at 0.5.
        value = 0;
    }
}
