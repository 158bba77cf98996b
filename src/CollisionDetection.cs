using UnityEngine;

public class CollisionDetection : MonoBehaviour
{
	// Use this for initialization
	void Start ()
    {
	
	}
	
	// Update is called once per frame
	void Update ()
    {
	
	}

    void OnCollisionEnter(Collision col)
    {
        print("Here");
    }

    public void OnTriggerEnter(Collider col)
    {
        // SendMessageUpwards calls TriggerEnter on this object and on every parent object that has
        // that method.
        SendMessageUpwards("TriggerEnter");
    }

    public void OnTriggerExit(Collider col)
    {
        SendMessageUpwards("TriggerExit");
    }
}
