/*
 * Once LevelLoadFunction registers the listener, a click loads the scene named by the child Text's
 * string.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class LevelNumber : MonoBehaviour
{
    public void LevelLoadFunction()
    {
        GetComponent<Button>().onClick.AddListener(LevelSelect);
    }
    public void LevelSelect()
    {
        SceneManager.LoadScene(GetComponentInChildren<Text>().text);
    }
}
