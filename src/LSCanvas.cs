/*
 * Level selection screen. Each frame it sets every level button's sprite, child icon and
 * clickability from the PlayerPrefs key named by its index, where 1 means unlocked. Start clears
 * the streak keys and unlocks key 0, and ButtonCanvas sets the key named after each finished
 * scene.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

public class LSCanvas : MonoBehaviour
{
    public GameObject[] allLevels;
    public Sprite unlocked;
    public Sprite locked;
    void Start()
    {
        PlayerPrefs.SetInt("ConTinAtk", 0);
        PlayerPrefs.SetInt("Atk", 0);
      PlayerPrefs.SetInt("0", 1);
    }

    // Update is called once per frame
    void Update()
    {
        



        if (Input.GetKeyDown(KeyCode.Escape))
        {
            SceneManager.LoadScene("MainMenu");
        }
        CheckLevels();

        if (Input.GetKeyDown(KeyCode.D))
        {
            // Deletes every key, including unlocks and the best score. Key 0 is not set again
            // until Start runs.
            PlayerPrefs.DeleteAll();
        }
    }

    void CheckLevels() {

        for (int i = 0; i < allLevels.Length; i++)
        {
            if (PlayerPrefs.GetInt("" + i) == 1)
            {
                allLevels[i].GetComponent<Button>().interactable = true;
                allLevels[i].GetComponent<Image>().sprite = unlocked;
                allLevels[i].transform.GetChild(0).GetComponent<Image>().enabled = true;

            }
            else if(PlayerPrefs.GetInt("" + i) == 0){
                allLevels[i].GetComponent<Image>().sprite = locked;
                allLevels[i].transform.GetChild(0).GetComponent<Image>().enabled = false;
                //Hide Zero
                if (i+1 > 9)
                {
                    // From index 9 upward, child 1 is hidden too.
                    allLevels[i].transform.GetChild(1).GetComponent<Image>().enabled = false;

                }

                allLevels[i].GetComponent<Button>().interactable = false;
            }
        }
    }

    public void LevelLoad(string number)
    {
        SceneManager.LoadScene(number);
    }
}
