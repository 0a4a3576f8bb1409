using System;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Passes the pointer events of a level map sector on to whoever listens.
/// </summary>
public class SectorEventsHandler : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    public static event Action OnPointerDown = () => { };
    public static event Action OnPointerUp = () => { };

    void IPointerDownHandler.OnPointerDown(PointerEventData eventData)
    {
        OnPointerDown();
    }

    void IPointerUpHandler.OnPointerUp(PointerEventData eventData)
    {
        OnPointerUp();
    }
}
