/*
 * Counts rabbits reported through IncrementRabbitCount. When the count reaches _maxRabbitCount, it
 * sends the controller's animal to point 0, sets refKeeper.RabbitsHelped and, after _delay
 * seconds, shows a heart bubble that swings into place.
 */
using System.Collections;
using UnityEngine;

public class RabbitPuzzle : MonoBehaviour
{
    [SerializeField] private ReferenceKeeper _refKeeper;
    [SerializeField] private AnimalController _controller;
    [SerializeField] private GameObject _heartBubble;

    public int _rabbitCount = 0;
    [SerializeField] private int _maxRabbitCount = 3;
    [SerializeField] private float _delay = 1.2f;

    void Start()
    {
        if (_heartBubble)
        {
            _heartBubble.SetActive(false);
        }
    }

    public void IncrementRabbitCount()
    {
        _rabbitCount++;

        // The test is equality, not >=, so the reward fires only once; calls past the maximum only
        // raise the count.
        if (_rabbitCount == _maxRabbitCount)
        {
            _controller.AnimalGoTo(0);
            _refKeeper.RabbitsHelped = true;
            print("Rabbits helped!");
            StartCoroutine(HeartBubble());
        }
    }

    private IEnumerator HeartBubble()
    {
        yield return new WaitForSeconds(_delay);
        _heartBubble.SetActive(true);
        Vector3 r = _heartBubble.transform.localRotation.eulerAngles;
        // The bubble turns from -90 to 0 degrees in steps of 3, one step per frame: 31 frames.
        r.z = -90;

        do
        {
            _heartBubble.transform.localRotation = Quaternion.Euler(r);
            r.z += 3;
            // WaitForEndOfFrame spaces the steps one rendered frame apart.
            yield return new WaitForEndOfFrame();
        } while (r.z <= 0);
    }
}
