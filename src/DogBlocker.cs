/*
 * A trigger that marks the first DogAI to enter as blocked and then turns its own collider off. A
 * Garcia blocker also stops the dog following. ReleaseDog undoes this for the dog it remembers and
 * can destroy the blocker.
 */
using UnityEngine;

public class DogBlocker : MonoBehaviour
{
    [SerializeField]
    private bool IsGarciaBlocker;
    private DogAI doggo;

    private void OnEnable()
    {
        // Re-enabling the object re-arms the trigger after it has fired.
        GetComponent<BoxCollider>().enabled = true;
    }

    private void OnTriggerEnter(Collider other)
    {
        doggo = other.GetComponent<DogAI>();
        if (doggo)
        {
            doggo.blocked = true;
            GetComponent<BoxCollider>().enabled = false;
            if(IsGarciaBlocker)
                doggo.IsFollowing = false;
        }
    }
    
    public void ReleaseDog(bool destroy)
    {
        if (doggo)
        {
            doggo.blocked = false;
            if (IsGarciaBlocker)
                doggo.IsFollowing = true;
        }
        if (destroy)
            Destroy(gameObject);
    }
}
