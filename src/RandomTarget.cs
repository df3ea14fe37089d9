using UnityEngine;

public class RandomTarget : MonoBehaviour
{
    public float childCount = 4;
    void Start()
    {
        // The int overload of Random.Range excludes the upper bound, so r is any of the childCount
        // children. Exactly one child stays active.
        int r = Random.Range(0, (int)childCount);
        for (int i = 0; i < childCount;i++){
            if (i != r)
            {
                transform.GetChild(i).gameObject.SetActive(false);

             
            }            
        }
        transform.GetChild(r).gameObject.SetActive(true);
    }

    // Update is called once per frame
    void Update()
    {

    }
}
