/*
 * Hides the referenced object when the scene starts. Update does nothing.
 */
using UnityEngine;

public class ExceptionTest : MonoBehaviour
{
    public GameObject testt;
    void Start()
    {
        testt.SetActive(false);
    }

    void Update()
    {

    }
}
