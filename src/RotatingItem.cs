using UnityEngine;

public class RotatingItem : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {

        // Turns one degree per second about Y, a full turn every six minutes.
        transform.Rotate(new Vector3(0, Time.deltaTime, 0));
    }
}
