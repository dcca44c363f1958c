/*
 * Destroys its own GameObject as soon as its VisibleEvent reports that the object became
 * invisible.
 */
using UnityEngine;

public class CaveGround : MonoBehaviour {

    // Use this for initialization
    private void Start () {
        VisibleEvent.Get(gameObject).Event_BecameInvisible += delegate {
            Destroy(gameObject);
        };
    }
}
