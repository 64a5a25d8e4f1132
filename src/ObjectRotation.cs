/*
 * Spins an object about its local Y axis each frame, either steadily at speed degrees per second
 * or, with loop set, swinging back and forth.
 */
using UnityEngine;

public class ObjectRotation : MonoBehaviour
{
    public float speed;
    public bool loop;
    private Transform trans;
    private RectTransform rectTrans;

    void Start()
    {
        trans = GetComponent<Transform>();
        rectTrans = GetComponent<RectTransform>();
    }

    void Update()
    {
        if (loop)
        {
            _RotationLoop();
        }
        else
        {
            // For example, speed 90 at 60 frames per second adds 1.5 degrees per frame.
            float t = speed * Time.deltaTime;
            if (trans != null) transform.localEulerAngles = new Vector3(trans.localEulerAngles.x, trans.localEulerAngles.y + t, trans.localEulerAngles.z);
            else if (rectTrans != null) transform.localEulerAngles = new Vector3(rectTrans.localEulerAngles.x, rectTrans.localEulerAngles.y + t, rectTrans.localEulerAngles.z);
        }
    }

    void _RotationLoop()
    {
        float t = speed * Time.deltaTime;
        // Scaling by sin(Time.time) reverses the spin every π seconds, so the object rocks rather
        // than turning continuously.
        if (rectTrans != null) transform.localEulerAngles = new Vector3(rectTrans.localEulerAngles.x, rectTrans.localEulerAngles.y + t * Mathf.Sin(Time.time), rectTrans.localEulerAngles.z);
        else if (trans != null) transform.localEulerAngles = new Vector3(trans.localEulerAngles.x, trans.localEulerAngles.y + t * Mathf.Sin(Time.time), trans.localEulerAngles.z);
    }
}
