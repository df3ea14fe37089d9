using UnityEngine;

/// <summary>
/// Moves its object back and forth by amount, time seconds each way. AxeController removes this
/// and its iTween on a hit unless dontDestroy is set.
/// </summary>
public class MovementScript : MonoBehaviour
{
    public bool dontDestroy;
    public Vector3 amount = new Vector3(2f, 0f, 0f);
    public float time = 2f;

    void Start()
    {
        iTween.MoveBy(gameObject, iTween.Hash("amount", amount, "time", time, "looptype", "pingPong"));
    }
}
