/*
 * Lets a component report its InterractableType and hand back the MonoBehaviour behind it.
 */
using UnityEngine;

public interface IInterractable
{
    InterractableType interractale_type { get; }
    MonoBehaviour GetMB();
}
