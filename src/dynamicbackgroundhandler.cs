/*
 * Fits the scene layout to the current screen once at start, then removes itself. Each loop steps
 * a transform by a fixed amount until a camera viewport test passes. The background is scaled
 * until its left marker reaches the left edge, the action bar and pause button are aligned to the
 * screen sides, and floor, edge and ceiling markers are pushed to the view bounds. The resulting
 * coordinates and a drag threshold go to motherBrain.
 */
using System;
using UnityEngine;

[Serializable]
public class dynamicbackgroundhandler : MonoBehaviour
{
    public Transform myTransform;
    public Transform leftSideMarker;
    public Transform cielingMarker;
    public Transform cielingFinder;
    public Transform cielingHelper;
    public Transform floorMarker;
    public Transform edgeMarker;
    public Camera theCamera;
    public Transform actionBar;
    public Transform pauseButton;
    public MotherBrain motherBrain;

    void Start()
    {
        // A 24th of screen width, e.g. 48 pixels on a 1152-pixel-wide screen.
        motherBrain.draggingThreshold = (float)Screen.width / 24;
        
        float screenPos = -1;
        Vector3 barPos = actionBar.localPosition;
        barPos.x = screenPos;
        actionBar.localPosition = barPos;
        Vector3 buttonPos = pauseButton.localPosition;
        buttonPos.x = screenPos;
        pauseButton.localPosition = buttonPos;
        
        while (theCamera.WorldToViewportPoint(leftSideMarker.position).x > 0)
        {
            myTransform.localScale += new Vector3(0.05f, 0.05f, 0.05f);
        }
        
        // Moves the bar until the point 0.4832 world units left of it is within 2% of the left
        // edge.
        while (theCamera.WorldToViewportPoint(actionBar.position - new Vector3(0.4832f, 0, 0)).x > 0.02f)
        {
            barPos = actionBar.localPosition;
            barPos.x = actionBar.localPosition.x + 0.05f;
            actionBar.localPosition = barPos;
        }
        
        while (theCamera.WorldToViewportPoint(pauseButton.position + new Vector3(0.08456f, 0, 0)).x < 0.98f)
        {
            buttonPos = pauseButton.localPosition;
            buttonPos.x = pauseButton.localPosition.x - 0.05f;
            pauseButton.localPosition = buttonPos;
        }
        
        while(theCamera.WorldToViewportPoint(floorMarker.position).y > 0)
        {
            Vector3 floorPos = floorMarker.position;
            floorPos.z = floorMarker.position.z - 0.1f;
            floorMarker.position = floorPos;
        }
        motherBrain.floor = floorMarker.position.z;
        
        while(theCamera.WorldToViewportPoint(edgeMarker.position).x < 1)
        {
            Vector3 edgePos = edgeMarker.position;
            edgePos.x = edgeMarker.position.x + 0.1f;
            edgeMarker.position = edgePos;
        }
        // 0.3 is added beyond the first marker x that reaches the right edge.
        motherBrain.edge = edgeMarker.position.x + 0.3f;
        
        // Moving the background changes where the ceiling markers project, so this runs before the
        // finder search.
        while(theCamera.WorldToViewportPoint(cielingMarker.position).y > 1.1f)
        {
            myTransform.Translate(0, 0, 0.05f);
        }
        
        while(theCamera.WorldToViewportPoint(cielingFinder.position).y < theCamera.WorldToViewportPoint(cielingHelper.position).y)
        {
            Vector3 finderPos = cielingFinder.position;
            finderPos.z = cielingFinder.position.z + 0.1f;
            cielingFinder.position = finderPos;
        }
        motherBrain.cieling = cielingFinder.position.z;
        
        if(motherBrain.DB.tutorial == true)
        {
            buttonPos = pauseButton.localPosition;
            buttonPos.x = 100;
            pauseButton.localPosition = buttonPos;
        }
        
        // Only this component is destroyed; the positioned objects remain.
        Destroy(this);
    }
}
