/*
 * Destroys its own GameObject once time seconds have passed after Start.
 */
using System.Collections;
using UnityEngine;

public class DestroyWithTime : MonoBehaviour
{
    public float time = 5;
    IEnumerator Start()
    {
        yield return new WaitForSeconds(time);
        Destroy(gameObject);
    }
}
