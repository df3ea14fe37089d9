using UnityEngine;

public class RandomTarget : MonoBehaviour
{
    public float childCount = 4;
    void Start()
    {
        // The int overload of Random.Range excludes the upper bound, so r is 0, 1 or 2 and child 3
        // is never picked. Exactly one child stays active.
        int r = Random.Range(0, 3);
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
