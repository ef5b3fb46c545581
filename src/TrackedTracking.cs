/*
 * Waits for the image target to be tracked for the first time. After a fixed delay it runs the
 * game's rotation setup and filter placement once, then records the player's zone.
 */
using UnityEngine;
using System.Collections;

public class TrackedTracking : MonoBehaviour {

    public bool seenTracked;
    public static TrackedTracking singleton;

    [SerializeField]
    string lastZone;

    bool waiting;

    void Start()
    {
        singleton = this;

    }
    // Update is called once per frame
    void Update () {
        // waiting stops a second coroutine from starting during the delay. seenTracked stops any
        // later run once the delayed action has fired.
        if(seenTracked == false && waiting == false && Vuforia.DefaultTrackableEventHandler.isTracking ==true)
        {
            waiting = true;
            StartCoroutine(DelayedAction(1.68f));
            
        }
    }

    IEnumerator DelayedAction(float time)
    {
        yield return new WaitForSeconds(time);
        seenTracked = true;
        DoIt();
        lastZone = GameObject.Find("PlayerInput").GetComponent<NetworkInput>().GetZone();
    }

    void DoIt()
    {
        
          RotateGame.singleton.RotateInit();
          FilterPlacement.singleton.PlaceFilter();
        
        

    }

}
