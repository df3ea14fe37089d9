/*
 * Main menu screen. On start it initializes the SDK singleton, tints the Music icon by the Source
 * key, resets the score and streak keys and unlocks key 0. Play opens the first locked level.
 * Source toggles the key that ButtonCanvas reads to mute win particles.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

public class MainMenu : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        ASCSDKInterface.Instance.Init();
        if (PlayerPrefs.GetInt("Source") == 0)
        {
            gameObject.transform.Find("Music").GetComponent<Image>().color = new Vector4(1,1,1,1);
        }
        else
        {
            // A gray tint marks Source 1, the muted state.
            float a = 0.75686276f;
            gameObject.transform.Find("Music").GetComponent<Image>().color = new Vector4(a,a,a,1);
        }

        
        PlayerPrefs.SetInt("Score", 0);
        PlayerPrefs.SetInt("ConTinAtk", 0);
        PlayerPrefs.SetInt("Atk", 0);
        PlayerPrefs.SetInt("0", 1);
    }

    // Update is called once per frame
    void Update()
    {

        if (Input.GetKeyDown(KeyCode.Escape))
        {

            // Escape uses the SDK exit when supported and otherwise quits the application.
            if (ASCSDKInterface.Instance.IsSupportExit())
            {
                ASCSDKInterface.Instance.SDKExit();
            }
            else
            {
                Application.Quit();
            }
        }
    }

    public void Play()
    {

      

        // Scans keys 0 to 49 and requests the first scene whose key is 0. When key 49 is 1, scene
        // 50 is also requested after the loop.
        for (int i = 0; i < 50; i++)
        {

            if (PlayerPrefs.GetInt("" + i) == 0)
            {
                SceneManager.LoadScene("" + i);
                break;
            }       
        }

        if (PlayerPrefs.GetInt("49")== 1)
        {
            SceneManager.LoadScene("50");
        }
        
    }

    public void Source()
    {
        if (PlayerPrefs.GetInt("Source") == 0)
        {
            PlayerPrefs.SetInt("Source", 1);
            float a = 0.75686276f;
            gameObject.transform.Find("Music").GetComponent<Image>().color = new Vector4(a, a, a, 1);

        }

        else
        {
            PlayerPrefs.SetInt("Source", 0);
            gameObject.transform.Find("Music").GetComponent<Image>().color = new Vector4(1, 1, 1, 1);

        }
    }

    public void LevelOnClick()
    {
        SceneManager.LoadScene("LevelSelection");
    }

}
