/*
 * Calls cat.PlayFriends every time a collider with a DogAI enters this trigger.
 */
using UnityEngine;

public class DogGardenCheck : MonoBehaviour
{
    [SerializeField]
    private CatFriend cat;

    private void OnTriggerEnter(Collider other)
    {
        if (other.GetComponent<DogAI>())
            cat.PlayFriends();
    }
}
