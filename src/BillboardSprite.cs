/*
 * Each frame after updates, points the object's forward axis horizontally away from the main
 * camera.
 */
using UnityEngine;

public class BillboardSprite : MonoBehaviour
{
    void LateUpdate()
    {
        Vector3 cameraDirection = transform.position - Camera.main.transform.position;

        // Dropping height keeps the sprite upright, turning only about the vertical axis.
        cameraDirection.y = 0f;

        transform.forward = cameraDirection;
    }
}
