/*
 * Spins a UI element counterclockwise at rotateSpeed degrees per second.
 */
using UnityEngine;
using UnityEngine.UI;

public class rotatetotate : MonoBehaviour
{
    RectTransform rectComponent;
    Image imageComp;
    public float rotateSpeed = 200f;
    bool up;
    void Start()
    {
        rectComponent = GetComponent<RectTransform>();
        imageComp = rectComponent.GetComponent<Image>();
    }

    // Update is called once per frame
    void Update()
    {
        // A positive z angle turns the element counterclockwise. At 200 degrees per second, a 0.01
        // s frame turns it 2 degrees.
        float rotateAmount = rotateSpeed * Time.deltaTime;
            rectComponent.Rotate(0f, 0f, rotateAmount);
    }


}
