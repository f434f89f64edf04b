/*
 * Destroys any object that collides with this one.
 */
using UnityEngine;

public class Killer : MonoBehaviour
{
	private void OnCollisionEnter(Collision collision)
	{
		Destroy(collision.gameObject);
	}
}
