/*
 * Generates its paper visual, drops seven units below its placed height when _appear is set, then
 * hides itself at Start. ShowSmallTentacle reactivates it and raises it at _speedUp until it
 * passes y = -5.7. OnCut moves it at _speedDown until it falls below y = -20, where it destroys
 * itself.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SmallTentacle : MonoBehaviour
{
    [SerializeField]
    private bool _appear = false;
    [SerializeField]
    private float _speedDown = -5;
    [SerializeField]
    private float _speedUp = 2;

    private void Start()
    {
        GetComponent<Paper>().Generate();

        if (_appear)
        {
            transform.position = new Vector3(transform.position.x, transform.position.y - 7, transform.position.z);
        }

        gameObject.SetActive(false);
    }

    public void ShowSmallTentacle()
    {
        gameObject.SetActive(true);
        StartCoroutine(MoveTentacle(true));
    }

    public void OnCut()
    {
        StartCoroutine(MoveTentacle(false));
    }

    /// <summary>
    /// Translate moves in local space while both stop heights are world y values. The -20 check
    /// also ends a rising pass, so a tentacle that sinks that far while rising is destroyed.
    /// </summary>
    IEnumerator MoveTentacle(bool up)
    {
        while (true)
        {
            transform.Translate(0f, (up ? _speedUp : _speedDown) * Time.deltaTime, 0f);

            if (transform.position.y < -20f)
            {
                Destroy(gameObject);
                break;
            }
            else if (up)
            {
                if (transform.position.y > -5.7f)
                {
                    break;
                }
            }
            yield return new WaitForEndOfFrame();
        }
    }
}
