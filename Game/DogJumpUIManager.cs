using UnityEngine;

/// <summary>
/// This class has no behaviour yet.
/// </summary>
public class DogJumpUIManager : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }
}
