/*
 * Destroys its object lifeline seconds after Start; Update does nothing.
 */
using UnityEngine;

public class DestroySelf : MonoBehaviour
{
    public float lifeline;
    void Start()
    {
        Destroy(this.gameObject, lifeline);
    }

    void Update()
    {

    }
}
