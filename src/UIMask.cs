/*
 * Tracks whether the pointer is over this UI element. GameController reads mask so that clicks on
 * these buttons do not throw axes.
 */
using UnityEngine;
using UnityEngine.EventSystems;
public class UIMask : MonoBehaviour, IPointerExitHandler,IPointerEnterHandler
{
    public bool mask = false;
    public void OnPointerEnter(PointerEventData eventData)
    {
        mask = true;
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        mask = false;
    }
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {

    }
}
