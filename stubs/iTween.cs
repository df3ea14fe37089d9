// Small working replacement for the iTween plug-in (not its code): only Hash and MoveBy, which
// MovementScript calls. The tween moves its object each frame.
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
    Vector3 start;
    Vector3 amount;
    float time;
    float elapsed;
    bool pingPong;

    /// <summary>Pairs of name and value.</summary>
    public static Hashtable Hash(params object[] args)
    {
        var hash = new Hashtable();
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            hash[args[i]] = args[i + 1];
        }
        return hash;
    }

    /// <summary>
    /// Moves target by "amount" over "time" seconds; with "looptype" "pingPong" it goes there and
    /// back again for good.
    /// </summary>
    public static void MoveBy(GameObject target, Hashtable args)
    {
        var tween = target.AddComponent<iTween>();
        tween.start = target.transform.localPosition;
        tween.amount = (Vector3)args["amount"];
        tween.time = System.Convert.ToSingle(args["time"]);
        tween.pingPong = "pingPong".Equals(args["looptype"]);
    }

    void Update()
    {
        elapsed += Time.deltaTime;
        float t = elapsed / time;
        if (pingPong)
        {
            t %= 2f;
        }
        if (t > 1f)
        {
            t = pingPong ? 2f - t : 1f;
        }
        transform.localPosition = start + amount * t;
        if (!pingPong && t >= 1f)
        {
            Destroy(this);
        }
    }
}
