/*
 * Turns each left click into an axe throw. It tells ButtonCanvas to spend an axe, then spawns the
 * axe prefab just below the clicked point.
 */
using UnityEngine;

public class GameController : MonoBehaviour
{
    public GameObject axe;
    public float axeOffset=0.6f;
    ButtonCanvas bc;
    void Start()
    {
        bc = GameObject.FindGameObjectWithTag("ButtonCanvas").GetComponent<ButtonCanvas>();

    }

    // Update is called once per frame
    void Update()
    {
        
        // Clicks are ignored once axes run out or the round is decided. They are also ignored
        // while the pointer is over Restart, Return or PlayVideo, whose UIMask flags track hover.
        if (Input.GetMouseButtonDown(0) && 
            !(bc.axeOver || bc.lose || bc.win ||
            GameObject.Find("ButtonCanvas").transform.Find("InGame").transform.Find("Restart").GetComponent<UIMask>().mask
            || GameObject.Find("ButtonCanvas").transform.Find("InGame").transform.Find("Return").GetComponent<UIMask>().mask
            || GameObject.Find("ButtonCanvas").transform.Find("InGame").transform.Find("PlayVideo").GetComponent<UIMask>().mask
            )
            )
        {
            bc.Axed();
            Vector3 screenPos = Input.mousePosition;
            // A z of 1 places the point one unit in front of the main camera before the world
            // conversion.
            screenPos.z = 1;

            Vector3 spawnPosition = Camera.main.ScreenToWorldPoint(screenPos);
            spawnPosition = new Vector3(spawnPosition.x, spawnPosition.y - axeOffset, spawnPosition.z);
            AxeController ac = GameObject.Instantiate(axe, spawnPosition, Quaternion.identity).GetComponentInChildren<AxeController>();
            ac.clickPosition = spawnPosition;
        }
        
    }
}
