/*
 * Routes the Escape key (the Android back button) to the most recently registered button. With
 * none registered, it zeroes the time scale through the TimeBooster on the same object and shows
 * the quit dialogue. Other scripts reach the component through the static Instace, which Awake
 * sets.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class AndroidBackButtonQueue : MonoBehaviour
{

    public List<Button> backButtonsQueue = new List<Button>();

    public GameObject confirmQuitDialogue;

    public static AndroidBackButtonQueue Instace;

    void Awake()
    {
        Instace = this;
    }
    // Update is called once per frame
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (backButtonsQueue.Count > 0)
            {
                backButtonsQueue[backButtonsQueue.Count - 1].onClick.Invoke();
            }
            else
            {
                TimeBooster booster = GetComponent<TimeBooster>();
                booster.MultiplyTimescale(0);

                confirmQuitDialogue.SetActive(true);
            }
        }
    }

    public void AddButton(Button b)
    {
        // Removing first keeps each button in the list at most once and moves a re-added button to
        // the top.
        RemoveButton(b);
        backButtonsQueue.Add(b);
    }

    public void RemoveButton(Button b)
    {
        while (backButtonsQueue.Contains(b))
        {
            backButtonsQueue.Remove(b);
        }
    }

    public void QuitApp()
    {
        Debug.Log("QuitApp()");
        Application.Quit();
    }
}
