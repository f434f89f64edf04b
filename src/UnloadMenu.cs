/*
 * On the first trigger contact, starts unloading the Menu scene and destroys this GameObject.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class UnloadMenu : MonoBehaviour
{
    private void OnTriggerEnter()
    {
        SceneManager.UnloadSceneAsync("Menu");
		Destroy(gameObject);
    }
}
