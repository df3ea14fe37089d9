/*
 * Forwards the blade's contacts to the AxeController in script, and keeps the blade moving forward
 * at the axe's moveSpeed until the axe has hit something.
 */
using UnityEngine;

public class BladeProxy : MonoBehaviour {

    public AxeController script;

    Rigidbody rb;

    bool hit;
    
    // Use this for initialization
    void Start () {
        rb = GetComponent<Rigidbody>();
	}
	
    void OnCollisionEnter(Collision  other)
    {
        if (other.gameObject.tag == "Wall")
        {
            // On a wall hit, the axe is parented under the blade and posed before the wall handler
            // runs; the axe is then stopped and the blade's BoxCollider is disabled.
            script.transform.parent = transform;
            script.transform.localPosition = new Vector3(0f, -.5f, -0.3f);
            script.transform.rotation = Quaternion.Euler(15f, 0f, 0f);
            script.ProxyOnCollisionEnter(other.collider.gameObject, transform);
            script.GetComponent<Rigidbody>().velocity = Vector3.zero;
            GetComponent<BoxCollider>().enabled = false;
        }
    }

    void OnTriggerEnter(Collider other)
    {
        script.ProxyOnTriggerEnter(other.gameObject);
    }

    // Update is called once per frame
    void Update () {
        if (script.hit == false)
        {
        rb.velocity = Vector3.forward * script.moveSpeed;
        }
	}

    
}
