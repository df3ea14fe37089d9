/*
 * Fades the child images Time, Time2 and ConTin from opaque to transparent over two seconds, then
 * destroys its own object.
 */
using UnityEngine;
using UnityEngine.UI;

public class Des : MonoBehaviour
{
    private float time=0;
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        time += Time.deltaTime;

        // Alpha is 1 - time/2, so at one second it is 0.5.
        transform.Find("Time").GetComponent<Image>().color = new Vector4(1, 1, 1, (1 - time / 2));
        transform.Find("Time2").GetComponent<Image>().color = new Vector4(1, 1, 1, (1 - time / 2));
        transform.Find("ConTin").GetComponent<Image>().color = new Vector4(1, 1, 1, (1 - time / 2));

        if (time >= 2)
        {
            Destroy(gameObject);
        }
    }
}
