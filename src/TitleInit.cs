/*
 * Keeps the title screen in landscape and offers a key that clears save flags. Start turns off
 * portrait autorotation, and Update follows the device between the two landscape orientations.
 */
using System;
using UnityEngine;

[Serializable]
public class TitleInit : MonoBehaviour
{
    void Start()
    { 
        iPhoneKeyboard.autorotateToPortrait = false;
        iPhoneKeyboard.autorotateToPortraitUpsideDown = false;
    }

    void Update()
    {        
        //Landscape rotation fix
        if (Input.deviceOrientation == DeviceOrientation.LandscapeRight)
            Screen.orientation = ScreenOrientation.LandscapeRight;
        else if (Input.deviceOrientation == DeviceOrientation.LandscapeLeft)
            Screen.orientation = ScreenOrientation.LandscapeLeft;    
        
        if (Input.GetKeyDown("a"))
        {
            print("saves cleared");
            // Pressing A marks all three save slots as empty.
            PlayerPrefs.SetInt("1saveExists", 0);
            PlayerPrefs.SetInt("2saveExists", 0);
            PlayerPrefs.SetInt("3saveExists", 0);
        }
    }
}
