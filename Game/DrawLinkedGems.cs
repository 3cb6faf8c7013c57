using UnityEngine;

/// <summary>
/// Editor gizmo showing a sphere at this gem and a line to the next gem in a chain.
/// </summary>
public class DrawLinkedGems : MonoBehaviour
{
    public GameObject nextGem;
    public float sphereSize = 0.5f;
    public Color sphereColor = Color.white;
    public Color lineColor = Color.blue;

    // Called when Unity thinks someone might want to see how this is drawn.
    void OnDrawGizmos()
    {
        // This demonstrates that we can draw anytime Gizmos asks us to... even if we don't exist!
        Gizmos.color = sphereColor;
        Gizmos.DrawSphere(transform.position, sphereSize);

        // Only draw if there is a connection.
        if (nextGem)
        {
            Gizmos.color = lineColor;
            Gizmos.DrawLine(transform.position, nextGem.transform.position);
        }
    }
}
