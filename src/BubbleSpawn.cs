using System;
using UnityEngine;

public class BubbleSpawn : MonoBehaviour {
    
    private GameObject[] positions; //positions array holds the locations where the bubbles should be spawned, it was automatically detected through the bubble spawner tag in c# 
	public GameObject pLeaf; 
	public GameObject pSand; 
	public GameObject pHair; 
	public GameObject pBacteria; 
	public GameObject pChemical; 
	public GameObject pVirus; 
	public GameObject pGroup;

	public static BubbleSpawn singleton;

	private bool spawned = false;


	// Use this for initialization
	void Start () {
        singleton = this;
        SpawnBubbles ();
        spawned = true;
	}

	GameObject NameToPrefab (string name) { //feed the prefab's name and return the prefab
		switch (name) {
		case "Leaf":
			return this.pLeaf;
		case "Sand":
			return this.pSand;
		case "Hair":
			return this.pHair;
		case "Bacteria":
			return this.pBacteria;
		case "Chemical":
			return this.pChemical;
		case "Virus":
			return this.pVirus;
		default:
			return null;
		}
	}
    
    /// <summary>
    /// Spawn points and bubbles share a naming scheme of a type word, a space and a suffix. A name
    /// with no space is returned whole, and an empty name gives an empty string.
    /// </summary>
    public static string RetrieveTypeName(string name)
    {
        
        string[] names = name.Split(' ');
        if (names.Length > 0)
        {
            return names[0];
        }
        return string.Empty;
    }
	
	public bool SpawnBubbles () { //spawn bubble module, return true if sucessfully spawned
		// All six prefabs are required. A missing one aborts before any grouping object is
		// created.
		if (this.pLeaf == null || this.pSand == null || this.pHair == null || this.pBacteria == null || this.pChemical == null || this.pVirus == null) {
			return false;
		}

		// A new "Bubbles" grouping is created on every call, even when a later spawn point fails.
		GameObject grouping = new GameObject ();
		grouping.name = "Bubbles";
		grouping.tag = "Grouping";

		positions = GameObject.FindGameObjectsWithTag ("Spawn"); //get the locations of the spawn
		for (int i = 0; i < positions.Length; i++) //position here should include x,y,z placement of the bubble
		{
            GameObject obj = null;
            GameObject obj_proto = NameToPrefab(RetrieveTypeName(positions[i].name));
		    if (obj_proto == null)
		    {
				// An unknown spawn name stops the loop part way, leaving earlier bubbles in place
				// and no bubble group instantiated.
				return false;
			}
            obj = (GameObject) Instantiate(obj_proto);
		    if (obj == null)
		    {
				return false;
			}

			// The bubble takes the spawn point's full name, which is what the type lookup and
			// scoring read later.
			obj.name = positions [i].name;
			obj.transform.position = positions [i].transform.position;
		}

		GameObject bubGroup = (GameObject)Instantiate (this.pGroup);
		return true;
    }

    // Update is called once per frame
    void Update () {
	
	}
}
