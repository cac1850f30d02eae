/*
 * Spins a UI element clockwise at rotateSpeed degrees per second, independent of frame rate.
 */
using UnityEngine;
using UnityEngine.UI;

public class SimpleLoading : MonoBehaviour
{
    RectTransform rectComponent;
    Image imageComp;
    public float rotateSpeed = 200f;
    void Start()
    {
        rectComponent = GetComponent<RectTransform>();
        imageComp = rectComponent.GetComponent<Image>();
    }

    // Update is called once per frame
    void Update()
    {
        // A negative z angle turns the element clockwise. At 200 degrees per second, a 0.02 s
        // frame turns it 4 degrees.
        rectComponent.Rotate(0f, 0f, -(rotateSpeed * Time.deltaTime));
    }
}
