/*
 * Lets the player carry objects in front of the camera. While nothing is carried, a ray from the
 * screen centre picks up a Pickupable hit within 400 units and turns off its gravity. While
 * carrying, the object eases toward a point distance units ahead of the camera and is released
 * with gravity restored once near a green or purple entry. OnGUI draws a small debug box showing
 * the carrying flag.
 */
using UnityEngine;

public class DragV2 : MonoBehaviour {
 
    private GameObject mainCamera;
    private GameObject carriedObject;
    private bool carrying;
    public float distance;
    public float smooth;
    private float distrec;

    void Start()
    {
        mainCamera = GameObject.FindWithTag("MainCamera"); 
    }

    void Update()
    {
        if (carrying)
        {
            carry(carriedObject);
            dropObject();
        }
        else
        {
            pickup();
        }
    }

    void carry(GameObject o)
    {
        // Lerp by deltaTime times smooth each frame, so a higher smooth closes the gap faster;
        // smooth 10 at 60 fps moves about a sixth of the way per frame.
        o.transform.position = Vector3.Lerp(o.transform.position, mainCamera.transform.position + mainCamera.transform.forward * distance, Time.deltaTime * smooth);
    }

    void pickup()
    {
        Ray ray = Camera.main.ViewportPointToRay(new Vector3(0.5f, 0.5f, 0f));
        RaycastHit hit;
        // Only the first collider hit counts, so a Pickupable behind another collider cannot be
        // grabbed.
        if (Physics.Raycast(ray, out hit) &&  hit.distance < 400 )
        {  
            Pickupable p = hit.collider.GetComponent<Pickupable>();
            if (p != null)
            {
                carrying = true;
                carriedObject = p.gameObject;
                // The picked object must have a Rigidbody, since its gravity is switched off here
                // and back on in dropObject.
                p.gameObject.GetComponent<Rigidbody>().useGravity = false;
            }
        }
    }

    void dropObject()
    {
        RaycastHit hit;

        // Release happens once the path to either entry reports a hit within 20 units.
        if (Physics.Linecast(carriedObject.transform.position, GameObject.FindGameObjectWithTag("Green Entry").transform.position, out hit) && hit.distance < 20 || Physics.Linecast(carriedObject.transform.position, GameObject.FindGameObjectWithTag("Purple Entry").transform.position, out hit))
        {
            // The distance is checked again because the second linecast has no limit of its own,
            // and hit holds the result of whichever linecast ran last.
            if (hit.distance < 20)
            {
                carrying = false;
                carriedObject.gameObject.GetComponent<Rigidbody>().useGravity = true;
                carriedObject = null;
            }
        }
    }

    void OnGUI()
    {
        GUI.Box(new Rect(Screen.width / 2 - 100, Screen.height / 2 - 100, 150, 20), string.Empty + distrec + " " + carrying);
    }
	
}
